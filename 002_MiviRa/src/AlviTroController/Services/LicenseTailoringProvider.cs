/*
 * Loads license tailoring templates from a signed file and hands them out by license ID.
 * InitializeFromFile verifies the file, reads its "Templates" array and stores one
 * LicenseTailoring per listed ID. GetLicenseTailoring looks the ID up and falls back to a shared
 * instance built over an empty JObject.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Text;
using System;

namespace PellaRix
{
	public class LicenseTailoringProvider : ILicenseTailoringLoader
	{
		private Dictionary<string, LicenseTailoring> _Templates = new Dictionary<string, LicenseTailoring>();

		private static LicenseTailoring DefLicenseTailoring = new LicenseTailoring(new JObject(), "");

		public bool InitializeFromFile(string filePath)
		{
			bool bRet = false;

			// file exists
			if (File.Exists(filePath))
			{
				try
				{
					// read all bytes and verify the signed content
					var aBytes = SignedPayloadVerifier.VerifySignedData(File.ReadAllBytes(filePath), "<RSAKeyValue><Modulus>vuBTKeQkhka4EGAbe36qLD99BVGjGDQVlqeNsyYkmhbKaI/Z2mlCjilFLIV4/6RutR4evOQB2l0EHQwyrMCi+cNi1dXoMbNJi7DLhvoA8HmoSxpgzN2q3UjZXfZ0DssVDTO7ekNi1iPOOjMLMv/YeWEOlgn/U1LUM/Qybr32Vke9b02f9gh4O9rlKiGK3cnKAdjDYhmsZ+w0zDGFHCxVltk5I4XHXH72EuFjYYg1+Qbp+cvFgyhSOQCP5prU5vFzWG5quj+AOgVKV3Wisjwb/z/434dzfrT2ZMm2sBWSK7YCMO62ye/12o5wgQVGwjanQ7CGaRvSE9jSOuSXC4W1MQ==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>");
					// Source and destination are the same array, so the verified bytes are
					// replaced in place before being decoded as UTF-8 JSON.
					SignedPayloadVerifier.ApplyMasks(aBytes, aBytes, aBytes.Length, true);

					// transform
					var jTailoring = new ConfigNode(JObject.Parse(Encoding.UTF8.GetString(aBytes)));
					foreach (var jLicense in jTailoring.ToJIEnumerable("Templates"))
					{
						var strLicenseID = jLicense.ToString("Scope.LicenseID", null);
						// A value such as "A, B" yields two entries, and after trimming each gets
						// its own LicenseTailoring over the same Settings object. A later template
						// with the same ID replaces an earlier one.
						var aLicenseID = !string.IsNullOrWhiteSpace(strLicenseID) ? strLicenseID.Split(',') : Array.Empty<string>();

						var jSettings = jLicense.ToJObject("Settings");
						if (!jSettings.IsEmpty)
						{
							foreach (var strID in aLicenseID)
							{
								_Templates[strID.Trim()] = new LicenseTailoring(jSettings.Root, strID.Trim());
							}
						}
					}

					// The dictionary is not cleared, so this also counts entries from earlier
					// calls. An exception anywhere above is caught and leaves the result false.
					bRet = _Templates.Any();
				}
				catch (Exception)
				{
				}
			}

			return bRet;
		}

		public ILicenseTailoring GetLicenseTailoring(string licenseID)
		{
			// The lookup is exact and case-sensitive against the trimmed IDs, and a null licenseID
			// makes TryGetValue throw.
			if (!_Templates.TryGetValue(licenseID, out var result))
			{
				return DefLicenseTailoring;
			}

			return result;
		}
	}
}
