/*
 * Wraps a Windows registry key handle through advapi32: Open returns a subkey as a new
 * NativeHandle, Write stores a byte array as a binary value, Delete removes the key, and Release
 * or Dispose closes it. Write and Delete reject a released or read-only wrapper. Release closes
 * only when OwnsHandle is false and the handle is nonzero, then zeroes it, so repeating it does
 * nothing.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;

public sealed class NativeHandle : IDisposable
{
	private nuint handle;
	private readonly bool ownsHandle;
	private readonly bool canWrite;

	internal NativeHandle(nuint handle, bool ownsHandle, bool canWrite)
	{
		Handle = handle;
		this.ownsHandle = ownsHandle;
		this.canWrite = canWrite;
	}

	internal nuint Handle
	{
		get => handle;
		private set => handle = value;
	}

	internal bool OwnsHandle => ownsHandle;

	internal bool CanWrite => canWrite;

	public NativeHandle? Open(string name, bool writable)
	{
		// Any nonzero status yields null, so a missing subkey and a refused open look the same to
		// the caller.
		if (NativeApi.OpenKey(Handle, name, 0, writable ? NativeApi.WriteAccess : NativeApi.ReadAccess, out nuint opened) != 0)
		{
			return null;
		}
		// The child gets ownsHandle false, so Release closes it, and keeps the requested write
		// access.
		return new NativeHandle(opened, false, writable);
	}

	public void Write(string name, object value)
	{
		if (Handle == UIntPtr.Zero)
		{
			throw new ObjectDisposedException(nameof(NativeHandle));
		}
		if (!CanWrite)
		{
			throw new UnauthorizedAccessException();
		}
		// Only byte arrays are accepted; anything else, including null, throws ArgumentException.
		byte[]? data = value as byte[];
		if (data == null)
		{
			throw new ArgumentException();
		}
		// SetValue takes a raw pointer, so the bytes are copied to unmanaged memory, freed right
		// after the call whatever its status.
		IntPtr buffer = Marshal.AllocCoTaskMem(data.Length);
		Marshal.Copy(data, 0, buffer, data.Length);
		int result = NativeApi.SetValue(Handle, name, 0, NativeDataType.Binary, buffer, data.Length);
		Marshal.FreeCoTaskMem(buffer);
		if (result != 0)
		{
			// Status 5 becomes SecurityException; every other nonzero status becomes IOException.
			if (result == 5)
			{
				throw new SecurityException();
			}
			throw new IOException();
		}
	}

	public void Delete()
	{
		if (Handle == UIntPtr.Zero)
		{
			throw new ObjectDisposedException(nameof(NativeHandle));
		}
		if (!CanWrite)
		{
			throw new UnauthorizedAccessException();
		}
		NativeApi.DeleteKey(Handle);
	}

	public void Release()
	{
		if (!OwnsHandle && Handle != UIntPtr.Zero)
		{
			NativeApi.CloseKey(Handle);
		}
		Handle = UIntPtr.Zero;
	}

	public void Dispose()
	{
		Release();
	}
}

/// <summary>
/// Value types of the registry
/// </summary>
internal enum NativeDataType
{
	Binary = 3,
}

/// <summary>
/// The registry calls of advapi32 that NativeHandle makes
/// </summary>
internal static class NativeApi
{
	internal const int ReadAccess = 0x20019;
	internal const int WriteAccess = 0x20006;

	[DllImport("advapi32.dll", EntryPoint = "RegOpenKeyExW", CharSet = CharSet.Unicode)]
	internal static extern int OpenKey(nuint key, string subKey, int options, int access, out nuint result);

	[DllImport("advapi32.dll", EntryPoint = "RegSetValueExW", CharSet = CharSet.Unicode)]
	internal static extern int SetValue(nuint key, string name, int reserved, NativeDataType type, IntPtr data, int size);

	[DllImport("advapi32.dll", EntryPoint = "RegDeleteKeyW", CharSet = CharSet.Unicode)]
	private static extern int DeleteKey(nuint key, string subKey);

	internal static int DeleteKey(nuint key)
	{
		return DeleteKey(key, string.Empty);
	}

	[DllImport("advapi32.dll", EntryPoint = "RegCloseKey")]
	internal static extern int CloseKey(nuint key);
}
