using System;
using System.Runtime.InteropServices;


/// <summary>
/// License session interoperability class.
/// </summary>
public class LicenseSession : IDisposable
{
	/// <summary>
	/// Pointer to object created by unmanaged interoperability layer.
	/// </summary>
	private IntPtr _objectPointer;

	[DllImport("JaldeVik.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "__ent_d1@0")]
	private static extern IntPtr NewHandle();

	[DllImport("JaldeVik.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "__ent_d2@4")]
	private static extern void DeleteHandle(IntPtr handle);

	[DllImport("JaldeVik.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "__ent_d3@8")]
	private static extern Int32 Connect(IntPtr handle, String value);

	[DllImport("JaldeVik.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "__ent_d4@24")]
	private static extern void Configure(IntPtr handle, Int32 first, Int32 second, Int32 third, Int32 fourth, Int32 fifth);

	[DllImport("JaldeVik.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "__ent_d5@4")]
	private static extern Int32 GetStatus(IntPtr handle);

	[DllImport("JaldeVik.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "__ent_d6@4")]
	private static extern Int32 GetRemaining(IntPtr handle);

	[DllImport("JaldeVik.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "__ent_d7@4")]
	private static extern void Reset(IntPtr handle);

	/// <summary>
	/// Create an instance of the License Session object.
	/// </summary>
	public LicenseSession()
	{
		// Each instance owns one native handle and has no finalizer, so it must be disposed to
		// release it.
		_objectPointer = NewHandle();
	}

	/// <summary>
	/// Destroy the instance of the License Session.
	/// </summary>
	public void Dispose()
	{
		// Must be the last call on the instance: the pointer stays set after deletion and the
		// other methods keep passing it.
		DeleteHandle(_objectPointer);
	}

	/// <summary>
	/// Connects the session with the given value.
	/// </summary>
	/// <param name="value"></param>
	/// <returns></returns>
	public Int32 Connect(String value)
	{
		return Connect(_objectPointer, value);
	}

	/// <summary>
	/// Configures the session.
	/// </summary>
	public void Configure(Int32 first, Int32 second, Int32 third, Int32 fourth, Int32 fifth)
	{
		Configure(_objectPointer, first, second, third, fourth, fifth);
	}

	/// <summary>
	/// Gets the session status.
	/// </summary>
	/// <returns></returns>
	public Int32 GetStatus()
	{
		return GetStatus(_objectPointer);
	}

	/// <summary>
	/// Gets the remaining value of the session.
	/// </summary>
	/// <returns></returns>
	public Int32 GetRemaining()
	{
		return GetRemaining(_objectPointer);
	}

	/// <summary>
	/// Resets the session.
	/// </summary>
	public void Reset()
	{
		Reset(_objectPointer);
	}
}
