/*
 * Builds components from an XML data file in Resources. Each PropertyComponent record names a
 * component type, which gets its own new GameObject, and the record's first child element becomes
 * that component's property object. Every component first receives the loader, owner, property and
 * the shared list. Only then does onInit run, so onInit can reach any sibling in the list.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

public class PropertyComponentLoader {
	public string fileName;
	
	public PropertyComponentLoader(string fileName) {
		this.fileName = fileName;
	}
	
	public List<PropertyComponent> load() {
		return load(null);
	}
	
	public List<PropertyComponent> load(object owner) {
		return load(owner, false);
	}
	
	// asTemplates: the enemies and enemy animations of a file loaded through a pointer are only copied; they stay hidden and each copy runs its own onInit
	public List<PropertyComponent> load(object owner, bool asTemplates) {
		TextAsset asset = (TextAsset)Resources.Load(fileName, typeof(TextAsset));
		if (asset == null) {
			throw new Exception("PropertyComponentLoader: no data file " + fileName);
		}
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(asset.text);
		
		List<PropertyComponent> list = new List<PropertyComponent>();
		List<object> props = new List<object>();
		foreach (XmlElement record in doc.DocumentElement.SelectNodes("PropertyComponent")) {
			string typeName = record.GetAttribute("type");
			// Only the assembly holding PropertyComponent is searched, by the name as written.
			Type type = typeof(PropertyComponent).Assembly.GetType(typeName);
			if (type == null) {
				throw new Exception("PropertyComponentLoader: unknown type " + typeName + " in " + fileName);
			}
			PropertyComponent component = (PropertyComponent)new GameObject(typeName).AddComponent(type);
			Type propType = component.getPropertyType();
			XmlNode propNode = record.SelectSingleNode("*");
			// A record without a child element gets a default property built by the type's
			// parameterless constructor.
			props.Add(propNode == null ? Activator.CreateInstance(propType) : new XmlSerializer(propType).Deserialize(new XmlNodeReader(propNode)));
			list.Add(component);
		}
		
		for (int i = 0; i < list.Count; i++) {
			list[i].loader = this;
			list[i].init(owner, props[i], list);
		}
		foreach (PropertyComponent component in list) {
			if (asTemplates && (component is Enemy || component is EnemyAnimation)) {
				component.gameObject.SetActiveRecursively(false);
			} else {
				component.onInit();
			}
		}
		return list;
	}
}
