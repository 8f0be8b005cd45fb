using System;
using System.IO;

/// <summary>
/// The monitor's folders: where its program files and its Settings.json lie; the server's data folder.
/// </summary>
public static class AppPaths
{
    public static string GetBaseDirectory()
    {
        return AppContext.BaseDirectory;
    }

    public static string GetPathExeDir()
    {
        return Path.GetDirectoryName(Environment.ProcessPath) ?? AppContext.BaseDirectory;
    }

    public static string GetApplicationFolder()
    {
        return TypeExtensions.GetAssemblyDirectory(typeof(AppPaths));
    }

    /// <summary>Folder of the server's data files (license.persisted): the common application data folder, as the other data files</summary>
    public static string GetDataDirectory()
    {
        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ResourceStrings.GetString(5278));
    }
}
