// Stand-in for 2D Toolkit (art not available): tk2dAnimatedSprite and its animation library (tk2dSpriteAnimation, clips, frames); clips play over time, frames switch the sprite id.
using System;
using UnityEngine;

[Serializable]
public class tk2dSpriteAnimationFrame {
	public tk2dSpriteCollectionData spriteCollection;
	public int spriteId;
}

[Serializable]
public class tk2dSpriteAnimationClip {
	public enum WrapMode { Loop, LoopSection, Once, PingPong, Single }
	public string name = "Default";
	public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
	public float fps = 30;
	public int loopStart;
	public WrapMode wrapMode = WrapMode.Loop;
}

public class tk2dSpriteAnimation : MonoBehaviour {
	public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];

	public int GetClipIdByName(string name) {
		for (int i = 0; i < clips.Length; i++) if (clips[i].name == name) return i;
		return -1;
	}
}

public class tk2dAnimatedSprite : tk2dSprite {
	public tk2dSpriteAnimation anim;
	public int clipId;
	public bool playAutomatically;
	public delegate void AnimationCompleteDelegate(tk2dAnimatedSprite sprite, int clipId);
	public AnimationCompleteDelegate animationCompleteDelegate;
	tk2dSpriteAnimationClip currentClip;
	float clipTime;

	public bool isPlaying { get { return currentClip != null; } }
	public bool IsPlaying(string name) { return currentClip != null && currentClip.name == name; }

	void Start() {
		if (playAutomatically) Play(clipId);
	}

	public void Play() { Play(clipId); }
	public void Play(string name) { Play(anim == null ? -1 : anim.GetClipIdByName(name)); }

	public void Play(int id) {
		if (anim == null || id < 0 || id >= anim.clips.Length) { currentClip = null; return; }
		clipId = id;
		currentClip = anim.clips[id];
		clipTime = 0;
		ShowFrame(0);
		if (currentClip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Single || currentClip.frames.Length == 0) currentClip = null;
	}

	public void Stop() { currentClip = null; }

	void Update() {
		if (currentClip == null) return;
		clipTime += Time.deltaTime * currentClip.fps;
		int n = currentClip.frames.Length, f = (int)clipTime;
		switch (currentClip.wrapMode) {
		case tk2dSpriteAnimationClip.WrapMode.Loop:
			ShowFrame(f % n); break;
		case tk2dSpriteAnimationClip.WrapMode.LoopSection:
			int ls = Mathf.Clamp(currentClip.loopStart, 0, n - 1);
			ShowFrame(f < ls ? f : ls + (f - ls) % (n - ls)); break;
		case tk2dSpriteAnimationClip.WrapMode.PingPong:
			int p = n > 1 ? f % (2 * n - 2) : 0;
			ShowFrame(p < n ? p : 2 * n - 2 - p); break;
		default:
			if (f >= n) { ShowFrame(n - 1); Finish(); } else ShowFrame(f);
			break;
		}
	}

	void ShowFrame(int i) {
		if (i < 0 || i >= currentClip.frames.Length) return;
		tk2dSpriteAnimationFrame frame = currentClip.frames[i];
		if (frame != null) SwitchCollectionAndSprite(frame.spriteCollection != null ? frame.spriteCollection : collection, frame.spriteId);
	}

	void Finish() {
		currentClip = null;
		if (animationCompleteDelegate != null) animationCompleteDelegate(this, clipId);
	}
}
