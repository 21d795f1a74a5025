/*
 * Shows only the animation object chosen by a direction index, after deactivating all of them.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelMapCharIcon : MonoBehaviour
{
    public List<GameObject> animations;

    public void update(int direction)
    {
        foreach (GameObject go in animations)
        {
            go.active = false;
        }

        animations[direction].active = true;
    }
}
