using System;
using System.IO;
using System.Net;
using System.Threading;
using UnityEngine;
using Xunit;

// J1: boot against the content server stand-in (stubs/dlc served on 127.0.0.1:8765, as DLCSettings names it).
public class BootTests
{
	// serves the repo's stubs/dlc on the port DLCSettings names while the action runs (the version file's text replaced when given)
	static void WithServer(Action a, string version = null)
	{
		// Climbs from the test output folder to the one holding Game.csproj; if no parent has it,
		// GetDirectoryName ends in null and the loop throws.
		string dir = AppContext.BaseDirectory;
		while (!File.Exists(Path.Combine(dir, "Game.csproj"))) dir = Path.GetDirectoryName(dir);
		dir = Path.Combine(dir, "stubs", "dlc");
		var http = new HttpListener();
		http.Prefixes.Add("http://127.0.0.1:8765/");
		http.Start();
		new Thread(() => {
			try {
				while (true) {
					var c = http.GetContext();
					// The request path maps straight onto a file under stubs/dlc, so a missing
					// file answers 404 with an empty body.
					string f = Path.Combine(dir, c.Request.Url.AbsolutePath.TrimStart('/'));
					// With a version given, any path ending in version.txt gets that text instead
					// of the file, which lets a test serve a broken version.
					if (version != null && f.EndsWith("version.txt")) { byte[] b = System.Text.Encoding.UTF8.GetBytes(version); c.Response.OutputStream.Write(b, 0, b.Length); }
					else if (File.Exists(f)) { byte[] b = File.ReadAllBytes(f); c.Response.OutputStream.Write(b, 0, b.Length); }
					else c.Response.StatusCode = 404;
					c.Response.Close();
				}
			} catch (Exception) {}
		}) { IsBackground = true }.Start();
		// The listener is closed even when an assertion fails, so the port is free for the next
		// test.
		try { a(); } finally { http.Close(); }
	}

	static void NoCrash() { Assert.DoesNotContain(Play.lines, l => l.Contains("Exception")); }

	[Fact]
	public void ContentUpdateAsksDownloadsAndCachesThenTheTitleOpens()
	{
		string data = null;
		WithServer(() => {
			data = Play.Start("StartScene");
			Play.Do("wait 1");
			Play.Expect("[text] message: Download 2 file(s) with 0 MB");
			Assert.Equal("StartScene", Play.Scene);
			Transform bar = GameObject.Find("loading bar").transform;
			var seen = new System.Collections.Generic.List<float>();
			Play.Do("tap dialog yes button");
			// Samples the bar's x scale every frame, for at most 90 frames, until the scene
			// changes. With two files, 0.5 is expected once the first is done.
			for (int i = 0; i < 90 && Play.Scene == "StartScene"; i++) { seen.Add(bar.localScale.x); Driver.Frame(); }
			Assert.Contains(0.5f, seen);
			Play.Do("wait 2");
			Assert.Equal("SaveLoadScene", Play.Scene);

			// The same data folder is reused, so the saved version and cached bundles must skip
			// the prompt.
			Play.Start("StartScene", false, data);
			Play.Do("wait 1");
			Assert.False(Play.Saw("Content Update"));
			Assert.Equal("SaveLoadScene", Play.Scene);
		});
		// This runs after the server is closed, so the clip can only come from the cache.
		var clip = LocalResources.sharedInstance.load("victory");
		Assert.True(clip is AudioClip && clip.name == "victory");
		NoCrash();
	}

	[Fact]
	public void ServerDownShowsAnErrorDialogAndStays()
	{
		Play.Start("StartScene");
		Play.Do("wait 1");
		Play.Expect("[text] message: Network required to check for update.");
		Play.Do("tap dialog yes button; wait 1");
		Assert.Equal("StartScene", Play.Scene);

		// an error page for the version, with no version saved yet: the same dialog
		WithServer(() => { Play.Start("StartScene"); Play.Do("wait 1"); }, "<html>Service Unavailable</html>");
		Play.Expect("[text] message: Network required to check for update.");

		// down after the prompt: the bundle downloads fail (DownloadAsset.handleError, no onTryAgain set)
		WithServer(() => { Play.Start("StartScene"); Play.Do("wait 1"); });
		Play.Do("tap dialog yes button; wait 2");
		Play.Expect("[text] message: Fail to update.");
		Assert.Equal("StartScene", Play.Scene);
		NoCrash();
	}

	// offline (and likewise with the server down) the version saved by the last update is used with the cached bundles
	[Fact]
	public void OfflineTheLastSavedVersionIsUsed()
	{
		string data = null;
		WithServer(() => {
			data = Play.Start("StartScene");
			Play.Do("wait 1; tap dialog yes button; wait 2");
		});
		// Reset in finally so later tests are not left offline.
		Driver.internetReachable = false;
		try {
			Play.Start("StartScene", false, data);
			Play.Do("wait 1");
		} finally {
			Driver.internetReachable = true;
		}
		Play.Expect("no connection");
		Play.Expect("loadBundleInfoWithVersion:1");
		Assert.Equal("SaveLoadScene", Play.Scene);
		Assert.NotNull(LocalResources.sharedInstance.load("bgm"));
		NoCrash();
	}
}
