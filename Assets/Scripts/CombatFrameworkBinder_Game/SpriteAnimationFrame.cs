using UnityEngine;

/// <summary>
/// A definition's frames must be in ascending time order; the player scans them in list order.
/// </summary>
public class SpriteAnimationFrame
{
    public float time;                      // from the start of the animation; the last frame's time is the animation length
    public Color color = Color.white;       // blended towards the next frame's color
    public string spriteName;               // null keeps the sprite
    public string spriteCollectionName;     // null keeps the sprite's collection
}
