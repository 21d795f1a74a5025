using UnityEngine;
using System.Collections.Generic;

/**
 * StandardAttackWarning is warning to shown under attack mode. The sprite is fixed,
 * but the color is a continuous animation.
 */
public class StandardAttackWarning : MonoBehaviour
{
    public tk2dSprite[] sprites;

    void Start()
    {
        // Red at 0 s, yellow at 0.1 s, held yellow until 0.2 s, then it loops every 0.2 s.
        float fps = 10;
        foreach (tk2dSprite sprite in sprites)
        { 
            SpriteAnimationPlayer.create(sprite,
                                         new SpriteAnimationDef()
            {
                isLoop = true,
                frames = new List<SpriteAnimationFrame>()
                {
                    new SpriteAnimationFrame(){ time = 0f/fps, color=new Color(1,0,0,1) },
                    new SpriteAnimationFrame(){ time = 1f/fps, color=new Color(1,1,0,1) },
                    new SpriteAnimationFrame(){ time = 2f/fps, color=new Color(1,1,0,1) },
                }
            });
        }


        // Only this component is removed; the players already added to the sprites keep running.
        Destroy(this);
    }
}
