using System;
using System.Runtime.InteropServices;
using System.Text;
using JaldeVik;


/// <summary>
/// License handle interoperability class.
/// </summary>
public class LicenseHandle : LicenseBase, IDisposable
{
	/// <summary>
	/// Pointer to object created by unmanaged library.
	/// </summary>
	private readonly IntPtr _objectPointer;

	[DllImport("JaldeVik.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "__ent_e1@0")]
	private static extern IntPtr NewHandle();

	[DllImport("JaldeVik.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "__ent_e2@4")]
	private static extern void DeleteHandle(IntPtr handle);

	[DllImport("JaldeVik.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "__ent_e3@8")]
	private static extern void SetInput(IntPtr handle, String value);

	[DllImport("JaldeVik.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "__ent_e4@4")]
	private static extern Boolean IsValid(IntPtr handle);

	[DllImport("JaldeVik.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "__ent_e5@12")]
	private static extern void GetName(IntPtr handle, StringBuilder value, Int32 capacity);

	[DllImport("JaldeVik.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "__ent_e6@8")]
	private static extern void SetAlias(IntPtr handle, String value);

	[DllImport("JaldeVik.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "__ent_e7@12")]
	private static extern void GetAlias(IntPtr handle, StringBuilder value, Int32 capacity);

	[DllImport("JaldeVik.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "__ent_e8@8")]
	private static extern void SetOwner(IntPtr handle, String value);

	[DllImport("JaldeVik.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "__ent_e9@8")]
	private static extern void SetCount(IntPtr handle, Int32 value);

	[DllImport("JaldeVik.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "__ent_e10@4")]
	private static extern KeyType GetKeyType(IntPtr handle);

	[DllImport("JaldeVik.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "__ent_e11@8")]
	private static extern void SetKeyType(IntPtr handle, KeyType value);

	[DllImport("JaldeVik.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "__ent_e12@12")]
	private static extern void GetDescription(IntPtr handle, StringBuilder value, Int32 capacity);

	[DllImport("JaldeVik.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "__ent_e13@8")]
	private static extern void SetDescription(IntPtr handle, String value);

	[DllImport("JaldeVik.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "__ent_e14@12")]
	private static extern void GetCustomer(IntPtr handle, StringBuilder value, Int32 capacity);

	[DllImport("JaldeVik.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "__ent_e15@8")]
	private static extern void SetCustomer(IntPtr handle, String value);

	[DllImport("JaldeVik.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "__ent_e16@4")]
	private static extern Int32 GetDays(IntPtr handle);

	[DllImport("JaldeVik.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "__ent_e17@8")]
	private static extern void SetDays(IntPtr handle, Int32 value);

	[DllImport("JaldeVik.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "__ent_e18@4")]
	private static extern Boolean GetEnabled(IntPtr handle);

	[DllImport("JaldeVik.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "__ent_e19@8")]
	private static extern void DefaultValues(IntPtr handle, Boolean value);

	[DllImport("JaldeVik.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "__ent_e20@4")]
	private static extern Int64 GetTicks(IntPtr handle);

	[DllImport("JaldeVik.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "__ent_e21@12")]
	private static extern void SetTicks(IntPtr handle, Int64 value);

	[DllImport("JaldeVik.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "__ent_e22@8")]
	private static extern Boolean ValidateKey(IntPtr handle, KeyRecord key);

	[DllImport("JaldeVik.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "__ent_e23@28")]
	private static extern void GetKeyDetails(IntPtr handle, KeyRecord key, StringBuilder address, Int32 addressCapacity, StringBuilder other, Int32 otherCapacity, String subscriptionGuid = null);

	[DllImport("JaldeVik.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "__ent_e24@20")]
	private static extern void GetKeyInfoText(IntPtr handle, KeyRecord key, StringBuilder value, Int32 capacity, String clientId = null);

	[DllImport("JaldeVik.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "__ent_e25@8")]
	private static extern KeyInfo GetKeyInfo(IntPtr handle, KeyRecord key);

	[DllImport("JaldeVik.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "__ent_e26@24")]
	private static extern void GetKeyOptions(IntPtr handle, KeyRecord key, KeyOptions options, StringBuilder value, Int32 capacity, String text = null);

	[DllImport("JaldeVik.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "__ent_e27@16")]
	private static extern Boolean CheckKeyHandle(IntPtr handle, KeyRecord key, IntPtr data, String text = null);

	[DllImport("JaldeVik.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "__ent_e28@12")]
	private static extern Boolean CheckKey(IntPtr handle, KeyRecord key, String text = null);

	[DllImport("JaldeVik.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "__ent_e29@4")]
	private static extern Int32 GetErrorCode(IntPtr handle);

	[DllImport("JaldeVik.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "__ent_e30@8")]
	private static extern void SetErrorCode(IntPtr handle, Int32 value);

	/// <summary>
	/// Create an instance of the license handle object.
	/// </summary>
	public LicenseHandle()
	{
		_objectPointer = NewHandle();
	}

	/// <summary>
	/// Destroy the instance of the license handle object.
	/// </summary>
	public void Dispose()
	{
		DeleteHandle(_objectPointer);            
	}

	/// <summary>
	/// Sets the input value.
	/// </summary>
	/// <param name="path"></param>
	public void SetInput(String path)
	{
		SetInput(_objectPointer, path);
	}

	/// <summary>
	/// Gets value indicating whether the handle is valid.
	/// </summary>
	/// <returns></returns>
	public Boolean IsValid()
	{
		return IsValid(_objectPointer);
	}

	/// <summary>
	/// Gets the name.
	/// </summary>
	/// <returns></returns>
	public String GetName()
	{
		StringBuilder value = new StringBuilder(64);
		GetName(_objectPointer, value, value.Capacity);
		return value.ToString();
	}

	/// <summary>
	/// Sets the alias.
	/// </summary>
	/// <param name="value"></param>
	public void SetAlias(String value)
	{
		SetAlias(_objectPointer, value);
	}

	/// <summary>
	/// Gets the alias.
	/// </summary>
	/// <returns></returns>
	public String GetAlias()
	{
		StringBuilder value = new StringBuilder(32);
		GetAlias(_objectPointer, value, value.Capacity);
		return value.ToString();
	}

	/// <summary>
	/// Sets the owner.
	/// </summary>
	/// <param name="value"></param>
	public void SetOwner(String value)
	{
		SetOwner(_objectPointer, value);
	}

	/// <summary>
	/// Sets the count.
	/// </summary>
	/// <param name="value"></param>
	public void SetCount(Int32 value)
	{
		SetCount(_objectPointer, value);
	}

	/// <summary>
	/// Gets the key type.
	/// </summary>
	/// <returns></returns>
	public KeyType GetKeyType()
	{
		return GetKeyType(_objectPointer);
	}

	/// <summary>
	/// Sets the key type.
	/// </summary>
	/// <param name="value"></param>
	public void SetKeyType(KeyType value)
	{
		SetKeyType(_objectPointer, value);
	}

	/// <summary>
	/// Gets the description.
	/// </summary>
	/// <returns></returns>
	public String GetDescription()
	{
		StringBuilder value = new StringBuilder(200);
		GetDescription(_objectPointer, value, value.Capacity);
		return value.ToString();
	}

	/// <summary>
	/// Sets the description.
	/// </summary>
	/// <param name="value"></param>
	public void SetDescription(String value)
	{
		SetDescription(_objectPointer, value);
	}

	/// <summary>
	/// Gets the customer.
	/// </summary>
	/// <returns></returns>
	public String GetCustomer()
	{
		StringBuilder value = new StringBuilder(32);
		GetCustomer(_objectPointer, value, value.Capacity);
		return value.ToString();
	}

	/// <summary>
	/// Sets the customer.
	/// </summary>
	/// <param name="value"></param>
	public void SetCustomer(String value)
	{
		SetCustomer(_objectPointer, value);
	}

	/// <summary>
	/// Gets the number of days.
	/// </summary>
	public Int32 GetDays()
	{
		return GetDays(_objectPointer);
	}

	/// <summary>
	/// Sets the number of days.
	/// </summary>
	/// <param name="value"></param>
	public void SetDays(Int32 value)
	{
		SetDays(_objectPointer, value);
	}

	/// <summary>
	/// Gets the error code.
	/// </summary>
	/// <returns></returns>
	public Int32 GetErrorCode()
	{
		return GetErrorCode(_objectPointer);
	}

	/// <summary>
	/// Sets the error code.
	/// </summary>
	/// <param name="value"></param>
	public void SetErrorCode(Int32 value)
	{
		SetErrorCode(_objectPointer, value);
	}

	/// <summary>
	/// Gets value indicating whether the handle is enabled.
	/// </summary>
	/// <returns></returns>
	public Boolean GetEnabled()
	{
		return GetEnabled(_objectPointer);
	}

	/// <summary>
	/// Sets the default values flag.
	/// </summary>
	/// <param name="value"></param>
	public void DefaultValues(Boolean value)
	{
		DefaultValues(_objectPointer, value);
	}

	/// <summary>
	/// Gets the ticks value.
	/// </summary>
	/// <returns></returns>
	public Int64 GetTicks()
	{
		return GetTicks(_objectPointer);
	}

	/// <summary>
	/// Sets the ticks value.
	/// </summary>
	/// <param name="value"></param>
	public void SetTicks(Int64 value)
	{
		SetTicks(_objectPointer, value);
	}

	/// <summary>
	/// Gets a value indicating whether the given key is valid.
	/// </summary>
	/// <param name="key"></param>
	/// <returns></returns>
	public Boolean ValidateKey(KeyRecord key)
	{
		return ValidateKey(_objectPointer, key);
	}

	/// <summary>
	/// Gets the details of the given key.
	/// </summary>
	/// <param name="key"></param>
	/// <param name="address"></param>
	/// <param name="other"></param>
	/// <param name="subscriptionGuid"></param>
	public void GetKeyDetails(KeyRecord key, out String address, out String other, String subscriptionGuid = null)
	{
        StringBuilder Out_address = new StringBuilder(1024);
        StringBuilder Out_other = new StringBuilder(8192);
		GetKeyDetails(_objectPointer, key, Out_address, Out_address.Capacity, Out_other, Out_other.Capacity, subscriptionGuid);
		address = Out_address.ToString();
		other = Out_other.ToString();
    }

	/// <summary>
	/// Gets the information text of the given key.
	/// </summary>
	/// <param name="key"></param>
	/// <param name="clientId"></param>
	/// <returns></returns>
	public String GetKeyInfoText(KeyRecord key, String clientId = null)
	{
		StringBuilder value = new StringBuilder(1024);
		GetKeyInfoText(_objectPointer, key, value, value.Capacity, clientId);
		return value.ToString();
	}

	/// <summary>
	/// Gets the information of the given key.
	/// </summary>
	/// <param name="key"></param>
	/// <returns></returns>
	public KeyInfo GetKeyInfo(KeyRecord key)
	{
		return GetKeyInfo(_objectPointer, key);
	}

	/// <summary>
	/// Gets the text of the given key options.
	/// </summary>
	/// <param name="key"></param>
	/// <param name="options"></param>
	/// <param name="text"></param>
	public String GetKeyOptions(KeyRecord key, KeyOptions options, String text = null)
	{
		StringBuilder value = new StringBuilder(2048);
		GetKeyOptions(_objectPointer, key, options, value, value.Capacity, text);
		return value.ToString();
	}

	/// <summary>
	/// Checks the given key against the given data pointer.
	/// </summary>
	/// <param name="key"></param>
	/// <param name="data"></param>
	/// <param name="text"></param>
	/// <returns></returns>
	public Boolean CheckKeyHandle(KeyRecord key, IntPtr data, String text = null)
	{
		return CheckKeyHandle(_objectPointer, key, data, text);
	}

	/// <summary>
	/// Checks the given key.
	/// </summary>
	/// <param name="key"></param>
	/// <param name="text"></param>
	/// <returns></returns>
	public Boolean CheckKey(KeyRecord key, String text = null)
	{
		return CheckKey(_objectPointer, key, text);
	}
}

/// <summary>
/// Feature of the license handle (the monitor calls it LicenseFeature).
/// </summary>
public enum KeyRecord
{
}

/// <summary>
/// State of a feature of the license handle (the monitor calls it FeatureState).
/// </summary>
public enum KeyInfo
{
}

/// <summary>
/// Kind of a feature limit of the license handle (the monitor calls it FeatureLimitType).
/// </summary>
public enum KeyOptions
{
}
