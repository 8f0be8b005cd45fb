/*
 * Registers writer, reader and loader delegates with JsonMapper for each model type, and provides
 * small license-count checks. The registrations sit in a static constructor, so they run at most
 * once, when the runtime first initializes JsonModelRegistrations. Each type passes its own static
 * methods, and their names vary from type to type.
 */
using PellaRix;

public static class JsonModelRegistrations
{
	/// <summary>
	/// Each block passes the type twice, as the generic argument and as a Type object, followed by
	/// the three delegates in a fixed order: writer, reader, loader. A new model type needs all
	/// three calls. The slot a method fills depends only on which Register method receives it, not
	/// on the method's name.
	/// </summary>
	static JsonModelRegistrations()
	{
		// LicenseDetails pairs WriteTo with Create as its reader and ReadFrom as its loader, so a
		// name such as ReadFrom does not mark the reading slot here.
		JsonMapper.RegisterWriter<LicenseDetails>(typeof(LicenseDetails), LicenseDetails.WriteTo);
		JsonMapper.RegisterReader<LicenseDetails>(typeof(LicenseDetails), LicenseDetails.Create);
		JsonMapper.RegisterLoader<LicenseDetails>(typeof(LicenseDetails), LicenseDetails.ReadFrom);

		JsonMapper.RegisterWriter<ClientSettings>(typeof(ClientSettings), ClientSettings.WriteJson);
		JsonMapper.RegisterReader<ClientSettings>(typeof(ClientSettings), ClientSettings.ReadJson);
		JsonMapper.RegisterLoader<ClientSettings>(typeof(ClientSettings), ClientSettings.FillFromJson);

		JsonMapper.RegisterWriter<ActivationRequest>(typeof(ActivationRequest), ActivationRequest.WriteJson);
		JsonMapper.RegisterReader<ActivationRequest>(typeof(ActivationRequest), ActivationRequest.ReadJson);
		JsonMapper.RegisterLoader<ActivationRequest>(typeof(ActivationRequest), ActivationRequest.FillFromJson);

		JsonMapper.RegisterWriter<ProductRequest>(typeof(ProductRequest), ProductRequest.WriteJson);
		JsonMapper.RegisterReader<ProductRequest>(typeof(ProductRequest), ProductRequest.ReadJson);
		JsonMapper.RegisterLoader<ProductRequest>(typeof(ProductRequest), ProductRequest.FillFromJson);

		JsonMapper.RegisterWriter<HostInfo>(typeof(HostInfo), HostInfo.WriteJson);
		JsonMapper.RegisterReader<HostInfo>(typeof(HostInfo), HostInfo.ReadJson);
		JsonMapper.RegisterLoader<HostInfo>(typeof(HostInfo), HostInfo.FillFromJson);

		JsonMapper.RegisterWriter<LicenseResource2>(typeof(LicenseResource2), LicenseResource2.WriteJson);
		JsonMapper.RegisterReader<LicenseResource2>(typeof(LicenseResource2), LicenseResource2.ReadJson);
		JsonMapper.RegisterLoader<LicenseResource2>(typeof(LicenseResource2), LicenseResource2.FillFromJson);

		JsonMapper.RegisterWriter<ClientRequest>(typeof(ClientRequest), ClientRequest.WriteJson);
		JsonMapper.RegisterReader<ClientRequest>(typeof(ClientRequest), ClientRequest.ReadJson);
		JsonMapper.RegisterLoader<ClientRequest>(typeof(ClientRequest), ClientRequest.FillFromJson);

		// From this block on, the names switch to Serialize, Deserialize and Populate, and later
		// to ToJson, FromJson and their variants. The slot still comes from RegisterWriter,
		// RegisterReader or RegisterLoader, whatever the method is called.
		JsonMapper.RegisterWriter<LicenseRequest>(typeof(LicenseRequest), LicenseRequest.Serialize);
		JsonMapper.RegisterReader<LicenseRequest>(typeof(LicenseRequest), LicenseRequest.Deserialize);
		JsonMapper.RegisterLoader<LicenseRequest>(typeof(LicenseRequest), LicenseRequest.Populate);

		JsonMapper.RegisterWriter<ProductInfo>(typeof(ProductInfo), ProductInfo.Serialize);
		JsonMapper.RegisterReader<ProductInfo>(typeof(ProductInfo), ProductInfo.Deserialize);
		JsonMapper.RegisterLoader<ProductInfo>(typeof(ProductInfo), ProductInfo.Populate);

		JsonMapper.RegisterWriter<LicenseRecord>(typeof(LicenseRecord), LicenseRecord.Serialize);
		JsonMapper.RegisterReader<LicenseRecord>(typeof(LicenseRecord), LicenseRecord.Deserialize);
		JsonMapper.RegisterLoader<LicenseRecord>(typeof(LicenseRecord), LicenseRecord.Populate);

		JsonMapper.RegisterWriter<ActivationInfo>(typeof(ActivationInfo), ActivationInfo.Serialize);
		JsonMapper.RegisterReader<ActivationInfo>(typeof(ActivationInfo), ActivationInfo.Deserialize);
		JsonMapper.RegisterLoader<ActivationInfo>(typeof(ActivationInfo), ActivationInfo.Populate);

		JsonMapper.RegisterWriter<ContactInfo>(typeof(ContactInfo), ContactInfo.Serialize);
		JsonMapper.RegisterReader<ContactInfo>(typeof(ContactInfo), ContactInfo.Deserialize);
		JsonMapper.RegisterLoader<ContactInfo>(typeof(ContactInfo), ContactInfo.Populate);

		JsonMapper.RegisterWriter<LicenseData2>(typeof(LicenseData2), LicenseData2.ToJson);
		JsonMapper.RegisterReader<LicenseData2>(typeof(LicenseData2), LicenseData2.FromJson);
		JsonMapper.RegisterLoader<LicenseData2>(typeof(LicenseData2), LicenseData2.PopulateFrom);

		// LicenseDetailInfo's writer is CopyToJson and ProductSettings's is SaveToJson, so to find
		// a type's handlers, search by the Register call rather than by the method name.
		JsonMapper.RegisterWriter<LicenseDetailInfo>(typeof(LicenseDetailInfo), LicenseDetailInfo.CopyToJson);
		JsonMapper.RegisterReader<LicenseDetailInfo>(typeof(LicenseDetailInfo), LicenseDetailInfo.ReadFromJson);
		JsonMapper.RegisterLoader<LicenseDetailInfo>(typeof(LicenseDetailInfo), LicenseDetailInfo.PopulateFromJson);

		JsonMapper.RegisterWriter<LicenseRecord4>(typeof(LicenseRecord4), LicenseRecord4.ToJson);
		JsonMapper.RegisterReader<LicenseRecord4>(typeof(LicenseRecord4), LicenseRecord4.FromJson);
		JsonMapper.RegisterLoader<LicenseRecord4>(typeof(LicenseRecord4), LicenseRecord4.Populate);

		JsonMapper.RegisterWriter<QuotaLimits>(typeof(QuotaLimits), QuotaLimits.ToJson);
		JsonMapper.RegisterReader<QuotaLimits>(typeof(QuotaLimits), QuotaLimits.FromJson);
		JsonMapper.RegisterLoader<QuotaLimits>(typeof(QuotaLimits), QuotaLimits.Populate);

		JsonMapper.RegisterWriter<ItemList>(typeof(ItemList), ItemList.ToJsonObject);
		JsonMapper.RegisterReader<ItemList>(typeof(ItemList), ItemList.FromJsonObject);
		JsonMapper.RegisterLoader<ItemList>(typeof(ItemList), ItemList.PopulateItems);

		JsonMapper.RegisterWriter<LicenseRule>(typeof(LicenseRule), LicenseRule.ToJson);
		JsonMapper.RegisterReader<LicenseRule>(typeof(LicenseRule), LicenseRule.FromJson);
		JsonMapper.RegisterLoader<LicenseRule>(typeof(LicenseRule), LicenseRule.ReadInto);

		JsonMapper.RegisterWriter<LicenseBundle>(typeof(LicenseBundle), LicenseBundle.ToJson);
		JsonMapper.RegisterReader<LicenseBundle>(typeof(LicenseBundle), LicenseBundle.FromJson);
		JsonMapper.RegisterLoader<LicenseBundle>(typeof(LicenseBundle), LicenseBundle.PopulateFrom);

		JsonMapper.RegisterWriter<ActivationInfo2>(typeof(ActivationInfo2), ActivationInfo2.ToJson);
		JsonMapper.RegisterReader<ActivationInfo2>(typeof(ActivationInfo2), ActivationInfo2.FromJson);
		JsonMapper.RegisterLoader<ActivationInfo2>(typeof(ActivationInfo2), ActivationInfo2.PopulateFrom);

		JsonMapper.RegisterWriter<LicenseResource4>(typeof(LicenseResource4), LicenseResource4.ToJson);
		JsonMapper.RegisterReader<LicenseResource4>(typeof(LicenseResource4), LicenseResource4.FromJson);
		JsonMapper.RegisterLoader<LicenseResource4>(typeof(LicenseResource4), LicenseResource4.PopulateFrom);

		JsonMapper.RegisterWriter<LicenseBundle2>(typeof(LicenseBundle2), LicenseBundle2.Serialize);
		JsonMapper.RegisterReader<LicenseBundle2>(typeof(LicenseBundle2), LicenseBundle2.Deserialize);
		JsonMapper.RegisterLoader<LicenseBundle2>(typeof(LicenseBundle2), LicenseBundle2.Populate);

		JsonMapper.RegisterWriter<ClientInfo>(typeof(ClientInfo), ClientInfo.ToJson);
		JsonMapper.RegisterReader<ClientInfo>(typeof(ClientInfo), ClientInfo.FromJson);
		JsonMapper.RegisterLoader<ClientInfo>(typeof(ClientInfo), ClientInfo.PopulateFrom);

		JsonMapper.RegisterWriter<JsonModel24>(typeof(JsonModel24), JsonModel24.ToJson);
		JsonMapper.RegisterReader<JsonModel24>(typeof(JsonModel24), JsonModel24.FromJson);
		JsonMapper.RegisterLoader<JsonModel24>(typeof(JsonModel24), JsonModel24.PopulateFrom);

		JsonMapper.RegisterWriter<CacheItem>(typeof(CacheItem), CacheItem.ToJson);
		JsonMapper.RegisterReader<CacheItem>(typeof(CacheItem), CacheItem.FromJson);
		JsonMapper.RegisterLoader<CacheItem>(typeof(CacheItem), CacheItem.FillFromJson);

		JsonMapper.RegisterWriter<VersionInfo>(typeof(VersionInfo), VersionInfo.ToJson);
		JsonMapper.RegisterReader<VersionInfo>(typeof(VersionInfo), VersionInfo.FromJson);
		JsonMapper.RegisterLoader<VersionInfo>(typeof(VersionInfo), VersionInfo.FillFromJson);

		JsonMapper.RegisterWriter<ProductSettings>(typeof(ProductSettings), ProductSettings.SaveToJson);
		JsonMapper.RegisterReader<ProductSettings>(typeof(ProductSettings), ProductSettings.FromJson);
		JsonMapper.RegisterLoader<ProductSettings>(typeof(ProductSettings), ProductSettings.LoadFromJson);
	}
}

/// <summary>
/// Static threshold checks on port numbers and license counts.
/// </summary>
public class LicenseLimits
{
	/// <summary>
	/// Both ends are included: 0 and 45 pass, while -1 and 46 fail.
	/// </summary>
	public static bool IsInRange(int port) => 0 <= port && port <= 45;

	public static bool IsNearlyFull(LicenseResourceType type, int usedLicense, int totalLicense)
	{
		// The product is divided by a double, so the percentage keeps its fraction. With 9 of 10
		// used the result is 90, which passes; 4 of 5 gives 80 but leaves exactly one, so it also
		// passes; 50 of 100 fails both tests. With totalLicense 0, any positive usedLicense gives
		// infinity and passes, while 0 of 0 gives NaN and fails.
		return usedLicense * 100 / (double)totalLicense >= 90 || totalLicense - usedLicense == 1;
	}
}
