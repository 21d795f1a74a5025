/*
 * Turns finger-0 drags and holds into repeated area attacks, paid for from a magic power pool that
 * refills over time. onInit registers a dragging recognizer under the property's gesture name.
 * Each drag callback attacks along its segment, and while the finger stays still Update repeats a
 * circle attack at the last point. Every frame power drains while attacking, then recovers and is
 * clamped. Reaching zero exhausts the weapon, which disables the recognizer until power climbs
 * back to magicPowerMinAfterExhast. Every write to magicPower is reported to the stage.
 */
using UnityEngine;
using System;

public class MagicAttacker : Attacker 
{
	private float _magicPower;
	private DraggingGestureRecognizer gr;
	
	/// <summary>
	/// True from the first attack of a touch until finger 0 stops or the weapon exhausts; it gates
	/// the per-frame drain and the hold attack.
	/// </summary>
	private bool isAttacking = false;
	
	private Vector3 attackingPoint;
	
	/// <summary>
	/// Set by a drag callback and cleared by each Update, so an attacking frame with no drag since
	/// the last Update counts as a hold.
	/// </summary>
	private bool isMagicGestureMoving = false;
	
	private bool isExhausting = false;
	
	public MagicAttacker()
	{
		
	}
	
	#region Object Life Circle
	private MagicAttackerProperty property
	{
		get
		{
			return (MagicAttackerProperty)_property;	
		}
	}
	
	public override Type getPropertyType()
	{
		return typeof(MagicAttackerProperty);	
	}
	
	/// <summary>
	/// Notifies the stage of the new cap, then refills power to it through the setter.
	/// </summary>
	public void setMagicPowerMax(float value)
	{
		property.magicPowerMax = value;
		stage.onWeaponStatusMaxChange(property.magicPowerMax);
		magicPower = value;	
	}
	
	protected float magicPower
	{
		set
		{
			_magicPower = value;
			stage.onWeaponStatusChange(magicPower);
		}
		get
		{
			return _magicPower;	
		}
	}
	
	public override void onInit()
	{
		string gestureName = property.gestureName;
		
		gr = new DraggingGestureRecognizer(40);
		TouchEventDispacher.sharedInstance.addGestureRecognizer(gestureName, gr);
		gr.onTouchDragged += onMagicGestureMoved;
		gr.onRecognizingStopped += onMagicGestureStopped;
		gestureRecognizer = gr;
		
		stage.onWeaponStatusMaxChange(property.magicPowerMax);
		magicPower = property.magicPowerMax;
	}
	
	/// <summary>
	/// With the default rates an active attack nets -1 power per second (drain 2, recover 1), so a
	/// full pool of 3 lasts about 3 seconds. From 0, reaching 1.5 again takes about 1.5 seconds.
	/// </summary>
	protected override void Update()
	{
		base.Update();	
		
		if(isAttacking)
		{
			consumeMagicPower();
			
			if(!isMagicGestureMoving)
			{
				onMagicGestureHeld(attackingPoint);
			}
		}
		
		isMagicGestureMoving = false;
		
		recoverMagicPower();
		
		checkExhaustStatus();
	}
	
	public override void release ()
	{
		TouchEventDispacher.sharedInstance.removeGestureRecognizer(property.gestureName);
		
		base.release ();
	}
	#endregion
	
	#region MagicGesture Methods
	private void onMagicGestureMoved(GestureRecognizer sender, TouchMovementVector vector)
	{
		if(vector.touch.fingerId == 0)
		{
			isMagicGestureMoving = true;
			
			Vector3 fromPos3d = Utility.ScreenToWorldPoint(vector.fromPos);
			Vector3 toPos3d = Utility.ScreenToWorldPoint(vector.toPos);
			
			attackInPointOrLine(toPos3d, fromPos3d);
		}
	}
	
	private void onMagicGestureHeld(Vector3 pos)
	{
		attackInPointOrLine(pos, pos);
	}
	
	private void attackInPointOrLine(Vector3 pos3d, Vector3 fromPos3d)
	{
		isAttacking = true;
		
		HitTestObject3D hto;
		
		// Unity's Vector3 inequality is approximate, so a drag too small to register as movement
		// takes the circle branch.
		if(pos3d != fromPos3d)
		{
			hto = new HTO3DLine(fromPos3d, pos3d, property.attackingAreaRadius);
		}
		else
		{
			hto = new HTO3DCircle(pos3d, property.attackingAreaRadius);
		}
		attack(hto);
		
		attackingPoint = pos3d;
		
		// The hold path runs after the drain but before the clamp, so power can be negative here.
		if(magicPower <= 0)
		{
			exhaust();	
		}
	}
	
	private void consumeMagicPower()
	{
		magicPower -= Time.deltaTime * property.magicPowerConsumeRate;
		
	}
	
	private void recoverMagicPower()
	{
		magicPower += Time.deltaTime * property.magicPowerRecoverRate;
		magicPower = Mathf.Clamp(magicPower, 0, property.magicPowerMax);
	}
	
	private void exhaust()
	{
		isExhausting = true;
		
		isAttacking = false;
		// Cancels recognition in every finger slot before disabling the recognizer, so no touch
		// can attack again until checkExhaustStatus re-enables it.
		for (int i = 0; i < TouchEventDispacher.touchCountMax; i++) 
		{
			gr.cancelRecognizing(i);
		}
		
		gr.isEnabled = false;
	}
	
	private void checkExhaustStatus()
	{
		if(isExhausting && magicPower >= property.magicPowerMinAfterExhast)
		{
			isExhausting = false;
			gr.isEnabled = true;
		}
	}
	
	private void onMagicGestureStopped(GestureRecognizer sender, int fingerId)
	{
		if(fingerId == 0)
		{
			isAttacking = false;
		}
	}
	#endregion
	
	
	
	#region MagicAttackerProperty
	public class MagicAttackerProperty{
		public string gestureName;
		public float attackingAreaRadius;
		
		public float magicPowerMax = 3f;
		public float magicPowerRecoverRate = 1f;
		public float magicPowerConsumeRate = 2f;
		
		public float magicPowerMinAfterExhast = 1.5f;
	}
	#endregion
}
