/*
 * Signs, verifies, encrypts and hashes byte arrays with RSA, AES and SHA-256. Each RSA call
 * imports its Base64 key into a fresh RSA object and disposes of it after that one operation.
 * EncryptCombine and DecryptCombine are a pair: the decrypt side reads back the layout the encrypt
 * side writes, so changing one means changing the other.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace WelmeTix
{
	/// <summary>
	/// Keys are Base64 strings: a private key is PKCS#1 RSAPrivateKey, a public key is SubjectPublicKeyInfo.
	/// </summary>
	public static class Crypter
	{
		public static byte[] Sign(byte[] data, string privateKey)
		{
			using (RSA rsa = PrivateRsa(privateKey))
				return rsa.SignData(data, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
		}

		/// <summary>
		/// The hash and padding must match those in Sign, or valid signatures fail to verify.
		/// </summary>
		public static bool VerifySign(byte[] data, byte[] signature, string publicKey)
		{
			using (RSA rsa = PublicRsa(publicKey))
				return rsa.VerifyData(data, signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
		}

		/// <summary>
		/// With OAEP-SHA1 the plaintext can be at most the key size minus 42 bytes (214 bytes for a
		/// 2048-bit key), which is why longer data goes through EncryptCombine.
		/// </summary>
		public static byte[] EncryptRSA(byte[] data, string publicKey)
		{
			using (RSA rsa = PublicRsa(publicKey))
				return rsa.Encrypt(data, RSAEncryptionPadding.OaepSHA1);
		}

		public static byte[] DecryptRSA(byte[] data, string privateKey)
		{
			using (RSA rsa = PrivateRsa(privateKey))
				return rsa.Decrypt(data, RSAEncryptionPadding.OaepSHA1);
		}

		/// <summary>
		/// Data of any length: a fresh AES key encrypts the data, RSA encrypts the key.
		/// Layout: [int32 key length][RSA-encrypted key][IV][AES ciphertext].
		/// </summary>
		public static byte[] EncryptCombine(byte[] data, string publicKey)
		{
			using (Aes aes = Aes.Create())
			using (var stream = new MemoryStream())
			using (var writer = new BinaryWriter(stream))
			{
				byte[] key = EncryptRSA(aes.Key, publicKey);
				// The length prefix lets DecryptCombine find where the encrypted key ends;
				// BinaryWriter writes it as 4 little-endian bytes.
				writer.Write(key.Length);
				writer.Write(key);
				writer.Write(aes.IV);
				// EncryptCbc pads with PKCS7 by default, so the ciphertext is rounded up to a
				// whole number of 16-byte blocks.
				writer.Write(aes.EncryptCbc(data, aes.IV));
				return stream.ToArray();
			}
		}

		public static byte[] DecryptCombine(byte[] data, string privateKey)
		{
			using (Aes aes = Aes.Create())
			using (var reader = new BinaryReader(new MemoryStream(data)))
			{
				aes.Key = DecryptRSA(reader.ReadBytes(reader.ReadInt32()), privateKey);
				// The AES block size is 128 bits, so this reads a 16-byte IV.
				byte[] iv = reader.ReadBytes(aes.BlockSize / 8);
				// Whatever follows the IV is taken as the ciphertext.
				byte[] cipher = reader.ReadBytes(data.Length - (int)reader.BaseStream.Position);
				return aes.DecryptCbc(cipher, iv);
			}
		}

		public static byte[] GetHash(byte[] data)
		{
			return SHA256.HashData(data);
		}

		/// <summary>
		/// Writes two lowercase hex digits per byte, for example {0x0A, 0xFF} gives "0aff".
		/// </summary>
		public static string ToHexString(this byte[] data)
		{
			var sb = new StringBuilder(data.Length * 2);
			foreach (byte b in data)
				sb.Append(b.ToString("x2"));
			return sb.ToString();
		}

		private static RSA PrivateRsa(string key)
		{
			RSA rsa = RSA.Create();
			rsa.ImportRSAPrivateKey(Convert.FromBase64String(key), out _);
			return rsa;
		}

		private static RSA PublicRsa(string key)
		{
			RSA rsa = RSA.Create();
			rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(key), out _);
			return rsa;
		}
	}
}
