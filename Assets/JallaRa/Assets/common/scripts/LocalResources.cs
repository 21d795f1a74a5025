/*
 * Looks up objects by name in a fixed order. It checks the inspector-filled resources list first,
 * then Resources.Load, then DownloadAsset, and logs an error when none of them returns anything.
 * Awake registers the instance and indexes the list by object name; if no instance exists,
 * sharedInstance creates a new GameObject that carries one.
 */
using UnityEngine;
using System.Collections.Generic;

public class LocalResources : MonoBehaviour {
	
	private static LocalResources _sharedInstance;
	public static LocalResources sharedInstance{
		get{
			if(_sharedInstance==null){
				GameObject o=new GameObject("Local Resources");
				_sharedInstance=o.AddComponent<LocalResources>();
			}
			return _sharedInstance;
		}
	}
	
	private Dictionary<string,Object> _resources=new Dictionary<string,Object>();
	public List<Object> resources;
	
	void Awake(){
		_sharedInstance=this;
		if(resources!=null){
			foreach(Object o in resources){
				// Dictionary.Add throws on a repeated key, so every listed object needs a distinct
				// name.
				_resources.Add(o.name,o);
			}
		}
	}
	
	void OnDestroy(){
		// Only clears the static reference when it still points at this instance.
		if(_sharedInstance==this)_sharedInstance=null;
	}
	
	public Object load(string name){
		Object o;
		if(_resources.ContainsKey(name)){
			o=_resources[name];
		}else{
			Object resourceLoad=UnityEngine.Resources.Load(name);
			if(resourceLoad!=null)o=resourceLoad;
			else o=DownloadAsset.sharedInstance.loadAsset(name);
		}
		if(o==null){
			Debug.LogError("Cannot load resource:"+name);
		}
		return o;
	}
}
