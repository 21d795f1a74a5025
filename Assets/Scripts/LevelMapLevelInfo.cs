/*
 * Holds the direction index that LevelMap passes to LevelMapCharIcon when the icon rests on this
 * object.
 */
using UnityEngine;

public class LevelMapLevelInfo : MonoBehaviour
{
    public int nextDirection;
}
