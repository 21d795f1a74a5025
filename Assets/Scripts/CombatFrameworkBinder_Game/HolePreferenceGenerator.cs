/*
 * Restricts spawning so that each chosen spawn appears only in holes whose position in
 * stage.points is in that spawn's allowed list. The nested set and property types hold typed lists
 * of these spawns and sets. On first request they copy them into the base class lists, so the base
 * generator's pool preparation and set stepping work unchanged. generateAnEnemy picks the spawn
 * first, using the base weighted choice, then filters the free holes for it. It returns null when
 * none fit, which makes the base update loop stop spawning for that tick.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// Enemy generator that only places each spawn in its preferred holes.
/// </summary>
public class HolePreferenceGenerator : SimpleEnemyGenerator
{
    public class HPESpawn : EnemySpawn
    {
        /// <summary>
        /// Positions in stage.points, not in the free-hole list; generateAnEnemy compares them
        /// through IndexOf.
        /// </summary>
        public List<int> validHoleIndexes;
    }

    public class HPESet : EnemySet
    {
        public List<HPESpawn> hpeSpawns;

        public override List<EnemySpawn> getSpawns()
        {
            // The base list is filled from hpeSpawns on the first call and reused afterwards; if
            // the base list is empty it is rebuilt on every call.
            if (spawns == null || spawns.Count == 0)
            {
                spawns = new List<EnemySpawn>();
                foreach (HPESpawn hpeSpawn in hpeSpawns)
                {
                    spawns.Add(hpeSpawn);
                }
            }

            return spawns;
        }
    }

    public class HolePreferenceGeneratorProperty : SimpleEnemyGeneratorProperty
    {
        public List<HPESet> hpeSets;

        public override List<EnemySet> getEnemySets()
        {
            // Same lazy copy as getSpawns, here from the typed sets into the base enemySets list
            // that prepareEnemyPool and reset read.
            if (enemySets == null || enemySets.Count == 0)
            {
                enemySets = new List<EnemySet>();
                foreach (HPESet hpeSet in hpeSets)
                {
                    enemySets.Add(hpeSet);
                }
            }

            return enemySets;
        }
    }

    private HolePreferenceGeneratorProperty property
    {
        get { return (HolePreferenceGeneratorProperty)_property; }
    }

    public override Type getPropertyType()
    {
        return typeof(HolePreferenceGeneratorProperty);
    }

    protected override Enemy generateAnEnemy()
    {
        List<Transform> freeHoles = stage.freeHoles;

        List<EnemySpawn> spawns = currentSet.getSpawns();

        HPESpawn selectedSpawn = (HPESpawn)chooseEnemySpawn(spawns);

        List<Transform> validFreeHoles = new List<Transform>();
        // Choose the spawns
        foreach (Transform freeHole in freeHoles)
        {
            // Maps the free hole back to its stage point index for the check; e.g. allowed {0, 2}
            // with free holes at points 1 and 2 keeps only the hole at point 2.
            if (selectedSpawn.validHoleIndexes.Contains(stage.points.IndexOf(freeHole)))
            {
                validFreeHoles.Add(freeHole);
            }
        }

        if (validFreeHoles.Count == 0)
        {
            return null;
        }

        // The returned value is a stage point index, not an index into validFreeHoles.
        int holeIndex = chooseHole(validFreeHoles);

        return generateEnemyToStage(selectedSpawn, holeIndex);
    } 
}
