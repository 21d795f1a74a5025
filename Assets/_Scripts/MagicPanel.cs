/*
 * Shows the player's equipped skills as icons on the equipment panel, and the details of whichever
 * one the user taps. A tap on a button named "equip skill N" selects equipped skill N, switches
 * the owner CharacterStatus to its skill panel, and refreshes the name, the description and a
 * rotating marker under that skill's icon. The tap subscription follows the owner's
 * onUIEnabledChange broadcast, and "back btn" returns to the status panel.
 */
using UnityEngine;

public class MagicPanel : MonoBehaviour
{
	public const float selectIconRotationSpeed = 45.0f;
	
	protected CharacterStatus owner;
	
	public EquipmentPanel equipmentPanel;
	
	protected Player player;
	
	tk2dSprite selectIcon;
	Skill _selectedSkill;
	
	// skill info
	public tk2dSprite skillIcon;
	public tk2dTextMesh skillName;
	public tk2dTextMesh skillDesc;
	
	protected bool isUIEnabled = true;
	
	// Use this for initialization
	protected void Start ()
	{
		owner = CharacterStatus.sharedInstance;
		
		DefaultUIGestureRecognizer.sharedInstance.onHTOTapped += onUITapped;
		
		player = SharedData.currentPlayer;
		
		// sprite
		selectIcon = TK2DUtility.sharedInstance.createSprite("SceneSpriteCollection3", "itemEP_icon_0b");
		selectIcon.transform.parent = transform;
		selectIcon.gameObject.active = false;
		
		owner.onUIEnabledChange += setUIEnabled;
		
		updateEquipment();
	}
	
	protected void Update ()
	{		
		selectIcon.transform.Rotate(new Vector3(0.0f, 0.0f, Time.deltaTime * selectIconRotationSpeed));
	}
	
	protected void OnEnable ()
	{
		updateSkillInfo();
	}
	
	protected void OnDestroy ()
	{
		DefaultUIGestureRecognizer.sharedInstance.onHTOTapped -= onUITapped;
	}
	
	public void setUIEnabled (bool isEnabled)
	{
		// Skipping a repeated state keeps the tap handler from being added or removed twice.
		if (isUIEnabled == isEnabled) {
			return;
		}
		
		isUIEnabled = isEnabled;
		
		if (isUIEnabled) {
			DefaultUIGestureRecognizer.sharedInstance.onHTOTapped += onUITapped;	
		} else {
			DefaultUIGestureRecognizer.sharedInstance.onHTOTapped -= onUITapped;
		}
	}
	
	private void onUITapped (HitTestObject targetHTO)
	{
		if (selectEquipmentItem(targetHTO.name)) {
			return;
		}
		
		if (!gameObject.active) {
			return; // prevent double call
		}
		
		switch (targetHTO.name) {
		case "back btn":
			Debug.Log("scroll select back");
			owner.displayPanel(CharacterStatus.PanelMode_Status);
			break;
		}
	}
	
	private Skill selectedSkill {
		get {
			return _selectedSkill;	
		}
		set {
			// Assigning the skill that is already selected skips the refresh.
			if (_selectedSkill == value) {
				return;
			}
			
			_selectedSkill = value;
			updateSkillInfo();
		}
	}
	
	private bool selectEquipmentItem (string btnName)
	{
		int index = -1;
		if (btnName.StartsWith("equip skill")) {
			// Substring(12) skips "equip skill" plus one separator character, so "equip skill 2"
			// gives index 2. A name with no number after it makes int.Parse throw.
			index = int.Parse(btnName.Substring(12));
		} else {
			return false;
		}
		
		selectedSkill = player.getEquipedSkillAt(index);
		
		owner.displayPanel(CharacterStatus.PanelMode_Skill);
		
		return true;
	}
	
	private void updateSkillInfo ()
	{
		// null
		if (selectedSkill == null) {
			TK2DUtility.sharedInstance.changeSprite(skillIcon, "SceneSpriteCollection3", "itemEP_ui_28");
			skillName.gameObject.active = false;
			skillDesc.gameObject.active = true;
			skillDesc.text = "Will be unlocked soon";
			skillDesc.Commit();
			
			if (selectIcon != null) {
				selectIcon.gameObject.active = false;
			}
			
			return;
		}
		
		// not null
		skillIcon.gameObject.active = true;
		selectedSkill.setIconSprite(skillIcon);
		
		skillName.gameObject.active = true;
		skillName.text = selectedSkill.skillDefProperty.name;
		skillName.Commit();
		
		skillDesc.gameObject.active = true;
		skillDesc.text = selectedSkill.skillDefProperty.description;
		skillDesc.Commit();
		
		// select icon
		int skillIndex = player.getEquipedSkillIndex(selectedSkill);
		selectIcon.gameObject.active = true;
		// Places the marker at the icon of the selected slot, offset slightly down and along z.
		selectIcon.transform.position = equipmentPanel.skillIcons[skillIndex].transform.position + new Vector3(0.0f, -0.0262f, 0.1f);
	}
	
	private void updateEquipment ()
	{
		tk2dSprite[] skillIcons = equipmentPanel.skillIcons;
		
		for (int i = 0; i < Player.skillSlotCount; i++) {
			Skill skill = player.getEquipedSkillAt(i);
			
			// Slots without a skill have their icon hidden.
			if (skill == null) {
				skillIcons[i].gameObject.SetActiveRecursively(false);
				continue;
			}
			
			// active
			skillIcons[i].gameObject.SetActiveRecursively(true);
			
			// set sprite
			TK2DUtility.sharedInstance.changeSprite(skillIcons[i], skill.getSpriteCollectionName(), skill.skillDefProperty.iconSpriteName);
		}
	}
}
