/*
 * Encrypts bytes with AES under a key derived from the password by PBKDF2-SHA256, and returns
 * Base64 of a fresh random IV followed by the ciphertext. Decrypt splits off that IV and reverses
 * the steps.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

public static class EncryptionHelper
{
	private static readonly byte[] Salt = Encoding.UTF8.GetBytes("Sellerio.GameState");
	private const int Iterations = 10000;

	public static string Encrypt(byte[] data, string password)
	{
		using (Aes aes = Aes.Create())
		{
			aes.Key = DeriveKey(password);
			aes.GenerateIV();
			using (var stream = new MemoryStream())
			{
				// The IV goes ahead of the ciphertext because Decrypt reads the first block-size
				// bytes back as the IV.
				stream.Write(aes.IV, 0, aes.IV.Length);
				using (var crypto = new CryptoStream(stream, aes.CreateEncryptor(), CryptoStreamMode.Write))
				{
					crypto.Write(data, 0, data.Length);
				}
				return Convert.ToBase64String(stream.ToArray());
			}
		}
	}

	public static byte[] Decrypt(string base64, string password)
	{
		byte[] bytes = Convert.FromBase64String(base64);
		using (Aes aes = Aes.Create())
		{
			aes.Key = DeriveKey(password);
			// BlockSize is in bits, so AES's 128 gives a 16-byte IV.
			byte[] iv = new byte[aes.BlockSize / 8];
			Array.Copy(bytes, iv, iv.Length);
			aes.IV = iv;
			using (ICryptoTransform decryptor = aes.CreateDecryptor())
			{
				return decryptor.TransformFinalBlock(bytes, iv.Length, bytes.Length - iv.Length);
			}
		}
	}

	private static byte[] DeriveKey(string password)
	{
		return Rfc2898DeriveBytes.Pbkdf2(password, Salt, Iterations, HashAlgorithmName.SHA256, 32);
	}
}
