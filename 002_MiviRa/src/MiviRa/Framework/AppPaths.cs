using System;
using System.IO;

/// <summary>
/// The monitor's folders: where its program files and its Settings.json lie.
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
}
