public static class JsonTypeRegistry
{
    /// <summary>
    /// Runs once, on first access to this class. Each of the three types gets its writer, reader
    /// and loader registered together here.
    /// </summary>
    static JsonTypeRegistry()
    {
        JsonMapper.RegisterWriter<ServerEnvelope>(typeof(ServerEnvelope), ServerEnvelope.ToJson);
        JsonMapper.RegisterReader<ServerEnvelope>(typeof(ServerEnvelope), ServerEnvelope.FromJson);
        JsonMapper.RegisterLoader<ServerEnvelope>(typeof(ServerEnvelope), ServerEnvelope.PopulateFrom);
        JsonMapper.RegisterWriter<LicenseDocument>(typeof(LicenseDocument), LicenseDocument.WriteTo);
        JsonMapper.RegisterReader<LicenseDocument>(typeof(LicenseDocument), LicenseDocument.Parse);
        JsonMapper.RegisterLoader<LicenseDocument>(typeof(LicenseDocument), LicenseDocument.Populate);
        JsonMapper.RegisterWriter<SlotItem>(typeof(SlotItem), SlotItem.WriteTo);
        JsonMapper.RegisterReader<SlotItem>(typeof(SlotItem), SlotItem.Parse);
        JsonMapper.RegisterLoader<SlotItem>(typeof(SlotItem), SlotItem.Populate);
    }
}
