/*
 * Controls a dragon built from a chain of body-part sprites that wave continuously. Each round
 * places random weak points and feedback points on its middle parts, tweens the dragon back to its
 * tail position, then moves it toward its head position at a speed that rises as HP falls. Hitting
 * a weak point damages the dragon. Hitting a feedback point damages the player. On reaching the
 * head, the dragon heals for each weak point left unhit. The cycle runs resetAttacking → nextRound
 * → doNextRound → startMoving → updateMove → nextMoveStep → resetAttacking.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

//老版本的SilverDragon，引擎重构后使用
public class SilverDragon : StandardEnemy
{
	public new class SilverDragonProperty:StandardEnemyProperty
	{
		public int bodyPartCount;
		public float healPerMiss;
		public float minMoveSpeed;
		public float maxMoveSpeed;
		public List<float> weakPointPD;
		public float feedbackPointP;
		public float feedbackDamage;
	}
	private SilverDragonProperty property
    {
        get
        {
            return (SilverDragonProperty)_property;
        }
    }
	
	public override Type getPropertyType ()
	{
        return typeof(SilverDragonProperty);
    }
	
	public class FeedbackPoint:EventPoint
	{
		public FeedbackPoint(object owner, Transform transform, float priority):base(owner, transform, priority)
		{
		}
	}
	
	public static Vector3 bodyHeadContactPos = new Vector3(0.4f, 0, 0);
	public static float backToTailDuration = 3;

	/// <summary>
	/// π/4 apart means 8 consecutive parts span one full wave.
	/// </summary>
	protected const float wavePhaseInterval = Mathf.PI / 4;	// 8 bodyparts per circle
	/// <summary>
	/// 2π × 0.2 rad/s gives one full wave cycle every 5 s.
	/// </summary>
	protected const float waveSpeed = 2 * Mathf.PI* 0.2f;	// circle frequency
	protected const float waveMagnitude = 0.15f;
	
	protected Vector3 tailOffset;
	public static Vector3 moveVector = new Vector3(1, 0, 0);
	protected Vector3 headPos;
	protected Vector3 tailPos;
	
	protected List<SilverDragonBodyPart> bodyParts = new List<SilverDragonBodyPart>();
	protected float  wavePhase; // 波动相位，在update中更新
	
	protected bool isMoving;

	protected bool roundEnd;
	protected bool isWavingBody;
	
	protected int missCount;	// finished hitting
	
	protected List<FeedbackPoint> feedbackPoints = new List<FeedbackPoint>();
	
	public delegate void OnResetWeakPoints();
	public OnResetWeakPoints onResetWeakPoints;
	
	/// <summary>
	/// The first and last three parts are never given weak or feedback points; resetWeakPoints uses
	/// only the parts in between.
	/// </summary>
	protected int bodyPartPreCount = 3;
	protected int bodyPartPostCount = 3;
    public override void onInit()
    {
        base.onInit();

        Vector3 offset = new Vector3(-0.315f, 0, 0);
        int bodyPartTotalCount = property.bodyPartCount + bodyPartPreCount + bodyPartPostCount;
        // Example: bodyPartCount 4 gives 10 parts and a first x of 0.315 × 9 + 0.4 = 3.235. Each
        // part steps 0.315 lower, so the last part ends at 0.4, the head contact point.
        Vector3 pos = offset * (-(bodyPartTotalCount - 1)) + bodyHeadContactPos;
		
        // Example: -3.235 + 0.315 × 3 = -2.29, so tailPos lies 2.29 units left of headPos.
        tailOffset = -pos - offset * bodyPartPreCount;

        headPos = transform.position;
        tailPos = headPos + tailOffset;
		
		float zOrder = 0;
        for (int i = 0; i < bodyPartTotalCount; i++)
        {
            GameObject obj = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("SilverDragonBodyPart"));
            SilverDragonBodyPart bodyPart = obj.GetComponent<SilverDragonBodyPart>();

            bodyPart.transform.parent = transform;
            bodyPart.transform.localPosition = new Vector3(pos.x, pos.y, zOrder);
            pos += offset;
			
			// Each part gets a z 0.001 greater than the one before, which fixes their draw order.
			zOrder += 0.001f;

            bodyParts.Add(bodyPart);
        }
		
		isWavingBody = true;
    }
	
	protected override void Update ()
	{
		base.Update();
		
		if(isWavingBody)
			updateWaveBody();

		if(isMoving)
			updateMove();
	}
	
	public override void showUp ()
	{
		base.showUp ();
		
        foreach (SilverDragonBodyPart bodyPart in bodyParts)
        {
            bodyPart.reset();
        }
		roundEnd = false;
		
		stopAttacking();
	}
	
    protected void updateWaveBody()
    {   
        wavePhase += Time.deltaTime * waveSpeed;
		// Wrapping at 2π keeps the phase small without changing the sine.
		wavePhase %= 2 * Mathf.PI;
		
        for (int i = 0; i < bodyParts.Count; i++)
        {
            // Example: part 2 at phase 0 sits at 0.15 × sin(π/2) = 0.15 above the contact y.
            float waveOffset = waveMagnitude * Mathf.Sin(i * wavePhaseInterval + wavePhase);
            Vector3 pos = bodyParts[i].transform.localPosition;
            bodyParts[i].transform.localPosition = new Vector3(pos.x, waveOffset	+ bodyHeadContactPos.y , pos.z);
        }
    }

	// returns to tail and start moving from the tail
	public void resetToTail()
	{
		resetWeakPoints();
		
		backToTail();
	}
	
	protected void resetWeakPoints()
	{
		List<Transform> weakPointTrans = new List<Transform>();
		List<Transform> feedbackPointTrans = new List<Transform>();
		
		missCount = 0;
       // Only indices from bodyPartPreCount up to bodyPartPreCount + bodyPartCount get points.
       for (int j = bodyPartPreCount; j < bodyPartPreCount + property.bodyPartCount; j++)
        {
			SilverDragonBodyPart bodyPart = bodyParts[j];
            bodyPart.reset();
			
			// choose a distribution at first, and then choose positions
			float p = UnityEngine.Random.value;
			List<float> pd = property.weakPointPD;
			
			float sumP = 0;
			int weakPointCount = 0;
			// Cumulative pick. Example: with PD [0.5, 0.3, 0.2] and p = 0.65, the sums 0.5 and
			// then 0.8 give 2 weak points. If p is at or above the total, the count is 0.
			for (int i = 0; i < pd.Count; i++)
			{
				sumP += pd[i];
				if (p < sumP)
				{
					weakPointCount = i + 1;
					break;
				}
			}
			
			// missCount starts as the total weak points placed; each hit lowers it, and the rest
			// heal the dragon at the head.
			if (weakPointCount > 0)
			{
				missCount += weakPointCount;
				for (int i = 0; i < weakPointCount; i++)
				{
					Transform trans = bodyPart.chooseAWeakPoint();
					weakPointTrans.Add(trans);
				}
			}
			
			p = UnityEngine.Random.value;
			// Drawn from the same hidden sprites after the weak points; SilverDragonBodyPart
			// throws if the part runs out.
			if (p < property.feedbackPointP)
			{
				Transform trans = bodyPart.chooseAFeedBackPoint();
				feedbackPointTrans.Add(trans);
			}
        }
		
		// Old points leave _eventPoints before the new ones are added, so each round's set
		// replaces the last.
		foreach (WeakPoint wp in weakPoints)
		{
			_eventPoints.Remove(wp);
		}
        weakPoints = createWeakPoints(weakPointTrans);
		foreach (WeakPoint wp in weakPoints)
		{
			_eventPoints.Add(wp);
		}
		
		foreach (FeedbackPoint fp in feedbackPoints)
		{
			_eventPoints.Remove(fp);
		}
		feedbackPoints = createFeedbackPoints(feedbackPointTrans);
		foreach (FeedbackPoint fp in feedbackPoints)
		{
			_eventPoints.Add(fp);
		}
		
		if (onResetWeakPoints != null)
		{
			onResetWeakPoints();
		}
	}
	
	protected virtual List<FeedbackPoint> createFeedbackPoints(List<Transform> feedbackPointTrans)
	{
		List<FeedbackPoint> ret = new List<FeedbackPoint>();
		foreach (Transform trans in feedbackPointTrans)
		{
			FeedbackPoint ep = new FeedbackPoint(this, trans, 0);
			ret.Add(ep);
		}
		
		return ret;
	}

    public void backToTail()
    {
        // The tween takes backToTailDuration, the same time doNextRound waits before starting to
        // move.
        iTween.MoveTo(gameObject, iTween.Hash("position", tailPos, "time", backToTailDuration, "easetype", iTween.EaseType.easeInOutQuart));
    }
	
	public void startMoving()
	{
		isMoving = true;
	}
	
    protected void updateMove()
    {
        // move an amount that is calculated by distance
        float avgMoveSpeed = Mathf.Lerp(property.maxMoveSpeed, property.minMoveSpeed, hp / property.attribute.hp);
        transform.position += moveVector * avgMoveSpeed * Time.deltaTime;

        // A negative ratio means the dragon has passed headPos, so it snaps back to headPos and
        // the move ends.
        if ((headPos - transform.position).x / moveVector.x < 0)
        {
            transform.position = headPos;
            isMoving = false;

            nextMoveStep();
        }
    }

	protected void nextMoveStep()
	{
		if(isAttackingPaused || isGoingToDie())
			return;

		// Example: 2 unhit weak points with healPerMiss 5 heal 10 HP.
		hp += missCount * property.healPerMiss;
		
		resetAttacking();
	}
	
	protected override bool shouldShowAttackWarning ()
	{
		return false;
	}

    public override void attack()
    {
		// this is a temp case for demo only
		roundEnd = true;
		
        // roundEnd set here makes the next resetAttacking start a new round.
        base.attack();
    }

    public override void resetAttacking()
    {
        base.resetAttacking();
		
        // Either condition stops attacking, clears the flag and starts the next round.
        if (isAttackingPaused || roundEnd)
		{
			stopAttacking();
			roundEnd = false;
			
			nextRound();
		}
    }

    public void nextRound()
    {
        StartCoroutine(doNextRound());
    }

    protected IEnumerator doNextRound()
    {
        resetToTail();
        yield return new WaitForSeconds(backToTailDuration);
		
        startMoving();
    }
	
	public override void reduceHPAt (object source, float damage, EventPoint eventPoint)
	{
		// A feedback point hurts the player by feedbackDamage; the dragon takes no damage and the
		// point stays registered.
		if (typeof(FeedbackPoint).IsAssignableFrom(eventPoint.GetType()))
		{
			stage.receiveBeingAttackedEvent(new BeingAttackedEvent(this, property.feedbackDamage));
		}
		else
		{
			base.reduceHPAt (source, damage, eventPoint);
			missCount--;

			SilverDragonBodyPart.hitAt(eventPoint.transform);

			SilverDragonStage silverDragonStage = (SilverDragonStage)stage;
			// The hit point is removed from the stage so it cannot be struck again.
			silverDragonStage.deregisterEventPoints(new List<EventPoint> { eventPoint });
		}
	}

    public override void die()
    {
        if (_isDead)
            return;
        _isDead = true;
        if (onEnemyDead != null)
            onEnemyDead(this);

        float returnSpeed = 6;
        // The dragon returns to headPos at 6 units/s, and iTween calls onDie when it arrives.
        // Example: 3 units away takes 0.5 s.
        iTween.MoveTo(gameObject, iTween.Hash("position", headPos, "time", (headPos.x - transform.position.x) / returnSpeed, "easetype", iTween.EaseType.linear, "oncomplete", "onDie"));
    }
}
