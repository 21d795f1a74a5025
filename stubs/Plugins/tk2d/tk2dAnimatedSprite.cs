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
	public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
	public float fps = 30;
}

public class tk2dSpriteAnimation : MonoBehaviour {
	public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];
}

public class tk2dAnimatedSprite : tk2dSprite {
	public tk2dSpriteAnimation anim;
	public int clipId;
	tk2dSpriteAnimationClip currentClip;
	float clipTime;

	public void Play(int id) {
		if (anim == null || id < 0 || id >= anim.clips.Length) { currentClip = null; return; }
		clipId = id;
		currentClip = anim.clips[id];
		clipTime = 0;
		ShowFrame(0);
		if (currentClip.frames.Length == 0) currentClip = null;
	}

	void Update() {
		if (currentClip == null) return;
		clipTime += Time.deltaTime * currentClip.fps;
		int n = currentClip.frames.Length, f = (int)clipTime;
		// Every clip loops here, whereas 2D Toolkit clips follow a wrap mode that can also play
		// once or ping-pong.
		ShowFrame(f % n);
	}

	void ShowFrame(int i) {
		if (i < 0 || i >= currentClip.frames.Length) return;
		tk2dSpriteAnimationFrame frame = currentClip.frames[i];
		if (frame != null) SwitchCollectionAndSprite(frame.spriteCollection != null ? frame.spriteCollection : collection, frame.spriteId);
	}
}
