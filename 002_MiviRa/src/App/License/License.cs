/*
 * Loads a license file into per-key feature bitmaps and answers feature queries from them. Guard
 * reads the file and passes its bytes to DecryptPayload, which checks an outer check digit,
 * unmasks a copy, checks an inner digit and hands the rest to ReadRecords. ReadRecords fills
 * entries and the version fields, which VerifyFeatureForKey and callers read afterwards.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using SysFile = System.IO.File;

public partial class LicenseStore : ILicenseGuard
{
	private string _File;

	private int _Major;

	private int _Minor;

	private int _Build;

	public Dictionary<int, ResourceEntry> entries;

	#region ILogger

	public ILogger Logger => _Logger;

	#endregion

	public LicenseStore(ILogger<LicenseServerLogCategory> log)
	{
		entries = new Dictionary<int, ResourceEntry>();

		_Logger = log;
	}

	public string FilePath { get => _File; private set => _File = value; }

	public int Major { get => _Major; set => _Major = value; }

	public int Minor { get => _Minor; set => _Minor = value; }

	public int Build { get => _Build; set => _Build = value; }

	public bool HasFilePath => !String.IsNullOrEmpty(FilePath);

	/// <summary>
	/// FilePath is set before the file is read, so it holds this path even if decoding throws.
	/// Entries from earlier calls stay unless a record with the same Id is read again.
	/// </summary>
	public void Guard(string filePath)
	{
		string localPath = filePath;
		this.FilePath = localPath;
		LogState.LogStructured(Logger, new EventId(1040000000), new object[] { FilePath });
		DecryptPayload(SysFile.ReadAllBytes(FilePath));
		LogState.LogStructured(Logger, new EventId(1040000010), new object[] { (object)entries.Count });
	}

	public bool VerifyFeatureForKey(int key, Enum feature)
	{
		return VerifyFeatureForKey(key, Convert.ToInt32(feature));
	}

	/// <summary>
	/// A key with no entry counts as allowed, so only a loaded entry can deny a feature, through
	/// its bit.
	/// </summary>
	public bool VerifyFeatureForKey(int key, int feature)
	{
		return (
			!entries.TryGetValue(key, out ResourceEntry licenseServerInfoLocal) ||
			licenseServerInfoLocal.IsBitSet(feature)
			);
	}

	public void DecryptPayload(byte[] licenseBinary)
	{
		// The last byte must match the check digit of every byte before it. The unmasked copy then
		// carries its own digit in its own last byte, which ReadRecords never sees.
		byte checksum = SignedPayloadVerifier.ComputeCheckDigit(licenseBinary, licenseBinary.Length - 1);
		byte bccExpected = licenseBinary[licenseBinary.Length - 1];
		if (checksum != bccExpected)
		{
			LogState.LogStructured(Logger, new EventId(1040000020), Array.Empty<object>());
			throw new Exception("Backwards compatibility is not implemented");
		}
		byte[] sn = new byte[licenseBinary.Length - 1];
		Array.Copy(licenseBinary, sn, sn.Length);
		SignedPayloadVerifier.ApplyMasks(sn, sn, sn.Length, true);
		if (SignedPayloadVerifier.ComputeCheckDigit(sn, sn.Length - 1) != sn[sn.Length - 1])
		{
			LogState.LogStructured(Logger, new EventId(1040000030), Array.Empty<object>());
			throw new Exception("Serial number failed BCC check");
		}
		using (MemoryStream memoryStream = new MemoryStream(sn, 0, sn.Length - 1))
		{
			ReadRecords(memoryStream);
		}
	}

	public void ReadRecords(Stream stream)
	{
		using (var reader = new BinaryReader(stream))
		{
			// The header is five little-endian Int16 fields in this order: record count, record
			// size, Minor, Build, Major.
			var licenseCount = reader.ReadInt16();
			var lsiSize = reader.ReadInt16();
			Minor = reader.ReadInt16();
			Build = reader.ReadInt16();
			Major = reader.ReadInt16();
			for (int i = 0; i < licenseCount; i++)
			{
				ResourceEntry lsi = new ResourceEntry
				{
					Id = reader.ReadInt16()
				};
				// The record size includes the two-byte Id, so a size of 10 leaves 8 data bytes,
				// or 64 feature bits, and a later record with the same Id replaces the earlier
				// one.
				lsi.Data = new byte[lsiSize - 2];
				reader.Read(lsi.Data, 0, lsi.Data.Length);
				entries[lsi.Id] = lsi;
			}
		}
	}
}
