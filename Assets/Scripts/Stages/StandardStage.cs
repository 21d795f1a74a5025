/*
 * Runs a normal combat stage: the start countdown, the HUD for player HP, armour, skills and the
 * enemy that was last hit, and the end-of-stage result screen. OnInit takes a snapshot of money,
 * level and experience so showEndStagePanel can report the gains. The start animation, skill use
 * and the boss-death sequence each turn input and combat off and later back on. Enemy event points
 * are registered in an EventPointManager when an enemy spawns and removed when it is dismissed.
 * Win and loss both slide a panel and then open a shared EndStagePanel, whose buttons decide the
 * next scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StandardStage : Stage
{
    public const float shakingMovement = 0.05f;

    public Transform ui;

    public GameObject pauseBtn;
    public GameObject winPanel;
    public GameObject losePanel;
    protected EndStagePanel endStagePanel;

    /// <summary>
    /// Values before the stage. They are compared with the player's values at the end to report
    /// what was gained.
    /// </summary>
    private int previousMoney;
    private int previousLevel;
    private int previousExpReq;
    private int previousExp;

    protected bool isUIHidden = false;
    protected int killCount;
    protected int comboCount;

    public BarIndicator playerHPBarIndicator;
    public BarIndicator playerArmorBarIndicator;
    public GameObject playerHPBarWrapper;

    public tk2dSprite enemyIcon;
    public BarIndicator enemyHPBarIndicator;
    public tk2dTextMesh enemyName;
    public GameObject enemyHPBarWrapper;
    protected Enemy displayingEnemy;
    protected Vector3 mainCameraPos;

    public GameObject generatorRestartAnimation;

    protected List<SkillButton> _skillButtons;
    /// <summary>
    /// Built on first use by finding objects named "skill 0", "skill 1" and so on until a name is
    /// missing, so the list index matches the skill slot. The result is cached, so buttons created
    /// later are not picked up.
    /// </summary>
    protected List<SkillButton> skillButtons
    {
        get
        {
            if (_skillButtons == null)
            {
                _skillButtons = new List<SkillButton>();

                GameObject btn;
                int i = 0;
                while ((btn = GameObject.Find("skill " + i)) != null)
                {
                    _skillButtons.Add(btn.GetComponent<SkillButton>());
                    i++;
                }
            }
            return _skillButtons;
        }
    }

    private EventPointManager eventPointManager = new EventPointManager();
    private bool isDim = false;
    /// <summary>
    /// A 1.3 by 1.4 rectangle centred on x 0 and raised by 0.15, which gives x from -0.65 to 0.65
    /// and y from -0.55 to 0.85.
    /// </summary>
    public override Rect attackableFrame
    {
        get
        {
            float frameWidth = 1.3f;
            float frameHeight = 1.4f;
            float offsetX = 0;
            float offsetY = 0.15f;
            return new Rect(-frameWidth / 2 + offsetX, -frameHeight / 2 + offsetY, frameWidth, frameHeight);
        }
    }

    /// <summary>
    /// -1 means "not computed yet". The value is the vertical distance between points[3] and
    /// points[0], read once and cached.
    /// </summary>
    private float _pointSpaceWidth = -1;
    public override float pointSpaceWidth
    {
        get
        {
            if (_pointSpaceWidth < 0)
            {
                _pointSpaceWidth = points[3].position.y - points[0].position.y;
            }
            return _pointSpaceWidth;
        }
    }

    public tk2dSprite weaponIcon;
    public tk2dSprite armorIcon;

    /// <summary>
    /// Takes the snapshot used for the result screen, records the camera position, clears skill
    /// cooldowns so no cooldown carries over into this stage, and draws the HUD. Only the player HP
    /// bar is shown at this point.
    /// </summary>
    protected override void OnInit()
    {
        previousMoney = player.money;
        previousLevel = player.level;
        previousExpReq = player.expRequirement;
        previousExp = player.exp;
        prevGrade = levelStatus.grade;

        mainCameraPos = Camera.mainCamera.transform.position;

        // reset skills
        var skills = player.getEquipedSkills();
        foreach (var skill in skills)
        {
            if (skill != null) skill.resetCoolDown();
        }

        updatePlayerHP();
        updateSkillButtons();
        updatePlayerInfo();

        playerHPBarWrapper.gameObject.SetActiveRecursively(true);
        enemyHPBarWrapper.gameObject.SetActiveRecursively(false);
    }

    protected override void OnGameStart()
    {
        StartCoroutine(startAnimation());
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        player.timePassed(Time.deltaTime);
        updateSkillButtonCDs();
    }

    /// <summary>
    /// Each button gets the remaining fraction of its skill's cooldown, for example 2 of 8 seconds
    /// left gives 0.25. Buttons are matched to equipped skills by index.
    /// </summary>
    protected void updateSkillButtonCDs()
    {
        var skills = player.getEquipedSkills();
        for (int i = 0; i < skillButtons.Count; i++)
        {
            var skill = skills[i];
            if (skill != null)
            {
                skillButtons[i].updateCD(skill.getRemainingCoolDown() / skill.getCoolDown());
            }
        }
    }

    public override void release()
    {
        base.release();
    }

    /// <summary>
    /// Input and combat stay off for the 1 second pause and for the full length of the countdown
    /// clip. The clip object is destroyed before play is enabled.
    /// </summary>
    protected IEnumerator startAnimation()
    {
        setInputEnabled(false);
        setCombatSystemEnabled(false);
        yield return new WaitForSeconds(1.0f);
        var anim = (GameObject)GameObject.Instantiate(LocalResources.sharedInstance.load("StageStartAnimation"));
        anim.animation.Play();
        Utility.playOneShot("Countdown");
        yield return new WaitForSeconds(anim.animation.clip.length);
        GameObject.Destroy(anim);
        onStartAnimationEnd();
    }

    /// <summary>
    /// The generator starts only after isGameStarted and input are set, so enemies never appear
    /// while the player cannot act.
    /// </summary>
    protected virtual void onStartAnimationEnd()
    {
        isGameStarted = true;
        setInputEnabled(true);
        setCombatSystemEnabled(true);
        startGenerator();
    }

    /// <summary>
    /// Skill buttons are checked first and end handling, so only the remaining names reach the
    /// switch.
    /// </summary>
    protected override void onUITapped(GestureRecognizer sender, HitTestObject targetHTO, TouchEvent touch, Vector2 fromPos)
    {
        if (!isInputEnabled) {
            return;
        }
        base.onUITapped(sender, targetHTO, touch, fromPos);

        if (onSkillButtonTapped(targetHTO.name))
        {
            return;
        }

        switch (targetHTO.name)
        {
            case "pause":
                setDisplayPauseMenu(true);
                break;
        }
    }

    protected override void hideUI()
    {
        isUIHidden = true;
        pauseBtn.active = false;
        playerHPBarWrapper.gameObject.SetActiveRecursively(false);
        enemyHPBarWrapper.gameObject.SetActiveRecursively(false);
        setCombatSystemEnabled(false);
    }

    protected override void onGameWin()
    {
        StartCoroutine(winGameAnimation());
    }

    /// <summary>
    /// Shows the win panel, waits 2 seconds, slides it up by 0.65 over 0.5 seconds and then opens
    /// the result panel. The loss version below waits 0.5 seconds before hiding the UI.
    /// </summary>
    protected virtual IEnumerator winGameAnimation()
    {
        winPanel.SetActiveRecursively(true);
        hideUI();
        yield return new WaitForSeconds(2);
        iTween.MoveBy(winPanel, iTween.Hash("amount", new Vector3(0, 0.65f, 0), "time", 0.5f, "easetype", iTween.EaseType.linear));
        yield return new WaitForSeconds(0.5f);

        showEndStagePanel();
    }

    protected override void onGameOver()
    {
        StartCoroutine(loseGameAnimation());
    }

    protected virtual IEnumerator loseGameAnimation()
    {
        yield return new WaitForSeconds(0.5f);
        hideUI();
        losePanel.SetActiveRecursively(true);

        yield return new WaitForSeconds(2);
        iTween.MoveBy(losePanel, iTween.Hash("amount", new Vector3(0, 0.65f, 0), "time", 0.5f, "easetype", iTween.EaseType.linear));
        yield return new WaitForSeconds(0.5f);

        showEndStagePanel();
    }

    /// <summary>
    /// The panel is created on the first call and reused after that. The experience gain is
    /// measured before player.updateLevel() runs, and the panel gets the level, requirement and
    /// experience values from both before and after.
    /// </summary>
    protected virtual void showEndStagePanel()
    {
        if (endStagePanel == null)
        {
            endStagePanel = ((GameObject)GameObject.Instantiate(LocalResources.sharedInstance.load("EndStagePanel"))).GetComponent<EndStagePanel>();
            endStagePanel.transform.position = new Vector3(0, 0, -1);
        }

        var expGained = player.exp - previousExp;
        player.updateLevel();

        var moneyGained = player.money - previousMoney;
        endStagePanel.displayResult(killCount, comboCount, grade, prevGrade, moneyGained, getGameDuration(), expGained, previousLevel, previousExpReq, previousExp, player.level, player.expRequirement, player.exp);
        endStagePanel.onPanelDismiss += onEndStageDisplayFinish;
    }

    /// <summary>
    /// Unsubscribes before it navigates, so a reused panel does not call this handler twice. Button
    /// names other than the three listed do nothing.
    /// </summary>
    private void onEndStageDisplayFinish(String btnName)
    {
        endStagePanel.onPanelDismiss -= onEndStageDisplayFinish;
        switch (btnName)
        {
            case "inventory":
                NavigationController.sharedInstance.goScene("CharacterStatus");
                break;
            case "retry":
                NavigationController.sharedInstance.reloadScene();
                break;
            case "exit":
                NavigationController.sharedInstance.popScene();
                break;
        }
    }

    protected override void onPlayerHPChange(Player sender)
    {
        updatePlayerHP();
    }
    /// <summary>
    /// maxHp is held as a float so the division is a fraction. For example, 80 of 100 HP gives 0.8,
    /// and the bar animates from the previous fraction to that one.
    /// </summary>
    protected void updatePlayerHP()
    {
        float maxHp = player.maxHP;
        playerHPBarIndicator.setIndexAnimated(player.prevHP / maxHp, player.getCurrentHP() / maxHp);
    }
    
    protected override void onPlayerArmorChange(Player sender)
    {
        updatePlayerArmor();
    }
    /// <summary>
    /// A rise in armour jumps the bar straight to the new value, while a fall animates from the
    /// previous value to the current one.
    /// </summary>
    protected void updatePlayerArmor()
    {
        float maxArmor = player.maxArmor;
        if (player.prevArmor < player.getCurrentArmor())
        {
            playerArmorBarIndicator.setIndex(player.getCurrentArmor() / maxArmor);
        }
        else
        {
            playerArmorBarIndicator.setIndexAnimated(player.prevArmor / maxArmor, player.getCurrentArmor() / maxArmor);
        }
    }
    /// <summary>
    /// Statuses are told apart by their runtime class name. A DOT status hooks its damage event
    /// here and unhooks it in onPlayerStatusStop, and a stun plays the stun effect for the status
    /// duration.
    /// </summary>
    protected override void onPlayerStatusStart(Player sender, PlayerStatus status)
    {
        var statusName = status.GetType().Name;
        switch (statusName)
        {
            case "BeingDOTEvent":
                var beingDotEvent = (BeingDOTEvent)status;
                beingDotEvent.onDamage += onBeingDOTDamage;
                break;
            case "BeingStunEvent":
                var beingStunEvent = (BeingStunEvent)status;
                beingDamagedVFX.stun(beingStunEvent.duration);
                break;
        }
    }
    protected override void onPlayerStatusStop(Player sender, PlayerStatus status)
    {
        var statusName = status.GetType().Name;
        switch (statusName)
        {
            case "BeingDOTEvent":
                var beingDotEvent = (BeingDOTEvent)status;
                beingDotEvent.onDamage -= onBeingDOTDamage;
                break;
            case "BeingStunEvent":
                break;
        }
    }

    protected virtual void onBeingDOTDamage(BeingDOTEvent sender, float damage)
    {
        switch (sender.dotType)
        {
            case DOTType.Flame:
                beingDamagedVFX.flame();
                break;
            case DOTType.Poison:
                beingDamagedVFX.poison();
                break;
        }
    }

    /// <summary>
    /// Every event point of a new enemy is added to the manager. onEnemyDismissed removes the same
    /// list.
    /// </summary>
    public override void enemyGeneratedAt(int index, Enemy enemy)
    {
        base.enemyGeneratedAt(index, enemy);
        registerEventPoints(enemy.eventPoints);
    }

    public void deregisterEventPoints(List<EventPoint> eventPoints)
    {
        foreach (EventPoint ep in eventPoints)
        {
            eventPointManager.removeEventPoint(ep);
        }
    }

    public void registerEventPoints(List<EventPoint> eventPoints)
    {
        foreach (EventPoint ep in eventPoints)
        {
            eventPointManager.addEventPoint(ep);
        }
    }
    /// <summary>
    /// The enemy bar always shows the enemy that was last damaged. A maxHp of 0 shows a full bar
    /// instead of dividing by zero.
    /// </summary>
    protected override void onEnemyHPUpdate(Enemy enemy, float prevHp, float hp)
    {
        base.onEnemyHPUpdate(enemy, prevHp, hp);
        if (!isUIHidden)
        {
            enemyHPBarWrapper.gameObject.SetActiveRecursively(true);
            enemyName.text = enemy.getName();
            enemyName.Commit();

            enemy.setIcon(enemyIcon);

            displayingEnemy = enemy;
            float maxHp = displayingEnemy.enemyProperty.attribute.hp;
            if (maxHp == 0)
            {
                enemyHPBarIndicator.setIndex(1);
            }
            else
            {
                enemyHPBarIndicator.setIndexAnimated(prevHp / maxHp, hp / maxHp);
            }
        }
    }

    /// <summary>
    /// When isUIStatic is true, the UI root is parented to the main camera so it moves together
    /// with the camera during the shake.
    /// </summary>
    public override void shakeCamera(bool isUIStatic, Vector3 magnitude, float duration)
    {
        if (isUIStatic)
        {
            ui.parent = Camera.main.transform;
        }
        base.shakeCamera(isUIStatic, magnitude, duration);
    }
    /// <summary>
    /// Every death adds to killCount. A StandardEnemy flagged winGameUponDie can also shake the
    /// camera, slow time, and start the win through bossDieAnimation with input and combat off.
    /// isGoingToFinish and isWinning are set before that coroutine starts.
    /// </summary>
    protected override void onEnemyDead(Enemy enemy)
    {
        base.onEnemyDead(enemy);
        killCount++;

        if (typeof(StandardEnemy).IsAssignableFrom(enemy.GetType()) && ((StandardEnemy)enemy).winGameUponDie)
        {
            var standardEnemyProperty = ((StandardEnemy)enemy).standardEnemyProperty;

            float shakeCameraDuration = standardEnemyProperty.dieShakeCameraDuration;
            Vector3 shakeCameraMagnitude = standardEnemyProperty.dieShakeCamera;
            if (shakeCameraDuration > 0 && shakeCameraMagnitude != Vector3.zero)
            {
                shakeCamera(true, shakeCameraMagnitude, shakeCameraDuration);
            }

            // Slow motion runs only when a duration is set and the factor differs from 1. The
            // delay passed on is duration × factor, for example 2 × 0.2 = 0.4.
            float dieSlowDuration = standardEnemyProperty.dieSlowDuration;
            float dieSlow = standardEnemyProperty.dieSlow;
            if (dieSlowDuration > 0 && dieSlow != 1)
            {
                Time.timeScale = dieSlow;
                StartCoroutine(delayResumeTimeScale(dieSlowDuration * dieSlow));
            }

            if (standardEnemyProperty.winGameUponDie)
            {
                isGoingToFinish = true;
                isWinning = true;
                setInputEnabled(false);
                setCombatSystemEnabled(false);
                StartCoroutine(bossDieAnimation());
            }
        }
    }

    protected override void onEnemyDismissed(Enemy enemy)
    {
        deregisterEventPoints(enemy.eventPoints);

        if (enemy == displayingEnemy)
        {
            displayingEnemy = null;
            enemyHPBarWrapper.gameObject.SetActiveRecursively(false);
        }

        base.onEnemyDismissed(enemy);
    }

    /// <summary>
    /// The manager handles the event before the base class does.
    /// </summary>
    public override void receiveEvent(EventPointTriggerrer eventPointTriggerrer)
    {
        eventPointManager.trigger(eventPointTriggerrer, eventPointTriggerrer.getHTO());
        base.receiveEvent(eventPointTriggerrer);
    }

    protected virtual bool shouldPlayAnimationOnAutoPauseEnd()
    {
        return true;
    }

    protected override void onAutoPauseEnd()
    {
        if (shouldPlayAnimationOnAutoPauseEnd())
        {
            StartCoroutine(animateGeneratorRestart());
        }
        else
        {
            restartGenerator();
        }
    }

    /// <summary>
    /// Shakes the camera for 5 seconds with the earthquake sound and waits for the length of
    /// generatorRestartAnimation's clip. That clip is not played here.
    /// </summary>
    protected IEnumerator animateGeneratorRestart()
    {
        Utility.playOneShot("RPGStory_Earthquake_v1");
        shakeCamera(true, new Vector3(0.1f, 0.1f, 0), 5);
        yield return new WaitForSeconds(generatorRestartAnimation.animation.clip.length);
        restartGenerator();
    }

    /// <summary>
    /// Any name that starts with "skill" is consumed, even when its slot is empty. For example,
    /// "skill 2" gives Substring(6) = "2", which is slot 2.
    /// </summary>
    protected bool onSkillButtonTapped(string htoName)
    {
        if (!htoName.StartsWith("skill"))
        {
            return false;
        }

        var index = Int32.Parse(htoName.Substring(6));
        Skill skill = player.getEquipedSkillAt(index);
        if (skill != null)
        {
            evaluateSkill(index);
        }
        return true;
    }

    /// <summary>
    /// An empty slot gets the blank button sprite. A filled slot shows its icon, background and
    /// amount, with no cooldown drawn.
    /// </summary>
    private void updateSkillButtons()
    {
        for (int i = 0; i < skillButtons.Count; i++)
        {
            var skill = player.getEquipedSkillAt(i);
            if (skill == null)
            {
                skillButtons[i].clearButton("StageSpriteCollection", "PU_itembg_d");
            }
            else
            {
                skillButtons[i].updateSprite(skill.getSpriteCollectionName(), skill.skillDefProperty.iconSpriteName,
                    skill.skillDefProperty.iconBgSpriteName, skill.amount);
                skillButtons[i].updateCD(0);
            }
        }
    }

    /// <summary>
    /// Only a skill whose evaluate() returns true uses up its amount and pauses input and combat.
    /// didSkillFinished turns them back on.
    /// </summary>
    protected virtual void evaluateSkill(int index)
    {
        var skill = player.getEquipedSkillAt(index);

        if (skill.evaluate())
        {
            skillButtons[index].updateAmount(skill.amount);

            setInputEnabled(false);
            setCombatSystemEnabled(false);
        }
    }

    protected override void didSkillFinished(Skill sender)
    {
        setInputEnabled(true);
        setCombatSystemEnabled(true);
    }

    /// <summary>
    /// Does nothing when the state is unchanged. Otherwise it tints every background to 30% grey,
    /// or back to white.
    /// </summary>
    public override void setDimBackground(bool isDim)
    {
        if (this.isDim == isDim)
        {
            return;
        }
        this.isDim = isDim;

        foreach (var background in backgrounds)
        {
            background.color = (isDim) ? new Color(0.3f, 0.3f, 0.3f) : Color.white;
        }
    }

    /// <summary>
    /// A miss is fed back as an attack on the player with a value of 1.
    /// </summary>
    public override void onAttackDidntHitEnemy()
    {
        receiveBeingAttackedEvent(new BeingAttackedEvent(this, 1f));
    }

    /// <summary>
    /// The pause button and every skill button follow the same enabled state as the base input.
    /// </summary>
    public override void setInputEnabled(bool isEnabled)
    {
        base.setInputEnabled(isEnabled);
        pauseBtn.GetComponent<HTOButton>().enabled = isEnabled;
        foreach (var button in skillButtons)
        {
            button.setUIEnable(isEnabled);
        }
    }

    /// <summary>
    /// Slot 0 of equipedGameUnits is treated as the weapon and slot 1 as the armour. An empty slot
    /// hides its icon.
    /// </summary>
    protected void updatePlayerInfo()
    {
        GameUnit weapon = player.equipedGameUnits[0];
        if (weapon == null)
        {
            weaponIcon.gameObject.active = false;
        }
        else
        {
            TK2DUtility.sharedInstance.changeSprite(weaponIcon, weapon.getSpriteCollectionName(), weapon.getIconSpriteName());
        }

        GameUnit armor = player.equipedGameUnits[1];
        if (armor == null)
        {
            armorIcon.gameObject.active = false;
        }
        else
        {
            TK2DUtility.sharedInstance.changeSprite(armorIcon, armor.getSpriteCollectionName(), armor.getIconSpriteName());
        }
    }
}
