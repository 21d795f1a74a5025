/*
 * Makes a fire projectile, created from the XangorFire prefab in Resources and given a
 * definition's sprite. It flies with iTween from a start point to a target, growing from a tiny
 * scale and spinning. On arrival it raises the static onAttack event, shows its attack sprite and
 * dismisses itself. die shows the die sprite before dismissing, and dismiss raises onDismiss and
 * destroys the object.
 */
using UnityEngine;
using System.Collections;

public class XangorFireEventPoint : EventPoint{
	public XangorFire fire;
	
	public XangorFireEventPoint(object owner, Transform transform, float priority, XangorFire fire): base(owner, transform, priority){
		this.fire = fire;
		// Back-link so handlers of the fire's dismissal can find its event point.
		fire.eventPoint = this;
	}
}

public class XDFireDef{
	public string spriteName;
	public string attackSpriteName;
	public string dieSpriteName;
	
	public GameAttribute attribute;
}

public class XangorFire : MonoBehaviour {
	public delegate void OnAttack(XangorFire sender);
	public static OnAttack onAttack;
	
	public delegate void OnDie(XangorFire sender);
	public static OnDie onDismiss;
	
	public tk2dSprite sprite;
	
	public XangorFireEventPoint eventPoint;
	public XDFireDef def;
	
	/// <summary>
	/// Spin rate of 180 degrees per second around z.
	/// </summary>
	public static Vector3 rotationalSpeed = new Vector3(0,0,180);
	
	public static XangorFire create(XDFireDef def, string spriteCollectionName){
		XangorFire fire= ((GameObject)Instantiate(Resources.Load("XangorFire"))).GetComponent<XangorFire>();
		fire.setup(def, spriteCollectionName);		
		return fire;
	}
	
	public void setup(XDFireDef def, string spriteCollectionName){
		this.def = def;
		TK2DUtility.sharedInstance.changeSprite(sprite, spriteCollectionName, def.spriteName);
	}
	
	public Transform getWeakPointTran(){
		return transform;
	}
	
	public void fly(Vector3 fromPos, Vector3 toPos, float speed){
		transform.position = fromPos;
		// For example, a distance of 6 at speed 3 gives 2 s, which is shared by the scale, move
		// and spin tweens.
		float time = (toPos - fromPos).magnitude / speed;
		iTween.ScaleFrom(gameObject, Vector3.one*0.01f, time);
		// When the move completes, iTween invokes attack on this object by name.
		iTween.MoveTo(gameObject, iTween.Hash("position", toPos, "time",time, "oncomplete", "attack" ));
		
		// The total spin is rotationalSpeed times the flight time, applied linearly so the rate
		// stays constant.
		iTween.RotateAdd(gameObject, iTween.Hash("amount", rotationalSpeed*time, "time",time
		                                         , "easeType", iTween.EaseType.linear));
	}
	
	protected void attack(){
		if(onAttack != null){
			onAttack(this);
		}			
		StartCoroutine(attackAnimation());
	}
	
	protected IEnumerator attackAnimation(){
		TK2DUtility.sharedInstance.changeSprite(sprite, def.attackSpriteName);
		// The attack sprite is shown at double size for 0.15 s.
		sprite.scale = new Vector3(2,2,1);
		yield return new WaitForSeconds(0.15f);
		dismiss();
	}
	
	public void die(){
		StartCoroutine(dieAnimation());
	}
	
	protected IEnumerator dieAnimation(){
		TK2DUtility.sharedInstance.changeSprite(sprite, def.dieSpriteName);
		yield return new WaitForSeconds(0.15f);
		dismiss();
	}
	
	public void dismiss(){
		if(onDismiss != null){
			onDismiss(this);
		}
		// Stops this object's running tweens before it is destroyed.
		iTween.Stop(gameObject);
		Destroy(gameObject);
	}
}
