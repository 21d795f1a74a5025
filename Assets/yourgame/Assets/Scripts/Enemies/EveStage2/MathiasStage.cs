/*
 * Sets up the boss fight. It clones Mathias from the generator at mathiasPos, hooks the boss
 * delegates and lays out the backgrounds. The first attack starts when the stage's opening
 * animation ends, and the game is won when Mathias is dismissed. While a charge ball is alive, the
 * enemy HP bar shows the ball instead of the boss. Each creeps slide moves the background layers
 * in parallax.
 */
using UnityEngine;

public class MathiasStage : StandardStage
{
	public Transform mathiasPos;
	
	public float slidingBgLength;
	
	protected Mathias mathias;
	
	protected override void OnInit ()
	{
		base.OnInit ();
		
		MathiasEnemyGenerator mathiasGenerator = (MathiasEnemyGenerator)enemyGenerator;
		mathias = mathiasGenerator.getMathias();
		
		mathias.transform.position = mathiasPos.position;
		// onInit runs only after positioning, because the clone was made without it.
		mathias.onInit();
		mathias.showUp();
		
		mathias.onChargeBallHPChanged += onChargeBallHPChanged;
		mathias.onChargeBallDismiss += onChargeBallDismiss;
		mathias.onSliding += onSliding;
		
		for (int i = 0; i < backgrounds.Length; i++)
		{
			backgrounds[i].transform.position = getBackgroundPos(i, false);
		}
	}
	
	public Vector3 getBackgroundPos(int i, bool isLeft)
	{
		int sign = isLeft ? 1 : -1;
		Vector3 ret = backgrounds[i].transform.position;
		// Later layers move farther. Example: with length 6, layers 0, 1 and 2 sit at x = 2, 4 and
		// 6 for isLeft, and at -2, -4 and -6 otherwise.
		ret.x = sign * slidingBgLength * (i + 1) / 3f;
		
		return ret;
	}
	
	protected override void onStartAnimationEnd ()
	{
		base.onStartAnimationEnd ();
		
		// Only this first attack is started here; each later one is chained by Mathias itself.
		mathias.attack();
	}
	
	protected override void onEnemyDismissed (Enemy enemy)
	{
		// Other dismissed enemies, such as summoned minions, do not end the stage.
		if(enemy == mathias)
		{
			winGame();
		}
	}

	protected void onChargeBallHPChanged(float prevHP, float hp)
	{
        if (!isUIHidden)
        {
			enemyHPBarWrapper.gameObject.SetActiveRecursively(true);
			
			enemyName.text = "Fire Ball";
			
			enemyName.Commit();
			
			mathias.setFireballIcon(enemyIcon);
			
			displayingEnemy = mathias;
			
			float maxHP = mathias.getChargeBallMaxHP();
			// Example: max 50, prevHP 50 and hp 20 animate the bar from 1.0 to 0.4.
			enemyHPBarIndicator.setIndexAnimated(prevHP / maxHP, hp / maxHP);
		}
	}
	
	protected void onChargeBallDismiss()
	{
		displayingEnemy = null;
		enemyHPBarWrapper.gameObject.SetActiveRecursively(false);
	}
	
	// onSliding
	protected void onSliding(bool isLeft)
	{
		for (int i = 0; i < backgrounds.Length; i++)
		{
			// The move lasts the boss's full slide sequence, so the backgrounds arrive as the boss
			// returns.
			iTween.MoveTo(backgrounds[i].gameObject, iTween.Hash("position", getBackgroundPos(i, isLeft), "time", mathias.getTotalSlidingDuration(),
				"easeType", iTween.EaseType.linear));
		}
	}
}
