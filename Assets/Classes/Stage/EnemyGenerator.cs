/*
 * Base for stage components that spawn enemies over time. Update stops while quitting or once
 * isFinished is true; otherwise, while generating, it advances timePassed and passes the frame
 * delta to updateGenerateEnemy. reset, called from onInit, turns generation off, so
 * setIsGenerating(true) is needed before anything spawns.
 */
using UnityEngine;

public abstract class EnemyGenerator : StageComponent
{
	public delegate void OnPauseAfterSet(EnemyGenerator sender);

	public static OnPauseAfterSet onPauseAfterSet;

	protected bool isGenerating;
	
	protected float _timePassed;
	
	public abstract int getCurrentWaveIndex();
	
	public abstract bool isFinished();
	
	protected abstract void updateGenerateEnemy(float deltaTime);
	
	public override void onInit()
	{
		reset();
	}
	
	public void setIsGenerating(bool value)
	{
		isGenerating = value;
	}

	public float timePassed
	{
		get {
			return _timePassed;
		}
	}
	
	protected override void Update()
	{
		if (isQuitting) {
			return;
		}
		
		if (isFinished()) {
			return;
		}
		
		if (isGenerating) {
			_timePassed += Time.deltaTime;
			updateGenerateEnemy(Time.deltaTime);
		}
	}
	
	public virtual void reset()
	{
		_timePassed = 0;
		isGenerating = false;
	}

}
