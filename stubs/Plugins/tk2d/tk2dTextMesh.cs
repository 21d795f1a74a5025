// Stand-in for 2D Toolkit (art not available): tk2dTextMesh; Commit() shows the text (what a player reads) through Driver.Print.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour {
	[SerializeField] string _text = "";
	[SerializeField] Color _color = Color.white;
	public int maxChars = 255; // real default 16 is set per object in the inspector; scenes here are built by code
	string shown = "";

	public string text { get { return _text; } set { _text = value ?? ""; } }
	public Color color { get { return _color; } set { _color = value; } }

	public void Commit() {
		string visible = _text.Length > maxChars ? _text.Substring(0, Mathf.Max(maxChars, 0)) : _text;
		if (visible == shown) return;
		shown = visible;
		Driver.Print("[text] " + gameObject.name + ": " + visible);
	}
}
