/*
 * Drives the character status screen. Tag buttons swap between the status and manage panels, and
 * text meshes show level, HP, money, cash, damage and defense, with a preview of how equipping a
 * unit would change them. Taps arrive through DefaultUIGestureRecognizer.onHTOTapped and are
 * routed by object name. setUIEnabled detaches that handler and broadcasts onUIEnabledChange so
 * child panels follow. Purchase and gold-panel events refresh the texts. A player who has not
 * finished the inventory tutorial is walked through buying items by a bool iterator that advances
 * once per tap and moves a tip marker.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterStatus : MonoBehaviour
{
	public delegate void OnUIEnabledChange (bool isEnabled);
	
	public const int PanelMode_Status = 0;
	public const int PanelMode_Manage = 1;
	public const int PanelMode_Skill = 2;
	
	public OnUIEnabledChange onUIEnabledChange;
	
	/// <summary>
	/// Set in Awake so that child panels can read it in their own Start, which Unity runs after
	/// every Awake.
	/// </summary>
	public static CharacterStatus sharedInstance = null;
	
	public Player player;
	
	/// <summary>
	/// Index into panels; it starts at 0, the status panel, and Start hides every other panel.
	/// </summary>
	private int panelMode;
	
	public GameObject[] panels;
	public SpriteHTOButton[] tagButtons;
	public HTOButton backButton;
	public HTOButton getPointButton;
	public Dialog dialog;
	
	/// <summary>
	/// The tag button drawn as selected and left disabled so it cannot be tapped again.
	/// </summary>
	protected int currentTagIndex;
	protected bool isUIEnabled = true;
	
	public List<HTOButton> otherButtons;
	
	// tutorial var
	public GameObject tip;
	public Vector3[] tipPoss;
	/// <summary>
	/// Index into tipPoss, raised on each tutorial step that yields true; -1 means no step has been
	/// shown yet.
	/// </summary>
	protected int tutorialState = -1;
	protected bool isTutorial = false;
	
	protected ScrollSelectPanel managePanel;
	
	protected System.Collections.IEnumerator tutorialSteps;
	
	protected HitTestObject tutorialHTO;
	
	// ui text
	public tk2dTextMesh levelText;
	public tk2dTextMesh hpText;
	public tk2dTextMesh moneyText;
	public tk2dTextMesh cashText;
	public tk2dTextMesh[] attrTexts; // 0: attk, 1: def
	/// <summary>
	/// The default text colour, restored whenever a previewed stat does not change.
	/// </summary>
	protected Color statusBarTextColor;
	
	/// <summary>
	/// Set by other code before this scene loads; a value above 0 opens that panel in Start, then
	/// it is reset to -1 so later loads open the default panel. A value of 0 also takes the default
	/// path.
	/// </summary>
	public static int targetPanelIndex = -1;
	
	protected void Awake()
	{
		sharedInstance = this;
		
		player = SharedData.currentPlayer;
		
		// Captured before any preview recolours the text, so it holds the inspector colour.
		statusBarTextColor = attrTexts[0].color;
		
		PurchaseController.OnPurcahseCompleted += onPurchaseCompleted;
	}
	
	protected void onTapPointReceived ()
	{
		updateStatus();
	}
	
	protected void onPurchaseCompleted (string s)
	{
		updateStatus();
	}
	
	// Use this for initialization
	protected void Start ()
	{ 
		DefaultUIGestureRecognizer.sharedInstance.onHTOTapped += onHTOTapped;
		
		GetGPPanel.onFinish += onGetSCGPPanelFinish;
		GetGPPanel.onPurchased += onSCGPPurchased;
		
		SharedData.updateAvailableItem();
		
		// hide is not current panel
		for (int i = 0; i < panels.Length; i++) {
			if (i != panelMode) {
				panels[i].SetActiveRecursively(false);
			}
		}
		
		// The else branch highlights tag 0, which matches the status panel left visible by the
		// loop above.
		if (targetPanelIndex > 0) {
			displayPanel(targetPanelIndex);
			targetPanelIndex = -1;
		} else {
			updateTagButton(0);
		}
		
		updateStatus();
		
		Utility.playMusic("selection", true);
		
		if (!SharedData.currentPlayer.isInventoryTutorialCompleted) {
			startTutorial();
		}
	}
	
	protected void OnDestroy ()
	{	
		DefaultUIGestureRecognizer.sharedInstance.onHTOTapped -= onHTOTapped;
		DefaultUIGestureRecognizer.sharedInstance.onHTOTapped -= onTutorialHTOTapped;
		
		PurchaseController.OnPurcahseCompleted -= onPurchaseCompleted;
		
		GetGPPanel.onPurchased -= onSCGPPurchased;
		GetGPPanel.onFinish -= onGetSCGPPanelFinish;
	}
	
	protected void onHTOTapped(HitTestObject targetHTO)
	{
		// The number in each button name is one less than the tag index it selects, so "tag 0"
		// selects tag 1.
		switch (targetHTO.name) {
		case "status btn":
			selectTag(0);
			break;
			
		case "tag 0":
			selectTag(1);
			break;
			
		case "tag 1":
			selectTag(2);
			break;
			
		case "back btn":
			// Saves before popping so that changes made on this screen persist after leaving it.
			SharedData.savePlayer(SharedData.currentPlayer);
			NavigationController.sharedInstance.popScene();
			break;
			
		case "get gp":
			// UI stays disabled until GetGPPanel.onFinish calls onGetSCGPPanelFinish.
			setUIEnabled(false);
			GetSCGPPanel.Show();
			break;
		}
	}
	
	public void selectTag (int index)
	{
		switch(index) {
		case 0:
			displayPanel(PanelMode_Status);
			previewGameUnit(null);
			break;
			
		case 1:
			displayPanel(PanelMode_Manage);
			break;
			
		case 2:
			displayPanel(PanelMode_Manage);
			break;
		}
		
		// Runs after displayPanel, so it overrides the tag that displayPanel may set: selectTag(2)
		// from the status panel first marks tag 1, then tag 2.
		updateTagButton(index);
	}
	
	public void displayPanel (int mode)
	{
		if (panelMode == mode) {
			return;
		}
		
		panels[panelMode].SetActiveRecursively(false);
		panels[mode].SetActiveRecursively(true);
		
		// Highlights tag 1 when the manage panel is entered from the status panel by any caller,
		// including the tutorial.
		if (mode == PanelMode_Manage && panelMode == PanelMode_Status) {
			updateTagButton(1);
		}
		
		panelMode = mode;
	}
	
	public void updateTagButton (int index)
	{
		currentTagIndex = index;
		updateTagButton();
	}
	
	public void updateTagButton ()
	{
		for (int i = 0; i < tagButtons.Length; i++) {
			if (i == currentTagIndex) {
				// The current tag is disabled and given the selected sprite; all others are
				// enabled with the normal sprite.
				tagButtons[i].enabled = false;
				TK2DUtility.sharedInstance.changeSprite(tagButtons[i].sprite, "itemEP_ui_6b");
			} else {
				tagButtons[i].enabled = true;
				TK2DUtility.sharedInstance.changeSprite(tagButtons[i].sprite, "itemEP_ui_6");
			}
		}
	}
	
	public void setUIEnabled (bool isEnabled)
	{
		// During the tutorial only disabling is allowed, so the tutorial's own calls can never
		// reopen the UI. nextTutorialState clears isTutorial before it re-enables.
		if (isTutorial && isEnabled) {
			return;
		}
		
		isUIEnabled = isEnabled;
		
		getPointButton.enabled = isEnabled;
		
		if (isUIEnabled) {
			DefaultUIGestureRecognizer.sharedInstance.onHTOTapped += onHTOTapped;
			
			// Re-enabling goes through updateTagButton, so the current tag stays disabled.
			updateTagButton();
		} else {
			DefaultUIGestureRecognizer.sharedInstance.onHTOTapped -= onHTOTapped;
			
			foreach (SpriteHTOButton btn in tagButtons) {
				btn.enabled = false;
			}
		}
		
		foreach (HTOButton btn in otherButtons) {
			btn.enabled = isUIEnabled;
		}
		
		// Lets EquipmentPanel, MagicPanel and any other listeners enable or disable their own
		// buttons.
		onUIEnabledChange(isEnabled);	
	}
	
	protected void startTutorial ()
	{
		
		isTutorial = true;
		
		// prepare for tutorial
		Player p = SharedData.currentPlayer;
			
		// Puts one weapon into availableGameUnits for the tutorial purchase: the first in-bag
		// weapon, or else the unit in equipped slot 0, which is then cleared.
		List<GameUnit> guns = p.getInBagGameUnits(GameUnitType.Weapon);
		GameUnit tutoInHandGU = null;
		if (guns.Count > 0) {
			tutoInHandGU = guns[0];
			guns.Remove(tutoInHandGU);
		} else if (p.equipedGameUnits[0] != null) {
			tutoInHandGU = p.equipedGameUnits[0];
			p.equipedGameUnits[0] = null;
		}
		
		if (tutoInHandGU != null) {
			p.availableGameUnits.Add(tutoInHandGU);
		}
			
		Skill s = p.getEquipedSkills()[0];
		// Caps the first equipped skill at 4 and adds the price of its first purchase package to
		// money.
		if (s.amount > 4) {
			s.amount = 4;
			p.money += s.skillDefProperty.purchasePackageDefs[0].price;
		}
		
		managePanel = panels[PanelMode_Manage].GetComponent<ScrollSelectPanel>();
		
		setUIEnabled(false);
		
		DefaultUIGestureRecognizer.sharedInstance.onHTOTapped += onTutorialHTOTapped;
		
		// The tap handler advances this enumerator. The first call runs the steps up to the
		// opening dialog.
		tutorialSteps = getTutorialSteps().GetEnumerator();
		
		nextTutorialState();
	}
	
	protected void onTutorialHTOTapped (HitTestObject btn)
	{
		tutorialHTO = btn;
		
		nextTutorialState();
	}
	
	/// <summary>
	/// Each yield pauses until the next tap. Yielding true advances the tip to the next tipPoss
	/// entry. Yielding false leaves it in place, and the while loops keep yielding false until the
	/// tapped object has the expected name.
	/// </summary>
	protected IEnumerable<bool> getTutorialSteps ()
	{
		// let's get a new weapon
		dialog.showDialog("Tutorial", "Let's get a new weapon to whack enemies harder!");
		dialog.hideNoButton();
		
		yield return false;
		
		while (tutorialHTO.name != "dialog yes button") {
			yield return false;
		}
		
		// Only the tag 1 button is made tappable for the next step.
		tagButtons[2].enabled = true;
		
		yield return true;

		while (tutorialHTO.name != "tag 1") {
			yield return false;
		}
		
		displayPanel(PanelMode_Manage);
		updateTagButton(2);
		
		managePanel.selectTag("tag 1");
		
		// updateTagButton just re-enabled the other tag buttons, so the UI is disabled again to
		// keep the user on the tutorial path.
		setUIEnabled(false);
		
		yield return true;
		
		while (tutorialHTO.name != "manage btn 1") {
			yield return false;
		}
		
		Utility.playOneShot("button");
		managePanel.showBuyPanel();
		managePanel.buyPanel.normalItemDialog.noButton.enabled = false;
		
		yield return true;
		
		while (tutorialHTO.name != "dialog yes button") {
			yield return false;
		}
		
		// buy a thunder spell
		dialog.onDialogShow += onTutoDialogShow;
		
		yield return true;
		
		while (tutorialHTO.name != "dialog yes button") {
			yield return false;
		}
		
		tip.SetActiveRecursively(false);
		
		dialog.showDialog("Tutorial", "Let's buy more Thunder Spells!");
		dialog.hideNoButton();
		
		yield return false;
		
		while (tutorialHTO.name != "dialog yes button") {
			yield return false;
		}
	
	
		managePanel.gameUnitTypeButtons[3].enabled = true;
		
		yield return true;
		
		while (tutorialHTO.name != "type button 3") {
			yield return false;
		}
		
		managePanel.selectedUnitType = ScrollSelectPanel.DisplayUnit.UnitType.Skill;
		
		// Disables the child panels' buttons directly without changing this class's own enabled
		// state.
		onUIEnabledChange(false);
		managePanel.btns[0].GetComponent<HTOButton>().enabled = false;
		
		yield return true;
		
		while (tutorialHTO.name != "manage btn 1") {
			yield return false;
		}
		
		managePanel.btns[0].GetComponent<HTOButton>().enabled = true;
		Utility.playOneShot("button");
		managePanel.showBuyPanel();
		managePanel.buyPanel.normalItemDialog.noButton.enabled = false;
		
		yield return true;
		
		while (tutorialHTO.name != "dialog yes button") {
			yield return false;
		}
		
		tip.SetActiveRecursively(false);
		
		// other spells
		dialog.showDialog("Tutorial", "There are other spells to choose from. Use them to your advantage!");
		dialog.hideNoButton();
		
		yield return false;

		while (tutorialHTO.name != "dialog yes button") {
			yield return false;
		}
		
		SharedData.currentPlayer.isInventoryTutorialCompleted = true;
		
		SharedData.savePlayer(SharedData.currentPlayer);
		
		// done
		onHTOTapped(tutorialHTO);
		
		yield return true;
	}
	
	protected void nextTutorialState ()
	{
		// An exhausted iterator or a false step leaves tutorialState and the tip unchanged.
		if (!tutorialSteps.MoveNext() || !((bool)tutorialSteps.Current)) {
			return;
		}
		
		tutorialState++;
		
		// Once tutorialState runs past the end of tipPoss, the tutorial ends: the tip is hidden
		// and the UI is re-enabled.
		if (tutorialState >= 0 && tutorialState < tipPoss.Length) {	
			tip.SetActiveRecursively(true); // start first
			tip.transform.position = tipPoss[tutorialState];
		} else {
			isTutorial = false;
			tip.SetActiveRecursively(false);
			setUIEnabled(true);
		}
	}
	
	protected void onTutoDialogShow ()
	{
		dialog.onDialogShow -= onTutoDialogShow;
		
		dialog.noButton.enabled = false;
	}
	
	public void updateStatus ()
	{
		levelText.text = player.levelName;
		levelText.Commit();
		
		hpText.text = string.Empty + (int)player.getAttributeEntry(AttributeIndex.HP);
		hpText.Commit();
		
		moneyText.text = string.Empty + player.money;
		moneyText.Commit();
		
		cashText.text = string.Empty + GlobalStatus.sharedInstance.cash;
		cashText.Commit();
		
		// Resets the stat colours to the default and shows the player's own values.
		previewGameUnit(null);
		
		attrTexts[0].text = string.Empty + player.getAttributeEntry(AttributeIndex.Damage);
		attrTexts[0].Commit();
		
		attrTexts[1].text = string.Empty + player.getAttributeEntry(AttributeIndex.Defense);
		attrTexts[1].Commit();
	}
	
	public void previewGameUnit (GameUnit gameUnit)
	{
		int hpDiff = 0;
		int damageDiff = 0;
		int defDiff = 0;
		
		// Items, and a null unit, give zero differences, so only the player's current values are
		// shown.
		if (gameUnit != null && gameUnit.definition.type != GameUnitType.Item) {
			// Compares against the unit equipped in the slot that findSlotForType returns for the
			// candidate's type; an empty slot counts as zero.
			GameUnit equipGameUnit = player.equipedGameUnits[player.findSlotForType(gameUnit.definition.type)];
			if (equipGameUnit != null) {
				hpDiff = (int)equipGameUnit.getAttribute().hp;
				damageDiff = (int)equipGameUnit.getAttribute().damage;
				defDiff = (int)equipGameUnit.getAttribute().defense;
			}
			
			// Example: equipped damage 10 and candidate damage 14 give damageDiff 4, so the damage
			// text shows the player's damage plus 4 in green. Each value is truncated to int
			// before the subtraction.
			hpDiff = (int)gameUnit.getAttribute().hp - hpDiff;
			damageDiff = (int)gameUnit.getAttribute().damage - damageDiff;
			defDiff = (int)gameUnit.getAttribute().defense - defDiff;
		}
		
		// hp
		if (hpDiff == 0) {
			hpText.color = statusBarTextColor;
		} else if (hpDiff > 0) {
			hpText.color = Color.green;
		} else {
			hpText.color = Color.red;
		}
		
		hpText.text = (int)player.getAttributeEntry(AttributeIndex.HP) + hpDiff + string.Empty;
		hpText.Commit();
		
		// damage
		if (damageDiff == 0) {
			attrTexts[0].color = statusBarTextColor;
		} else if (damageDiff > 0) {
			attrTexts[0].color = Color.green;
		} else {
			attrTexts[0].color = Color.red;
		}
		attrTexts[0].text = (int)player.getAttributeEntry(AttributeIndex.Damage) + damageDiff + string.Empty;
		attrTexts[0].Commit();
		
		// def
		if (defDiff == 0) {
			attrTexts[1].color = statusBarTextColor;
		} else if (defDiff > 0) {
			attrTexts[1].color = Color.green;
		} else {
			attrTexts[1].color = Color.red;
		}
		attrTexts[1].text = (int)player.getAttributeEntry(AttributeIndex.Defense) + defDiff + string.Empty;
		attrTexts[1].Commit();
	}
	
	protected void onSCGPPurchased ()
	{
		updateStatus();
	}
	
	// get sc gp finished
	protected void onGetSCGPPanelFinish ()
	{
		setUIEnabled(true);
	}
}
