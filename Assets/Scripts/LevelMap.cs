/*
 * Drives the level-selection map for the selected zone. It scrolls a clamped grid of level
 * buttons, with a background following at half speed, in response to drags and held arrow buttons.
 * It sets each button's sprite from its lock state and grade, and opens a level dialog when a
 * button is tapped. Awake wires the static event handlers and the drag recognizer; Start then
 * finds the buttons by name, computes which levels are unlocked and focuses on the latest level,
 * and OnDestroy removes the static handlers. Opening any dialog or panel calls
 * setInputEnable(false), each close path turns input back on, and confirming a level spends its
 * energy cost and pushes the level scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelMap : MonoBehaviour
{
    /// <summary>
    /// Scale from world-space drag distance to grid movement: a 2-unit drag moves the grid 1 unit.
    /// </summary>
    public const float touchGridMoveRatio = 0.5f;
    /// <summary>
    /// The background is placed at this fraction of the grid position, so a grid at (4, -2) puts
    /// the background at (2, -1).
    /// </summary>
    public const float gridBackgroundMoveRatio = 0.5f;

    public static float mapButtonSpeed = 0.1f;
    /// <summary>
    /// Level button sprites indexed by a level's grade value; setLevelButtonEnable uses this table,
    /// while the level dialog uses LevelStatus.gradeSpriteNames.
    /// </summary>
    public static string[] gradeSpriteNames = new string[]{"area_map_asset_33_s", "area_map_asset_33_a", "area_map_asset_33_b", "area_map_asset_33_c"};

    /// <summary>
    /// Set in Awake so LevelMapShop can call setInputEnable on the live map.
    /// </summary>
    public static LevelMap sharedInstance;

    public Transform grid;
    public Transform background;

    public Vector2 startGridPos;
    /// <summary>
    /// Clamp bounds that updateGridPos applies to every grid move, including focusOnLevel.
    /// </summary>
    public Vector2 minGridPos;
    public Vector2 maxGridPos;

    public LevelMapCharIcon levelMapCharIcon;

    public GameObject tip;

    public List<HTOButton> buttons;

    public GameObject separatingButton;

    public string bgmName;

    private Transform startPosition;
    /// <summary>
    /// Filled in Start from scene objects "level btn 0", "level btn 1" and so on, so the list index
    /// equals the level index.
    /// </summary>
    private List<GameObject> levelButtons;
    public Dialog dialog;
    public Dialog messageDialog;

    private DraggingGestureRecognizer dragMapGR;

    protected Player player;
    protected ZoneStatus zoneStatus;

    protected bool isUIEnabled = true;

    /// <summary>
    /// Level whose dialog is open, read when that dialog's confirm button is tapped.
    /// </summary>
    protected int selectingLevelIndex;

    /// <summary>
    /// One flag per level setting, rebuilt by updateLevelButtons; a tap on a level flagged false
    /// does nothing.
    /// </summary>
    private List<bool> isLevelEnabled;

    public string gradeSSpriteName;
    public string levelButtonEnableSpriteName;
    public string levelButtonDisableSpriteName;

    public tk2dTextMesh gp;
    public tk2dTextMesh energyLabel;
    public tk2dTextMesh energyTimeLabel;

    /// <summary>
    /// Sets the shared instance and player before Start reads them, and registers the static
    /// handlers that OnDestroy removes.
    /// </summary>
    protected void Awake()
    {
        sharedInstance = this;
        player = SharedData.currentPlayer;

        DefaultUIGestureRecognizer.sharedInstance.onTouchTapped += onUITapped;
        DefaultUIGestureRecognizer.sharedInstance.onTouchPressing += onTouchPressing;

        dragMapGR = new DraggingGestureRecognizer(40);
        dragMapGR.onTouchDragged += onMapDragged;
        TouchEventDispacher.sharedInstance.addGestureRecognizer("Drag Map", dragMapGR);

        GameDelegate.onTapPointReceived += onTapPointReceived;
        PurchaseController.OnPurcahseCompleted += onPurchaseCompleted;
        // This subscription lasts for the whole scene, so every energy panel finish refreshes GP
        // and energy in addition to the one-shot onEnergyPanelFinish.
        GetEnergyPanel.onFinish += onEnergyRefill;
    }

	protected void Start()
    {
        updateGP();
        updateEnergy();

        dialog.onDialogButtonTapped += onDialogButtonTapped;

        messageDialog = Dialog.create();

        // Scene object used by focusOnLevel when the latest level index is -1.
        startPosition = GameObject.Find("/Grid/level btn -1").transform;

        levelButtons = new List<GameObject>();
        GameObject button;
        int i = 0;
        // Stops at the first missing number, so a gap in the button names drops every later
        // button; updateLevelButtons then needs at least one button per level setting.
        while ((button = GameObject.Find("/Grid/level btn " + i)) != null)
        {
            levelButtons.Add(button);
            i++;
        }

        zoneStatus = player.zoneStatusList[SharedData.selectedZoneIndex];

        updateLevelButtons();

        focusOnLevel(player.latestLevelIndexes[SharedData.selectedZoneIndex]);

        // The tip is removed once level 1 of zone 0 has been passed.
        if (tip != null && player.getLevelStatusList(0)[1].isPassed)
        {
            Destroy(tip);
        }

        foreach (HTOButton b in buttons)
        {
            b.updateHTO();
        }
        // separatingButton's hit area is refreshed only if it is active at this point.
        if (separatingButton.active)
        {
            separatingButton.GetComponent<HTOButton>().updateHTO();
        }

        Utility.playMusic(bgmName, true);
    }

    protected void Update()
    {
        // Polls every frame so the energy count and countdown labels follow the generator.
        updateEnergy();
    }

    protected void OnDestroy()
    {
        DefaultUIGestureRecognizer.sharedInstance.onTouchTapped -= onUITapped;
        DefaultUIGestureRecognizer.sharedInstance.onTouchPressing -= onTouchPressing;

        GameDelegate.onTapPointReceived -= onTapPointReceived;
        PurchaseController.OnPurcahseCompleted -= onPurchaseCompleted;
        GetEnergyPanel.onFinish -= onEnergyRefill;
    }

    /// <summary>
    /// Clamps each axis to the range from minGridPos to maxGridPos before moving; with maxGridPos.x
    /// = 3, a requested x of 5 becomes 3. Both transforms keep their current z.
    /// </summary>
    private void updateGridPos(Vector2 gridPos)
    {
        gridPos.x = Mathf.Clamp(gridPos.x, minGridPos.x, maxGridPos.x);
        gridPos.y = Mathf.Clamp(gridPos.y, minGridPos.y, maxGridPos.y);

        grid.position = new Vector3(gridPos.x, gridPos.y, grid.position.z);

        background.position = new Vector3(gridPos.x * gridBackgroundMoveRatio, gridPos.y * gridBackgroundMoveRatio, background.position.z);
    }

    private void onMapDragged(GestureRecognizer sender, TouchMovementVector vector)
    {
        // Converts the screen-space drag endpoints to world space so the movement is measured in
        // world units.
        Vector2 fromPos = Utility.ScreenToWorldPoint(vector.fromPos);
        Vector2 toPos = Utility.ScreenToWorldPoint(vector.toPos);

        moveMap((toPos - fromPos) * touchGridMoveRatio);
    }

    protected void moveMap(Vector2 movement)
    {
        Vector2 gridPos = new Vector2(grid.position.x, grid.position.y);

        updateGridPos(gridPos + movement);
    }

    private void onUITapped(GestureRecognizer sender, HitTestObject targetHTO, TouchEvent touch, Vector2 fromPos)
    {
        // Level buttons are checked first; a negative-index button returns false and falls through
        // to the switch, which has no case for it.
        if (onLevelButtonPressed(targetHTO.name))
        {
            return;
        }
        switch (targetHTO.name)
        {
            case "back btn":
                NavigationController.sharedInstance.popScene();
                break;
            case "char btn":
                NavigationController.sharedInstance.pushScene("CharacterStatus");
                break;
            case "get gp btn":
                showGetSCGPPanel();
                break;
            case "get energy btn":
                // The energy panel opens only while energy is below EnergyGenerator.energyMax.
                if (player.energyGenerator.getEnergy() < EnergyGenerator.energyMax)
                {
                    showGetEnergyPanel();
                }
                break;
        }
    }

    protected void showGetSCGPPanel()
    {
        setInputEnable(false);

        GetSCGPPanel.Show();

        // The finish handler is added each time the panel opens and removes itself in
        // onGPPanelFinish, so input is re-enabled once per opening.
        GetGPPanel.onFinish += onGPPanelFinish;
    }

    protected void showGetEnergyPanel()
    {
        setInputEnable(false);

        GetEnergyPanel.ShowGetEnergyPanel();

        GetEnergyPanel.onFinish += onEnergyPanelFinish;
    }

    protected void onGPPanelFinish()
    {
        GetGPPanel.onFinish -= onGPPanelFinish;

        setInputEnable(true);
    }

    protected void onEnergyPanelFinish()
    {
        GetEnergyPanel.onFinish -= onEnergyPanelFinish;

        setInputEnable(true);
    }

    /// <summary>
    /// Arrows move the grid opposite to their label: "arrow up" shifts the grid down by
    /// mapButtonSpeed, 0.1 units, per call.
    /// </summary>
    protected void onTouchPressing(HitTestObject targetHTO, TouchEvent touch, Vector2 fromPos)
    {
        switch (targetHTO.name)
        {
            case "arrow up":
                moveMap(new Vector2(0, -mapButtonSpeed));
                break;
            case "arrow down":
                moveMap(new Vector2(0, mapButtonSpeed));
                break;
            case "arrow left":
                moveMap(new Vector2(mapButtonSpeed, 0));
                break;
            case "arrow right":
                moveMap(new Vector2(-mapButtonSpeed, 0));
                break;
        }
    }

    private bool onLevelButtonPressed(string htoName)
    {
        if (htoName.StartsWith("level btn"))
        {
            // "level btn " is ten characters long, so "level btn 7" parses to 7 and the start
            // marker "level btn -1" to -1; a name with no number after the prefix makes int.Parse
            // throw.
            int index = int.Parse(htoName.Substring(10));
            if (index < 0)
            {
                return false;
            }

            if (isLevelEnabled[index])
            {
                showLevelDialog(index);
            }
            // Returns true for a locked level as well, so its tap is consumed without opening
            // anything.
            return true;
        }

        return false;
    }

    public void showLevelDialog(int index)
    {
        // Stored for onDialogButtonTapped, which starts this level on confirm; input stays off
        // until a dialog button is tapped.
        selectingLevelIndex = index;
        setInputEnable(false);

        LevelSetting.LevelSettingProperty setting = SharedData.getCurrentLevelSettings()[index];
        LevelStatus status = zoneStatus.levelStatusList[index];

        // Passed levels show their best time as formatted by Utility.displayTime, and unpassed
        // ones show "NEW LEVEL".
        string message = status.isPassed ? "Best Time " + Utility.displayTime(status.bestGameDuration) : "NEW LEVEL";

        dialog.showDialog(setting.name, message);

        dialog.otherMessages[0].text = string.Empty + setting.energyCost;
        dialog.otherMessages[0].Commit();

        GameObject gradeObject = dialog.transform.Find("grade").gameObject;

        // Ungraded levels get a fixed placeholder sprite; otherwise the grade value indexes
        // LevelStatus.gradeSpriteNames.
        if (status.grade == LevelStatus.NO_GRADE)
        {
            TK2DUtility.sharedInstance.changeSprite(gradeObject.GetComponent<tk2dSprite>(), "areamap_ui_6");
        }
        else
        {
            TK2DUtility.sharedInstance.changeSprite(gradeObject.GetComponent<tk2dSprite>(), LevelStatus.gradeSpriteNames[status.grade]);
        }
    }

    /// <summary>
    /// Disabling input stops map dragging and activates separatingButton; enabling reverses both.
    /// </summary>
    public void setInputEnable(bool isEnable)
    {
        dragMapGR.isEnabled = isEnable;
        separatingButton.active = !isEnable;
    }

    private void onDialogButtonTapped(Dialog sender, int index)
    {
        setInputEnable(true);

        // Only button index 1 starts the level; any other index just restores input.
        if (index == 1)
        {
            selectLevel(selectingLevelIndex);
        }
    }

    protected void selectLevel(int index)
    {
        LevelSetting.LevelSettingProperty setting = SharedData.getCurrentLevelSettings()[index];
        int energyCost = setting.energyCost;
        // With too little energy (for example cost 5 and 3 energy), input stays off and a message
        // dialog offers "Get More". Its one-shot handler restores input and, on index 1, opens the
        // energy panel.
        if (player.energyGenerator.getEnergy() < energyCost)
        {
            setInputEnable(false);
            messageDialog.showDialog("Energy Required", "You have not enough energy");
            messageDialog.yesButtonText.maxChars = 8;
            messageDialog.yesButtonText.text = "Get More";
            messageDialog.yesButtonText.Commit();
            messageDialog.onDialogButtonTapped += onEnergyDialogButtonTapped;
        }
        else
        {
            // useEnergy should succeed after the check above; a false result throws instead of
            // pushing the scene.
            if (!player.energyGenerator.useEnergy(energyCost))
            {
                throw new Exception("Unknown Error occurred when using energy");
            }

            // The level index is stored in SharedData before the level scene name is fetched and
            // pushed.
            SharedData.selectedLevelIndex = index;
            NavigationController.sharedInstance.pushScene(SharedData.getLevelSceneName());
        }
    }

    protected void onEnergyDialogButtonTapped(Dialog sender, int index)
    {
        messageDialog.onDialogButtonTapped -= onEnergyDialogButtonTapped;
        setInputEnable(true);

        if (index == 1)
        {
            showGetEnergyPanel();
        }
    }

    private void updateLevelButtons()
    {
        // A level is enabled when its requiredLevelIndex is negative or that level in the selected
        // zone is passed; requiredLevelIndex 2 enables a level only once
        // levelStatusList[2].isPassed.
        isLevelEnabled = new List<bool>();

        List<LevelSetting.LevelSettingProperty> settings = SharedData.getCurrentLevelSettings();
        int selectedZone = SharedData.selectedZoneIndex;
        for (int i = 0; i < settings.Count; i++)
        {
            int requiredLevel = settings[i].requiredLevelIndex;
            List<LevelStatus> statuses = player.zoneStatusList[selectedZone].levelStatusList;

            if (requiredLevel < 0 || statuses[requiredLevel].isPassed)
            {
                isLevelEnabled.Add(true);
                setLevelButtonEnable(i, true);
            }
            else
            {
                isLevelEnabled.Add(false);
                setLevelButtonEnable(i, false);
            }
        }
    }

    private void setLevelButtonEnable(int index, bool enabled)
    {
        tk2dSprite s = levelButtons[index].GetComponent<tk2dSprite>();
        if (enabled)
        {
            int grade = player.getLevelStatusList(SharedData.selectedZoneIndex)[index].grade;
            // Enabled buttons show grade art if graded and the plain enabled sprite otherwise;
            // locked buttons always show the disabled sprite.
            string spriteName = grade == LevelStatus.NO_GRADE ? levelButtonEnableSpriteName : gradeSpriteNames[grade];
            TK2DUtility.sharedInstance.changeSprite(s, spriteName);
        }
        else
        {
            TK2DUtility.sharedInstance.changeSprite(s, levelButtonDisableSpriteName);
        }
    }

    /// <summary>
    /// Index -1 selects the start marker. The grid moves to the negative of the target's local
    /// position, subject to clamping, which cancels the target's offset within the grid. The
    /// character icon is then parented to the target, placed 0.1 units along -z, and faced using
    /// the target's LevelMapLevelInfo.nextDirection.
    /// </summary>
    public void focusOnLevel(int levelIndex)
    {
        Transform t;
        if (levelIndex == -1)
        {
            t = startPosition.transform;
        }
        else
        {
            t = levelButtons[levelIndex].transform;
        }

        updateGridPos(-t.localPosition);

        levelMapCharIcon.transform.parent = t;
        levelMapCharIcon.transform.localPosition = Vector3.back * 0.1f;

        // Every level button and the start marker need a LevelMapLevelInfo component, or this
        // lookup returns null.
        int direction = t.GetComponent<LevelMapLevelInfo>().nextDirection;

        levelMapCharIcon.update(direction);
    }

    protected void updateGP()
    {
        gp.text = string.Empty + GlobalStatus.sharedInstance.cash;
        gp.Commit();
    }

    protected void onTapPointReceived()
    {
        updateGP();
    }

    protected void onPurchaseCompleted(string itemIndex)
    {
        updateGP();
    }

    protected void updateEnergy()
    {
        // Advances the generator before reading it, so the labels show current values.
        player.energyGenerator.update();

        energyLabel.text = string.Empty + player.energyGenerator.getEnergy();
        energyLabel.Commit();

        energyTimeLabel.text = string.Empty + player.energyGenerator.timeSecondLeft();
        energyTimeLabel.Commit();
    }

    protected void onEnergyRefill()
    {
        updateGP();
        updateEnergy();
    }
}
