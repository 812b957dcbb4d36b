// Stand-in for AvoEx.AesEncryptor: really encrypts and decrypts strings with AES (random IV in front, Base64).
using System;
using System.Security.Cryptography;
using System.Text;

namespace AvoEx
{
	public static class AesEncryptor
	{
		private static readonly byte[] Key = SHA256.HashData(Encoding.UTF8.GetBytes("AvoEx.AesEncryptor"));

		public static string Encrypt(string plainText)
		{
			using (var aes = Aes.Create())
			{
				aes.Key = Key;
				aes.GenerateIV();
				byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), aes.IV);
				var data = new byte[aes.IV.Length + cipher.Length];
				aes.IV.CopyTo(data, 0);
				cipher.CopyTo(data, aes.IV.Length);
				return Convert.ToBase64String(data);
			}
		}

		public static string DecryptString(string encrypted)
		{
			byte[] data = Convert.FromBase64String(encrypted);
			using (var aes = Aes.Create())
			{
				aes.Key = Key;
				byte[] iv = new byte[16];
				Array.Copy(data, iv, iv.Length);
				return Encoding.UTF8.GetString(aes.DecryptCbc(new ReadOnlySpan<byte>(data, iv.Length, data.Length - iv.Length), iv));
			}
		}
	}
}
