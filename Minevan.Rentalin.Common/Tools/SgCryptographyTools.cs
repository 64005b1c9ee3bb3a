using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Minevan.Rentalin.Common.Tools
{
	/// <summary>
	/// Symmetric encryption shared by client and server (passwords, codes, licence file, registry values).
	/// Text is encrypted with AES (CBC, random IV) under a key derived from a fixed passphrase and
	/// authenticated with HMAC-SHA256; the result is Base64. Anything that was not produced by
	/// <see cref="EncryptText"/> with the same key makes <see cref="DecryptText"/> throw a CryptographicException.
	/// </summary>
	public static class SgCryptographyTools
	{
		#region Constants

		private const string mPassphrase = "Minevan.Rentalin||SgCryptographyTools||2006";
		private static readonly byte[] mSalt = Encoding.ASCII.GetBytes("Rentalin.Common.Tools");
		private const int mIVSize = 16;
		private const int mMacSize = 32;

		private static readonly byte[] mCipherKey;
		private static readonly byte[] mMacKey;

		#endregion

		#region Constructors

		static SgCryptographyTools()
		{
			// Passphrase, salt and 1000 iterations together fix the keys; changing any of them
			// makes every stored value undecryptable.
			using (Rfc2898DeriveBytes lDerive = new Rfc2898DeriveBytes(mPassphrase, mSalt, 1000))
			{
				// Order matters: the first 32 bytes are the cipher key, the next 32 the MAC key.
				mCipherKey = lDerive.GetBytes(32);
				mMacKey = lDerive.GetBytes(32);
			}
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Encrypts a text (null is taken as the empty text) and returns it as Base64.
		/// </summary>
		public static string EncryptText(string aText)
		{
			byte[] lPlain = Encoding.UTF8.GetBytes(aText == null ? "" : aText);
			using (Aes lAes = Aes.Create())
			{
				lAes.Key = mCipherKey;
				// A fresh IV per call makes the same text encrypt differently each time, so
				// compare decrypted texts, never ciphertexts.
				lAes.GenerateIV();
				byte[] lCipher;
				using (ICryptoTransform lEncryptor = lAes.CreateEncryptor())
				{
					lCipher = lEncryptor.TransformFinalBlock(lPlain, 0, lPlain.Length);
				}

				// Layout IV(16) | ciphertext | HMAC(32): a 5-byte text pads to one 16-byte block,
				// 64 bytes in all, 88 Base64 characters.
				byte[] lResult = new byte[mIVSize + lCipher.Length + mMacSize];
				Buffer.BlockCopy(lAes.IV, 0, lResult, 0, mIVSize);
				Buffer.BlockCopy(lCipher, 0, lResult, mIVSize, lCipher.Length);
				// The MAC covers the IV and the ciphertext.
				byte[] lMac = ComputeMac(lResult, mIVSize + lCipher.Length);
				Buffer.BlockCopy(lMac, 0, lResult, mIVSize + lCipher.Length, mMacSize);
				return Convert.ToBase64String(lResult);
			}
		}

		/// <summary>
		/// Decrypts a text made by EncryptText. Throws a CryptographicException for any other input.
		/// </summary>
		public static string DecryptText(string aText)
		{
			if (aText == null)
				throw new CryptographicException("Nothing to decrypt");

			byte[] lData;
			try
			{
				// Surrounding whitespace is ignored.
				lData = Convert.FromBase64String(aText.Trim());
			}
			catch (FormatException ex)
			{
				throw new CryptographicException("The text is not encrypted", ex);
			}

			int lCipherLength = lData.Length - mIVSize - mMacSize;
			// The ciphertext must be a positive multiple of 16 bytes; even an empty text pads to
			// one block.
			if (lCipherLength <= 0 || lCipherLength % mIVSize != 0)
				throw new CryptographicException("The text is not encrypted");

			// Checked before decrypting, so altered data never reaches the decryptor.
			byte[] lMac = ComputeMac(lData, mIVSize + lCipherLength);
			// Every byte is compared without stopping early, so the time taken does not depend on
			// where they differ.
			int lDiff = 0;
			for (int i = 0; i < mMacSize; i++)
				lDiff |= lMac[i] ^ lData[mIVSize + lCipherLength + i];
			if (lDiff != 0)
				throw new CryptographicException("The text was not encrypted with this key");

			using (Aes lAes = Aes.Create())
			{
				lAes.Key = mCipherKey;
				byte[] lIV = new byte[mIVSize];
				Buffer.BlockCopy(lData, 0, lIV, 0, mIVSize);
				lAes.IV = lIV;
				using (ICryptoTransform lDecryptor = lAes.CreateDecryptor())
				{
					byte[] lPlain = lDecryptor.TransformFinalBlock(lData, mIVSize, lCipherLength);
					return Encoding.UTF8.GetString(lPlain);
				}
			}
		}

		#endregion

		#region Private methods

		private static byte[] ComputeMac(byte[] aData, int aCount)
		{
			using (HMACSHA256 lHmac = new HMACSHA256(mMacKey))
			{
				return lHmac.ComputeHash(aData, 0, aCount);
			}
		}

		#endregion
	}
}
