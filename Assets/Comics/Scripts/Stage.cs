/*
 * Runs one battle stage in a Unity scene. It is configured through setComponentList and wired to
 * static player, enemy, skill and damage events in OnStart. From there a state machine moves
 * through optional intro scripts and an enemy info panel into play. Enemies sit in fixed slots
 * found as scene objects and are tracked in parallel lists of points, occupants and free holes.
 * When every slot is empty and the generator has finished, or a finish has been flagged, winGame
 * or gameOver records the result, may show closing scripts, and raises onStageEnd. OnDestroy runs
 * release to drop the subscriptions, except while the application is quitting.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class Stage : MonoBehaviour {

	/// <summary>
	/// These static events are shared by every Stage instance. Start raises onStageStart and
	/// endStage raises onStageEnd, each only when a listener is attached.
	/// </summary>
	public delegate void OnStageEnd(Stage sender);
	public static OnStageEnd onStageEnd;
	
	public delegate void OnStageStart(Stage sender);
    public static OnStageStart onStageStart; 
	
    /// <summary>
    /// Phases are ordered, and moveToNextState depends on that through its &lt; comparisons:
    /// Init(-1) lasts until OnStart, then Start, Script, EnemyInfo, Game. Update calls OnUpdate
    /// only from State_Start onward.
    /// </summary>
    public const int State_Init = -1;
    public const int State_Start = 0;
    public const int State_Script = 1;
    public const int State_EnemyInfo = 2;
    public const int State_Game = 3;
	protected int state = State_Init;
	
	public delegate void DidEnemyDie(Enemy enemy);
	public DidEnemyDie didEnemyDie;
	
	public delegate void DidEnemyDismissed(int index, Enemy enemy);
	public DidEnemyDismissed didEnemyDismissed;
	
	public GameObject winBtn;
	protected GameObject pauseUI;
	
	public Player player;
	
	protected Vector3 cameraPos;
	/// <summary>
	/// Number of hole slots. OnStart looks up scene objects named pt0 to pt{pointCount-1}, so the
	/// default of 9 needs pt0..pt8.
	/// </summary>
	public int pointCount = 9;
	public float tappingAreaSize = .4f;
	
	protected LevelStatus levelStatus;
	protected bool isReplay;
	protected Dialog dialog;
	
	protected LevelSetting.LevelSettingProperty levelSetting;
	
	private bool isQuitting = false;
	protected bool isStarted = false;
	protected bool isGameStarted = false;
	
	/// <summary>
	/// points, freeHoles and enemies line up by slot index. enemies[i] is the occupant of points[i]
	/// or null, and freeHoles holds the points that currently have no occupant.
	/// </summary>
	public List<Transform> points;
	public tk2dSprite[] backgrounds;
	public List<Transform> freeHoles;
	
	public List<Enemy> enemies;
	protected string bgmName;
	
	protected EnemyGenerator enemyGenerator;
	protected StageStory stageStory;
	protected EnemyInfoPanel enemyInfoPanel;
	
	/// <summary>
	/// Counted up in enemyGeneratedAt and down in onEnemyDead or onEnemyDismissed. It can differ
	/// from the number of non-null slots, because a dead enemy keeps its slot until it is
	/// dismissed.
	/// </summary>
	private int _aliveEnemyCount;
	public int aliveEnemyCount { get { return _aliveEnemyCount; } }
	
	protected HitTestObject showAlertMessageHTO = new HTOAll();
		
	public BeingDamagedVFX beingDamagedVFX;
	public GameObject blockVFX;
	
	protected abstract void OnInit();
	protected abstract void OnGameStart();
	
	/// <summary>
	/// gameDuration accumulates only the spans between startGenerator (which stamps setStartTime)
	/// and stopGameDurationCounter, so the breaks between waves are left out of the timed result.
	/// </summary>
	protected float gameDuration = 0;
	protected float setStartTime;
	
	/// <summary>
	/// Set by onPauseAfterSet. While it is true, an empty board in onEnemyDismissed starts the next
	/// wave instead of ending the stage.
	/// </summary>
	protected bool isGeneratorPausedForAnimation = false;
	
	protected float weaponStatusMax = 0;
	protected float weaponStatus = 0;
	
	protected bool isFinished = false;
	protected bool isWinning = false;
	/// <summary>
	/// When isGoingToFinish is set, the next empty board ends the stage according to isWinning,
	/// without consulting the generator.
	/// </summary>
	protected bool isGoingToFinish = false;
	
	protected bool isNewDurationRecord = false;
	protected int prevGrade;
	protected int grade;
		
	public Attacker attacker;
	
	public abstract Rect attackableFrame { get; }
	public abstract float pointSpaceWidth { get; }
	
	/// <summary>
	/// Marks the shutdown so that OnDestroy skips release while the application is quitting.
	/// </summary>
	protected void OnApplicationQuit() {
		isQuitting = true;
	}
	
	protected void OnDestroy(){
		if (isQuitting) {
			return;
		}
		this.release();
	}
	
	/// <summary>
	/// Going to the background opens the pause menu. setDisplayPauseMenu ignores this before the
	/// game has started or after it has finished.
	/// </summary>
	protected void OnApplicationPause(bool isPause) {
		if (isPause) {
			setDisplayPauseMenu(true);
		}
	}
	
	/// <summary>
	/// Hides the pause UI, found by its scene path, and announces the stage. OnStart, which does
	/// the setup, is public and is not called from here.
	/// </summary>
	protected void Start() {
		pauseUI = GameObject.Find("/UI/StagePauseUI");
		pauseUI.SetActiveRecursively(false);
		
		if (onStageStart != null) {
			onStageStart(this);
		}
	}
	
	public void OnStart() {
    	// Outside debug builds the win button is removed from the scene.
    	if (!Debug.isDebugBuild) {
			Destroy(winBtn);
		}
        // The camera's starting position is kept so that shakeCamera can reset to it before each
        // shake.
        cameraPos = Camera.main.transform.position;
        levelSetting = SharedData.getCurrentLevelSettings()[SharedData.selectedLevelIndex];
		levelStatus = player.zoneStatusList[SharedData.selectedZoneIndex].levelStatusList[SharedData.selectedLevelIndex];
		// A level that has already been passed counts as a replay, which skips the intro, enemy
		// info, wave, win and lose scripts.
		isReplay = levelStatus.isPassed;
		
		//generate points
		this.points = new List<Transform>(pointCount);
		this.freeHoles = new List<Transform>(pointCount);
		this.enemies = new List<Enemy>(pointCount);
		// Each slot starts free and empty. The null placeholders let enemies be indexed by slot.
		for(int i = 0; i < pointCount; i ++) {
			Transform point = GameObject.Find("pt" + i).transform;
			points.Add(point);
			this.freeHoles.Add(point);
			this.enemies.Add(null);
		}
		
		// Subscribed directly because isInputEnabled starts true. After this, setInputEnabled
		// keeps the subscription in step with that flag, and its early return relies on the two
		// matching.
		DefaultUIGestureRecognizer.sharedInstance.onTouchTapped += this.onUITapped;
		
		//dialog
		dialog = Dialog.create();
		dialog.transform.position = new Vector3(0, 0, -4);
		
		//player delegate
		Player.onPlayerDie += this.onPlayerDie;
		Player.onPlayerHPChange += this.onPlayerHPChange;
		Player.onPlayerArmorChange += this.onPlayerArmorChange;
		Player.onPlayerStatusStart += this.onPlayerStatusStart;
		Player.onPlayerStatusStop += this.onPlayerStatusStop;
		
		//enemy
		Enemy.onEnemyHPUpdate += this.onEnemyHPUpdate;
		Enemy.onEnemyDead += this.onEnemyDead;
		Enemy.onEnemyAttacked += this.onEnemyAttacked;
		Enemy.onEnemyDismissed += this.onEnemyDismissed;
		Skill.didSkillFinished += this.didSkillFinished;
		
		isFinished = false;
		isGoingToFinish = false;
		
		StageScriptDialog.ZPos = -3;

		BeingAttackedEvent.onBeingDamaged += this.onBeingDamaged;
		BeingAttackedEvent.onDamageBlocked += this.onDamageBlocked;
		
		// Subclass setup runs after the slots, dialog and event subscriptions exist, and before
		// the phase becomes State_Start.
		OnInit();
		
		state = State_Start;
		
		// A fixed track plays during the intro phases, and startGame switches to bgmName.
		Utility.playMusic("DVBirds", true);
		moveToNextState();
	}
	
	/// <summary>
	/// Advances to the first applicable phase after the current one. Each branch requires state to
	/// be below its own value, so coming back here after a phase moves on instead of repeating it.
	/// Example: a first play with begin scripts goes from Start(0) to Script(1).
	/// onStartScriptFinish then calls back, the first test fails because 1 &lt; 1 is false, and the
	/// stage moves to EnemyInfo if a panel exists, otherwise to Game. A replay jumps from 0
	/// straight to Game. Once in Game, the call does nothing.
	/// </summary>
	protected void moveToNextState() {
		if (state < State_Script && ! isReplay && stageStory != null && stageStory.stageBeginScripts != null && stageStory.stageBeginScripts.Count > 0) {
			state = State_Script;
			setInputEnabled(false);
			setCombatSystemEnabled(false);
			StageScriptDialog.onScriptFinish += this.onStartScriptFinish;
			StageScriptDialog.ShowScripts(stageStory.stageBeginScripts);
				
		} else if (state < State_EnemyInfo && ! isReplay && enemyInfoPanel != null) {
			state = State_EnemyInfo;
			setInputEnabled(false);
			setCombatSystemEnabled(false);
			// The panel's onFinish, wired in setComponentList, leads back here through
			// onEnemyInfoPanelFinish.
			enemyInfoPanel.display();
		} else if (state < State_Game) {
			
			state = State_Game;
			//game start
			startGame();
		}
	}

    protected void Update() {
        if (this.state >= State_Start) {
            OnUpdate();
        }
    }
	
	protected virtual void OnUpdate() {
		
	}
	
    /// <summary>
    /// Marks the game as started so the pause menu can open, switches to the stage music, and
    /// enables input and combat, which also turns on enemy generation, before the subclass hook
    /// runs.
    /// </summary>
    protected virtual void startGame() {
		isStarted = true;
    	Utility.playMusic(bgmName, true);
		setInputEnabled(true);
		setCombatSystemEnabled(true);
        OnGameStart();
    }

    protected virtual void winGame() {
		
		// The isFinished guard makes repeat calls from onEnemyDismissed or from subclasses do
		// nothing.
		if (isFinished) {
			return;
		}
		Utility.playMusic("victory", false);
		this.setInputEnabled(false);
		this.setCombatSystemEnabled(false);
		
        isFinished = true;
		isWinning = true;
		
        // Closes the last timed span so that getGameDuration includes the final wave.
        stopGameDurationCounter();
		
        int zoneIndex = SharedData.selectedZoneIndex;
        int levelIndex = SharedData.selectedLevelIndex;

		print ("level pass:" + zoneIndex + " " + levelIndex);
		
		bool shouldSave = false;
		
        // A first clear always saves. A replay saves only when the rounded duration beats the
        // stored best. When saving, bestGameDuration becomes this run's duration.
        if (! levelStatus.isPassed) {
			levelStatus.isPassed = true;
			shouldSave = true;
        } else if (getGameDuration() < levelStatus.bestGameDuration) {
			isNewDurationRecord = true;
			shouldSave = true;
        }
		
		if (shouldSave) {
			levelStatus.bestGameDuration = getGameDuration();
			
			FlurryController.LogEvent("Best Game Duration Stage:" + zoneIndex + " Level:" + levelIndex, "duration", "" + getGameDuration());
		}
		
		prevGrade = levelStatus.grade;
		
		grade = LevelStatus.getGrade(getGameDuration(), levelSetting.superDuration);
        // Rewards are given only when the new grade number is below the stored one.
        if (levelStatus.grade > grade) {
			// Only the difference from what the previous grade already earned is paid. Example:
			// with expGain 100 and award portions of 0.5 for the old grade and 1 for the new one,
			// the subtractor is round(50) = 50 and the award is round(100 - 50) = 50. A previous
			// grade outside the gradeNames range pays in full.
			int expAwardSubtractor = Mathf.RoundToInt(levelStatus.grade < LevelStatus.gradeNames.Length ? LevelStatus.gradeAwardPortion[levelStatus.grade] * levelSetting.expGain : 0);
			
			if (levelStatus.grade < LevelStatus.gradeNames.Length) {
				Debug.Log (LevelStatus.gradeAwardPortion[levelStatus.grade]);
			}

			int expFinalAward = Mathf.RoundToInt(LevelStatus.gradeAwardPortion[grade] * levelSetting.expGain - expAwardSubtractor);
			playerGainExp(expFinalAward);

			// Money is granted only when the previous grade lies outside the gradeNames range.
			// Otherwise the subtractor equals moneyGain and the award is 0.
			int moneyAwardSubtractor = levelStatus.grade < LevelStatus.gradeNames.Length ? levelSetting.moneyGain : 0;
			int moneyFinalAward = levelSetting.moneyGain - moneyAwardSubtractor;
			player.money += moneyFinalAward;

			levelStatus.grade = grade;
        }
        player.checkFlurryMoneyReach();
		SharedData.savePlayer(player);
		
		levelStatus.winCount ++;
		FlurryController.LogEvent("Win Stage:" + zoneIndex + " Level:" + levelIndex, "win count",  "" + levelStatus.winCount);
		
		// On a replay, or when there are no win scripts, the win is finalized at once. Otherwise
		// onWinScriptFinish finalizes it after the dialogue.
		if (! isReplay && stageStory != null && stageStory.stageWinScripts != null && stageStory.stageWinScripts.Count > 0) {
			StageScriptDialog.onScriptFinish += this.onWinScriptFinish;
			StageScriptDialog.ShowScripts(stageStory.stageWinScripts);
		} else {
			winGameEnd();
		}
    }

    /// <summary>
    /// Ends the round as a loss: it records NO_GRADE, counts the loss and, as winGame does, shows
    /// lose scripts on a first play or ends at once. This path does not call SharedData.savePlayer.
    /// </summary>
    public virtual void gameOver() {
		this.setInputEnabled(false);
		this.setCombatSystemEnabled(false);
        isFinished = true;
		isWinning = false;
		
		grade = LevelStatus.NO_GRADE;
        
		Utility.playMusic("fail", false);
		
        int zoneIndex = SharedData.selectedZoneIndex;
        int levelIndex = SharedData.selectedLevelIndex;
		
		levelStatus.loseCount ++;
		FlurryController.LogEvent("Lose Stage:" + zoneIndex + " Level:" + levelIndex, "lose count",  "" + levelStatus.loseCount);
		
		if (! isReplay && stageStory != null && stageStory.stageLoseScripts != null && stageStory.stageLoseScripts.Count > 0) {
			StageScriptDialog.onScriptFinish += this.onLoseScriptFinish;
			StageScriptDialog.ShowScripts(stageStory.stageLoseScripts);
		} else {
			loseGameEnd();
		}
	}
	
	protected virtual void onStartScriptFinish() {
		setInputEnabled(true);
		// Unsubscribing before moveToNextState stops this handler from firing again for later
		// script sequences such as wave or win scripts.
		StageScriptDialog.onScriptFinish -= this.onStartScriptFinish;
		moveToNextState();
	}
	
	protected virtual void onEnemyInfoPanelFinish() {
		setInputEnabled(true);
        moveToNextState();
    }
	
	protected virtual void onWinScriptFinish() {
		winGameEnd();
	}
	
	/// <summary>
	/// Both win and loss end by running the subclass hook and then raising onStageEnd.
	/// </summary>
	protected void winGameEnd() {
		onGameWin();
		endStage();
	}
	
	protected virtual void onLoseScriptFinish() {
		loseGameEnd();
	}
	
	protected void loseGameEnd() {
        onGameOver();
		endStage();
	}
	
	protected virtual void endStage() {
		if (onStageEnd != null) {
			onStageEnd(this);
		}
	}
	
	protected abstract void hideUI();
	protected abstract void onGameWin();
	protected abstract void onGameOver();
	
	protected virtual void onPlayerDie(Player sender) {
		gameOver();
	}
	
	protected virtual void onPlayerHPChange(Player sender) {
	}

	protected virtual void onPlayerArmorChange(Player sender) {
		
	}
	
	protected virtual void onPlayerStatusStart(Player sender, PlayerStatus status){
		
	}
	
	protected virtual void onPlayerStatusStop(Player sender, PlayerStatus status){
		
	}
	
	public virtual void setDimBackground(bool isDim) {
		
	}
	
	public void setAttacker(Attacker attacker) {
		this.attacker = attacker;
		attacker.onAttackDidntHitEnemy += this.onAttackDidntHitEnemy;
	}
	
	public virtual void onAttackDidntHitEnemy() {
		//nothing
	}
	
	public EnemyGenerator getEnemyGenerator() {
		return enemyGenerator;
	}
	
	/// <summary>
	/// Applies the stage configuration. backgrounds is indexed by sprite-name position, so it needs
	/// at least as many entries as getBackgroundSpriteNames returns. The enemy info panel is
	/// instantiated from a resource name, and its finish event feeds moveToNextState. Without a
	/// name, enemyInfoPanel stays null and that phase is skipped.
	/// </summary>
	public virtual void setComponentList(StageComponentList list) {
		bgmName = list.getBgmName();
		
		List<string> spriteNames = list.getBackgroundSpriteNames();
		if (spriteNames != null) {
			for (int i=0; i<spriteNames.Count; i++) {
				TK2DUtility.sharedInstance.changeSprite(backgrounds[i], list.getBackgroundSpriteCollectionName(), spriteNames[i]);
			}
		}
		
		stageStory = list.getStageStory();
		enemyGenerator = list.getEnemyGenerator();
		
		if (list.getEnemyInfoPanelName() != null) {
			enemyInfoPanel = ((GameObject)Instantiate(LocalResources.sharedInstance.load(list.getEnemyInfoPanelName()))).GetComponent<EnemyInfoPanel>();
			enemyInfoPanel.onFinish += this.onEnemyInfoPanelFinish;
			enemyInfoPanel.transform.position = new Vector3(0, 0, -3);
		}
	}
	
	/// <summary>
	/// Places a new enemy in the slot at index. It is counted alive, recorded, its point is taken
	/// out of freeHoles, and it is moved onto that point. It inherits the current combat pause, so
	/// an enemy spawned while combat is off does not attack.
	/// </summary>
	public virtual void enemyGeneratedAt(int index, Enemy enemy) {
		this._aliveEnemyCount ++;
		
		this.enemies[index] = enemy;
		enemy.isAttackingPaused = !isCombatSystemEnabled;
		//delete holes
		this.freeHoles.RemoveAll(delegate(Transform t) {
			return t == this.points[index];
		});
		enemy.transform.position = this.points[index].position;
	}	
	
	/// <summary>
	/// Stops any running shake and snaps back to the stored camera position first, so overlapping
	/// shakes do not shift the camera's rest point.
	/// </summary>
	public virtual void shakeCamera(bool isUIStatic, Vector3 magnitude, float duration) {
		iTween.Stop(Camera.main.gameObject);
		Camera.main.transform.position = cameraPos;
		iTween.ShakePosition(Camera.main.gameObject, magnitude, duration);
	}
	
	protected virtual void onEnemyHPUpdate(Enemy enemy, float prevHp, float hp) {
		
	}
	
	protected virtual void onEnemyDead(Enemy enemy) {
		
		// Enemies that are not in the slot list are logged and ignored, so they never change the
		// alive count.
		if (!this.enemies.Contains(enemy)) {
			Debug.Log ("Unmanaged enemy:" + enemy.name);
			return;
		}
		
		this._aliveEnemyCount --;
		
		if (this.didEnemyDie != null) {
			this.didEnemyDie(enemy);
		}
	}
	
    /// <summary>
    /// Waits for the duration in scaled time, then restores normal speed.
    /// </summary>
    protected IEnumerator delayResumeTimeScale(float duration) {
        yield return new WaitForSeconds(duration);
        Time.timeScale = 1f;
    }
	
	protected IEnumerator bossDieAnimation() {
		//make sure no other enemy die before bossDie
		yield return new WaitForFixedUpdate();
		
		// Sound effects are switched off for the loop only if they were on, and are switched back
		// on afterwards.
		bool isSFXEnabled = Utility.isSFXEnabled;
		if (isSFXEnabled) {
			Utility.setSFXEnabled(false);
		}
		
		foreach (Enemy enemy in this.enemies) {
			if (enemy != null) {
				enemy.die();
			}
		}
		
		if (isSFXEnabled) {
			Utility.setSFXEnabled(true);
		}
		
		hideUI();
	}
	
	protected virtual void onEnemyAttacked(Enemy enemy) {
		
	}
	
	/// <summary>
	/// Frees the slot of a departing enemy and, once the board is empty, decides what comes next.
	/// An enemy for which isGoingToDie() is false is counted down here; onEnemyDead is the other
	/// place the count drops.
	/// </summary>
	protected virtual void onEnemyDismissed(Enemy enemy) {
		
		if (!this.enemies.Contains(enemy)) {
			Debug.Log ("Unmanaged enemy:" + enemy.name);
			return;
		}
		
		if (!enemy.isGoingToDie()) {
			this._aliveEnemyCount --;
		}
		
		int index = this.enemies.IndexOf(enemy);
		this.enemies[index] = null;
		this.freeHoles.Add(this.points[index]);
		
		if (didEnemyDismissed != null) {
			didEnemyDismissed(index, enemy);
		}
		
		// Nothing more happens while any slot is occupied or once the round has finished. An empty
		// board means freeHoles again holds all pointCount points.
		if (isFinished || freeHoles.Count != pointCount) {
			return;
		}
		
		// Order of priority: a flagged finish comes first, then an exhausted generator means
		// victory, then a generator paused after a set starts the next wave.
		if (isGoingToFinish){
			if (isWinning) {
				winGame();
			}else {
				gameOver();
			}
		}else if (enemyGenerator.isFinished()) {
			winGame();
		}else if (isGeneratorPausedForAnimation) {
			
			//next wave
			stopGameDurationCounter();
			
			List<StageScript> scripts = null;
			if (stageStory != null) {
				scripts = stageStory.getWaveScripts(enemyGenerator.getCurrentWaveIndex());
			}
			
			if (! isReplay && scripts != null && scripts.Count > 0) {
				this.setInputEnabled(false);
				StageScriptDialog.onScriptFinish += this.onWaveScriptFinish;
				StageScriptDialog.ShowScripts(scripts);
			} else {
				onAutoPauseEnd();
			}
		}
	}
	
	protected virtual void onWaveScriptFinish() {
		StageScriptDialog.onScriptFinish -= this.onWaveScriptFinish;
		// Generation restarts before input comes back.
		onAutoPauseEnd();
		this.setInputEnabled(true);
	}
	
	/// <summary>
	/// Rounded up to whole seconds, so 12.1 s of play reports 13.
	/// </summary>
	public int getGameDuration() {
		return (int)Mathf.Ceil(gameDuration);
	}
	
	public virtual void receiveEvent(EventPointTriggerrer eventPointTriggerrer) {

	}
	
	public virtual void receiveBeingAttackedEvent(BeingAttackedEvent beingAttackedEvent) {
		// Attacks that arrive after the round has finished are dropped.
		if (isFinished) {
			return;
		}
		beingAttackedEvent.evaluate(this, player);
	}
	
	protected virtual void onBeingDamaged(BeingAttackedEvent sender, float netDamage) {
		beingDamagedVFX.damage();
	}
	
	protected virtual void onDamageBlocked(BeingAttackedEvent sender) {
		// Only blocks by an Enemy or a subclass spawn the block effect, placed 0.3 units toward
		// negative z from the enemy, and play its sound.
		if (typeof(Enemy).IsAssignableFrom(sender.sender.GetType())) {
			Enemy enemy = (Enemy)sender.sender;
			GameObject instance = (GameObject) Instantiate(blockVFX);
			
			instance.transform.position = enemy.transform.position + Vector3.back * .3f;
        	Utility.playOneShot("Blocking");
		}
	}
	
	public void gainMoney(int amount) {
		player.money += amount;
	}
	
	public void gainHP(int amount) {
		player.setCurrentHP( player.getCurrentHP() + amount);
	}
	
	/// <summary>
	/// Called when the generator pauses after a set. The stage then waits in onEnemyDismissed for
	/// the board to empty before resuming.
	/// </summary>
	public virtual void onPauseAfterSet(EnemyGenerator sender) {
		isGeneratorPausedForAnimation = true;
	}
	
	protected virtual void onAutoPauseEnd() {
		restartGenerator();
	}
	
	/// <summary>
	/// Adds the span since the last startGenerator, so each call must be paired with a preceding
	/// startGenerator.
	/// </summary>
	protected void stopGameDurationCounter() {
		gameDuration += Time.time - setStartTime;
	}
	
	/// <summary>
	/// Clears the wave pause flag and restarts generation, which opens a new timed span.
	/// </summary>
	protected virtual void restartGenerator() {
		isGeneratorPausedForAnimation = false;
		startGenerator();
	}
	
	protected virtual void startGenerator() {
		enemyGenerator.setIsGenerating(true);
		
		setStartTime = Time.time;
	}
	
	public virtual void onWeaponStatusMaxChange(float value) {
		weaponStatusMax = value;
	}
	
	public virtual void onWeaponStatusChange(float value) {
		weaponStatus = value; 
	}
	
	protected virtual void didSkillFinished(Skill sender) {
		
	}
	
	protected virtual void onUITapped(GestureRecognizer sender, HitTestObject targetHTO, TouchEvent touch, Vector2 fromPos) {
		
	}
	
	public bool getIsFinished() {
		return isFinished;
	}
	
	protected void playerGainExp(int gain) {
		player.exp += gain;
	}
	
	/// <summary>
	/// The equality guard keeps the tap handler subscribed at most once, assuming the subscription
	/// matches isInputEnabled as OnStart sets up.
	/// </summary>
	public virtual void setInputEnabled(bool isEnabled) {
		if (isInputEnabled == isEnabled) {
			return;
		}
		isInputEnabled = isEnabled;
		if (isEnabled) {
			DefaultUIGestureRecognizer.sharedInstance.onTouchTapped += this.onUITapped;
		}else {
			DefaultUIGestureRecognizer.sharedInstance.onTouchTapped -= this.onUITapped;
		}
	}
	
	/// <summary>
	/// isInputEnabled starts true to match the tap subscription made directly in OnStart.
	/// </summary>
	protected bool isInputEnabled = true;
	protected bool isCombatSystemEnabled = true;
	
	/// <summary>
	/// Once the round has finished, combat can be turned off but not back on. The flag is stored
	/// before the attacker is updated, because setAttackerSystemEnabled combines the request with
	/// it. The generator and every current enemy's attack pause follow the same switch.
	/// </summary>
	public virtual void setCombatSystemEnabled(bool isEnabled) {
		if (isFinished && isEnabled) {
			return;
		}
		isCombatSystemEnabled = isEnabled;
		this.setAttackerSystemEnabled(isEnabled);
		
		enemyGenerator.setIsGenerating(isEnabled);
		
		foreach (Enemy enemy in enemies) {
			if (enemy != null) {
				enemy.isAttackingPaused = !isEnabled;
			}
		}
	}
	
	/// <summary>
	/// The attacker is enabled only when both the request and the combat flag are on, so enabling
	/// the attacker alone cannot override disabled combat.
	/// </summary>
	public void setAttackerSystemEnabled(bool isEnabled) {
		if (isFinished && isEnabled) {
			return;
		}
		attacker.setIsEnabled(isEnabled && isCombatSystemEnabled);
	}
	
	/// <summary>
	/// Showing the menu pauses input, combat, iTween and time; the pause handler is removed before
	/// it is added to avoid a double subscription. Hiding it re-enables input and combat only when
	/// isGameStarted is set, then restores time and tweens.
	/// </summary>
	public virtual void setDisplayPauseMenu(bool isDisplay) {
		if (isDisplay) {
			if (!isStarted || isFinished) {
				return;
			}
			this.setInputEnabled(false);
			this.setCombatSystemEnabled(false);
			iTween.Pause();
			Time.timeScale = 0;
			DefaultUIGestureRecognizer.sharedInstance.onTouchTapped -= this.onPauseMenuUITapped;
			DefaultUIGestureRecognizer.sharedInstance.onTouchTapped += this.onPauseMenuUITapped;
			pauseUI.SetActiveRecursively(true);
		} else {
			if (isGameStarted) {
				this.setInputEnabled(true);
				this.setCombatSystemEnabled(true);
			}
			iTween.Resume();
			Time.timeScale = 1f;
			DefaultUIGestureRecognizer.sharedInstance.onTouchTapped -= this.onPauseMenuUITapped;
			pauseUI.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// While the alert is showing, showAlertMessageHTO is registered with the gesture recognizer.
	/// onAlertDialogButtonTapped removes it, together with its own subscription, on the first
	/// button tap.
	/// </summary>
	protected void showAlertMessage(string title, string message) {
		DefaultUIGestureRecognizer.sharedInstance.addHitTestObject(showAlertMessageHTO);
		dialog.onDialogButtonTapped += this.onAlertDialogButtonTapped;
		dialog.showDialog(title, message);
		dialog.hideNoButton();
	}
	
	protected void onAlertDialogButtonTapped(Dialog sender, int index) {
		dialog.onDialogButtonTapped -= this.onAlertDialogButtonTapped;
		DefaultUIGestureRecognizer.sharedInstance.removeHitTestObject(showAlertMessageHTO);
	}
	
	/// <summary>
	/// Handles pause-menu buttons by hit-test object name. quit and win leave the scene with the
	/// time scale at 0.1. retry charges energy and reloads after marking the round finished and
	/// lost; when energy is short it shows an alert and stays paused.
	/// </summary>
	protected virtual void onPauseMenuUITapped(GestureRecognizer sender, HitTestObject targetHTO, TouchEvent touch, Vector2 fromPos) {
		switch(targetHTO.name) {
			case "quit":
				Time.timeScale = .1f;
				NavigationController.sharedInstance.popScene();
				break;
			case "retry":
				if (player.energyGenerator.getEnergy() < levelSetting.energyCost) {
					showAlertMessage("Energy Required", "You have not enough energy");
				} else {
					player.energyGenerator.useEnergy(levelSetting.energyCost);
					Time.timeScale = 1f;
					isFinished = true;
					isWinning = false;
					NavigationController.sharedInstance.reloadScene();
				}
				break;
			case "resume":
				setDisplayPauseMenu(false);
				break;
			case "win":
				// Marks the level passed with a fixed best duration of 15 and grade 0, and grants
				// the full exp and money, without going through winGame.
				levelStatus.isPassed = true;
				levelStatus.bestGameDuration = 15;
				levelStatus.grade = 0;
				player.exp += levelSetting.expGain;
				player.updateLevel();
				player.money += levelSetting.moneyGain;
				SharedData.savePlayer(player);
				Time.timeScale = .1f;
				NavigationController.sharedInstance.popScene();
				break;
		}		
	}
		
	/// <summary>
	/// Removes the static and shared subscriptions made in OnStart and clears the file cache.
	/// </summary>
	public virtual void release() {
       
        PropertyComponentPointer.clearFileCache();

        DefaultUIGestureRecognizer.sharedInstance.onTouchTapped -= this.onUITapped;
		DefaultUIGestureRecognizer.sharedInstance.onTouchTapped -= this.onPauseMenuUITapped;
		
		//player delegate
		Player.onPlayerDie -= this.onPlayerDie;
		Player.onPlayerHPChange -= this.onPlayerHPChange;
		Player.onPlayerArmorChange -= this.onPlayerArmorChange;
		Player.onPlayerStatusStart -= this.onPlayerStatusStart;
		Player.onPlayerStatusStop -= this.onPlayerStatusStop;
		
		//enemy
		Enemy.onEnemyHPUpdate -= this.onEnemyHPUpdate;
		Enemy.onEnemyDead -= this.onEnemyDead;
		Enemy.onEnemyAttacked -= this.onEnemyAttacked;
		Enemy.onEnemyDismissed -= this.onEnemyDismissed;
		
		Skill.didSkillFinished -= this.didSkillFinished;
		
		// Setting this to null drops every listener of the static event, not just this stage's.
		StageScriptDialog.onScriptFinish = null;

		BeingAttackedEvent.onBeingDamaged -= this.onBeingDamaged;
		BeingAttackedEvent.onDamageBlocked -= this.onDamageBlocked;
		
		Muneris.CheckMessages(new Muneris.MessageType[1], new MunerisMessageDelegate());
	}
	
}
