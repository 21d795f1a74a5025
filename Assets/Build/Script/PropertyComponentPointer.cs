/*
 * Finds a component in one of two places. If str names another data file, that file is loaded once
 * as templates and kept in a static cache; otherwise the asking component's own list is indexed,
 * either absolutely or relatively.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

public class PropertyComponentPointer {
	private static Dictionary<string, List<PropertyComponent>> fileCache = new Dictionary<string, List<PropertyComponent>>();
	
	[XmlAttribute]
	public string str;
	[XmlAttribute]
	public string pointerType;
	[XmlAttribute]
	public int index;
	
	public static void clearFileCache() {
		fileCache.Clear();
	}
	
	public PropertyComponent findComponentBy(PropertyComponent from) {
		if (!string.IsNullOrEmpty(str)) {
			List<PropertyComponent> list;
			if (!fileCache.TryGetValue(str, out list) || list.Exists(c => c == null)) {
				list = new PropertyComponentLoader(str).load(from.owner, true);
				fileCache[str] = list;
			}
			return list[index];
		}
		// Relative index -1 from componentIndex 3 picks position 2.
		return from.components[pointerType == "relative" ? from.componentIndex + index : index];
	}
}
