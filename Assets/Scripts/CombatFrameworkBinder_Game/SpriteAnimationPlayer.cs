/*
 * create attaches or reuses one player per sprite, restarts it from time 0 and applies the first
 * frame at once; Update then advances time and reapplies. Reaching the end, or an empty frame
 * list, calls stop. stop drops the definition and disables the player but keeps it attached for
 * reuse.
 */
using System.Collections.Generic;
using UnityEngine;

// Plays a SpriteAnimationDef on a sprite: colors blend between frames, sprites switch at each frame's time.
public class SpriteAnimationPlayer : MonoBehaviour
{
    protected tk2dSprite sprite;
    protected SpriteAnimationDef def;
    protected float time;
    protected int shownFrame;

    public static SpriteAnimationPlayer create(tk2dSprite sprite, SpriteAnimationDef def)
    {
        SpriteAnimationPlayer player = sprite.GetComponent<SpriteAnimationPlayer>();
        if (player == null)
        {
            player = sprite.gameObject.AddComponent<SpriteAnimationPlayer>();
        }
        player.sprite = sprite;
        player.def = def;
        player.time = 0f;
        // -1 matches no frame, so the first show always switches the sprite.
        player.shownFrame = -1;
        player.enabled = true;
        player.apply();
        return player;
    }

    public static void stop(tk2dSprite sprite)
    {
        SpriteAnimationPlayer player = sprite.GetComponent<SpriteAnimationPlayer>();
        if (player != null)
        {
            player.def = null;
            player.enabled = false;
        }
    }

    protected void Update()
    {
        if (def == null)
        {
            return;
        }
        time += Time.deltaTime;
        apply();
    }

    protected void apply()
    {
        List<SpriteAnimationFrame> frames = def.frames;
        if (frames.Count == 0)
        {
            stop(sprite);
            return;
        }
        float length = frames[frames.Count - 1].time;
        float t = time;
        if (t >= length)
        {
            // A looping animation of length 0 would get NaN from the modulo, so it also ends on
            // the last frame.
            if (!def.isLoop || length <= 0f)
            {
                show(frames.Count - 1, frames[frames.Count - 1].color);
                stop(sprite);
                return;
            }
            // For example, with length 2 and time 2.5, t becomes 0.5.
            t %= length;
        }
        int i = 0;
        // Finds the frame t falls in; with frames at 0, 1 and 2 and t 1.5, it stops at frame 1.
        while (i < frames.Count - 1 && frames[i + 1].time <= t)
        {
            i++;
        }
        Color color = frames[i].color;
        // Color blends toward the next frame by the elapsed fraction: t 1.5 between frames at 1
        // and 2 gives halfway.
        if (i < frames.Count - 1 && t > frames[i].time)
        {
            color = Color.Lerp(color, frames[i + 1].color, (t - frames[i].time) / (frames[i + 1].time - frames[i].time));
        }
        show(i, color);
    }

    protected void show(int index, Color color)
    {
        sprite.color = color;
        if (index == shownFrame)
        {
            return;
        }
        shownFrame = index;
        SpriteAnimationFrame frame = def.frames[index];
        if (frame.spriteName == null)
        {
            return;
        }
        if (frame.spriteCollectionName == null)
        {
            TK2DUtility.sharedInstance.changeSprite(sprite, frame.spriteName);
        }
        else
        {
            TK2DUtility.sharedInstance.changeSprite(sprite, frame.spriteCollectionName, frame.spriteName);
        }
    }
}
