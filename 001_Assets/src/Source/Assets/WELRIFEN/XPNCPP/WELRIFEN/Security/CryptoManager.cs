/*
 * AES wrapper using RijndaelManaged in CFB mode with zero padding, whose key and IV are built from
 * the first four bytes of the given arrays. Encrypt and Decrypt each return exactly as many bytes
 * as they were given, so callers exchange unpadded lengths.
 */
using System;
using System.Security.Cryptography;
using System.IO;

namespace WELRIFEN.Security
{
	// @cond InternalIgnorable
	internal class CryptoManager : IDisposable
	{
		/// <summary>
		/// Set only by the two-argument constructor; Encrypt, Decrypt and Dispose rely on it.
		/// </summary>
		private RijndaelManaged aes_;
		private byte[] aesKey_;
		private byte[] aesIV_;

		public CryptoManager()
		{
		}

		public CryptoManager(byte[] dummyKey, byte[] dummyIV)
		{
			// GenerateKeyAndIV for RijndaelManaged
			GenerateKeyAndIV(dummyKey, dummyIV);

			// initialize a RijndaelManger and set key
			aes_ = new RijndaelManaged();
			aes_.Mode = CipherMode.CFB;
			aes_.Padding = PaddingMode.Zeros;
			aes_.Key = aesKey_;
			aes_.IV = aesIV_;
		}

		public byte[] AESKey
		{
			get
			{
				return aesKey_;
			}
		}

		public byte[] AESIV
		{
			get
			{
				return aesIV_;
			}
		}

		public void Dispose()
		{
			aes_.Clear();
		}

		/// <summary>
		/// Each input needs at least four bytes. The result is a 32-byte key and a 16-byte IV, with
		/// the bytes after the first four taken from the filler constants.
		/// </summary>
		private void GenerateKeyAndIV(byte[] dummyKey, byte[] dummyIV)
		{
			const int byteFixed = 4;
			const int keyLen = 32;
			const int ivLen = 16;
			const byte filler = 0x11;
			const byte filler0 = 0x11;

			MemoryStream keyMemoryStream = new MemoryStream();
			for (int i = 0; i < byteFixed; ++i)
			{
				keyMemoryStream.WriteByte( dummyKey[i] );
			}
			for (int i = 0; i < keyLen - byteFixed; ++i)
			{
				keyMemoryStream.WriteByte( filler );
			}

			MemoryStream ivMemoryStream = new MemoryStream();
			for (int i = 0; i < byteFixed; ++i)
			{
				ivMemoryStream.WriteByte( dummyIV[i] );
			}
			for (int i = 0; i < ivLen - byteFixed; ++i)
			{
				ivMemoryStream.WriteByte( filler0 );
			}

			aesKey_ = keyMemoryStream.ToArray();
			aesIV_ = ivMemoryStream.ToArray();
		}

		public byte[] Encrypt(byte[] plainData)
		{
			int srcLen = plainData.Length;

			MemoryStream ms = new MemoryStream();
			CryptoStream cs = new CryptoStream(ms, aes_.CreateEncryptor(aes_.Key, aes_.IV), CryptoStreamMode.Write);
			cs.Write(plainData, 0, srcLen);
			// FlushFinalBlock pads the last block with zeros, so the stream may hold up to 15
			// bytes more than the input.
			cs.FlushFinalBlock();
			cs.Close();

			ms.Close();
			byte[] encryptedData = new byte[srcLen];
			// Only the first srcLen bytes are kept. In CFB mode each ciphertext byte depends only
			// on the plaintext up to that point, so the dropped tail is not needed to decrypt.
			// Example: 20 input bytes produce 32 encrypted bytes, trimmed back to 20.
			Array.Copy(ms.ToArray(), encryptedData, srcLen);

			return encryptedData;
		}

		public byte[] Decrypt(byte[] encryptedData)
		{
			byte[] inputData = encryptedData;
			int srcLen = encryptedData.Length;

			const int blockSize = 16;
			// Input is zero-extended to a whole number of 16-byte blocks; for example 20 bytes
			// give paddingSize 4 and newSize 32.
			int paddingSize = srcLen % blockSize;
			if (0 != paddingSize)
			{
				// encryptedData was not a 16 dividible format.
				// making a new instance
				int newSize = srcLen + blockSize - paddingSize;
				byte[] newData = new byte[newSize];
				Array.Copy(encryptedData, newData, encryptedData.Length);
				inputData = newData;
			}

			MemoryStream ms = new MemoryStream(inputData);
			CryptoStream cs = new CryptoStream(ms, aes_.CreateDecryptor(aes_.Key, aes_.IV), CryptoStreamMode.Read);

			byte[] decryptedData = new byte[srcLen];     // space for the padding was already allocated above.
			// Reads only the original length, discarding whatever the padding bytes decrypt to.
			cs.ReadExactly(decryptedData, 0, srcLen);
			cs.Close();

			ms.Close();

			return decryptedData;
		}
	}
	// @endcond
}
