using System;
using System.Runtime.InteropServices;


/// <summary>
/// Container for the native key registration entry point.
/// </summary>
public class NativeRegistration
{        
	/// <summary>
	/// Registers a key through the native library.
	/// </summary>
	[DllImport("JaldeVik.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "__ent_c1@16")]
	public static extern void RegisterKey(String localDir, String tagPath, String requestFile, Int32 requestTypeCode);
}
