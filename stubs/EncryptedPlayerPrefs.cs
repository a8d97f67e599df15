// Stand-in for the EncryptedPlayerPrefs script: PlayerPrefs entries sealed with AES-GCM under a key derived from keys.
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class EncryptedPlayerPrefs {
	public static string[] keys;

	static byte[] Hash(string s) {
		return SHA256.HashData(Encoding.UTF8.GetBytes(s));
	}

	static string Name(string key) {
		return Convert.ToHexString(Hash(string.Join("", keys) + key));
	}

	static string Read(string key) {
		string name = Name(key);
		if (!PlayerPrefs.HasKey(name))
			return null;
		try {
			byte[] data = Convert.FromBase64String(PlayerPrefs.GetString(name));
			byte[] plain = new byte[data.Length - 28];
			using (AesGcm aes = new AesGcm(Hash(string.Join("", keys)), 16))
				aes.Decrypt(data.AsSpan(0, 12), data.AsSpan(28), data.AsSpan(12, 16), plain, Encoding.UTF8.GetBytes(name));
			return Encoding.UTF8.GetString(plain);
		} catch (Exception) {
			return null;
		}
	}

	static void Write(string key, string value) {
		string name = Name(key);
		byte[] plain = Encoding.UTF8.GetBytes(value);
		byte[] data = new byte[28 + plain.Length];
		RandomNumberGenerator.Fill(data.AsSpan(0, 12));
		using (AesGcm aes = new AesGcm(Hash(string.Join("", keys)), 16))
			aes.Encrypt(data.AsSpan(0, 12), plain, data.AsSpan(28), data.AsSpan(12, 16), Encoding.UTF8.GetBytes(name));
		PlayerPrefs.SetString(name, Convert.ToBase64String(data));
	}

	public static bool HasKey(string key) {
		return Read(key) != null;
	}

	public static void SetInt(string key, int value) {
		Write(key, value.ToString(CultureInfo.InvariantCulture));
	}

	public static int GetInt(string key, int defaultValue = 0) {
		return int.TryParse(Read(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : defaultValue;
	}

	public static void SetString(string key, string value) {
		Write(key, value);
	}

	public static string GetString(string key, string defaultValue = "") {
		return Read(key) ?? defaultValue;
	}
}
