using PellaRix;

public static class JsonModelRegistrations
{
	static JsonModelRegistrations()
	{
		JsonMapper.RegisterWriter<LicenseResource>(typeof(LicenseResource), LicenseResource.WriteJson);
		JsonMapper.RegisterReader<LicenseResource>(typeof(LicenseResource), LicenseResource.ParseJson);
		JsonMapper.RegisterSecondaryWriter<LicenseResource>(typeof(LicenseResource), LicenseResource.FillFromJson);

		JsonMapper.RegisterWriter<LicenseSettings>(typeof(LicenseSettings), LicenseSettings.WriteJson);
		JsonMapper.RegisterReader<LicenseSettings>(typeof(LicenseSettings), LicenseSettings.ReadJson);
		JsonMapper.RegisterSecondaryWriter<LicenseSettings>(typeof(LicenseSettings), LicenseSettings.PopulateFrom);

		JsonMapper.RegisterWriter<LicenseEnvelope>(typeof(LicenseEnvelope), LicenseEnvelope.WriteJson);
		JsonMapper.RegisterReader<LicenseEnvelope>(typeof(LicenseEnvelope), LicenseEnvelope.ReadJson);
		JsonMapper.RegisterSecondaryWriter<LicenseEnvelope>(typeof(LicenseEnvelope), LicenseEnvelope.PopulateFrom);

		JsonMapper.RegisterWriter<LicenseEntry>(typeof(LicenseEntry), LicenseEntry.WriteJson);
		JsonMapper.RegisterReader<LicenseEntry>(typeof(LicenseEntry), LicenseEntry.ReadJson);
		JsonMapper.RegisterSecondaryWriter<LicenseEntry>(typeof(LicenseEntry), LicenseEntry.PopulateFrom);

		JsonMapper.RegisterWriter<LicenseCategoryInfo>(typeof(LicenseCategoryInfo), LicenseCategoryInfo.WriteJson);
		JsonMapper.RegisterReader<LicenseCategoryInfo>(typeof(LicenseCategoryInfo), LicenseCategoryInfo.ReadJson);
		JsonMapper.RegisterSecondaryWriter<LicenseCategoryInfo>(typeof(LicenseCategoryInfo), LicenseCategoryInfo.PopulateFrom);

		JsonMapper.RegisterWriter<LicenseRecord2>(typeof(LicenseRecord2), LicenseRecord2.WriteJson);
		JsonMapper.RegisterReader<LicenseRecord2>(typeof(LicenseRecord2), LicenseRecord2.ReadJson);
		JsonMapper.RegisterSecondaryWriter<LicenseRecord2>(typeof(LicenseRecord2), LicenseRecord2.PopulateFrom);

		JsonMapper.RegisterWriter<LicenseBundle>(typeof(LicenseBundle), LicenseBundle.WriteToJson);
		JsonMapper.RegisterReader<LicenseBundle>(typeof(LicenseBundle), LicenseBundle.ReadFromJson);
		JsonMapper.RegisterSecondaryWriter<LicenseBundle>(typeof(LicenseBundle), LicenseBundle.PopulateFromJson);

		JsonMapper.RegisterWriter<LicenseResource2>(typeof(LicenseResource2), LicenseResource2.WriteToJson);
		JsonMapper.RegisterReader<LicenseResource2>(typeof(LicenseResource2), LicenseResource2.ReadFromJson);
		JsonMapper.RegisterSecondaryWriter<LicenseResource2>(typeof(LicenseResource2), LicenseResource2.PopulateFromJson);

		JsonMapper.RegisterWriter<LicenseKey>(typeof(LicenseKey), LicenseKey.WriteToJson);
		JsonMapper.RegisterReader<LicenseKey>(typeof(LicenseKey), LicenseKey.ReadFromJson);
		JsonMapper.RegisterSecondaryWriter<LicenseKey>(typeof(LicenseKey), LicenseKey.PopulateFromJson);

		JsonMapper.RegisterWriter<LicenseRecord3>(typeof(LicenseRecord3), LicenseRecord3.WriteToJson);
		JsonMapper.RegisterReader<LicenseRecord3>(typeof(LicenseRecord3), LicenseRecord3.ReadFromJson);
		JsonMapper.RegisterSecondaryWriter<LicenseRecord3>(typeof(LicenseRecord3), LicenseRecord3.PopulateFromJson);

		JsonMapper.RegisterWriter<SessionState>(typeof(SessionState), SessionState.ToJson);
		JsonMapper.RegisterReader<SessionState>(typeof(SessionState), SessionState.FromJson);
		JsonMapper.RegisterSecondaryWriter<SessionState>(typeof(SessionState), SessionState.PopulateFromJson);

		JsonMapper.RegisterWriter<ProductInfo>(typeof(ProductInfo), ProductInfo.ToJson);
		JsonMapper.RegisterReader<ProductInfo>(typeof(ProductInfo), ProductInfo.FromJson);
		JsonMapper.RegisterSecondaryWriter<ProductInfo>(typeof(ProductInfo), ProductInfo.PopulateFromJson);

		JsonMapper.RegisterWriter<LicenseInfo>(typeof(LicenseInfo), LicenseInfo.ToJson);
		JsonMapper.RegisterReader<LicenseInfo>(typeof(LicenseInfo), LicenseInfo.FromJson);
		JsonMapper.RegisterSecondaryWriter<LicenseInfo>(typeof(LicenseInfo), LicenseInfo.PopulateFromJson);

		JsonMapper.RegisterWriter<LicenseInfo2>(typeof(LicenseInfo2), LicenseInfo2.CopyToJson);
		JsonMapper.RegisterReader<LicenseInfo2>(typeof(LicenseInfo2), LicenseInfo2.ReadFromJson);
		JsonMapper.RegisterSecondaryWriter<LicenseInfo2>(typeof(LicenseInfo2), LicenseInfo2.PopulateFromJson);

		JsonMapper.RegisterWriter<LicenseRecord4>(typeof(LicenseRecord4), LicenseRecord4.ToJson);
		JsonMapper.RegisterReader<LicenseRecord4>(typeof(LicenseRecord4), LicenseRecord4.FromJson);
		JsonMapper.RegisterSecondaryWriter<LicenseRecord4>(typeof(LicenseRecord4), LicenseRecord4.Populate);

		JsonMapper.RegisterWriter<RangeLimits>(typeof(RangeLimits), RangeLimits.WriteJson);
		JsonMapper.RegisterReader<RangeLimits>(typeof(RangeLimits), RangeLimits.ReadJson);
		JsonMapper.RegisterSecondaryWriter<RangeLimits>(typeof(RangeLimits), RangeLimits.FillFrom);

		JsonMapper.RegisterWriter<ItemList>(typeof(ItemList), ItemList.ToJsonObject);
		JsonMapper.RegisterReader<ItemList>(typeof(ItemList), ItemList.FromJsonObject);
		JsonMapper.RegisterSecondaryWriter<ItemList>(typeof(ItemList), ItemList.PopulateItems);

		JsonMapper.RegisterWriter<LicenseDetails>(typeof(LicenseDetails), LicenseDetails.ToJson);
		JsonMapper.RegisterReader<LicenseDetails>(typeof(LicenseDetails), LicenseDetails.FromJson);
		JsonMapper.RegisterSecondaryWriter<LicenseDetails>(typeof(LicenseDetails), LicenseDetails.ReadInto);

		JsonMapper.RegisterWriter<LicenseSummary>(typeof(LicenseSummary), LicenseSummary.ToJson);
		JsonMapper.RegisterReader<LicenseSummary>(typeof(LicenseSummary), LicenseSummary.FromJson);
		JsonMapper.RegisterSecondaryWriter<LicenseSummary>(typeof(LicenseSummary), LicenseSummary.ReadInto);

		JsonMapper.RegisterWriter<LicenseUsage>(typeof(LicenseUsage), LicenseUsage.Serialize);
		JsonMapper.RegisterReader<LicenseUsage>(typeof(LicenseUsage), LicenseUsage.Deserialize);
		JsonMapper.RegisterSecondaryWriter<LicenseUsage>(typeof(LicenseUsage), LicenseUsage.Populate);

		JsonMapper.RegisterWriter<LicenseResource3>(typeof(LicenseResource3), LicenseResource3.Serialize);
		JsonMapper.RegisterReader<LicenseResource3>(typeof(LicenseResource3), LicenseResource3.Deserialize);
		JsonMapper.RegisterSecondaryWriter<LicenseResource3>(typeof(LicenseResource3), LicenseResource3.Populate);

		JsonMapper.RegisterWriter<LicenseBundle2>(typeof(LicenseBundle2), LicenseBundle2.Serialize);
		JsonMapper.RegisterReader<LicenseBundle2>(typeof(LicenseBundle2), LicenseBundle2.Deserialize);
		JsonMapper.RegisterSecondaryWriter<LicenseBundle2>(typeof(LicenseBundle2), LicenseBundle2.Populate);

		JsonMapper.RegisterWriter<LicenseAssignment>(typeof(LicenseAssignment), LicenseAssignment.Serialize);
		JsonMapper.RegisterReader<LicenseAssignment>(typeof(LicenseAssignment), LicenseAssignment.Deserialize);
		JsonMapper.RegisterSecondaryWriter<LicenseAssignment>(typeof(LicenseAssignment), LicenseAssignment.Populate);

		JsonMapper.RegisterWriter<LicenseReference>(typeof(LicenseReference), LicenseReference.Serialize);
		JsonMapper.RegisterReader<LicenseReference>(typeof(LicenseReference), LicenseReference.Deserialize);
		JsonMapper.RegisterSecondaryWriter<LicenseReference>(typeof(LicenseReference), LicenseReference.Populate);

		JsonMapper.RegisterWriter<CacheItem>(typeof(CacheItem), CacheItem.ToJson);
		JsonMapper.RegisterReader<CacheItem>(typeof(CacheItem), CacheItem.FromJson);
		JsonMapper.RegisterSecondaryWriter<CacheItem>(typeof(CacheItem), CacheItem.FillFromJson);

		JsonMapper.RegisterWriter<VersionInfo>(typeof(VersionInfo), VersionInfo.ToJson);
		JsonMapper.RegisterReader<VersionInfo>(typeof(VersionInfo), VersionInfo.FromJson);
		JsonMapper.RegisterSecondaryWriter<VersionInfo>(typeof(VersionInfo), VersionInfo.FillFromJson);

		JsonMapper.RegisterWriter<ProductRecord>(typeof(ProductRecord), ProductRecord.WriteToJson);
		JsonMapper.RegisterReader<ProductRecord>(typeof(ProductRecord), ProductRecord.CreateFromJson);
		JsonMapper.RegisterSecondaryWriter<ProductRecord>(typeof(ProductRecord), ProductRecord.PopulateFromJson);
	}
}

public class LicenseLimits
{
	public static bool IsInRange(int port) => 0 <= port && port <= 45;

	public static bool IsNearlyFull(LicenseResourceType type, int usedLicense, int totalLicense)
	{
		return usedLicense * 100 / (double)totalLicense >= 90 || totalLicense - usedLicense == 1;
	}
}
