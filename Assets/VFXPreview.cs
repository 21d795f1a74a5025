/*
 * Previews one hammer-hit effect. Start loads the prefab chosen by index, which must be 0 to 4,
 * and turns off continuous emission on its children's particle emitters. Each new left mouse press
 * moves the effect to the pointer's world position and makes every child emit once.
 */
using UnityEngine;

public class VFXPreview : MonoBehaviour
{
	public int index;
	protected Transform successVFXPrefab;

	// Use this for initialization
	void Start ()
	{
		string[] names = new string[]{"VFX_Weapon_Hammer_hit", "VFX_Weapon_Hammer_hit_1", "VFX_Weapon_Hammer_hit_2","VFX_Weapon_Hammer_hit_3","VFX_Weapon_Hammer_hit_4"};

		string name = names[index];
		GameObject obj = (GameObject)Instantiate(LocalResources.sharedInstance.load(name));
		successVFXPrefab = obj.transform;

		foreach (Transform child in successVFXPrefab)
		{
			if (child.particleEmitter != null)
			{
				child.particleEmitter.emit = false;
			}
		}
	}

	bool isPressing = false;
	// Update is called once per frame
	void Update ()
	{
		if (Input.GetMouseButton (0))
		{
			// Only the first frame of a press emits; releasing the button re-arms it.
			if(isPressing == false)
			{
				isPressing = true;
				emit(Utility.ScreenToWorldPoint(Input.mousePosition));
			}
		}
		else
		{
			isPressing = false;
		}
	}

	void emit(Vector3 pos)
	{
		successVFXPrefab.transform.position = pos;

		foreach (Transform child in successVFXPrefab)
		{
			if (child.particleEmitter != null)
			{
				child.particleEmitter.Emit();
			}
			child.SendMessage("Emit", SendMessageOptions.DontRequireReceiver);
		}

	}
}
