/*
 * Runs the stage boss, which cycles through three attacks: fire, summoned minions and a charged
 * fire ball. Each attack ends by calling nextAttack, which moves attackingState to the next value
 * modulo Count and starts it. hpLevel picks the active MHPState from the configured list, and that
 * entry supplies fire generators, minion settings and charge-ball values. In Fire state, damage
 * counts only when a fire event point is hit, and each such hit can raise hpLevel. In Charge
 * state, hits on the ball's weak point drain chargeBallHP; if it reaches zero first, Mathias is
 * hurt, otherwise the ball strikes the player. Stage code listens through the three delegates.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Mathias是Stage2的Boss 
/// </summary>
public class Mathias : StandardEnemy
{
	/// <summary>
	/// In creepsAttackAnimation this wait comes after the last minion spawns and before the return
	/// slide. getTotalSlidingDuration also counts it.
	/// </summary>
	public const float floatingEnemyDelay = 1;	//使用召唤小怪技能时，Mathias停止之后，多长时间后再召唤
	public const float floatingEnemySpawningRadius = 0.5f; //小怪的召唤半径，在这个半径内随机生成召唤出来的小怪
	
	/// <summary>
	/// Count is not a real state; nextAttack uses it as the modulus, so the order is Fire, Creeps,
	/// Charge, then Fire again.
	/// </summary>
	public enum AttackingState {Fire, Creeps, Charge, Count};	// 当前的状态
	
	public delegate void OnSliding(bool isLeft);
	public OnSliding onSliding;	// for background animation
	
	// 发射火球
	public delegate void OnChargeBallHPChanged(float prevHP, float hp);
	public OnChargeBallHPChanged onChargeBallHPChanged;
	
	public delegate void OnChargeBallDismiss();
	public OnChargeBallDismiss onChargeBallDismiss;
	
	/// <summary>
	/// Parameters for one HP stage. A stage stays active while hp/maxHP is at least its minHpRatio.
	/// updateHPLevel only walks forward, so minHpRatio should fall along the list.
	/// </summary>
	public class MHPState
	{
		public float minHpRatio;
		
		// *火魔法时，在这些坐标里随机的搜索可以产生火焰的坐标
		public List<PropertyComponentPointer> fireGenerators;
		
		// 小怪
		public PropertyComponentPointer floatingEnemy;
		public int floatingEnemyCount;
		/// <summary>
		/// Spread evenly over floatingEnemyCount spawns in creepsAttackAnimation.
		/// </summary>
		public float floatingEnemyGeneratingDuration;
		
		// 两个参数控制火球的发射
		public float chargeDuration; //火球的积攒时间，攒完之后就自动向前方发射
		
		public GameAttribute chargeBallAttribute; // 火球的攻击属性
	}
	public class MathiasProperty:StandardEnemyProperty
	{
		public List<MHPState> mHPStates;
	}
	
	/// <summary>
	/// Remaining HP of the current fire ball. chargeAttack resets it to the stage's
	/// chargeBallAttribute.hp, and it is clamped at 0.
	/// </summary>
	protected float chargeBallHP;
	protected Transform chargeBall;	// 火球
	protected WeakPoint chargeBallWeakPoint;
	
	/// <summary>
	/// Index into mHPStates. Only showUp resets it to 0; otherwise it only grows.
	/// </summary>
	protected int hpLevel;
	/// <summary>
	/// Index of the last fire generator used in the current HP stage. A value of -1 makes the next
	/// fireAttack start at generator 0.
	/// </summary>
	protected int setIndex;
	protected AttackingState attackingState; // 当前使用的技能
	
	//技能火魔法
	protected XangorDragonFireGenerator fireGenerator; // 喷火组建
	protected List<XangorFire> fires = new List<XangorFire>();	// 所有的火焰
	public static Vector3 fireOffset = new Vector3(0, 0, -0.1f); // 喷火口所在的坐标距离喷火组建的原点的位置
	
	
	/// <summary>
	/// Direction of the next creeps slide; it flips after each creeps attack.
	/// </summary>
	protected bool isSlidingLeft = true;
	
	// 火球
	protected float chargeStartTime = -1;
	
	
    private MathiasProperty property
    {
        get
        {
            return (MathiasProperty)_property;
        }
    }
    
	public override Type getPropertyType ()
	{
		return typeof(MathiasProperty);
	}
	
    public override void onInit()
    {
        base.onInit();
        // These events are static, so this boss hears every XangorFire. release and onDie remove
        // the handlers.
        XangorFire.onAttack += new XangorFire.OnAttack(onFireAttack);
        XangorFire.onDismiss += new XangorFire.OnDie(onFireDismiss);
    }
    
    protected override void Update ()
    {
		base.Update ();
		
		// Only the charge attack needs polling every frame, to detect when chargeDuration has
		// passed.
		switch(attackingState)
		{
		case AttackingState.Charge:
			updateChargeState();
			break;
		default:
			break;
		}
	}
    
    public override void showUp()
    {
        base.showUp();

        // Resets to HP stage 0 and the Fire state, so the first attack() after showing up is
        // always the fire attack.
        stopAttacking();

        hpLevel = 0;
        setIndex = -1;

        attackingState = AttackingState.Fire;
    }

	protected override bool shouldShowAttackWarning ()
	{
		return false;
	}
    
    public override void attack()
    {
		if(isGoingToDie())
			return;
		
        switch (attackingState)
        {
            case AttackingState.Fire:
                fireAttack();
                break;
            case AttackingState.Creeps:
                creepsAttack();
                break;
			case AttackingState.Charge:
				chargeAttack();
				break;
        }
    }

    public override void resetAttacking()
    { }

    //reduceHPAt已经在StandardEnemy匹配了配置文件中的物理攻击、魔法攻击和暴击攻击这三个EventPoint
    //如果不用使用特殊的针对FireEventPoint的onReduceHPAt函数，可以在base的onReduceHPAt里面匹配
    //上面这个方法也可以匹配charge这个攻击方式的EventPoint
    public override void onReduceHPAt(object source, float damage, EventPoint eventPoint)
    {
        // There is no Creeps case, so hits while minions are out do not reduce Mathias' HP. The
        // Fire and Charge handlers each accept only their own kind of event point.
        switch (attackingState)
        {
            case AttackingState.Fire:
                onReduceHPInFireState(source, damage, eventPoint);
                break;
			case AttackingState.Charge:
				onReduceHPInChargeState(source, damage, eventPoint);
				break;
        }
    }

    public override void release()
    {
        // Unsubscribing with a new delegate instance works because delegates compare equal by
        // target and method.
        XangorFire.onAttack -= new XangorFire.OnAttack(onFireAttack);
        XangorFire.onDismiss -= new XangorFire.OnDie(onFireDismiss);
        base.release();
    }

    protected override void onDie()
    {
        base.onDie();
        // Stops any running generator and kills all remaining fires when the boss dies.
        releaseFireState();
        XangorFire.onAttack -= new XangorFire.OnAttack(onFireAttack);
        XangorFire.onDismiss -= new XangorFire.OnDie(onFireDismiss);
    }

    /// <summary>
    /// Only the fire path calls this. Example: hp 40 of 100 gives ratio 0.4; with minHpRatio 0.7,
    /// 0.3, … the loop moves from 0 to 1 and stops because 0.4 is not below 0.3. A stage change
    /// resets setIndex so the new stage's generators start from 0.
    /// </summary>
    protected void updateHPLevel()
    {
        bool isUpdated = false;
        float hpRatio = hp / property.attribute.hp;

        while (hpRatio < property.mHPStates[hpLevel].minHpRatio)
        {
            // reached the next hp state
            hpLevel++;
            isUpdated = true;
        }

        if (isUpdated)
        {
            setIndex = -1;
        }
    }

    protected MHPState currentHPState()
    {
        return property.mHPStates[hpLevel];
    }

    protected void nextAttack()
    {
        if (isAttackingPaused || isGoingToDie())
            return;

        // Example: Charge (2) + 1 = 3, and 3 % 3 = 0, which is Fire.
        attackingState = (AttackingState)(((int)attackingState + 1) % (int)AttackingState.Count);
        attack();
    }

    // 火魔法
    protected void fireAttack()
    {
        _isAttacking = false;

        // Round robin over the stage's generators. With 3 generators, setIndex goes -1→0, 0→1,
        // 1→2, 2→0.
        setIndex = (setIndex + 1) % currentHPState().fireGenerators.Count;
        fireGenerator = (XangorDragonFireGenerator)getComponentBy(currentHPState().fireGenerators[setIndex]);

        // The generator reports each fire through onGenerateFire and calls onGeneratorFinish when
        // done, which moves on to the next attack.
        fireGenerator.attack(this, fireOffset);
    }

    public void onReduceHPInFireState(object source, float damage, EventPoint eventPoint)
    {
        bool isEventPointFire = false;
        // Hits on other event points in Fire state are ignored, so Mathias can only be hurt by
        // striking a fire.
        if (typeof(XangorFireEventPoint).IsAssignableFrom(eventPoint.GetType()))
        {
            isEventPointFire = true;
            XangorFireEventPoint firepoint = (XangorFireEventPoint)eventPoint;
            
            // Deregistered before the fire dies so the same point cannot be hit a second time.
            standardStage.deregisterEventPoints(new List<EventPoint>() { eventPoint });
            
            firepoint.fire.die();
            fires.Remove(firepoint.fire);
        }

        if (isEventPointFire)
        {
            base.onReduceHPAt(source, damage, eventPoint);
            updateHPLevel();
        }
    }

    protected void onFireAttack(XangorFire sender)
    {
        // Each fire's own attack attribute is applied to the player as an attack by Mathias.
        CombatLogic.EnemyAttack(this, sender.def.attribute, stage);
    }

    protected void onFireDismiss(XangorFire sender)
    {
        fires.Remove(sender);

        // Keeps the stage's event point list in step with fires that vanish on their own.
        standardStage.deregisterEventPoints(new List<EventPoint>() { sender.eventPoint });
    }

    // from fire generator
    public void onGenerateFire(XangorFireEventPoint point)
    {
        fires.Add(point.fire);
        standardStage.registerEventPoints(new List<EventPoint> { point });
    }

    public void onGeneratorFinish(XangorDragonFireGenerator sender)
    {
        // Cleared so a later releaseFireState does not try to stop a generator that has already
        // finished.
        fireGenerator = null;
        nextAttack();
    }

    protected void releaseFireState()
    {
        if (fireGenerator != null)
        {
            fireGenerator.stop();
        }

        // Iterates a copy because handlers such as onFireDismiss remove fires from the list while
        // the loop runs.
        List<XangorFire> firesCopy = new List<XangorFire>(fires);
        foreach (XangorFire fire in firesCopy)
        {
            fire.die();
        }
    }

    // 使用嘲讽
    protected void creepsAttack()
    {
        StartCoroutine(creepsAttackAnimation());
    }

    protected IEnumerator creepsAttackAnimation()
    {
        MHPState hpState = currentHPState();
        // Example: a duration of 3 with 6 minions gives a 0.5 s gap after each spawn.
        float floatingEnemyGeneratingInterval = hpState.floatingEnemyGeneratingDuration / hpState.floatingEnemyCount;

        string eventName = isSlidingLeft ? "slide_left" : "slide_right";
        enemyAnimation.receiveEvent(eventName); // Mathias开始左移或右移
        // The stage slides its backgrounds over getTotalSlidingDuration, so they keep pace with
        // this whole sequence.
        onSliding(isSlidingLeft);
        yield return new WaitForSeconds(enemyAnimation.eventAnimationLength(eventName));

        for (int i = 0; i < hpState.floatingEnemyCount; i++)
        {
            FloatingEnemy enemy = (FloatingEnemy)getComponentBy(hpState.floatingEnemy).cloneWithoutOnInit();
            // The Vector2 becomes a Vector3 with z 0, so each minion lands within 0.5 units of the
            // world origin.
            enemy.transform.position = floatingEnemySpawningRadius * UnityEngine.Random.insideUnitCircle;
            enemy.onInit();

            // Registering the clone's event points lets the stage route hits to it.
            standardStage.registerEventPoints(enemy.eventPoints);
            enemy.showUp();

            yield return new WaitForSeconds(floatingEnemyGeneratingInterval);
        }

        // 小怪出完，播放收尾的动画
        yield return new WaitForSeconds(floatingEnemyDelay);

        eventName = isSlidingLeft ? "slide_left_end" : "slide_right_end";
        enemyAnimation.receiveEvent(eventName);
        yield return new WaitForSeconds(enemyAnimation.eventAnimationLength(eventName));

        isSlidingLeft = !isSlidingLeft; // reverse

        // move back, and fire attack
        nextAttack();
    }

    // MathiasEnemyAnimation.cs里的slide_left是匹配的
    public float getTotalSlidingDuration()
    {
        // The doubled end-slide length also covers the opening slide, which lasts the same
        // slideTime. Example: 3 + 1 + 0.6 × 2 = 5.2 s.
        return currentHPState().floatingEnemyGeneratingDuration + floatingEnemyDelay + enemyAnimation.eventAnimationLength("slide_left_end") * 2;
    }
    
    // charge 火球技能
    
    public float getChargeBallMaxHP()
    {
        return currentHPState().chargeBallAttribute.hp;
    }
    
    public void setFireballIcon(tk2dSprite sprite)
    {
		TK2DUtility.sharedInstance.changeSprite(sprite, enemyAnimation.getSpriteCollectionName(),
				"icon_fireball");
    }

    protected void chargeAttack()
    {
        MathiasEnemyAnimation mathiasAnimation = (MathiasEnemyAnimation)enemyAnimation;
        // Must be set before the "charge" event, because the animation reads it for the grow and
        // spin tweens and for the event length.
        mathiasAnimation.chargeDuration = currentHPState().chargeDuration;
		mathiasAnimation.receiveEvent("charge"); // 需要确保这个事件的复杂程度低于chargeAttack这个事件，因为它会被chargeAttack影响
		
		chargeBall = mathiasAnimation.getChargeBallTrans();
		
        //接下来是火球发射前确定火球也产生了一个WeakPoint，通过打击这个WeakPoint可以消灭火球
        chargeBallWeakPoint = new WeakPoint(this, chargeBall, 0);
        standardStage.registerEventPoints(new List<EventPoint>() { chargeBallWeakPoint });

        chargeBallHP = getChargeBallMaxHP();
        chargeStartTime = Time.time;
    }

    protected void updateChargeState()
    {
        // Example: a charge started at Time.time 10 with chargeDuration 5 launches once Time.time
        // reaches 15. Resetting to -1 starts the coroutine only once.
        if (chargeStartTime > 0 && Time.time - chargeStartTime >= currentHPState().chargeDuration)
        {
            StartCoroutine(chargeBallAttackAnimation());
            chargeStartTime = -1;
        }
    }

    protected IEnumerator chargeBallAttackAnimation()
    {
        enemyAnimation.receiveEvent("chargeAttack");
        // The ball's attack attribute goes through the same combat path as any enemy attack.
        CombatLogic.EnemyAttack(this, currentHPState().chargeBallAttribute, stage); // 对玩家造成伤害，参与无敌、连击、格挡等逻辑运算

		yield return new WaitForSeconds(enemyAnimation.eventAnimationLength("chargeAttack"));
		
		enemyAnimation.receiveEvent("charge_end");
		
        chargeBallDismiss();
    }

    public void onReduceHPInChargeState(object source, float damage, EventPoint eventPoint)
    {
        if (chargeStartTime > 0 && eventPoint.transform == chargeBall)
        {
			float prevHP = chargeBallHP;
            // Example: with 50 HP, a hit of 30 leaves 20, and a second hit of 30 leaves 0 instead
            // of going negative.
            chargeBallHP = Mathf.Max(0, chargeBallHP - damage);
			onChargeBallHPChanged(prevHP, chargeBallHP);
            if (chargeBallHP == 0)
            {
                // Setting -1 stops updateChargeState from launching a ball that has already been
                // destroyed.
                chargeStartTime = -1;
                enemyAnimation.receiveEvent("charge_end");
				
                // The final hit on the ball is also applied to Mathias, and chargeBallDieAnimation
                // adds more damage after it.
                base.onReduceHPAt(source, damage, eventPoint);
                StartCoroutine(chargeBallDieAnimation());
            }
        }
    }

    protected IEnumerator chargeBallDieAnimation()
    {
        // reduce hp to 0
        GameAttribute ga = new GameAttribute();
        // The extra damage equals the ball's maximum HP, dealt to Mathias by itself.
        ga.damage = currentHPState().chargeBallAttribute.hp;
        CombatLogic.EnemyReceiveDamage(this, ga, this, ga.damage);
        
		enemyAnimation.receiveEvent("beingHit");
		
        yield return new WaitForSeconds(enemyAnimation.eventAnimationLength("beingHit"));
        chargeBallDismiss();
    }

    protected void chargeBallDismiss()
    {
        // Both ways the ball can end, firing or being destroyed, finish here: the weak point is
        // removed, the stage hides the HP bar, and the attack cycle moves on.
        standardStage.deregisterEventPoints(new List<EventPoint>() { chargeBallWeakPoint });
        onChargeBallDismiss();
        nextAttack();
    }
}
