/*
 * Wraps file reads, writes and deletes so that failures come back as null or false rather than as
 * exceptions. The Try methods repeat their action through Retry until it succeeds or the timeout
 * passes, while ReadFile and WriteFile make a single attempt. Each file method writes a log event
 * with the path and the outcome. The static helpers below widen permissions on created files and
 * folders and read and write INI values through the IniParser library.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

using Microsoft.Extensions.Logging;

using PellaRix;

public class ResilientFileStore
{
	private readonly ILicenseLegacyServerConfiguration licenseConfiguration;
	private readonly ILogger<LicenseServerLogCategory> logger;

	public ResilientFileStore(ILicenseLegacyServerConfigurationEffective configuration, ILogger<LicenseServerLogCategory> logger)
	{
		licenseConfiguration = configuration;
		this.logger = logger;
	}

	public ILicenseLegacyServerConfiguration LicenseConfiguration { get { return licenseConfiguration; } }

	public ILogger Logger { get { return logger; } }

	/// <summary>
	/// A missing file counts as deleted at once, with no retry.
	/// </summary>
	public bool TryDeleteFile(string path, TimeSpan timeout)
	{
		bool result;
		if (File.Exists(path))
		{
			result = Retry(timeout, () =>
			{
				File.Delete(path);
				return true;
			});
		}
		else
		{
			result = true;
		}
		LogHelper.Write(Logger, new EventId(1030000270), new object[] { path, result });
		return result;
	}

	/// <summary>
	/// FileShare.ReadWrite lets the open succeed while another handle has the file open for
	/// writing. Each attempt allocates a buffer sized to the file's length at that moment.
	/// </summary>
	public byte[] TryReadFile(string path, TimeSpan timeout)
	{
		byte[] contents = null;
		bool success = Retry(timeout, () =>
		{
			using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				contents = new byte[stream.Length];
				stream.Read(contents, 0, (int)stream.Length);
			}
			return true;
		});
		LogHelper.Write(Logger, new EventId(1030000280), new object[] { path, contents != null });
		return success ? contents : null;
	}

	/// <summary>
	/// FileMode.Create truncates an existing file, so every retry rewrites the file from the start.
	/// </summary>
	public bool TryWriteFile(string path, byte[] data, TimeSpan timeout)
	{
		bool success = Retry(timeout, () =>
		{
			using (FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
			{
				stream.Write(data, 0, data.Length);
			}
			return true;
		});
		LogHelper.Write(Logger, new EventId(1030000290), new object[] { path, data.Length, success });
		return success;
	}

	/// <summary>
	/// Unlike TryWriteFile, this returns the stream still open, so the caller owns it and must
	/// dispose it. While it is held, FileShare.Read lets others read the file but not write it, and
	/// Flush has pushed the bytes out before it is returned.
	/// </summary>
	public FileStream TryWriteFileStream(string path, byte[] data, TimeSpan timeout)
	{
		FileStream stream = null;
		bool success = Retry(timeout, () =>
		{
			stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read);
			stream.Write(data, 0, data.Length);
			stream.Flush();
			return true;
		});
		LogHelper.Write(Logger, new EventId(1030000300), new object[] { path, data.Length, success });
		return success ? stream : null;
	}

	/// <summary>
	/// Makes one attempt; any exception leaves contents null, so the caller gets null and the log
	/// records length 0.
	/// </summary>
	public byte[] ReadFile(string path)
	{
		byte[] contents = null;
		try
		{
			using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				contents = new byte[stream.Length];
				stream.Read(contents, 0, (int)stream.Length);
			}
		}
		catch (Exception)
		{
		}
		LogHelper.Write(Logger, new EventId(1030000350), new object[] { path, contents != null ? contents.Length : 0, contents != null });
		return contents;
	}

	/// <summary>
	/// Makes one attempt and returns false on any exception.
	/// </summary>
	public bool WriteFile(string path, byte[] data)
	{
		bool success = false;
		try
		{
			using (FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
			{
				stream.Write(data, 0, data.Length);
			}
			success = true;
		}
		catch (Exception)
		{
		}
		LogHelper.Write(Logger, new EventId(1030000340), new object[] { path, data.Length, success });
		return success;
	}

	/// <summary>
	/// Waits a hundredth of the timeout between attempts, or a tenth when the timeout is 200 ms or
	/// less: 5 s gives 50 ms and about 100 tries, 100 ms gives 10 ms. A zero timeout makes no
	/// attempt at all and returns false.
	/// </summary>
	private bool Retry(TimeSpan timeout, Func<bool> operation)
	{
		double interval = timeout.TotalMilliseconds > 200d
			? timeout.TotalMilliseconds / 100d
			: timeout.TotalMilliseconds / 10d;
		TimeSpan delay = TimeSpan.FromMilliseconds(interval);
		Exception lastError = null;
		DateTime start = DateTime.UtcNow;
		// The elapsed check comes before each attempt and the sleep after it, so the last sleep
		// can overrun the timeout by up to one delay.
		while (DateTime.UtcNow - start < timeout)
		{
			try
			{
				if (operation())
				{
					return true;
				}
			}
			catch (Exception ex)
			{
				// Only the most recent exception is kept, and it is traced once after the loop
				// ends.
				lastError = ex;
			}
			Thread.Sleep(delay);
		}
		if (lastError != null)
		{
			Trace.WriteLine(ResourceStrings.GetString(8099) + lastError.ToString());
		}
		return false;
	}
}

/// <summary>
/// Leaves a file that the server created readable and writable for every user of the machine
/// </summary>
public static class FileAttributeSetter
{
	public static void Apply(FileInfo file)
	{
		// Clearing ReadOnly applies on every platform. Elsewhere than Windows, read and write bits
		// for user, group and others are OR-ed into the existing mode, so bits already set stay
		// set.
		file.Attributes &= ~FileAttributes.ReadOnly;
		if (!OperatingSystem.IsWindows())
		{
			file.UnixFileMode |= UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.GroupRead | UnixFileMode.GroupWrite | UnixFileMode.OtherRead | UnixFileMode.OtherWrite;
		}
	}
}

/// <summary>
/// Leaves a folder that the server created open to every user of the machine
/// </summary>
public static class DirectoryAttributeSetter
{
	public static void Apply(DirectoryInfo directory)
	{
		// On Windows the folder is left unchanged; elsewhere the execute bits let every user enter
		// the folder.
		if (!OperatingSystem.IsWindows())
		{
			directory.UnixFileMode |= UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute | UnixFileMode.GroupRead | UnixFileMode.GroupWrite | UnixFileMode.GroupExecute | UnixFileMode.OtherRead | UnixFileMode.OtherWrite | UnixFileMode.OtherExecute;
		}
	}
}

/// <summary>
/// Writes a value into a section of an INI file, creating the file when it is missing;
/// reads and writes the keys without section of a file in a folder
/// </summary>
public static class IniFileReader
{
	/// <summary>
	/// This lock orders only callers inside this process; other processes are not held back.
	/// </summary>
	private static readonly object syncRoot = new object();

	/// <summary>
	/// Reads the existing file or starts from empty data, makes sure the section exists, sets the
	/// key and then rewrites the whole file.
	/// </summary>
	public static void WriteValue(string path, string section, string key, object value)
	{
		var parser = new IniParser.FileIniDataParser();
		var data = File.Exists(path) ? parser.ReadFile(path) : new IniParser.Model.IniData();
		data.Sections.AddSection(section);
		// Invariant culture keeps numbers the same in every locale; for example, 1.5 is written as
		// "1.5", never "1,5".
		data[section][key] = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
		parser.WriteFile(path, data);
	}

	public static string GetKeyValue(string path, string section, string key, string defaultValue)
	{
		lock (syncRoot)
		{
			// A missing file, section or key each yields defaultValue, because ?. turns a missing
			// section into null before the key lookup.
			return File.Exists(path) ? new IniParser.FileIniDataParser().ReadFile(path)[section]?[key] ?? defaultValue : defaultValue;
		}
	}

	public static string ReadIni(string folder, string file, string key, string defaultValue)
	{
		string path = Path.Combine(folder, file);
		lock (syncRoot)
		{
			// Global holds the keys that come before any section header.
			return File.Exists(path) ? new IniParser.FileIniDataParser().ReadFile(path).Global[key] ?? defaultValue : defaultValue;
		}
	}

	public static void WriteIni(string folder, string file, string key, string value)
	{
		string path = Path.Combine(folder, file);
		lock (syncRoot)
		{
			// Creates the folder when needed, so that writing the file cannot fail on a missing
			// directory.
			Directory.CreateDirectory(folder);
			var parser = new IniParser.FileIniDataParser();
			var data = File.Exists(path) ? parser.ReadFile(path) : new IniParser.Model.IniData();
			data.Global[key] = value;
			parser.WriteFile(path, data);
		}
	}
}
