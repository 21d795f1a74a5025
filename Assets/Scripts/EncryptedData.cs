// Objects are kept as encrypted XML in PlayerPrefs: XmlSerializer, then AES-256-CBC with PKCS7 padding,
// key = ASCII "JallaRa_HTO_RPG_SaveData_Key_v01" (hex 4a616c6c6152615f48544f5f5250475f53617665446174615f4b65795f763031),
// iv = ASCII "HTO_RPG_Save_IV!" (hex 48544f5f5250475f536176655f495621), stored as Base64 text.
// Encrypted settings in Resources (LoadText) use the same cipher: Resources/DLCSettings.txt holds the Base64 of the encrypted
// UTF-8 XML <DLCSettings><bundleInfoVersionURL>..</bundleInfoVersionURL><bundleInfoURL>..</bundleInfoURL></DLCSettings>
// (no "utf-16" declaration: DownloadAsset reads it as ASCII); made with
// openssl enc -aes-256-cbc -K <key hex> -iv <iv hex> -base64 -A -in DLCSettings.xml -out DLCSettings.txt
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using UnityEngine;

public class EncryptedData {
	const string cipherKey = "JallaRa_HTO_RPG_SaveData_Key_v01";
	const string cipherIV = "HTO_RPG_Save_IV!";

	/// <summary>
	/// Each call builds a fresh Aes with the same key and IV, so the same text always encrypts to
	/// the same Base64. The key must be 32 ASCII bytes and the IV 16; any other length throws when
	/// assigned.
	/// </summary>
	static Aes cipher() {
		Aes aes = Aes.Create();
		aes.Mode = CipherMode.CBC;
		aes.Padding = PaddingMode.PKCS7;
		aes.Key = Encoding.ASCII.GetBytes(cipherKey);
		aes.IV = Encoding.ASCII.GetBytes(cipherIV);
		return aes;
	}

	/// <summary>
	/// The CryptoStream must be disposed before ToArray, because disposing writes the final PKCS7
	/// block. Decrypting with a wrong key or bad padding throws here.
	/// </summary>
	static byte[] crypt(ICryptoTransform transform, byte[] data) {
		using (MemoryStream stream = new MemoryStream()) {
			using (CryptoStream crypto = new CryptoStream(stream, transform, CryptoStreamMode.Write)) {
				crypto.Write(data, 0, data.Length);
			}
			return stream.ToArray();
		}
	}

	static string encrypt(string text) {
		using (Aes aes = cipher())
		using (ICryptoTransform encryptor = aes.CreateEncryptor()) {
			return Convert.ToBase64String(crypt(encryptor, Encoding.UTF8.GetBytes(text)));
		}
	}

	static string decrypt(string base64) {
		using (Aes aes = cipher())
		using (ICryptoTransform decryptor = aes.CreateDecryptor()) {
			return Encoding.UTF8.GetString(crypt(decryptor, Convert.FromBase64String(base64.Trim())));
		}
	}

	public static void SaveObject<T>(string key, T obj) {
		SaveObject(key, obj, typeof(T));
	}

	public static void SaveObject(string key, object obj, Type type) {
		StringWriter writer = new StringWriter();
		new XmlSerializer(type).Serialize(writer, obj);
		PlayerPrefs.SetString(key, encrypt(writer.ToString()));
	}

	/// <summary>
	/// The class constraint lets the null for a missing key be cast to T.
	/// </summary>
	public static T LoadObject<T>(string key) where T : class {
		return (T)LoadObject(key, typeof(T));
	}

	/// <summary>
	/// A missing key returns null. A stored value that fails to decode, decrypt or parse throws.
	/// </summary>
	public static object LoadObject(string key, Type type) {
		if (!PlayerPrefs.HasKey(key)) {
			return null;
		}
		return new XmlSerializer(type).Deserialize(new StringReader(decrypt(PlayerPrefs.GetString(key))));
	}

	public static bool HasKey(string key) {
		return PlayerPrefs.HasKey(key);
	}

	public static void DeleteKey(string key) {
		PlayerPrefs.DeleteKey(key);
	}

	public static string LoadText(string name) {
		// Resources.Load gives null for a missing asset, so reading .text then throws.
		return decrypt(((TextAsset)Resources.Load(name, typeof(TextAsset))).text);
	}
}
