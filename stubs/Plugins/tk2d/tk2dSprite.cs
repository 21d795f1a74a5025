// Stand-in for 2D Toolkit (art not available): tk2dBaseSprite, tk2dSprite; keep collection, sprite id, color and scale; nothing is drawn.
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour {
	public tk2dSpriteCollectionData collection;
	[SerializeField] protected Color _color = Color.white;
	[SerializeField] protected Vector3 _scale = Vector3.one;
	[SerializeField] protected int _spriteId;

	public Color color { get { return _color; } set { _color = value; } }
	public Vector3 scale { get { return _scale; } set { _scale = value; } }
	public int spriteId { get { return _spriteId; } set { _spriteId = value; Build(); } }

	public tk2dSpriteDefinition CurrentSprite {
		get { return collection != null && _spriteId >= 0 && _spriteId < collection.Count ? collection.spriteDefinitions[_spriteId] : null; }
	}

	public int GetSpriteIdByName(string name) {
		if (collection == null) collection = (tk2dSpriteCollectionData)Resources.Load("BlankSpriteCollection", typeof(tk2dSpriteCollectionData)); // blank art: a sprite set up without a collection gets the shared blank one
		return collection.GetSpriteIdByName(name);
	}

	public void SwitchCollectionAndSprite(tk2dSpriteCollectionData newCollection, int newSpriteId) {
		collection = newCollection;
		spriteId = newSpriteId;
	}

	public void Build() {
		if (collection != null && collection.Count > 0) _spriteId = Mathf.Clamp(_spriteId, 0, collection.Count - 1);
	}
}

public class tk2dSprite : tk2dBaseSprite {
}
