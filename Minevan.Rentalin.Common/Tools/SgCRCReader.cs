using System;
using System.Collections;
using System.IO;
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.Zip;

namespace Minevan.Rentalin.Common.Tools
{
	/// <summary>
	/// CRC-32 checksums of files and of the entries of zip files, as 8 upper-case hex digits.
	/// </summary>
	public static class SgCRCReader
	{
		#region Public methods

		/// <summary>
		/// The CRC-32 of the content of a file.
		/// </summary>
		public static string GetCRC(string aFilePath)
		{
			Crc32 lCrc = new Crc32();
			byte[] lBuffer = new byte[8192];
			using (FileStream lStream = File.OpenRead(aFilePath))
			{
				int lRead;
				while ((lRead = lStream.Read(lBuffer, 0, lBuffer.Length)) > 0)
				{
					// Only the bytes read in this pass count; the last read is usually short.
					lCrc.Update(new ArraySegment<byte>(lBuffer, 0, lRead));
				}
			}
			return ToText(lCrc.Value);
		}

		/// <summary>
		/// The CRCs of the file entries of a zip: key = CRC text, value = entry name.
		/// </summary>
		public static Hashtable GetCRCsFromZIP(string aZipPath)
		{
			Hashtable lCRCs = new Hashtable();
			using (ZipFile lZipFile = new ZipFile(aZipPath))
			{
				foreach (ZipEntry lEntry in lZipFile)
				{
					// Directory entries are skipped.
					if (lEntry.IsFile)
					{
						// Keyed by CRC, so entries with the same content keep only the last name.
						lCRCs[ToText(lEntry.Crc)] = lEntry.Name;
					}
				}
			}
			return lCRCs;
		}

		#endregion

		#region Private methods

		private static string ToText(long aCrc)
		{
			// Only the low 32 bits, padded to 8 digits: 0x1A gives "0000001A".
			return (aCrc & 0xFFFFFFFFL).ToString("X8");
		}

		#endregion
	}
}
