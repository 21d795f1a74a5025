using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// MonoBehaviour built from one record of a data file. It holds a property object of the type
/// getPropertyType gives, an owner, and the list of every component from the same file.
/// </summary>
public abstract class PropertyComponent : MonoBehaviour {
	protected object _property;
	protected internal object owner;
	[System.NonSerialized]
	public PropertyComponentLoader loader;
	protected internal List<PropertyComponent> components;
	protected internal int componentIndex;
	protected bool isQuitting = false;
	private bool isReleased = false;
	
	public abstract System.Type getPropertyType();
	
	public object getProperty() {
		return _property;
	}
	
	public virtual void init(object owner, object prop, List<PropertyComponent> components) {
		this.owner = owner;
		this._property = prop;
		this.components = components;
		int index = components.IndexOf(this);
		// componentIndex keeps its earlier value when this component is not in the list, as for a
		// copy.
		if (index >= 0) {
			componentIndex = index;
		}
	}
	
	// hook: called once every component of the file is initialized
	public virtual void onInit() {
	}
	
	// hook for the per-frame work of the subclasses
	protected virtual void Update() {
	}
	
	public PropertyComponent getComponentBy(PropertyComponentPointer pointer) {
		return pointer.findComponentBy(this);
	}
	
	public PropertyComponent clone() {
		PropertyComponent component = cloneWithoutOnInit();
		component.onInit();
		return component;
	}
	
	public PropertyComponent cloneWithoutOnInit() {
		GameObject obj = (GameObject)Instantiate(gameObject);
		// the children were made by this component's onInit; the copy makes its own
		List<GameObject> children = new List<GameObject>();
		// The children are gathered first because destroying them while iterating the transform
		// would change what is being iterated.
		foreach (Transform child in obj.transform) {
			children.Add(child.gameObject);
		}
		foreach (GameObject child in children) {
			DestroyImmediate(child);
		}
		// The copy shares the owner, the same property object and the same components list with
		// the original.
		PropertyComponent component = (PropertyComponent)obj.GetComponent(GetType());
		component.loader = loader;
		component.componentIndex = componentIndex;
		component.init(owner, _property, components);
		return component;
	}
	
	public virtual void release() {
		if (isReleased) {
			return;
		}
		// Set before Destroy so that OnDestroy does not call release again.
		isReleased = true;
		Destroy(gameObject);
	}
	
	protected void OnApplicationQuit() {
		// While the application quits, OnDestroy skips release.
		isQuitting = true;
	}
	
	protected void OnDestroy() {
		// nothing to free for a copy that was never initialized
		if (isQuitting || isReleased || components == null) {
			return;
		}
		// Marked first so the base release returns at once, since Destroy is already under way,
		// while overrides of release still run.
		isReleased = true;
		release();
	}
}
