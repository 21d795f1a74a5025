/*
 * Shows a sequence of story lines as a full-screen dialog and calls the static onScriptFinish
 * callback when the last one is dismissed. The single shared instance is built from the
 * "StageScriptDialog" prefab on first access. ShowScripts registers a hit-test object that covers
 * the screen, fades the background in and then shows the first line. Each tap on that object moves
 * to the next line, and going past the end fades out and unregisters everything. The index, the
 * list and the hit-test object are shared state that finishScript clears.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class StageScriptDialog : MonoBehaviour {
    public delegate void OnScriptFinish();
    public static OnScriptFinish onScriptFinish;
    public static int ZPos = 0;

    private static StageScriptDialog _sharedInstance;
    /// <summary>
    /// Lazily instantiates the prefab, runs init() at once so the colours exist before Start, and
    /// places it at depth ZPos. ZPos is read only at that moment, so a later change does not move
    /// an instance that already exists.
    /// </summary>
    public static StageScriptDialog sharedInstance {
        get {
            if (_sharedInstance == null) {
                _sharedInstance  = ((GameObject)GameObject.Instantiate(LocalResources.sharedInstance.load("StageScriptDialog"))).GetComponent<StageScriptDialog>();
                _sharedInstance.init();
                _sharedInstance.transform.position = new Vector3(0,0,ZPos);
            }
            return _sharedInstance;
        }
    }

    /// <summary>
    /// Maps a StageScript.spriteNameKey to the sprite collection name at [0] and the sprite name at
    /// [1]. Any key used by a script must be present here, or the Dictionary indexer throws
    /// KeyNotFoundException.
    /// </summary>
    public static Dictionary<string, List<string>> spriteNames = new Dictionary<string, List<string>>()
    {
        {"Kaeden", new List<string>()   { "NpcSpriteCollection", "npc_19" }},
        {"Eleanor", new List<string>()  { "EleanorSpriteCollection", "csp_ui_char_2" }},
        {"SirWilhelm", new List<string>()    { "SirWilhelmSpriteCollection", "csp_ui_char_5" }},
        {"Vartan", new List<string>()   { "NpcSpriteCollection", "npc_1" }},
        {"Oracle", new List<string>()   { "NpcSpriteCollection", "npc_2" }},
        {"Rumpel", new List<string>()   { "NpcSpriteCollection", "npc_3" }},
        {"Ozzy", new List<string>()     { "NpcSpriteCollection", "npc_4" }},
        {"Buggywumps Soldier", new List<string>()   { "NpcSpriteCollection", "npc_5" }},
        {"Jarkurg", new List<string>()  { "NpcSpriteCollection", "npc_6" }},
        {"Tarkurg", new List<string>()  { "NpcSpriteCollection", "npc_7" }},
        {"Wartarg", new List<string>()  { "NpcSpriteCollection", "npc_8" }},
        {"Stone Dragon", new List<string>()   { "NpcSpriteCollection", "npc_9" }},
        {"Shadow Dragon", new List<string>()   { "NpcSpriteCollection", "npc_10" }},
        {"Lord Silver", new List<string>()   { "NpcSpriteCollection", "npc_11" }},
        {"Cat", new List<string>()   { "NpcSpriteCollection", "npc_12" }},
        {"Nyla", new List<string>()   { "NpcSpriteCollection", "npc_13" }},
        {"Brother", new List<string>()   { "NpcSpriteCollection", "npc_14" }},
        {"Brother Dragon", new List<string>()   { "NpcSpriteCollection", "npc_15" }},
        {"King Xangor", new List<string>()   { "NpcSpriteCollection", "npc_16" }},
        {"Mamba", new List<string>()   { "NpcSpriteCollection", "npc_17" }},
        {"Scaly", new List<string>()   { "NpcSpriteCollection", "npc_18" }},
    };
    #region public variables
    public List<tk2dSprite> sprites;
    public tk2dSprite bg;
    public tk2dSprite messageBg;
    public tk2dTextMesh characterName;
    public tk2dTextMesh message;
    #endregion

    #region private variables
    /// <summary>
    /// Lines being shown. currentScriptIndex points into this list, and the list is null between
    /// runs.
    /// </summary>
    private List<StageScript> scripts;
    private HitTestObject hto;
    private int currentScriptIndex;
    protected Color hideColor;
    protected Color showColor;
    #endregion
    private bool isInited = false;
    /// <summary>
    /// Also reached through sharedInstance, so the isInited guard keeps this second call from
    /// resetting again.
    /// </summary>
    protected void Start()
    {
        init();
    }

    /// <summary>
    /// showColor is the background colour authored in the prefab, and hideColor is the same colour
    /// with alpha 0, so the fades change only transparency.
    /// </summary>
    private void init()
    {
        if(isInited)
        {
            return;
        }
        isInited = true;
        showColor = bg.color;
        hideColor = showColor;
        hideColor.a = 0;

        reset();
    }

    public static void ShowScripts( List<StageScript> scripts) {
        sharedInstance.showScripts(scripts);
    }
    /// <summary>
    /// The HTOAll object is registered before the fade starts, but taps are only listened to after
    /// the fade. Taps during the fade-in are therefore not counted.
    /// </summary>
    public void showScripts(List<StageScript> scripts)
    {
        this.scripts = scripts;
        
        hto = new HTOAll();
        DefaultUIGestureRecognizer.sharedInstance.addHitTestObject(hto);

        StartCoroutine(delayShowScript());
    }

    protected System.Collections.IEnumerator delayShowScript()
    {
        bg.gameObject.active = true;
        bg.color = hideColor;
        SpriteColorAnimationPlayer.create(bg, 1, showColor);
        yield return new WaitForSeconds(1f);

        DefaultUIGestureRecognizer.sharedInstance.onTouchTapped += onTouchTapped;

        currentScriptIndex = 0;
        updateScript();

    }

    /// <summary>
    /// Unsubscribes first, so taps made during the 0.5 second fade-out cannot advance the index or
    /// start a second hide.
    /// </summary>
    protected System.Collections.IEnumerator delayHideScript()
    {
        DefaultUIGestureRecognizer.sharedInstance.onTouchTapped -= onTouchTapped;

        messageBg.gameObject.SetActiveRecursively(false);
        bg.color = showColor;
        SpriteColorAnimationPlayer.create(bg, 0.5f, hideColor);
        yield return new WaitForSeconds(0.5f);

        finishScript();
    }

    /// <summary>
    /// Only taps on this dialog's own hit-test object count. For example, with 3 lines the taps
    /// move the index 0→1→2→3, and at 3 updateScript starts the hide.
    /// </summary>
    void onTouchTapped(GestureRecognizer sender, HitTestObject targetHTO, TouchEvent touch, Vector2 fromPos)
    {
        if (targetHTO != hto)
        {
            return;
        }
        currentScriptIndex++;
        updateScript();
    }

    /// <summary>
    /// Turns off the whole hierarchy and then turns back on only the root, the message background
    /// and bg. Portrait sprites and text stay hidden until updateScript enables the ones the
    /// current line needs.
    /// </summary>
    private void reset()
    {
        gameObject.SetActiveRecursively(false);
        gameObject.active = true;
        messageBg.gameObject.SetActiveRecursively(true);
        bg.gameObject.active = true;
    }

    /// <summary>
    /// Rebuilds the view from scratch for each line. A line with spritePosIndex &lt; 0 shows no
    /// portrait, and any other value picks one of the sprites slots and swaps its image.
    /// </summary>
    private void updateScript()
    {
        reset();

        if (currentScriptIndex >= scripts.Count)
        {
            StartCoroutine(delayHideScript());
            return;
        }

        var script = scripts[currentScriptIndex];

        if (script.spritePosIndex >= 0)
        {
            var sprite = sprites[script.spritePosIndex];
            sprite.gameObject.SetActiveRecursively(true);

            var spriteName = spriteNames[script.spriteNameKey];
            TK2DUtility.sharedInstance.changeSprite(sprite, spriteName[0], spriteName[1]);
        }

        characterName.text = script.characterName;
        characterName.Commit();
        characterName.gameObject.active = true;

        // The message is wrapped by TextUtils.WordWrap with 35 as its width argument before being
        // committed to the text mesh.
        message.text = TextUtils.WordWrap( script.message, 35 );
        message.Commit();
        message.gameObject.active = true;
    }

    /// <summary>
    /// Runs after the fade-out. It drops the list and unregisters the hit-test object before
    /// invoking the callback, so a callback that calls ShowScripts again starts from a clean state.
    /// </summary>
    private void finishScript()
    {
        scripts = null;

        DefaultUIGestureRecognizer.sharedInstance.removeHitTestObject(hto);
        hto = null;

        if (onScriptFinish != null)
        {
            onScriptFinish();
        }
    }

}
