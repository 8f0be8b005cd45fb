/*
 * Fills JsonMapper with JSON handlers for 36 model types. Each type can get three delegates: a
 * writer that fills a JObject from an instance, a reader that makes a new instance from a JObject,
 * and a loader that fills an existing instance from a JObject. 35 of the types get all three. All
 * registration sits in the static constructor, which the runtime runs once, before the first
 * access to a static member of JsonModelRegistry.
 */
using Newtonsoft.Json.Linq;

public static class JsonModelRegistry
{
    /// <summary>
    /// Every call here passes the same type as the generic argument and as the typeof key. The
    /// static methods must match Action&lt;T, JObject&gt; for writers and loaders, and
    /// Func&lt;JObject, T&gt; for readers.
    /// </summary>
    static JsonModelRegistry()
    {
        // The role of each method comes only from the Register call that receives it, not from its
        // name. LicenseDetails writes with WriteTo, creates with Create and fills with ReadFrom.
        JsonMapper.RegisterWriter<LicenseDetails>(typeof(LicenseDetails), new Action<LicenseDetails, JObject>(LicenseDetails.WriteTo));
        JsonMapper.RegisterReader<LicenseDetails>(typeof(LicenseDetails), new Func<JObject, LicenseDetails>(LicenseDetails.Create));
        JsonMapper.RegisterLoader<LicenseDetails>(typeof(LicenseDetails), new Action<LicenseDetails, JObject>(LicenseDetails.ReadFrom));

        // For ClientSettings, ReadJson is the reader that creates an instance and FillFromJson is
        // the loader that fills one. ActivationRequest, ProductRequest, HostInfo, LicenseResource2
        // and ClientRequest below use the same three names in the same roles.
        JsonMapper.RegisterWriter<ClientSettings>(typeof(ClientSettings), new Action<ClientSettings, JObject>(ClientSettings.WriteJson));
        JsonMapper.RegisterReader<ClientSettings>(typeof(ClientSettings), new Func<JObject, ClientSettings>(ClientSettings.ReadJson));
        JsonMapper.RegisterLoader<ClientSettings>(typeof(ClientSettings), new Action<ClientSettings, JObject>(ClientSettings.FillFromJson));

        JsonMapper.RegisterWriter<ActivationRequest>(typeof(ActivationRequest), new Action<ActivationRequest, JObject>(ActivationRequest.WriteJson));
        JsonMapper.RegisterReader<ActivationRequest>(typeof(ActivationRequest), new Func<JObject, ActivationRequest>(ActivationRequest.ReadJson));
        JsonMapper.RegisterLoader<ActivationRequest>(typeof(ActivationRequest), new Action<ActivationRequest, JObject>(ActivationRequest.FillFromJson));

        JsonMapper.RegisterWriter<ProductRequest>(typeof(ProductRequest), new Action<ProductRequest, JObject>(ProductRequest.WriteJson));
        JsonMapper.RegisterReader<ProductRequest>(typeof(ProductRequest), new Func<JObject, ProductRequest>(ProductRequest.ReadJson));
        JsonMapper.RegisterLoader<ProductRequest>(typeof(ProductRequest), new Action<ProductRequest, JObject>(ProductRequest.FillFromJson));

        JsonMapper.RegisterWriter<HostInfo>(typeof(HostInfo), new Action<HostInfo, JObject>(HostInfo.WriteJson));
        JsonMapper.RegisterReader<HostInfo>(typeof(HostInfo), new Func<JObject, HostInfo>(HostInfo.ReadJson));
        JsonMapper.RegisterLoader<HostInfo>(typeof(HostInfo), new Action<HostInfo, JObject>(HostInfo.FillFromJson));

        JsonMapper.RegisterWriter<LicenseResource2>(typeof(LicenseResource2), new Action<LicenseResource2, JObject>(LicenseResource2.WriteJson));
        JsonMapper.RegisterReader<LicenseResource2>(typeof(LicenseResource2), new Func<JObject, LicenseResource2>(LicenseResource2.ReadJson));
        JsonMapper.RegisterLoader<LicenseResource2>(typeof(LicenseResource2), new Action<LicenseResource2, JObject>(LicenseResource2.FillFromJson));

        JsonMapper.RegisterWriter<ClientRequest>(typeof(ClientRequest), new Action<ClientRequest, JObject>(ClientRequest.WriteJson));
        JsonMapper.RegisterReader<ClientRequest>(typeof(ClientRequest), new Func<JObject, ClientRequest>(ClientRequest.ReadJson));
        JsonMapper.RegisterLoader<ClientRequest>(typeof(ClientRequest), new Action<ClientRequest, JObject>(ClientRequest.FillFromJson));

        // LicenseRequest, ProductInfo, LicenseRecord, ActivationInfo and ContactInfo name their
        // trio Serialize, Deserialize and Populate, with Deserialize as the creating reader.
        JsonMapper.RegisterWriter<LicenseRequest>(typeof(LicenseRequest), new Action<LicenseRequest, JObject>(LicenseRequest.Serialize));
        JsonMapper.RegisterReader<LicenseRequest>(typeof(LicenseRequest), new Func<JObject, LicenseRequest>(LicenseRequest.Deserialize));
        JsonMapper.RegisterLoader<LicenseRequest>(typeof(LicenseRequest), new Action<LicenseRequest, JObject>(LicenseRequest.Populate));

        JsonMapper.RegisterWriter<ProductInfo>(typeof(ProductInfo), new Action<ProductInfo, JObject>(ProductInfo.Serialize));
        JsonMapper.RegisterReader<ProductInfo>(typeof(ProductInfo), new Func<JObject, ProductInfo>(ProductInfo.Deserialize));
        JsonMapper.RegisterLoader<ProductInfo>(typeof(ProductInfo), new Action<ProductInfo, JObject>(ProductInfo.Populate));

        JsonMapper.RegisterWriter<LicenseRecord>(typeof(LicenseRecord), new Action<LicenseRecord, JObject>(LicenseRecord.Serialize));
        JsonMapper.RegisterReader<LicenseRecord>(typeof(LicenseRecord), new Func<JObject, LicenseRecord>(LicenseRecord.Deserialize));
        JsonMapper.RegisterLoader<LicenseRecord>(typeof(LicenseRecord), new Action<LicenseRecord, JObject>(LicenseRecord.Populate));

        JsonMapper.RegisterWriter<ActivationInfo>(typeof(ActivationInfo), new Action<ActivationInfo, JObject>(ActivationInfo.Serialize));
        JsonMapper.RegisterReader<ActivationInfo>(typeof(ActivationInfo), new Func<JObject, ActivationInfo>(ActivationInfo.Deserialize));
        JsonMapper.RegisterLoader<ActivationInfo>(typeof(ActivationInfo), new Action<ActivationInfo, JObject>(ActivationInfo.Populate));

        JsonMapper.RegisterWriter<ContactInfo>(typeof(ContactInfo), new Action<ContactInfo, JObject>(ContactInfo.Serialize));
        JsonMapper.RegisterReader<ContactInfo>(typeof(ContactInfo), new Func<JObject, ContactInfo>(ContactInfo.Deserialize));
        JsonMapper.RegisterLoader<ContactInfo>(typeof(ContactInfo), new Action<ContactInfo, JObject>(ContactInfo.Populate));

        // LicenseData2 uses ToJson and FromJson with PopulateFrom as its loader. LicenseBundle,
        // ActivationInfo2, LicenseResource4, ProductCatalog, ClientInfo, JsonModel24, JsonModel25
        // and LicenseInfo4 use the same names.
        JsonMapper.RegisterWriter<LicenseData2>(typeof(LicenseData2), new Action<LicenseData2, JObject>(LicenseData2.ToJson));
        JsonMapper.RegisterReader<LicenseData2>(typeof(LicenseData2), new Func<JObject, LicenseData2>(LicenseData2.FromJson));
        JsonMapper.RegisterLoader<LicenseData2>(typeof(LicenseData2), new Action<LicenseData2, JObject>(LicenseData2.PopulateFrom));

        // Here ReadJson is the loader, not the reader. LicenseInfo2 creates instances with
        // ParseJson, the reverse of ClientSettings, where ReadJson is the reader, so the same name
        // cannot be taken to mean the same role across types.
        JsonMapper.RegisterWriter<LicenseInfo2>(typeof(LicenseInfo2), new Action<LicenseInfo2, JObject>(LicenseInfo2.WriteJson));
        JsonMapper.RegisterReader<LicenseInfo2>(typeof(LicenseInfo2), new Func<JObject, LicenseInfo2>(LicenseInfo2.ParseJson));
        JsonMapper.RegisterLoader<LicenseInfo2>(typeof(LicenseInfo2), new Action<LicenseInfo2, JObject>(LicenseInfo2.ReadJson));

        // LicenseInfo3, QuotaLimits, ProductGroup and LicenseResource3 pair ToJson and FromJson
        // with Populate, not PopulateFrom, as their loader.
        JsonMapper.RegisterWriter<LicenseInfo3>(typeof(LicenseInfo3), new Action<LicenseInfo3, JObject>(LicenseInfo3.ToJson));
        JsonMapper.RegisterReader<LicenseInfo3>(typeof(LicenseInfo3), new Func<JObject, LicenseInfo3>(LicenseInfo3.FromJson));
        JsonMapper.RegisterLoader<LicenseInfo3>(typeof(LicenseInfo3), new Action<LicenseInfo3, JObject>(LicenseInfo3.Populate));

        JsonMapper.RegisterWriter<QuotaLimits>(typeof(QuotaLimits), new Action<QuotaLimits, JObject>(QuotaLimits.ToJson));
        JsonMapper.RegisterReader<QuotaLimits>(typeof(QuotaLimits), new Func<JObject, QuotaLimits>(QuotaLimits.FromJson));
        JsonMapper.RegisterLoader<QuotaLimits>(typeof(QuotaLimits), new Action<QuotaLimits, JObject>(QuotaLimits.Populate));

        JsonMapper.RegisterWriter<ProductGroup>(typeof(ProductGroup), new Action<ProductGroup, JObject>(ProductGroup.ToJson));
        JsonMapper.RegisterReader<ProductGroup>(typeof(ProductGroup), new Func<JObject, ProductGroup>(ProductGroup.FromJson));
        JsonMapper.RegisterLoader<ProductGroup>(typeof(ProductGroup), new Action<ProductGroup, JObject>(ProductGroup.Populate));

        JsonMapper.RegisterWriter<LicenseResource3>(typeof(LicenseResource3), new Action<LicenseResource3, JObject>(LicenseResource3.ToJson));
        JsonMapper.RegisterReader<LicenseResource3>(typeof(LicenseResource3), new Func<JObject, LicenseResource3>(LicenseResource3.FromJson));
        JsonMapper.RegisterLoader<LicenseResource3>(typeof(LicenseResource3), new Action<LicenseResource3, JObject>(LicenseResource3.Populate));

        JsonMapper.RegisterWriter<LicenseBundle>(typeof(LicenseBundle), new Action<LicenseBundle, JObject>(LicenseBundle.ToJson));
        JsonMapper.RegisterReader<LicenseBundle>(typeof(LicenseBundle), new Func<JObject, LicenseBundle>(LicenseBundle.FromJson));
        JsonMapper.RegisterLoader<LicenseBundle>(typeof(LicenseBundle), new Action<LicenseBundle, JObject>(LicenseBundle.PopulateFrom));

        JsonMapper.RegisterWriter<ActivationInfo2>(typeof(ActivationInfo2), new Action<ActivationInfo2, JObject>(ActivationInfo2.ToJson));
        JsonMapper.RegisterReader<ActivationInfo2>(typeof(ActivationInfo2), new Func<JObject, ActivationInfo2>(ActivationInfo2.FromJson));
        JsonMapper.RegisterLoader<ActivationInfo2>(typeof(ActivationInfo2), new Action<ActivationInfo2, JObject>(ActivationInfo2.PopulateFrom));

        JsonMapper.RegisterWriter<LicenseResource4>(typeof(LicenseResource4), new Action<LicenseResource4, JObject>(LicenseResource4.ToJson));
        JsonMapper.RegisterReader<LicenseResource4>(typeof(LicenseResource4), new Func<JObject, LicenseResource4>(LicenseResource4.FromJson));
        JsonMapper.RegisterLoader<LicenseResource4>(typeof(LicenseResource4), new Action<LicenseResource4, JObject>(LicenseResource4.PopulateFrom));

        JsonMapper.RegisterWriter<ProductCatalog>(typeof(ProductCatalog), new Action<ProductCatalog, JObject>(ProductCatalog.ToJson));
        JsonMapper.RegisterReader<ProductCatalog>(typeof(ProductCatalog), new Func<JObject, ProductCatalog>(ProductCatalog.FromJson));
        JsonMapper.RegisterLoader<ProductCatalog>(typeof(ProductCatalog), new Action<ProductCatalog, JObject>(ProductCatalog.PopulateFrom));

        JsonMapper.RegisterWriter<ClientInfo>(typeof(ClientInfo), new Action<ClientInfo, JObject>(ClientInfo.ToJson));
        JsonMapper.RegisterReader<ClientInfo>(typeof(ClientInfo), new Func<JObject, ClientInfo>(ClientInfo.FromJson));
        JsonMapper.RegisterLoader<ClientInfo>(typeof(ClientInfo), new Action<ClientInfo, JObject>(ClientInfo.PopulateFrom));

        JsonMapper.RegisterWriter<JsonModel24>(typeof(JsonModel24), new Action<JsonModel24, JObject>(JsonModel24.ToJson));
        JsonMapper.RegisterReader<JsonModel24>(typeof(JsonModel24), new Func<JObject, JsonModel24>(JsonModel24.FromJson));
        JsonMapper.RegisterLoader<JsonModel24>(typeof(JsonModel24), new Action<JsonModel24, JObject>(JsonModel24.PopulateFrom));

        JsonMapper.RegisterWriter<JsonModel25>(typeof(JsonModel25), new Action<JsonModel25, JObject>(JsonModel25.ToJson));
        JsonMapper.RegisterReader<JsonModel25>(typeof(JsonModel25), new Func<JObject, JsonModel25>(JsonModel25.FromJson));
        JsonMapper.RegisterLoader<JsonModel25>(typeof(JsonModel25), new Action<JsonModel25, JObject>(JsonModel25.PopulateFrom));

        JsonMapper.RegisterWriter<LicenseInfo4>(typeof(LicenseInfo4), new Action<LicenseInfo4, JObject>(LicenseInfo4.ToJson));
        JsonMapper.RegisterReader<LicenseInfo4>(typeof(LicenseInfo4), new Func<JObject, LicenseInfo4>(LicenseInfo4.FromJson));
        JsonMapper.RegisterLoader<LicenseInfo4>(typeof(LicenseInfo4), new Action<LicenseInfo4, JObject>(LicenseInfo4.PopulateFrom));

        // ProductSettings writes with SaveToJson and fills existing instances with LoadFromJson;
        // only FromJson creates new ones.
        JsonMapper.RegisterWriter<ProductSettings>(typeof(ProductSettings), new Action<ProductSettings, JObject>(ProductSettings.SaveToJson));
        JsonMapper.RegisterReader<ProductSettings>(typeof(ProductSettings), new Func<JObject, ProductSettings>(ProductSettings.FromJson));
        JsonMapper.RegisterLoader<ProductSettings>(typeof(ProductSettings), new Action<ProductSettings, JObject>(ProductSettings.LoadFromJson));

        // LicenseData writes with WriteTo, the same writer name LicenseDetails uses, creates with
        // FromJObject and fills with ReadInto. LicenseState2 below also loads with ReadInto.
        JsonMapper.RegisterWriter<LicenseData>(typeof(LicenseData), new Action<LicenseData, JObject>(LicenseData.WriteTo));
        JsonMapper.RegisterReader<LicenseData>(typeof(LicenseData), new Func<JObject, LicenseData>(LicenseData.FromJObject));
        JsonMapper.RegisterLoader<LicenseData>(typeof(LicenseData), new Action<LicenseData, JObject>(LicenseData.ReadInto));

        JsonMapper.RegisterWriter<LicenseState2>(typeof(LicenseState2), new Action<LicenseState2, JObject>(LicenseState2.ToJson));
        JsonMapper.RegisterReader<LicenseState2>(typeof(LicenseState2), new Func<JObject, LicenseState2>(LicenseState2.FromJson));
        JsonMapper.RegisterLoader<LicenseState2>(typeof(LicenseState2), new Action<LicenseState2, JObject>(LicenseState2.ReadInto));

        // LicenseState3 creates instances with Parse and fills existing ones with FillFrom.
        JsonMapper.RegisterWriter<LicenseState3>(typeof(LicenseState3), new Action<LicenseState3, JObject>(LicenseState3.Serialize));
        JsonMapper.RegisterReader<LicenseState3>(typeof(LicenseState3), new Func<JObject, LicenseState3>(LicenseState3.Parse));
        JsonMapper.RegisterLoader<LicenseState3>(typeof(LicenseState3), new Action<LicenseState3, JObject>(LicenseState3.FillFrom));

        // LicenseSummary, LicenseEntry, LicenseResource and LicenseGroup all load with
        // PopulateFromJson.
        JsonMapper.RegisterWriter<LicenseSummary>(typeof(LicenseSummary), new Action<LicenseSummary, JObject>(LicenseSummary.ToJson));
        JsonMapper.RegisterReader<LicenseSummary>(typeof(LicenseSummary), new Func<JObject, LicenseSummary>(LicenseSummary.FromJson));
        JsonMapper.RegisterLoader<LicenseSummary>(typeof(LicenseSummary), new Action<LicenseSummary, JObject>(LicenseSummary.PopulateFromJson));

        // LicenseSessionState writes with WriteJson and loads with PopulateJson, a loader name no
        // other type here uses.
        JsonMapper.RegisterWriter<LicenseSessionState>(typeof(LicenseSessionState), new Action<LicenseSessionState, JObject>(LicenseSessionState.WriteJson));
        JsonMapper.RegisterReader<LicenseSessionState>(typeof(LicenseSessionState), new Func<JObject, LicenseSessionState>(LicenseSessionState.FromJson));
        JsonMapper.RegisterLoader<LicenseSessionState>(typeof(LicenseSessionState), new Action<LicenseSessionState, JObject>(LicenseSessionState.PopulateJson));

        JsonMapper.RegisterWriter<LicenseEntry>(typeof(LicenseEntry), new Action<LicenseEntry, JObject>(LicenseEntry.ToJson));
        JsonMapper.RegisterReader<LicenseEntry>(typeof(LicenseEntry), new Func<JObject, LicenseEntry>(LicenseEntry.FromJson));
        JsonMapper.RegisterLoader<LicenseEntry>(typeof(LicenseEntry), new Action<LicenseEntry, JObject>(LicenseEntry.PopulateFromJson));

        JsonMapper.RegisterWriter<LicenseResource>(typeof(LicenseResource), new Action<LicenseResource, JObject>(LicenseResource.ToJson));
        JsonMapper.RegisterReader<LicenseResource>(typeof(LicenseResource), new Func<JObject, LicenseResource>(LicenseResource.FromJson));
        JsonMapper.RegisterLoader<LicenseResource>(typeof(LicenseResource), new Action<LicenseResource, JObject>(LicenseResource.PopulateFromJson));

        JsonMapper.RegisterWriter<LicenseGroup>(typeof(LicenseGroup), new Action<LicenseGroup, JObject>(LicenseGroup.ToJson));
        JsonMapper.RegisterReader<LicenseGroup>(typeof(LicenseGroup), new Func<JObject, LicenseGroup>(LicenseGroup.FromJson));
        JsonMapper.RegisterLoader<LicenseGroup>(typeof(LicenseGroup), new Action<LicenseGroup, JObject>(LicenseGroup.PopulateFromJson));

        // LicenseSnapshot gets only a writer and a reader in this constructor; no loader for it is
        // registered here.
        JsonMapper.RegisterWriter<LicenseSnapshot>(typeof(LicenseSnapshot), new Action<LicenseSnapshot, JObject>(LicenseSnapshot.ToJson));
        JsonMapper.RegisterReader<LicenseSnapshot>(typeof(LicenseSnapshot), new Func<JObject, LicenseSnapshot>(LicenseSnapshot.FromJson));
    }
}
