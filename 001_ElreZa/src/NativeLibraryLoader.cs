using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;

public abstract class NativeLibraryLoader
{
    private string libraryPath;
    private IntPtr libraryHandle;
    private static readonly object syncRoot = new object();

    [DllImport("kernel32", EntryPoint = "LoadLibrary", CharSet = CharSet.Ansi, SetLastError = true)]
    private static extern IntPtr LoadLibrary([MarshalAs(UnmanagedType.LPStr)] string path);

    [DllImport("kernel32", EntryPoint = "GetProcAddress", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
    private static extern IntPtr GetProcAddress(IntPtr module, string procedureName);

    public NativeLibraryLoader(string libraryName)
    {
        string codeBase = Path.GetDirectoryName(Assembly.GetEntryAssembly().CodeBase);
        if (codeBase.StartsWith("file:\\"))
            codeBase = codeBase.Substring(6);

        this.libraryPath = Path.Combine(codeBase, libraryName + "44.10.7.dll");
    }
    protected TDelegate GetDelegate<TDelegate>(string procedureName)
    {
        if (this.libraryHandle == IntPtr.Zero)
        {
            object lockObj = NativeLibraryLoader.syncRoot;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(lockObj, ref lockTaken);
                if (this.libraryHandle == IntPtr.Zero)
                    this.libraryHandle = NativeLibraryLoader.LoadLibrary(this.libraryPath);
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(lockObj);
            }
        }
        return Marshal.GetDelegateForFunctionPointer<TDelegate>(NativeLibraryLoader.GetProcAddress(this.libraryHandle, procedureName));
    }
}
