/*
 * Renders one save-slot row. A non-null player shows the filled background, corners, character
 * icon, level name, zone name and delete button. A null player shows the "no save" marker on the
 * empty background and hides the details and delete button. SaveLoadScene calls this at start,
 * whenever the panel opens and after a slot is deleted.
 */
using UnityEngine;

public class SaveRecordDialog : MonoBehaviour
{
    public GameObject btn;
    public GameObject deleteBtn;
    public GameObject noSave;
    public GameObject corners;
    public tk2dSprite bg;
    public tk2dSprite icon;
    public tk2dTextMesh lv;
    public tk2dTextMesh zone;

    public void setup(Player player)
    {
        if (player != null)
        {
            noSave.active = false;
            TK2DUtility.sharedInstance.changeSprite(bg, "titlescreen_ui_e");
            corners.SetActiveRecursively(true);
            TK2DUtility.sharedInstance.changeSprite(icon, player.getCharacterSetting().iconSpriteName);
            lv.text = player.levelName;
            lv.Commit();

            zone.text = SharedData.getZoneName(player.latestZoneIndex);
            zone.Commit();

            deleteBtn.SetActiveRecursively(true);
        }
        else
        {
            noSave.active = true;
            TK2DUtility.sharedInstance.changeSprite(bg, "titlescreen_ui_f");
            corners.SetActiveRecursively(false);
            icon.gameObject.active = false;
            lv.gameObject.active = false;
            zone.gameObject.active = false;
            deleteBtn.SetActiveRecursively(false);
        }
    }
}
