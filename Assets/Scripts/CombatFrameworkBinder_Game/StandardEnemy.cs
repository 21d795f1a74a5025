/*
 * An enemy whose life runs on a per-frame attack timer. showUp zeroes attackDelayTime and Update
 * advances it, scaled by any slow and frozen while attacks are paused. At 80% of attackDelay
 * warnings appear on every weak point, and at 100% the enemy attacks or dismisses. A value of -1
 * marks the timer as stopped. onReduceHPAt clamps hp at zero and calls die. onDie and attack start
 * coroutines that wait for the animation's length before dismissing or resetting. onInit binds the
 * animation before base.onInit runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// Standard enemy.
/// </summary>
public class StandardEnemy : Enemy
{
    /// <summary>
    /// Warnings appear at this fraction of attackDelay; e.g. an attackDelay of 5 shows them at 4
    /// seconds.
    /// </summary>
    public const float attackWarningTimeRatio = 0.8f;

    protected bool isShowingAttackWarning = false;

    /// <summary>
    /// A negative value means the attack timer is stopped; showUp and resetAttacking set it back to
    /// 0.
    /// </summary>
    protected float attackDelayTime = -1f;

    /// <summary>
    /// One warning object per weak point, all destroyed together in removeAttackWarnings.
    /// </summary>
    protected Dictionary<WeakPoint, GameObject> attackWarnings =
        new Dictionary<WeakPoint, GameObject>();

    #region StandardEnemyProperty
    public class StandardEnemyProperty : EnemyProperty
    {
        /// <summary>
        /// When false, the enemy dismisses itself at the end of the timer instead of attacking.
        /// </summary>
        public bool willAttack = true;

        /// <summary>
        /// When true, the timer restarts after the attack animation instead of the enemy
        /// dismissing.
        /// </summary>
        public bool keepAttacking = false;

        public float showUpSpeed = 1f;

        /// <summary>
        /// A negative delay disables the attack timer entirely.
        /// </summary>
        public float attackDelay = 5f;

        public PropertyComponentPointer animationPointer;

        public bool winGameUponDie;

        public float dieSlow;

        public float dieSlowDuration;

        public float dieShakeCameraDuration;

        public Vector3 dieShakeCamera;
    }
    #endregion

    private StandardEnemyProperty property {
        get { return (StandardEnemyProperty)_property; }
    }

    public override System.Type getPropertyType()
    {
        return typeof(StandardEnemyProperty);
    }

    public StandardStage standardStage
    {
        get { return (StandardStage)stage; }
    }

    public StandardEnemyProperty standardEnemyProperty {
        get { return property; }
    }

    public override string getID()
    {
        // Enemies that share an animation pointer return the same ID.
        return property.animationPointer.str;
    }

    public override string getName()
    {
        return enemyAnimation.getName();
    }

    public bool winGameUponDie
    {
        get { return property.winGameUponDie; }
    }

    public override void onInit()
    {
        EnemyAnimation animation = (EnemyAnimation)getComponentBy(property.animationPointer);
        setEnemyAnimation(animation);

        enemyAnimation.setAnimationSpeed("showUp", property.showUpSpeed);

        base.onInit();
    }

    protected override void Update()
    {

        base.Update();

        // A dying enemy's attack timer stops advancing.
        if (isGoingToDie()) return;

        updateAttackDelay();
    }

    public override bool invulnerable { get{ return isAttacking; } }

    public override void reset()
    {
        base.reset();

        // hp returns to the configured value whenever the enemy is reset.
        hp = property.attribute.hp;
    }

    public override void showUp()
    {
        base.showUp();

        if (enemyAnimation != null)
        {
            enemyAnimation.receiveEvent("showUp");
        }

        attackDelayTime = 0f;
    }

    public override void slowAt(SlowAttribute slowAttribute, EventPoint eventPoint)
    {
        base.slowAt(slowAttribute, eventPoint);

        enemyAnimation.setSpeed(slowAttribute.factor);
    }

    private void updateAttackDelay()
    {
        // Skips the update when the delay is disabled or the timer is stopped.
        if (property.attackDelay < 0f || attackDelayTime < 0f) return;

        float deltaTime = Time.deltaTime;

        // While slowed, time advances at the slow factor; otherwise the idle animation speed is
        // restored to 1.
        if (slowAttribute.duration > 0f)
        {
            deltaTime *= slowAttribute.factor;
        }
        else
        {
            enemyAnimation.setSpeed(1f);
        }

        if (! isAttackingPaused)
        {
            attackDelayTime += deltaTime;
        }

        // Runs on every frame past the threshold; showAttackWarning ignores repeated calls while
        // its flag is set.
        if (property.willAttack && attackDelayTime >= property.attackDelay*attackWarningTimeRatio)
        {
            showAttackWarning();
        }

        if (attackDelayTime >= property.attackDelay)
        {
            // The timer stops before acting so that the attack or dismiss fires only once.
            attackDelayTime = -1f;

            if (property.willAttack)
            {
                attack();
            }
            else
            {
                dismiss();
            }
        }
    }

    protected virtual GameObject createAttackWarning()
    {
        return (GameObject)Instantiate(LocalResources.sharedInstance.load("AttackWarning"));
    }

    protected virtual bool shouldShowAttackWarning()
    {
        return true;
    }

    protected virtual void showAttackWarning()
    {
        if (isShowingAttackWarning || ! shouldShowAttackWarning()) return;

        isShowingAttackWarning = true;

        foreach(WeakPoint weakPoint in weakPoints)
        {
            GameObject attackWarning = createAttackWarning();

            attackWarning.transform.parent = weakPoint.transform;
            attackWarning.transform.localPosition = Vector3.zero;
            // After the local position is zeroed, the warning is moved 0.1 units along negative z
            // in world space.
            attackWarning.transform.position += Vector3.back * 0.1f;

            // Dictionary.Add would throw on a repeated weak point; the isShowingAttackWarning
            // guard keeps this loop to one pass per showing.
            attackWarnings.Add(weakPoint, attackWarning);            
        }
    }

    protected virtual void removeAttackWarnings()
    {
        if (! isShowingAttackWarning) return;

        isShowingAttackWarning = false;

        foreach (GameObject attackWarning in attackWarnings.Values)
        {
            Destroy(attackWarning);
        }
        attackWarnings.Clear();
    }

    protected virtual void removeAttackWarningAt(WeakPoint weakPoint)
    {
        if (attackWarnings.ContainsKey(weakPoint))
        {
            Destroy(attackWarnings[weakPoint]);
            attackWarnings.Remove(weakPoint);
        }
    }

    public override void stopAttacking()
    {
        _isAttacking = false;
        // Leaves the timer stopped, unlike resetAttacking, which restarts it from zero.
        attackDelayTime = -1f;
    }

    public override void resetAttacking()
    {
        _isAttacking = false;
        attackDelayTime = 0f;
    }

    public virtual bool shouldAnimateBeingHit(object source, float damage, EventPoint eventPoint)
    {
        return true;
    }

    public override void onReduceHPAt(object source, float damage, EventPoint eventPoint)
    {
        if (damage > 0f)
        {

            hp -= damage;
            // Clamps hp at zero, so isGoingToDie becomes true exactly when hp reaches 0.
            hp = Mathf.Max(0f, hp);

            CombatLogic.EnemyReceiveDamage(this, property.attribute, source, damage);

            if (isGoingToDie())
            {
                die();
            }
            else if (shouldAnimateBeingHit(source, damage, eventPoint) && enemyAnimation != null)
            {
                enemyAnimation.receiveEvent("beingHit");
            }
        }

        // The base handler runs for every call, including zero or negative damage.
        base.onReduceHPAt(source, damage, eventPoint);
    }

    public override bool isGoingToDie()
    {
        return hp <= 0f;
    }

    protected override void onDie()
    {
        removeAttackWarnings();

        if (enemyAnimation != null)
        {
            enemyAnimation.receiveEvent("die");
        }
        // Dismisses once the die clip's length has passed; with no clip the length is 0.
        StartCoroutine(waitForDismiss(enemyAnimation.eventAnimationLength("die")));
    }

    public override void attack()
    {
        removeAttackWarnings();

        if (enemyAnimation != null)
        {
            enemyAnimation.receiveEvent("attack");
        }
        StartCoroutine(waitForAttackFinish(enemyAnimation.eventAnimationLength("attack")));

        // The combat effect is applied as soon as the attack starts, not when its animation ends.
        CombatLogic.EnemyAttack(this, property.attribute, stage);

        base.attack();
    }

    public virtual IEnumerator waitForAttackFinish(float duration)
    {
        yield return new WaitForSeconds(duration);

        if (property.keepAttacking)
        {
            resetAttacking();
        }
        else
        {
            dismiss();
        }
    }

    public override void dismiss()
    {
        _isShowing = false;
        _isDead = false;
        _isAttacking = false;

        if (enemyAnimation != null)
        {
            enemyAnimation.receiveEvent("dismiss");
        }
        base.dismiss();
    }

}
