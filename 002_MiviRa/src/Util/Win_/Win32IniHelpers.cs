/*
 * Reads and writes INI file values through the Windows private profile functions, with integer
 * helpers built on the string ones.
 */
using System.Text;

/// <summary>
/// INIファイルの読み書きに使われます。
/// </summary>
public static class IniFile
{
	/// INIファイルを読み込む（キー指定）
	public static string GetString(string lpFileName, string lpApplicationName, string lpKeyName, string lpDefault = "")
	{
		string ret_data = "";
		// Values longer than 1023 characters are cut off, because the buffer capacity is passed as
		// the size limit.
		StringBuilder lpReturnedString = new StringBuilder(1024);
		NativeMethods.GetPrivateProfileString(
		 lpApplicationName,
		 lpKeyName,
		 lpDefault,          //読み出し失敗時
		 lpReturnedString,
		 (uint)lpReturnedString.Capacity,
		 lpFileName);
		ret_data = lpReturnedString.ToString();

		return ret_data;
	}

	/// INIファイルに書き込む
	public static void WriteString(string lpFileName, string lpApplicationName, string lpKeyName, string lpString)
	{
		NativeMethods.WritePrivateProfileString(lpApplicationName, lpKeyName, lpString, lpFileName);
	}

	public static int GetInt(string lpFileName, string lpApplicationName, string lpKeyName, int lpDefault = 0)
	{
		string ret_data = GetString(lpFileName, lpApplicationName, lpKeyName, lpDefault.ToString());

		int ret;
		// Falls back to lpDefault both when the key is missing and when its text is not a whole
		// number, such as "abc".
		if (false == int.TryParse(ret_data, out ret))
			ret = lpDefault;
		return ret;
	}

	public static void WriteInt(string lpFileName, string lpApplicationName, string lpKeyName, int data)
	{
		WriteString(lpFileName, lpApplicationName, lpKeyName, data.ToString());
	}
}
