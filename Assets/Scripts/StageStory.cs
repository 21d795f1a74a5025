/*
 * Holds the story dialog lists for one stage: lines for the stage start, lines per wave, and lines
 * for a win and for a loss. The base StageComponent stores the data in _property, and
 * getPropertyType tells it to use StageStoryProperty. The accessors read the fields of that
 * object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StageStory : StageComponent {

    public class WaveScript
    {
        public int waveIndex;
        public List<StageScript> stageScripts;
    }

    public class StageStoryProperty
    {
        public List<StageScript> stageBeginScripts;
        public List<WaveScript> waveScripts;
        public List<StageScript> stageWinScripts;
        public List<StageScript> stageLoseScripts;
    }

    /// <summary>
    /// Casts the base's stored _property, which is expected to be a StageStoryProperty because of
    /// getPropertyType.
    /// </summary>
    private StageStoryProperty property
    {
        get { return (StageStoryProperty)_property; }
    }

    public override Type getPropertyType()
    {
        return typeof(StageStoryProperty);
    }

    public List<StageScript> stageBeginScripts
    {
        get
        {
            return property.stageBeginScripts;
        }
    }

    /// <summary>
    /// Linear search that returns the lines of the first entry whose waveIndex equals index. It
    /// returns null when no entry matches, so callers must treat null as "no story for this wave".
    /// </summary>
    public List<StageScript> getWaveScripts( int index )
    {
        foreach (var waveScript in property.waveScripts)
        {
            if (waveScript.waveIndex == index)
            {
                return waveScript.stageScripts;
            }
        }
        return null;
    }
    public List<StageScript> stageWinScripts
    {
        get
        {
            return property.stageWinScripts;
        }
    }
    public List<StageScript> stageLoseScripts
    {
        get
        {
            return property.stageLoseScripts;
        }
    }

}
