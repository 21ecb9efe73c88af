// Stand-in for the CryptoPlayerPrefs library: PlayerPrefs with encrypted keys and values.
// Keys and values are kept in UnityEngine.PlayerPrefs as Base64 text. With Rijndael on they are AES
// encrypted with a key made from the salt (keys with a fixed IV so a key always maps to the same stored
// key; values with a fresh IV put in front); with XOR on the bytes are first XORed with the salt's bytes.
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using ZKWCryptoPlayerPrefs;

public static class CryptoPlayerPrefs {
	private static PrefsCipher _cipher = new PrefsCipher(0, true, false);

	public static void setSalt(int salt) {
		_cipher = new PrefsCipher(salt, _cipher.Rijndael, _cipher.Xor);
	}

	public static void useRijndael(bool use) {
		_cipher = new PrefsCipher(_cipher.Salt, use, _cipher.Xor);
	}

	public static void useXor(bool use) {
		_cipher = new PrefsCipher(_cipher.Salt, _cipher.Rijndael, use);
	}

	public static bool HasKey(string key) {
		return PlayerPrefs.HasKey(_cipher.EncryptKey(key));
	}

	public static int GetInt(string key) {
		int value;
		return int.TryParse(Read(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
	}

	public static void SetInt(string key, int value) {
		Write(key, value.ToString(CultureInfo.InvariantCulture));
	}

	public static long GetLong(string key) {
		long value;
		return long.TryParse(Read(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0L;
	}

	public static void SetLong(string key, long value) {
		Write(key, value.ToString(CultureInfo.InvariantCulture));
	}

	public static string GetString(string key) {
		return Read(key) ?? "";
	}

	public static void SetString(string key, string value) {
		Write(key, value ?? "");
	}

	public static void Save() {
		PlayerPrefs.Save();
	}

	// null when the key is missing or its value cannot be read with the current salt and settings
	private static string Read(string key) {
		string storedKey = _cipher.EncryptKey(key);
		if (!PlayerPrefs.HasKey(storedKey)) {
			return null;
		}
		return _cipher.DecryptValue(PlayerPrefs.GetString(storedKey));
	}

	private static void Write(string key, string value) {
		PlayerPrefs.SetString(_cipher.EncryptKey(key), _cipher.EncryptValue(value));
	}

	internal static void Reset() {
		_cipher = new PrefsCipher(0, true, false);
	}
}

namespace ZKWCryptoPlayerPrefs {
	/// <summary>The cipher of CryptoPlayerPrefs: text in, Base64 text out, and back.</summary>
	public class PrefsCipher {
		public readonly int Salt;
		public readonly bool Rijndael;
		public readonly bool Xor;
		private readonly byte[] _key;
		private readonly byte[] _keyIV;
		private readonly byte[] _saltBytes;

		public PrefsCipher(int salt, bool rijndael, bool xor) {
			Salt = salt;
			Rijndael = rijndael;
			Xor = xor;
			string saltText = salt.ToString(CultureInfo.InvariantCulture);
			_key = SHA256.HashData(Encoding.UTF8.GetBytes(saltText));
			_keyIV = new byte[16];
			Array.Copy(SHA256.HashData(Encoding.UTF8.GetBytes("iv:" + saltText)), _keyIV, 16);
			_saltBytes = BitConverter.GetBytes(salt);
		}

		/// <summary>The same key always gives the same text, so stored keys can be looked up.</summary>
		public string EncryptKey(string key) {
			return Encrypt(key, _keyIV, false);
		}

		public string EncryptValue(string value) {
			return Encrypt(value, RandomNumberGenerator.GetBytes(16), true);
		}

		/// <summary>null when the text is not something this cipher wrote.</summary>
		public string DecryptValue(string text) {
			try {
				byte[] data = Convert.FromBase64String(text);
				if (Rijndael) {
					if (data.Length < 32) {
						return null;
					}
					byte[] iv = new byte[16];
					Array.Copy(data, iv, 16);
					byte[] body = new byte[data.Length - 16];
					Array.Copy(data, 16, body, 0, body.Length);
					using (Aes aes = Aes.Create()) {
						aes.Key = _key;
						data = aes.DecryptCbc(body, iv);
					}
				}
				if (Xor) {
					XorSalt(data);
				}
				return new UTF8Encoding(false, true).GetString(data);
			} catch (FormatException) {
				return null;
			} catch (ArgumentException) {
				return null;
			} catch (CryptographicException) {
				return null;
			}
		}

		// the value's IV goes in front of it; the key's IV is fixed and left out
		private string Encrypt(string text, byte[] iv, bool withIV) {
			byte[] data = Encoding.UTF8.GetBytes(text);
			if (Xor) {
				XorSalt(data);
			}
			if (Rijndael) {
				byte[] body;
				using (Aes aes = Aes.Create()) {
					aes.Key = _key;
					body = aes.EncryptCbc(data, iv);
				}
				if (withIV) {
					data = new byte[16 + body.Length];
					Array.Copy(iv, data, 16);
					Array.Copy(body, 0, data, 16, body.Length);
				} else {
					data = body;
				}
			}
			return Convert.ToBase64String(data);
		}

		private void XorSalt(byte[] data) {
			for (int i = 0; i < data.Length; i++) {
				data[i] ^= _saltBytes[i % _saltBytes.Length];
			}
		}
	}
}
