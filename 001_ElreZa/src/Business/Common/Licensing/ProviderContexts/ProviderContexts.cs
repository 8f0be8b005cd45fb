/*
 * Represents one license session held for a client lock session and lets it be saved to and
 * restored from a serializable state object. LicenseSession2 takes its clock, logger and registry
 * from its owner (a ClientLockSession), so the owner must be set before any timestamp is taken or
 * any log call is made. Its reference count starts at 1 and goes down by one with each Release.
 * SaveState and RestoreState copy the same ten fields in both directions through
 * LicenseSessionState. LicenseSessionState can be written by Newtonsoft through its short
 * JsonProperty names, or through its static WriteJson, FromJson and PopulateJson methods, which
 * use longer keys.
 */
using System;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


#nullable enable


public class LicenseSession2 : AddressRule {
	/// <summary>
	/// Gives the session a fresh GUID string as its id and builds a new LicenseInfo4 from
	/// argProductRules instead of keeping the caller's instance.
	/// </summary>
	public LicenseSession2 (
		ClientLockSession argLicenseServerContext,
		ProductInfo argProductRuleSet, LicenseInfo4 argProductRules,
		string? argSecurityToken         = null,
		string? argSecurityTokenText     = null,
		LicenseStatus argStationLicenseStatus = LicenseStatus.doesnt_have_license) {
		SessionId = Guid.NewGuid().ToString();
		Mode = argStationLicenseStatus;

		// Must come before the timestamp line, which reads the clock through owner.
		owner = argLicenseServerContext;

		RefCount = 1;  // credit them for the current checkin
		Product = argProductRuleSet;
		Tailoring = new LicenseInfo4(argProductRules);
		Tag = argSecurityToken;
		Label = argSecurityTokenText;
		// The chained assignment gives all three timestamps the same instant, so on a new session
		// CreatedAt, LastChecked and LastSeen are equal.
		CreatedAt = LastChecked = LastSeen = owner.Owner.Host.Clock.CurrentTime;
	}

	public String 			SessionId { get; private set; }

	public LicenseStatus 	Mode { get; private set; }

	public ILicenseSession Host { get { return owner; } }

	/// <summary>
	/// Goes one level above Host, from the owning session to that session's host.
	/// </summary>
	public ILicenseHost licenseProviderContext { get { return owner.Host; } }

	public int 				RefCount { get; private set; }
	public ProductInfo 		Product { get; private set; }
	public LicenseInfo4 	Tailoring { get; private set; }
	public string? 			Tag { get; set; }
	public string? 			Label { get; set; }
	public DateTime 		CreatedAt { get; private set; }
	public DateTime 		LastChecked { get; private set; }
	public DateTime 		LastSeen { get; private set; }

	/// <summary>
	/// Maps the fields onto LicenseInfo3 members whose names differ from the session's own. For
	/// example, Tag goes to Host and Label goes to Tag.
	/// </summary>
	public virtual FeatureEntry Snapshot () {
		return new LicenseInfo3 () {
			Code		= SessionId,
			Kind		= Mode,
			Level		= RefCount,
			Owner		= Product,
			Terms		= Tailoring,
			Host		= Tag,
			Tag			= Label,
			IssuedAt	= CreatedAt,
			ExpiresAt	= LastChecked,
			LastChecked	= LastSeen,
		};
	} // Snapshot

	/// <summary>
	/// LastChecked comes from the server clock, while LastSeen is parsed from the request's own
	/// timestamp. The two values can therefore differ by any offset between the client and server
	/// clocks.
	/// </summary>
	public virtual void OnRefreshed (LicenseRequest argRequest) {
		DateTime timestampNow = owner.Owner.Host.Clock.CurrentTime;
		LastChecked = timestampNow;
		LastSeen = DateFormatter.FromTimestamp (argRequest.Timestamp);
		LogHelper.WriteInformation (Host.Owner.Host.Logger, 1020000330, new object[] { GetLogState (), DateFormatter.ToTimestampSpec (LastChecked) });
	} // OnRefreshed

	/// <summary>
	/// Updates only LastChecked and leaves LastSeen at the last request timestamp.
	/// </summary>
	public virtual void OnRenewed (JsonModel24 argRenewal) {
		LastChecked = owner.Owner.Host.Clock.CurrentTime;
		LogHelper.WriteInformation (Host.Owner.Host.Logger, 1020001960, new object[] { GetLogState (), DateFormatter.ToTimestampSpec (LastChecked) });
	} // OnRenewed

	/// <summary>
	/// Copies each field one-to-one under the same names, so RestoreState can reverse it exactly.
	/// </summary>
	public virtual LicenseSessionState SaveState () {
		return new LicenseSessionState () {
			SessionId		= SessionId,
			Mode			= Mode,
			RefCount		= RefCount,
			Product			= Product,
			Tailoring		= Tailoring,
			Tag				= Tag,
			Label			= Label,
			CreatedAt		= CreatedAt,
			LastChecked		= LastChecked,
			LastSeen		= LastSeen,
		};
	} // SaveState

	public virtual ILicenseUsage GetLogState () {
		return new LicenseEntry () {
			Name		= SessionId,
			Kind		= Mode,
			Count		= RefCount,
			Owner		= Product,
			Source		= Tailoring,
			Note		= Tag,
			Code		= Label,
			Issued		= CreatedAt,
			Expires		= LastChecked,
			Updated		= LastSeen,
		};
	} // GetLogState

	/// <summary>
	/// The null-forgiving operators assume the state carries a SessionId, a Product and a
	/// Tailoring. The owner is not changed here; Reattach does that.
	/// </summary>
	public virtual void RestoreState (LicenseSessionState argState) {
		SessionId			= argState.SessionId!;
		Mode		= argState.Mode;
		RefCount	= argState.RefCount;
		Product		= argState.Product!;
		Tailoring	= argState.Tailoring!;
		Tag			= argState.Tag;
		Label		= argState.Label;
		CreatedAt	= argState.CreatedAt;
		LastChecked	= argState.LastChecked;
		LastSeen	= argState.LastSeen;
		LogHelper.WriteInformation (Host.Owner.Host.Logger, 1020001150, new object[] { SessionId });
	} // RestoreState

	public virtual void OnStart () {
	}

	public virtual void OnStop () {
	}

	/// <summary>
	/// Logs the count before decrementing and returns the new value. For example, a fresh session
	/// with a count of 1 returns 0 on its first Release.
	/// </summary>
	public virtual int Release () {
		LogHelper.WriteInformation (Host.Owner.Host.Logger, 1020000340, new object[] { GetLogState (), RefCount });

		return --RefCount;
	} // Release

	/// <summary>
	/// The owner is replaced first, so both the log call and the registry entry go through the new
	/// coordinator. SessionId is then registered against that new Host.
	/// </summary>
	internal virtual void Reattach (ClientLockSession argClientCoordinator, DateTime argTimestampNow) {
		owner = argClientCoordinator;
		LogHelper.WriteInformation (Host.Owner.Host.Logger, 1020001150, new object[] { SessionId });
		Host.Owner.Host.Registry.Register (SessionId, Host);
	} // Reattach

	public override string ToString() {
		string texttypename = this.GetType().Name;
		return $"{texttypename}: CheckinCount: {RefCount}, Edition: {Product.Edition}, ProductRuleSet: {Product.Name}, Label: {Label}, Tag: {Tag}";
	}
	#region private

	/// <summary>
	/// Set by the constructor and Reattach; every clock, logger and registry lookup in this class
	/// goes through it.
	/// </summary>
	protected ClientLockSession owner;

	#endregion
};  // LicenseSession2


/// <summary>
/// With OptIn, only members marked JsonProperty are serialized, under one-letter names.
/// </summary>
[JsonObject (MemberSerialization.OptIn)]
[JsonConverter (typeof (MappedConverter<LicenseSessionState>))]
public class  LicenseSessionState {
	public LicenseSessionState () {

	} // LicenseSessionState default constructor

	/// <summary>
	/// Newtonsoft binds Product and Tailoring through these parameters, which share the keys "e"
	/// and "j" with the properties, and then sets the remaining properties.
	/// </summary>
	[JsonConstructor]
	public LicenseSessionState (
			[JsonProperty (PropertyName = "e")] ProductInfo? argProductRuleSet,
			[JsonProperty (PropertyName = "j")] LicenseInfo4? argProductRules
	) {
		Product   = argProductRuleSet;
		Tailoring = argProductRules;
	} // LicenseSessionState

	[JsonProperty (PropertyName = "a")]
	public string? 		SessionId { get; set; }

	[JsonProperty (PropertyName = "i")]
	public LicenseStatus Mode { get; set; }

	[JsonProperty (PropertyName = "b")]
	public int 			RefCount { get;	set; }

	[JsonProperty (PropertyName = "e")]
	public ProductInfo? 	Product { get; set; }

	[JsonProperty (PropertyName = "j")]
	public LicenseInfo4? Tailoring { get; set; }

	[JsonProperty (PropertyName = "f")]
	public string?		Tag { get; set; }

	[JsonProperty (PropertyName = "g")]
	public string?		Label { get; set; }

	[JsonProperty (PropertyName = "c")]
	public DateTime CreatedAt { get;	set; }

	[JsonProperty (PropertyName = "d")]
	public DateTime LastChecked { get;	set; }

	[JsonProperty (PropertyName = "h")]
	public DateTime LastSeen { get;	set; }

	/// <summary>
	/// Mode is written as its int value. Product and Tailoring are turned into nested objects by
	/// their own serializer methods through JsonMapper.
	/// </summary>
	public static void WriteJson (LicenseSessionState argValue, JObject argWritee) {
		argWritee ["ID"]         				= argValue.SessionId;
		argWritee ["sls"]         				= (int) argValue.Mode;
		argWritee ["checkins"] 					= argValue.RefCount;

		argWritee ["productruleset"]    		= JsonMapper.ToJsonObject<ProductInfo> (argValue.Product, ProductInfo.Serialize);
		argWritee ["productrules"] 				= JsonMapper.ToJsonObject<LicenseInfo4> (argValue.Tailoring, LicenseInfo4.ToJson);

		argWritee ["secasertoken"] 				= argValue.Tag;
		argWritee ["seccerttext"] 				= argValue.Label;
		argWritee ["timestamp1"] 				= argValue.CreatedAt;
		argWritee ["timestamp2"] 				= argValue.LastChecked;
		argWritee ["clienttimestamp2"] 	        = argValue.LastSeen;
	} // WriteJson


	/// <summary>
	/// Reads the same keys that WriteJson writes, passing the two nested objects to the constructor
	/// and setting the rest in the initializer.
	/// </summary>
	public static LicenseSessionState FromJson (JObject argReader) {
		return new LicenseSessionState (
		   		JsonMapper.GetObject<ProductInfo>  (argReader, "productruleset", ProductInfo.Deserialize),
		   		JsonMapper.GetObject<LicenseInfo4> (argReader, "productrules" , LicenseInfo4.FromJson)
	   	) {
			SessionId                       = JsonMapper.GetValue<String> (argReader, "ID"),
			Mode                            = JsonMapper.GetValue<LicenseStatus> (argReader, "sls"),
			RefCount                        = JsonMapper.GetValue<int>    (argReader, "checkins"),
			Tag                             = JsonMapper.GetValue<String> (argReader, "secasertoken"),
			Label                           = JsonMapper.GetValue<String> (argReader, "seccerttext"),
			CreatedAt                       = JsonMapper.GetValue<DateTime> (argReader, "timestamp1"),
			LastChecked                     = JsonMapper.GetValue<DateTime> (argReader, "timestamp2"),
			LastSeen                        = JsonMapper.GetValue<DateTime> (argReader, "clienttimestamp2"),
		};
	} // FromJson

	/// <summary>
	/// Fills an existing instance with the same keys as FromJson, without going through the
	/// constructor.
	/// </summary>
	public static void PopulateJson (LicenseSessionState argValue, JObject argReader) {
		argValue.SessionId		= JsonMapper.GetValue<String> (argReader, "ID");
		argValue.Mode			= JsonMapper.GetValue<LicenseStatus> (argReader, "sls");
		argValue.RefCount		= JsonMapper.GetValue<int> (argReader, "checkins");
		argValue.Product		= JsonMapper.GetObject<ProductInfo> (argReader, "productruleset", ProductInfo.Deserialize);
		argValue.Tailoring		= JsonMapper.GetObject<LicenseInfo4> (argReader, "productrules", LicenseInfo4.FromJson);
		argValue.Tag			= JsonMapper.GetValue<String> (argReader, "secasertoken");
		argValue.Label			= JsonMapper.GetValue<String> (argReader, "seccerttext");
		argValue.CreatedAt		= JsonMapper.GetValue<DateTime> (argReader, "timestamp1");
		argValue.LastChecked	= JsonMapper.GetValue<DateTime> (argReader, "timestamp2");
		argValue.LastSeen		= JsonMapper.GetValue<DateTime> (argReader, "clienttimestamp2");
	} // PopulateJson

}  // LicenseSessionState
