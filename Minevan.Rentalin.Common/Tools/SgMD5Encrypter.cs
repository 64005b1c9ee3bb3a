using System;
using System.Security.Cryptography;
using System.Text;

namespace Minevan.Rentalin.Common.Tools
{
	/// <summary>
	/// MD5 digests of texts (user passwords, cube codes and zip passwords).
	/// </summary>
	public static class SgMD5Encrypter
	{
		/// <summary>
		/// The MD5 digest of the UTF-8 bytes of aText as 32 lower-case hex digits (as PostgreSQL's md5()).
		/// </summary>
		public static string Encode(string aText)
		{
			using (MD5 lMD5 = MD5.Create())
			{
				// Null is hashed as the empty text.
				byte[] lHash = lMD5.ComputeHash(Encoding.UTF8.GetBytes(aText == null ? "" : aText));
				StringBuilder lResult = new StringBuilder(lHash.Length * 2);
				foreach (byte lByte in lHash)
				{
					// Lower case with leading zeros, so digests compare as text with stored ones.
					lResult.Append(lByte.ToString("x2"));
				}
				return lResult.ToString();
			}
		}
	}
}
