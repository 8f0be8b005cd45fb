using System;
using System.Runtime.InteropServices;

/// <summary>
/// Static entry points of the native license library.
/// </summary>
public class LicenseNative
{
	/// <summary>
	/// Gets the status code of the native library.
	/// </summary>
	/// <returns></returns>
	[DllImport("JaldeVik.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "_ent_b1@0")]
	public static extern Int32 GetStatusCode();

	/// <summary>
	/// Gets the error code of the native library.
	/// </summary>
	/// <returns></returns>
	[DllImport("JaldeVik.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "__ent_b2@0")]
	public static extern Int32 GetErrorCode();

	/// <summary>
	/// Gets a pointer to the information text of the native library.
	/// </summary>
	/// <returns></returns>
	[DllImport("JaldeVik.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "__ent_b3@0")]
	private static extern IntPtr GetInfoTextPointer();

	/// <summary>
	/// Gets the flags of the native library.
	/// </summary>
	/// <returns></returns>
	[DllImport("JaldeVik.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "__ent_b4@0")]
	public static extern Int32 GetFlags();

	/// <summary>
	/// Converts a UNIX time to a .NET time.
	/// </summary>
	/// <param name="time"></param>
	/// <returns></returns>
	public static DateTime FromUnixTime(Int32 time)
	{
		// The epoch has Kind Unspecified, so the result carries no UTC marking; 86400 gives
		// 1970-01-02 00:00.
		return new DateTime(1970, 1, 1).AddSeconds(time);
	}

	/// <summary>
	/// Converts a .NET time to a UNIX time.
	/// </summary>
	/// <param name="time"></param>
	/// <returns></returns>
	public static Int32 ToUnixTime(DateTime time)
	{
		// Rounds to the nearest second before narrowing: 1970-01-01 00:00:01.6 gives 2. Only times
		// from late 1901 to early 2038 fit in an Int32.
		return (Int32)Math.Round((time - new DateTime(1970, 1, 1)).TotalSeconds);
	}

	/// <summary>
	/// Gets the information text of the native library.
	/// </summary>
	/// <returns></returns>
	public static String GetInfoText()
	{
		// The text is copied into a managed string; a null pointer yields null.
		return Marshal.PtrToStringUni(GetInfoTextPointer());            
	}
}
