/*
 * Plays clips on temporary AudioSources added to this object, which is attached to the main
 * camera. Each source is destroyed once its playing time has passed. Three parallel lists hold the
 * source, start time and length at the same index.
 */
using UnityEngine;
using System.Collections.Generic;

public class SFXManager : MonoBehaviour {
	protected List<float> startTime=new List<float>();
	protected List<float> lengths=new List<float>();
	protected List<AudioSource> sources=new List<AudioSource>();
	
	protected void Awake(){
		transform.parent=Camera.mainCamera.transform;
		transform.localPosition=Vector3.zero;
	}
	
	protected void Update(){
		// i only advances when an entry is kept, because RemoveAt shifts the later entries down.
		for(int i=0;i<sources.Count;){
			// realtimeSinceStartup keeps this timing independent of timeScale.
			if(Time.realtimeSinceStartup-startTime[i]>lengths[i]){
				AudioSource s=sources[i];
				sources.RemoveAt(i);
				startTime.RemoveAt(i);
				lengths.RemoveAt(i);
				Destroy(s);
			}else{
				i++;
			}
		}
	}
	
	public void playOneShotWithPitch(AudioClip audioClip,float pitch){
		if(audioClip==null)return;
		AudioSource source=gameObject.AddComponent<AudioSource>();
		source.pitch=pitch;
		source.clip=audioClip;
		sources.Add(source);
		// Playing time shrinks as pitch rises: a 2-second clip at pitch 2 lasts 1 second.
		lengths.Add(audioClip.length/pitch);
		startTime.Add(Time.realtimeSinceStartup);
		source.Play();
	}
}
