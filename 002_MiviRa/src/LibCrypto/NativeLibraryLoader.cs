using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;

public abstract class NativeLibraryLoader
{
	private string libraryPath;

	private IntPtr libraryHandle;

	private static object syncRoot = new object();

	[DllImport("kernel32", CharSet = CharSet.Ansi, EntryPoint = "LoadLibrary", SetLastError = true)]
	private static extern IntPtr LoadLibrary([MarshalAs(UnmanagedType.LPStr)] string fileName);

	[DllImport("kernel32", CharSet = CharSet.Ansi, EntryPoint = "GetProcAddress", ExactSpelling = true, SetLastError = true)]
	private static extern IntPtr GetProcAddress(IntPtr module, string procName);

	public NativeLibraryLoader(string dllName)
	{
		string directoryName = Path.GetDirectoryName(Assembly.GetEntryAssembly().CodeBase);
		if (directoryName.StartsWith("file:\\"))
		{
			directoryName = directoryName.Substring(6);
		}
		libraryPath = Path.Combine(directoryName, dllName + ".dll");
	}

	protected T GetDelegate<T>(string functionName)
	{
		if (libraryHandle == IntPtr.Zero)
		{
			object obj = syncRoot;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(obj, ref lockTaken);
				if (libraryHandle == IntPtr.Zero)
				{
					libraryHandle = LoadLibrary(libraryPath);
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(obj);
				}
			}
		}
		return Marshal.GetDelegateForFunctionPointer<T>(GetProcAddress(libraryHandle, functionName));
	}
}
