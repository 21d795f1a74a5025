/*
 * Runs the title screen and the save-slot picker. Start builds one SaveRecordDialog row per save
 * slot, cloning the first row as needed, and loads each slot's player into players. It then hides
 * the title art and buttons and starts delayStart, which plays the title animations and then shows
 * "tap to start". Taps are routed by whether the save panel is up: in title mode, buttons emit a
 * particle and act after the pause in delayUITapped, with setUIEnabled locking them meanwhile; in
 * panel mode, "srd" and "del" rows load, start or delete a slot. loadSave stacks the navigation
 * history and pushes the scene that matches the player's progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SaveLoadScene : MonoBehaviour
{
    /// <summary>
    /// Indexed by save slot; a null entry means the slot is empty, both after loading and after
    /// deletion.
    /// </summary>
    protected List<Player> players = new List<Player>();
    public Transform saveRecordPanel;
    public Dialog settingPanelDialog;
    public List<SaveRecordDialog> saveRecordDialogs;

    public Animation titleAnimation0;
    public Animation titleAnimation1;
    public GameObject tapToStart;
    public HTOButton tapToStartButton;

    public HTOButton startButton;
    public HTOButton continueButton;
    public HTOButton settingButton;
    public HTOButton tapjoyButton;

    public ParticleEmitter buttonParticle;

    public GameObject gpPanel;
    public tk2dTextMesh gp;

    protected Dialog dialog;

    public GameObject separateButton;

    /// <summary>
    /// Slot chosen for deletion, held until the confirm dialog answers.
    /// </summary>
    private int selectedRecord;

    protected void Start()
    {
        DefaultUIGestureRecognizer.sharedInstance.onTouchTapped += onUITapped;
        SharedData.clearCurrentPlayer();

        dialog = Dialog.create();
        dialog.transform.position = new Vector3(0, 0, -2);

        for (int i = 0; i < SharedData.saveRecordCount; i++)
        {
            SaveRecordDialog srd;
            if (i >= saveRecordDialogs.Count)
            {
                // Extra rows are clones of the first row, so saveRecordDialogs must hold at least
                // one entry.
                srd = (SaveRecordDialog)Instantiate(saveRecordDialogs[0]);
                srd.transform.parent = saveRecordPanel;
                saveRecordDialogs.Add(srd);
            }
            else
            {
                srd = saveRecordDialogs[i];
            }
            // Rows stack downward from the first row by a fixed step: slot 2 sits 2 × 0.6205978 ≈
            // 1.241 units below slot 0.
            srd.transform.position = saveRecordDialogs[0].transform.position - new Vector3(0, 0.6205978f * i, 0);

            // These names carry the slot number, which onSaveRecordTapped and onDeleteRecordTapped
            // parse after the three-letter prefix.
            srd.btn.name = "srd" + i;
            srd.btn.GetComponent<HTOButton>().updateHTO();

            srd.deleteBtn.name = "del" + i;
            srd.deleteBtn.GetComponent<HTOButton>().updateHTO();

            // Each loaded player is kept in players, and later row refreshes and loadSave reuse
            // that object.
            Player p = SharedData.loadPlayer(i);
            srd.setup(p);
            players.Add(p);
        }

        // The panel starts hidden, which also enables the title buttons through setUIEnabled.
        setShowSaveRecordPanel(false);

        settingPanelDialog.onDialogButtonTapped += onSettingButtonTapped;

        titleAnimation0.gameObject.active = false;
        titleAnimation1.gameObject.active = false;

        // Title buttons and the GP panel stay hidden until "tap to start" is tapped.
        tapjoyButton.gameObject.SetActiveRecursively(false);
        startButton.gameObject.SetActiveRecursively(false);
        continueButton.gameObject.SetActiveRecursively(false);
        settingButton.gameObject.SetActiveRecursively(false);
        gpPanel.gameObject.SetActiveRecursively(false);

        GameDelegate.onTapPointReceived += onTapPointReceived;
        PurchaseController.OnPurcahseCompleted += onPurchaseCompleted;

        GetGPPanel.onFinish += onGetGPPanelFinish;

        updateGP();

        createBanner();
        createTakeOver();

        Muneris.CheckMessages(new Muneris.MessageType[1], new MunerisMessageDelegate());

        Utility.playMusic("bgm", true);

        StartCoroutine(delayStart());

        // The "test" shortcut exists only in debug builds, and setUIEnabled touches it only there.
        if (!Debug.isDebugBuild)
        {
            Destroy(GameObject.Find("test"));
        }
    }

    private void Update()
    {
        // Refreshes the GP label every frame, in addition to the event handlers.
        updateGP();
    }

    /// <summary>
    /// Waits 1 s, starts both title animations, waits another 1.5 s, switches the second one to
    /// "title_ani_1", then reveals "tap to start".
    /// </summary>
    protected IEnumerator delayStart()
    {
        yield return new WaitForSeconds(1f);

        titleAnimation0.gameObject.active = true;
        titleAnimation1.gameObject.active = true;

        titleAnimation0.Play();
        titleAnimation1.Play();

        yield return new WaitForSeconds(1.5f);

        titleAnimation1.Play("title_ani_1");

        tapToStart.SetActiveRecursively(true);
    }

    protected void OnDestroy()
    {
        DefaultUIGestureRecognizer.sharedInstance.onTouchTapped -= onUITapped;

        GameDelegate.onTapPointReceived -= onTapPointReceived;
        PurchaseController.OnPurcahseCompleted -= onPurchaseCompleted;

        GetGPPanel.onFinish -= onGetGPPanelFinish;

        destroyBanner();
    }

    protected void createTakeOver()
    {
        Muneris.LoadTakeover("featured", new MunerisTakeoverDelegate());
    }

    protected void createBanner()
    {
        Muneris.LoadAds("ads", new MunerisADDelegate(), Muneris.AdAlignment.TOP);
    }

    protected void destroyBanner()
    {
        Muneris.CloseAds();
    }

    protected void onUITapped(GestureRecognizer sender, HitTestObject targetHTO, TouchEvent touch, Vector2 fromPos)
    {

        // While the save panel is up, only slot rows, delete buttons and "back" respond.
        if (saveRecordPanel.gameObject.active)
        {
            if (onSaveRecordTapped(targetHTO.name))
            {
                return;
            }
            if (onDeleteRecordTapped(targetHTO.name))
            {
                return;
            }
            switch (targetHTO.name)
            {
                case "back":
                    setShowSaveRecordPanel(false);
                    break;
            }
        }
        else
        {
            // process marks taps that lock the title buttons until their action or dialog
            // completes; "tap to start" and unknown names leave them enabled.
            bool process = true;
            switch (targetHTO.name)
            {
                case "tap to start":
                    tapToStart.SetActiveRecursively(false);
                    // Continue appears only when a latest save index of 0 or above is recorded.
                    if (GlobalStatus.sharedInstance.latestSaveIndex >= 0)
                    {
                        continueButton.gameObject.SetActiveRecursively(true);
                    }
                    tapjoyButton.gameObject.SetActiveRecursively(true);
                    startButton.gameObject.SetActiveRecursively(true);
                    settingButton.gameObject.SetActiveRecursively(true);
                    gpPanel.gameObject.SetActiveRecursively(true);

                    process = false;
                    break;
                case "start":
                    StartCoroutine(delayUITapped(startButton));
                    break;
                case "continue":
                    StartCoroutine(delayUITapped(continueButton));
                    break;
                case "setting":
                    // onSettingButtonTapped re-enables the UI when this dialog is closed.
                    settingPanelDialog.showDialog(null, null);
                    settingPanelDialog.hideNoButton();
                    break;
                case "get gp":
                    StartCoroutine(delayUITapped(tapjoyButton));
                    break;
                case "test":
                    SharedData.testPlayer();
                    SharedData.selectedZoneIndex = SharedData.currentPlayer.latestZoneIndex;
                    destroyBanner();
                    NavigationController.sharedInstance.pushScene("WorldMap");
                    break;
                default:
                    process = false;
                    break;
            }
            if (process)
            {
                setUIEnabled(false);
            }
        }
    }

    protected void setUIEnabled(bool isEnabled)
    {
        if (Debug.isDebugBuild)
        {
            GameObject.Find("test").GetComponent<HTOButton>().enabled = isEnabled;
        }
        tapToStartButton.enabled = isEnabled;
        startButton.enabled = isEnabled;
        continueButton.enabled = isEnabled;
        settingButton.enabled = isEnabled;
        tapjoyButton.enabled = isEnabled;
    }

    protected IEnumerator delayUITapped(HTOButton button)
    {
        // Moves the emitter to the button's x and y while keeping the emitter's own z, bursts
        // once, and acts 0.4 s later.
        Vector3 pos = button.transform.position;
        pos.z = buttonParticle.transform.position.z;
        buttonParticle.transform.position = pos;
        buttonParticle.Emit();
        yield return new WaitForSeconds(0.4f);

        switch (button.name)
        {
            case "start":
                destroyBanner();
                // Opening the panel can jump straight to careerSelection if no slot holds a save.
                setShowSaveRecordPanel(true);
                break;
            case "continue":
                destroyBanner();
                loadSave(GlobalStatus.sharedInstance.latestSaveIndex);
                break;
            case "get gp":
                // The UI stays disabled until GetGPPanel finishes and onGetGPPanelFinish
                // re-enables it.
                setUIEnabled(false);
                GetGPPanel.Show();
                break;
        }
    }

    /// <summary>
    /// Records the slot as the Continue target, initialises the chosen player and releases the
    /// player cache before navigating. The destination follows progress: if the first level of zone
    /// 0 is not passed, level 0 via the zone scene; if the inventory tutorial is not completed,
    /// CharacterStatus; if the zone is past WorldMap.maxZoneIndex, goScene("WorldMap"); otherwise
    /// the zone scene.
    /// </summary>
    protected void loadSave(int index)
    {
        GlobalStatus.sharedInstance.latestSaveIndex = index;
        GlobalStatus.Save();

        SharedData.currentSaveIndex = index;
        Player player = players[index];

        player.init();

        SharedData.releasePlayerCache();

        SharedData.selectedZoneIndex = player.latestZoneIndex;
        // Title and world map entries are pushed by name before the destination, in that order.
        NavigationController.sharedInstance.pushSceneName("SaveLoadScene");
        NavigationController.sharedInstance.pushSceneName("WorldMap");

        if (!player.getLevelStatusList(0)[0].isPassed)
        {
            SharedData.selectedLevelIndex = 0;
            NavigationController.sharedInstance.pushSceneName(SharedData.getZoneSceneName());
            NavigationController.sharedInstance.pushScene(SharedData.getLevelSceneName());
        }
        else if (!player.isInventoryTutorialCompleted)
        {
            NavigationController.sharedInstance.pushSceneName(SharedData.getZoneSceneName());
            NavigationController.sharedInstance.pushScene("CharacterStatus");
        }
        else if (SharedData.selectedZoneIndex > WorldMap.maxZoneIndex)
        {
            NavigationController.sharedInstance.goScene("WorldMap");
        }
        else
        {
            NavigationController.sharedInstance.pushScene(SharedData.getZoneSceneName());
        }
    }

    protected void setShowSaveRecordPanel(bool isShow)
    {
        saveRecordPanel.gameObject.SetActiveRecursively(isShow);

        if (isShow)
        {
            // Any non-null slot keeps the panel open; with every slot empty, the panel closes
            // again and a new career starts in slot 0.
            bool isExist = false;
            for (int i = 0; i < saveRecordDialogs.Count; i++)
            {
                SaveRecordDialog srd = saveRecordDialogs[i];
                srd.setup(players[i]);

                if (players[i] != null)
                {
                    isExist = true;
                }
            }

            if (!isExist)
            {
                saveRecordPanel.gameObject.SetActiveRecursively(false);
                SharedData.currentSaveIndex = 0;
                NavigationController.sharedInstance.pushScene("careerSelection");
            }
        }

        // Title buttons are enabled only while the panel is hidden.
        setUIEnabled(!isShow);
    }

    protected bool onSaveRecordTapped(string btnName)
    {
        if (!btnName.StartsWith("srd"))
        {
            return false;
        }

        int index = int.Parse(btnName.Substring(3));
        // An empty slot starts a new career in that slot, and a filled slot is loaded.
        if (players[index] == null)
        {
            SharedData.currentSaveIndex = index;
            NavigationController.sharedInstance.pushScene("careerSelection");
        }
        else
        {
            loadSave(index);
        }

        // Forces a garbage collection right after the scene change is started.
        GC.Collect();

        return true;
    }

    protected bool onDeleteRecordTapped(string btnName)
    {
        if (!btnName.StartsWith("del"))
        {
            return false;
        }

        int index = int.Parse(btnName.Substring(3));
        selectedRecord = index;
        // separateButton stays shown while the confirm dialog is open and is hidden again in
        // onDeleteDialog.
        separateButton.active = true;
        dialog.onDialogButtonTapped += onDeleteDialog;
        dialog.showDialog("Confirm", "Are you sure to delete?");
        return true;
    }

    protected void onDeleteDialog(Dialog sender, int index)
    {
        dialog.onDialogButtonTapped -= onDeleteDialog;
        // Only index 1 deletes. If the slot was the Continue target, the latest index is reset to
        // -1 and saved and the Continue button is hidden; the slot is then emptied in memory and
        // storage, and its row is redrawn as empty.
        if (index == 1)
        {
            if (GlobalStatus.sharedInstance.latestSaveIndex == selectedRecord)
            {
                GlobalStatus.sharedInstance.latestSaveIndex = -1;
                GlobalStatus.Save();
                continueButton.gameObject.SetActiveRecursively(false);
            }
            players[selectedRecord] = null;
            SharedData.deletePlayer(selectedRecord);
            saveRecordDialogs[selectedRecord].setup(null);
        }
        separateButton.active = false;
    }

    protected void onSettingButtonTapped(Dialog sender, int index)
    {
        setUIEnabled(true);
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

    protected void onGetGPPanelFinish()
    {
        setUIEnabled(true);
    }
}
