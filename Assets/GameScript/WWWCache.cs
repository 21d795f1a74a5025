using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

// A downloaded string kept on disk per url and version; the download (www) only happens when that version is not kept yet.
public class WWWCache {
	public WWW www;
	public string url;
	protected string path;
	protected string cachedText;

	protected static string folder {
		get { return Path.Combine(Application.persistentDataPath, "WWWCache"); }
	}

	// The url's MD5 as upper-case hex, the kept file's name.
	protected static string urlHash(string url) {
		using (MD5 md5 = MD5.Create()) {
			return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(url))).Replace("-", "");
		}
	}

	public static WWWCache LoadStringFromCacheOrDownload(string url, int version) {
		WWWCache cache = new WWWCache();
		cache.url = url;
		// A new version gets its own file and skips old ones, which stay until CleanCache.
		cache.path = Path.Combine(folder, urlHash(url) + "_" + version + ".txt");
		if (File.Exists(cache.path)) {
			cache.cachedText = File.ReadAllText(cache.path);
		} else {
			cache.www = new WWW(url);
		}
		return cache;
	}

	/// <summary>
	/// Always null when the text came from disk.
	/// </summary>
	public string error {
		get { return www == null ? null : www.error; }
	}

	/// <summary>
	/// Null while downloading or after an error; the first read after a successful download writes
	/// the file.
	/// </summary>
	public string text {
		get {
			if (cachedText == null && www != null && www.isDone && string.IsNullOrEmpty(www.error)) {
				cachedText = www.text;
				Directory.CreateDirectory(folder);
				File.WriteAllText(path, cachedText);
			}
			return cachedText;
		}
	}

	public static void CleanCache() {
		if (Directory.Exists(folder)) {
			Directory.Delete(folder, true);
		}
	}
}
