/*
 * Shows a short-lived sprite wherever the shield's tapping recognizer reports a tap. Sprites come
 * from an object pool and are tracked while visible. A coroutine hides each one after showDuration
 * and returns it to the pool. release unsubscribes and destroys both the visible and the pooled
 * sprites.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShieldVFX:PropertyComponent 
{
	public const string spriteCollectionName = "AttackerSpriteCollection";
		
	ObjectPool<tk2dSprite> spritePool;
	
	TappingGestureRecognizer gr;
	
	/// <summary>
	/// Sprites currently shown and not yet returned to the pool.
	/// </summary>
	List<tk2dSprite> sprites = new List<tk2dSprite>();
	
	public ShieldVFX()
	{
	}


	#region Object Life Circle
		
		private ShieldVFXProperty property
		{
			get
			{
				return (ShieldVFXProperty)_property;	
			}
		}
		
		public override Type getPropertyType()
		{
			return typeof(ShieldVFXProperty);	
		}
		
		public override void onInit()
		{
			gr = (TappingGestureRecognizer)TouchEventDispacher.sharedInstance.getGestureRecognizer(property.gestureName);
			
			gr.onTouchTapped += onShieldTapped;
			
			// The pool calls objectRequiredByPool whenever it needs a new sprite.
			spritePool = new ObjectPool<tk2dSprite>(objectRequiredByPool, 10);
		}
		
		public override void release()
		{
			gr.onTouchTapped -= onShieldTapped;
			
			foreach(tk2dSprite s in sprites)
			{
				if(s != null)
				{
					UnityEngine.Object.Destroy(s.gameObject);
				}
			}
			
			// Visible sprites are destroyed first, then everything the pool still holds.
			sprites = spritePool.getAllObjects();
			foreach(tk2dSprite s in sprites)
			{
				if(s != null)
				{
					UnityEngine.Object.Destroy(s.gameObject);
				}
			}
			sprites = null;
		
		}
		
		private tk2dSprite objectRequiredByPool(ObjectPool<tk2dSprite> pool)
		{
			tk2dSprite sprite = TK2DUtility.sharedInstance.createSprite(spriteCollectionName, property.spriteName);
			// Pooled sprites stay inactive until a tap takes them.
			sprite.gameObject.SetActiveRecursively(false);
			return sprite;
		}
	#endregion
		
	#region ShieldGesture Methods
		
		private void onShieldTapped(GestureRecognizer sender, HitTestObject targetHTO, TouchEvent touch, Vector2 fromPos)
		{
			Vector3 fromPos3d = Utility.ScreenToWorldPoint(fromPos);
			
			// Taken sprites are activated and tracked so release can destroy them if they are
			// still visible.
			tk2dSprite sprite = spritePool.getObject();
			sprite.gameObject.SetActiveRecursively(true);
			sprites.Add(sprite);
			
			sprite.transform.position = fromPos3d;
			
			StartCoroutine(delayDismissSprite(sprite, property.showDuration));
		}
		
		/// <summary>
		/// Undoes onShieldTapped in reverse: untrack, deactivate, return to the pool.
		/// </summary>
		private IEnumerator delayDismissSprite(tk2dSprite sprite, float duration)
		{
			yield return new WaitForSeconds(duration);			
			sprites.Remove(sprite);
			sprite.gameObject.SetActiveRecursively(false);
			spritePool.addObject(sprite);	
		}

		
	#endregion
		
	#region ShieldVFXProperty
	public class ShieldVFXProperty{
		public string gestureName;
		
		public string spriteName;
		public float showDuration;
	}
	#endregion

}
