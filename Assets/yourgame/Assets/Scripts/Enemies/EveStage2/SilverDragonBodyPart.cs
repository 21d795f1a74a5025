/*
 * Manages one dragon segment's pool of StateSprite markers. reset hides every sprite and puts it
 * back in the hidden pool. Each choice takes a random hidden sprite, shows it and removes it from
 * the pool, so a sprite is used once per reset. The states set are 0 for a weak point, 2 for a
 * feedback point and 1 once a weak point is hit.
 */
using UnityEngine;
using System.Collections.Generic;

public class SilverDragonBodyPart : MonoBehaviour
{
    public List<StateSprite> weakPointSprites;
    protected List<StateSprite> hiddenPoints = new List<StateSprite>();
    
    // reset
    public void reset()
    {
        hiddenPoints.Clear();
        foreach (StateSprite sprite in weakPointSprites)
        {
            sprite.gameObject.active = false;       
            hiddenPoints.Add(sprite);
        }
    }
    
    protected StateSprite chooseASprite()
    {
        if (hiddenPoints.Count == 0)
        {
            // Thrown when more points are requested than the segment has sprites left since the
            // last reset.
            throw new System.Exception("Not enough weak point in SilverDragonBodyPart");
        }
        
        int index = UnityEngine.Random.Range(0, hiddenPoints.Count);
        StateSprite ret = hiddenPoints[index];
        hiddenPoints.Remove(ret);

        ret.gameObject.active = true;
        
        return ret;
    }
    
    public Transform chooseAWeakPoint()
    {
        StateSprite sprite = chooseASprite();
        sprite.setState(0);

        return sprite.transform;
    }
    
    public Transform chooseAFeedBackPoint()
    {
        StateSprite sprite = chooseASprite();
        sprite.setState(2);
        
        return sprite.transform;
    }
    
    public static void hitAt(Transform t)
    {
        t.GetComponent<StateSprite>().setState(1);
    }
}
