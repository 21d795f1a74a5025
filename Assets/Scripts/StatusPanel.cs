/*
 * Fills the character status panel with the current player's name, wrapped description, portrait,
 * level and experience. Start captures the player and the experience bar's full width, then calls
 * OnEnable itself to refresh the panel, and every later re-enable refreshes it again through
 * OnEnable.
 */
using UnityEngine;

public class StatusPanel : MonoBehaviour
{

    protected CharacterStatus owner;
    protected Player player;

    private bool isStarted = false;

    public tk2dTextMesh nameText;
    public tk2dTextMesh descText;
    public tk2dSprite charImage;
    public tk2dTextMesh levelText;
    public tk2dTextMesh expText;
    public tk2dSprite expBar;
    private float expBarScaleXMax;

    protected void Start()
    {
        isStarted = true;
        owner = CharacterStatus.sharedInstance;
        player = SharedData.currentPlayer;

        initUI();
        OnEnable();
    }

    protected void OnEnable()
    {
        // Unity calls OnEnable before Start on first activation, so this guard skips that call
        // until Start has set player and expBarScaleXMax.
        if (!isStarted)
        {
            return;
        }

        updateAttribute();
    }

    private void initUI()
    {
        expBarScaleXMax = expBar.scale.x;
    }

    private void updateAttribute()
    {
        // update name
        nameText.text = player.getCharacterSetting().name;
        nameText.Commit();

        // update description
        descText.text = TextUtils.WordWrap(player.getCharacterSetting().description, 40);
        descText.Commit();

        // update character image
        TK2DUtility.sharedInstance.changeSprite(charImage, player.getCharacterSetting().statusSpriteName);

        //update levels
        levelText.text = player.levelName;
        levelText.Commit();
        // At max level the bar is full and the count shows dashes. Otherwise the bar's width is
        // the full width scaled by exp / expRequirement: a full width of 2.0 with 30 of 120 exp
        // gives 0.5.
        if (player.level == player.getCharacterSetting().getMaxLevel())
        {
            expText.text = "---/---";
            expText.Commit();
            expBar.scale = new Vector3(expBarScaleXMax, expBar.scale.y, expBar.scale.z);
        }
        else
        {
            expText.text = player.exp + "/" + player.expRequirement;
            expText.Commit();
            expBar.scale = new Vector3(expBarScaleXMax * player.exp / player.expRequirement, expBar.scale.y, expBar.scale.z);
        }
    }
}
