/*
 * An animation as timed frames plus a loop flag; clone copies each frame into a new list, so edits
 * to the copy leave the source untouched.
 */
using System.Collections.Generic;

public class SpriteAnimationDef
{
    public bool isLoop;
    public List<SpriteAnimationFrame> frames = new List<SpriteAnimationFrame>();

    public SpriteAnimationDef clone()
    {
        SpriteAnimationDef def = new SpriteAnimationDef();
        def.isLoop = isLoop;
        foreach (SpriteAnimationFrame f in frames)
        {
            def.frames.Add(new SpriteAnimationFrame() { time = f.time, color = f.color, spriteName = f.spriteName, spriteCollectionName = f.spriteCollectionName });
        }
        return def;
    }
}
