/*
 * Static audio and small screen helpers. The music and sound-effect switches are read once from
 * GlobalStatus on first use, or set directly through the setters, which also mark them loaded.
 * Clips are loaded through LocalResources and cached by name. Three AudioSources on one persistent
 * GameObject are created lazily: one for music, one for plain one-shots and one whose pitch
 * changes. playMusic always records the requested track, so turning music back on resumes it.
 */
using System.Collections.Generic;
using UnityEngine;

public static class Utility {
	static bool flagsLoaded;
	static bool musicEnabled;
	static bool sfxEnabled;
	static string musicName;
	static bool musicLoop;
	static string playingName;
	static AudioSource musicSource;
	static AudioSource sfxSource;
	static AudioSource pitchedSource;
	static Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

	// the flags are kept by GlobalStatus; reading it the first time hands them over through setMusicEnabled/setSFXEnabled
	static void loadFlags() {
		if (flagsLoaded) return;
		GlobalStatus status = GlobalStatus.sharedInstance;
		// If that read already set the flags through the setters, those values are kept.
		if (!flagsLoaded) {
			flagsLoaded = true;
			musicEnabled = status.isMusicEnabled;
			sfxEnabled = status.isSFXEnabled;
		}
	}

	public static bool isMusicEnabled { get { loadFlags(); return musicEnabled; } }
	public static bool isSFXEnabled { get { loadFlags(); return sfxEnabled; } }

	public static void setMusicEnabled(bool isEnabled) {
		flagsLoaded = true;
		// An unchanged setting returns early so a playing track is not restarted.
		if (musicEnabled == isEnabled) return;
		musicEnabled = isEnabled;
		if (!isEnabled) {
			playingName = null;
			if (musicSource != null) musicSource.Stop();
		} else if (musicName != null) {
			playMusic(musicName, musicLoop);
		}
	}

	public static void setSFXEnabled(bool isEnabled) {
		flagsLoaded = true;
		sfxEnabled = isEnabled;
	}

	static void createSources() {
		if (musicSource != null) return;
		GameObject go = new GameObject("Utility Audio");
		Object.DontDestroyOnLoad(go);
		musicSource = go.AddComponent<AudioSource>();
		sfxSource = go.AddComponent<AudioSource>();
		pitchedSource = go.AddComponent<AudioSource>();
	}

	public static AudioClip loadSFX(string name) {
		AudioClip clip;
		if (!clips.TryGetValue(name, out clip)) {
			clip = LocalResources.sharedInstance.load(name) as AudioClip;
			// Null results are cached too, so a missing clip is not looked up again.
			clips[name] = clip;
		}
		return clip;
	}

	public static void playMusic(string name, bool loop) {
		loadFlags();
		musicName = name;
		musicLoop = loop;
		// A looping track that is already playing is left running; a non-looping one always
		// restarts, since playingName is cleared for it.
		if (!musicEnabled || (loop && playingName == name)) return;
		AudioClip clip = loadSFX(name);
		if (clip == null) return;
		createSources();
		musicSource.clip = clip;
		musicSource.loop = loop;
		musicSource.Play();
		playingName = loop ? name : null;
	}

	public static void stopMusic() {
		musicName = null;
		playingName = null;
		if (musicSource != null) musicSource.Stop();
	}

	public static void playOneShot(string name) {
		if (isSFXEnabled) playOneShot(loadSFX(name));
	}

	public static void playOneShot(AudioClip clip) {
		if (clip == null || !isSFXEnabled) return;
		createSources();
		sfxSource.PlayOneShot(clip);
	}

	public static void playOneShotWithPitch(string name, float pitch) {
		if (isSFXEnabled) playOneShotWithPitch(loadSFX(name), pitch);
	}

	public static void playOneShotWithPitch(AudioClip clip, float pitch) {
		if (clip == null || !isSFXEnabled) return;
		createSources();
		pitchedSource.pitch = pitch;
		pitchedSource.PlayOneShot(clip);
	}

	public static Vector3 ScreenToWorldPoint(Vector2 screenPos) {
		// A z of 0 places the point at the camera's own depth before z is reset.
		Vector3 p = Camera.main.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 0f));
		p.z = 0f;
		return p;
	}

	public static string displayTime(int seconds) {
		// For example, 125 seconds gives 2:05.
		return string.Format("{0}:{1:00}", seconds / 60, seconds % 60);
	}

	public static void removeAllChild(Transform parent) {
		foreach (Transform child in parent) {
			Object.Destroy(child.gameObject);
		}
	}
}
