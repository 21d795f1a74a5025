/*
 * Base for enemies owned by a Stage: it tracks hit points and showing, dead and attacking flags,
 * and reports changes through static delegates shared by all enemies. An enemy starts hidden in
 * onInit, becomes active in showUp and is hidden again by dismiss. setEnemyAnimation clones an
 * animation and turns its weak-point transforms into event points. Damage enters through
 * reduceHPAt and is handled by subclass hooks, while subclasses also supply onDie, stopAttacking
 * and resetAttacking.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class Enemy : PropertyComponent {
	
	public const float weakPointPriority = 0.0f;
	
	public static OnEnemyHPUpdate onEnemyHPUpdate;
	public static OnEnemyDead onEnemyDead;
	public static OnEnemyAttacked onEnemyAttacked;
	public static OnEnemyDismissed onEnemyDismissed;
	public delegate void OnEnemyHPUpdate(Enemy enemy, float prevHp, float hp);
	public delegate void OnEnemyDead(Enemy enemy);
	public delegate void OnEnemyAttacked(Enemy enemy);
	public delegate void OnEnemyDismissed(Enemy enemy);
	
	protected float _hp;
	protected bool _isShowing;
	protected bool _isDead;
	protected bool _isAttacking;
	public bool isAttackingPaused;

	protected List<WeakPoint> weakPoints;
	
	protected EnemyAnimation enemyAnimation;
	
	protected SlowAttribute slowAttribute;
	
	protected List<EventPoint> _eventPoints = new List<EventPoint>();
	
	protected Enemy ()
	{
	}
	
	public EnemyProperty enemyProperty {
		get {
			return (EnemyProperty)_property;
		}
	}
	
	public override System.Type getPropertyType() {
		return typeof(EnemyProperty);
	}
	
	public Stage stage {
		get {
			return (Stage)owner;
		}
	}
	
	public Player player {
		get {
			return stage.player;
		}
	}
	
	public override void onInit()
	{
		base.onInit();
		// Keeps the whole hierarchy inactive until reset or showUp reactivates it.
		this.gameObject.SetActiveRecursively(false);
	}
	
	protected override void Update()
	{
		base.Update();
		updateStatus();
	}
	
	public virtual string getID()
	{
		return String.Empty;
	}
	
	public virtual string getName()
	{
		return String.Empty;
	}
	
	public virtual bool invulnerable {
		get {
			return false;
		}
	}
	
	public float hp {
		get {
			return _hp;
		}
		set {
			// Clamped to 0 up to the attribute's max hp; with a max of 100, setting 130 stores 100
			// and setting -5 stores 0.
			value = Mathf.Clamp(value, 0, enemyProperty.attribute.hp);
			
			// Nothing is reported when the clamped value is unchanged, so further hits at 0 raise
			// no event.
			if(_hp == value) {
				return;
			}
			
			// Fires before _hp is assigned, so a handler reading enemy.hp still sees the previous
			// value; a hidden enemy changes hp silently.
			if (_isShowing && onEnemyHPUpdate != null) {
				onEnemyHPUpdate(this, _hp, value);
			}
			
			_hp = value;
		}
	}
	
	public bool isAttacking {
		get {
			return _isAttacking;
		}
	}
	
	public List<EventPoint> eventPoints {
		get {
			return _eventPoints;
		}
	}
	
	public EnemyAnimation getEnemyAnimation()
	{
		return enemyAnimation;
	}
	
	protected virtual void setEnemyAnimation(EnemyAnimation ea)
	{
		enemyAnimation = (EnemyAnimation) ea.clone();
		enemyAnimation.transform.parent = this.transform;
		enemyAnimation.transform.localPosition = Vector3.zero;
		List<Transform> weakPointsTrans = enemyAnimation.getWeakPointTrans();
		weakPoints = createWeakPoints(weakPointsTrans);
		// Weak points are appended to _eventPoints, and entries from any earlier call stay in the
		// list.
		foreach (WeakPoint weakPoint in weakPoints) {
			_eventPoints.Add(weakPoint);
		}
	}
	
	protected virtual List<WeakPoint> createWeakPoints(List<Transform> weakPointTrans)
	{
		List<WeakPoint> list = new List<WeakPoint>();
		
		foreach (Transform trans in weakPointTrans) {
			WeakPoint weakPoint = new WeakPoint(this, trans, weakPointPriority);
			list.Add(weakPoint);
		}
		
		return list;
	}
	
	public virtual void reset()
	{
		gameObject.SetActiveRecursively(true);
	}
	
	public virtual void showUp()
	{
		reset();
		_isShowing = true;
	}
	
	public virtual void slowAt(SlowAttribute slowAttribute, EventPoint eventPoint)
	{
		this.slowAttribute = slowAttribute;
	}
	
	protected virtual void updateStatus()
	{
		// Counts down by frame time and stops at 0, so a duration of 0.5 reaches 0 after half a
		// second and stays there.
		slowAttribute.duration -= Time.deltaTime;
		slowAttribute.duration = Mathf.Max(0f, slowAttribute.duration);
	}
	
	public virtual void reduceHPAt(object source, float damage, EventPoint eventPoint)
	{
		// Once a subclass reports the enemy as about to die, further damage is dropped.
		if (isGoingToDie()) {
			return;
		}
		onReduceHPAt(source, damage, eventPoint);
	}
	
	public virtual void onReduceHPAt(object source, float damage, EventPoint eventPoint)
	{
	}
	
	public virtual bool isGoingToDie()
	{
		return false;
	}
	
	public virtual void die()
	{
		if (_isDead) {
			return;
		}
		// Set before notifying, so a second die call, even one made from a handler, returns early.
		_isDead = true;
		if (onEnemyDead != null) {
			onEnemyDead(this);
		}
		// onEnemyDead fires even for a hidden enemy, but onDie runs only while it is showing.
		if (!_isShowing) {
			return;
		}
		onDie();
	}
	
	public virtual void attack()
	{
		_isAttacking = true;
		if (onEnemyAttacked != null) {
			onEnemyAttacked(this);
		}
	}
	
	public virtual void dismiss()
	{
		_isShowing = false;
		this.gameObject.SetActiveRecursively(false);
		if (onEnemyDismissed != null) {
			onEnemyDismissed(this);
		}
	}
	
	protected virtual IEnumerator waitForDismiss(float attackDuration)
	{
		yield return new WaitForSeconds(attackDuration);
		dismiss();
	}
	
	protected abstract void onDie();
	
	public abstract void stopAttacking();
	
	public abstract void resetAttacking();
	
	public void setIcon(tk2dSprite sprite)
	{
		TK2DUtility.sharedInstance.changeSprite(sprite, enemyAnimation.getSpriteCollectionName(), "icon");
	}
	
	public class EnemyProperty {
		public GameAttribute attribute;
		public int cacheCount = -1;
	}
}
