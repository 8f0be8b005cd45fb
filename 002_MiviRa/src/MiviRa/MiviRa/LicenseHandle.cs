using System;
using System.IO;
using System.Security;
using System.Runtime.InteropServices;

public sealed class RegistryKeyHandle:
    IDisposable
{
    public RegistryKeyHandle
    OpenSubKey(System.String name, System.Boolean writable)
    {
        UIntPtr subKey;
        if (RegistryNative.RegOpenKeyEx(Handle, name, 0, (writable ? RegistryNative.KeyWrite : RegistryNative.KeyRead), out subKey) != 0)
            return null;
        return new RegistryKeyHandle(subKey, false, writable);
    }
    public System.Object
    GetValue(System.String name)
    {
        if (Handle == UIntPtr.Zero)
            throw new ObjectDisposedException(StringTable.egc(39448));
        System.Object result = null;
        var valueType = default(RegistryNative.RegistryValueType);
        var size = 0u;
        var error = RegistryNative.RegQueryValueEx(Handle, name, IntPtr.Zero, ref valueType, IntPtr.Zero, ref size);
        if (error != 0)
            throw new IOException();
        var buffer = Marshal.AllocCoTaskMem((System.Int32)size);
        error = RegistryNative.RegQueryValueEx(Handle, name, IntPtr.Zero, ref valueType, buffer, ref size);
        if (valueType != RegistryNative.RegistryValueType.Binary)
        {
            Marshal.FreeCoTaskMem(buffer);
            throw new NotSupportedException();
        }
        var data = new System.Byte[(System.Int32)size];
        Marshal.Copy(buffer, data, 0, data.Length);
        result = data;
        Marshal.FreeCoTaskMem(buffer);
        switch (error)
        {
            case 0: return result;
            case 5: throw new SecurityException();
            default:
                throw new IOException();
        }
    }
    public void
    SetValue(System.String name, System.Object value)
    {
        if (Handle == UIntPtr.Zero)
            throw new ObjectDisposedException(StringTable.egc(39483));
        if (IsWritable == false)
            throw new UnauthorizedAccessException();
        var data = value as System.Byte[];
        if (data == null)
            throw new ArgumentException();
        var buffer = Marshal.AllocCoTaskMem(data.Length);
        Marshal.Copy(data, 0, buffer, data.Length);
        var error = RegistryNative.RegSetValueEx(Handle, name, 0, RegistryNative.RegistryValueType.Binary, buffer, data.Length);
        Marshal.FreeCoTaskMem(buffer);
        switch (error)
        {
            case 0:
                return;
            case 5:
                throw new SecurityException();
            default:
                throw new IOException();
        }
    }
    public void
    DeleteKey()
    {
        if (Handle == UIntPtr.Zero)
            throw new ObjectDisposedException(StringTable.egc(40412));
        if (IsWritable == false)
            throw new UnauthorizedAccessException();
        RegistryNative.RegFlushKey(Handle);
    }
    public void
    Close()
    {
        if (!OwnsHandle && Handle != UIntPtr.Zero)
            RegistryNative.RegCloseKey(Handle);
        Handle = UIntPtr.Zero;
    }
    internal
    RegistryKeyHandle(
        UIntPtr handle,
        System.Boolean ownsHandle,
        System.Boolean isWritable)
    {
        this.Handle = handle;
        this.ownsHandle = ownsHandle;
        this.isWritable = isWritable;
    }

    public void Dispose() => Close();
    internal UIntPtr
    Handle
    {
        get => handle;
        private set => handle = value;
    }
    internal System.Boolean
    OwnsHandle => ownsHandle;
    internal System.Boolean
    IsWritable => isWritable;

    private UIntPtr handle;
    private readonly System.Boolean ownsHandle;
    private readonly System.Boolean isWritable;
}
