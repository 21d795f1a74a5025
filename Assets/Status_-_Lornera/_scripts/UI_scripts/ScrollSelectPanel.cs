/*
 * Drives an inventory and shop panel: a paged scrolling grid of bag or shop entries for one unit
 * type, a detail dialog for the selected entry, and up to two action buttons whose labels decide
 * what a tap does. Taps arrive through the shared gesture recognizer's onHTOTapped event and are
 * routed by hit-test object name to the tag, type, grid, equipment-slot or action handlers. State
 * lives in three setter properties, tagType, selectedUnitType and selectedUnit; each returns early
 * on an unchanged value and otherwise rebuilds the grid, dialog, selection marker or buttons, so
 * the order in which they are assigned decides which refresh runs. Buying goes through BuyPanel
 * and then an optional "Equip now?" dialog, and equipping items or skills enters a slot-picking
 * mode with its own temporary hit-test objects and tap handler. The nested DisplayUnit wraps
 * either a GameUnit or a Skill with a purchase package, so both can be listed, priced and shown
 * the same way.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ScrollSelectPanel : MonoBehaviour
{
    /// <summary>
    /// Shared CharacterStatus, set in Start; used to switch panels and tags, preview game units,
    /// refresh the status display and toggle the whole UI.
    /// </summary>
    protected CharacterStatus owner;
    protected Player player;

    public Dialog dialog;

// controls
    protected DisplayUnit.UnitCategory selectedUnitCategory;
    /// <summary>
    /// Set only at the end of Start. Unity calls OnEnable before Start on first activation, so
    /// OnEnable skips its refresh until owner and player exist.
    /// </summary>
    protected bool isInited = false;
    /// <summary>
    /// Lets OnDisable skip its state reset while the application shuts down.
    /// </summary>
    private bool isQuitting = false;

// ScrollBar
    public GRScrollBar scrollBar;
    public GameObject emptyLabel;
    public tk2dSprite itemIcon;
    public tk2dSprite priceIcon;
    public tk2dSprite[] attributeIcons;
    public tk2dTextMesh[] attributes;
    public tk2dTextMesh itemName;
    public tk2dTextMesh description;
    public tk2dTextMesh price;
    public tk2dSprite levelLockBg;
    public tk2dTextMesh levelLock;
    public tk2dSprite sellCountBg;
    public tk2dTextMesh sellCount;
    /// <summary>
    /// Pool of selection markers, grown on demand by getSelectIcon. Index 0 is the single-selection
    /// marker; slot picking uses one marker per candidate slot.
    /// </summary>
    protected List<tk2dSprite> selectIcons = new List<tk2dSprite>();
    /// <summary>
    /// Entries currently shown in the grid. Entry i has the button named "scroll item i" and is
    /// scrollBarButtons[i]. updateScrollBar replaces the whole list with new DisplayUnit objects,
    /// so older references no longer match its entries by reference.
    /// </summary>
    protected List<DisplayUnit> displayingUnits = new List<DisplayUnit>();
    private DisplayUnit _selectedUnit;

// enum
    public enum TagType {
        Bag = 0,
        Shop = 1,
        None = 2
    }
    private TagType _tagType = TagType.None;

    /// <summary>
    /// Set before the panel is enabled to open on a given tag; OnEnable applies it once and resets
    /// it to None.
    /// </summary>
    public static TagType targetTagType = TagType.None;

    /// <summary>
    /// Enum.GetValues returns the values sorted by value, so the list is Bag, Shop, None and its
    /// index equals the enum value.
    /// </summary>
    public static List<TagType> tagTypes = new List<TagType>((TagType[])System.Enum.GetValues(typeof(TagType)));

    private DisplayUnit.UnitType _selectedUnitType = DisplayUnit.UnitType.None;

    /// <summary>
    /// Set before the panel is enabled to open on a given unit type; OnEnable applies it once and
    /// resets it to None.
    /// </summary>
    public static DisplayUnit.UnitType targetUnitType = DisplayUnit.UnitType.None;

// buy
    public BuyPanel buyPanel;
    /// <summary>
    /// Holds the entry just bought while the "Equip now?" dialog is open, because selectedUnit is
    /// cleared during that time.
    /// </summary>
    protected DisplayUnit boughtItem;

// unit slot select
    protected HitTestObject cancelSelectUnitSlotBtn;
    /// <summary>
    /// Non-null only while slot picking is active; askForUnitSlot fills it and cancelSelectUnitSlot
    /// removes its objects and clears it.
    /// </summary>
    protected List<HitTestObject> selectUnitSlotBtns;

// dialog buttons
    public List<HTOButton> otherButtons;
    /// <summary>
    /// Parallel to btnTexts. The label written into btnTexts[i] by updateDialogButton is what
    /// selectManageButton switches on when "manage btn i" is tapped.
    /// </summary>
    public GameObject[] btns;
    public tk2dTextMesh[] btnTexts;

    /// <summary>
    /// selectionPositions, selectionSpriteNames and selectionShowParticle are parallel arrays
    /// indexed by marker mode: 0 for an equipped game unit slot, 1 for a grid entry and 2 for a
    /// skill slot, as used by updateSelection and askForUnitSlot.
    /// </summary>
    public static Vector3[] selectionPositions = new Vector3[] {
        new Vector3(0.0f, 0.0f, 0.01f),
        new Vector3(0.0f, -0.06f, 0.01f),
        new Vector3(0.0f, -0.03f, 0.01f),
    };
    public static string[] selectionSpriteNames = new string[] {
        "itemEP_icon_0a",
        "itemEP_ui_17",
        "itemEP_icon_0b",
    };
    public static bool[] selectionShowParticle = new bool[] {
        true,
        false,
        true,
    };
    private GameObject _selectionParticle;

// game unit type 
    public List<HTOButton> gameUnitTypeButtons;

    /// <summary>
    /// Indexed by GameAttributeTypeEntry.typeIndex in updateDialog to pick each attribute row's
    /// icon.
    /// </summary>
    public static string[] gameUnitTypeIconSpriteName = new string[] {"itemEP_ui_29", "itemEP_ui_3", "itemEP_ui_4"};

// equipment
    public EquipmentPanel equipmentPanel;

    /**********************************************************************/

    protected void Start() {
        owner = CharacterStatus.sharedInstance;
        // setUIEnabled later removes and re-adds this handler, so this subscription is the first
        // of several toggles.
        DefaultUIGestureRecognizer.sharedInstance.onHTOTapped+=onUITapped;

        scrollBar.addGestureRecognizer("ScrollSelectPanel_Scroll");
        scrollBar.didScrollBarMove += didScrollBarMove;

        player = SharedData.currentPlayer;
        dialog.transform.position = new Vector3(0, 0, -1.0f);

        // Draws the equipped slots once at start; the grid and dialog are built in OnEnable and
        // the setters.
        updateEquipment();

        // When the owner toggles UI input, this panel's scroll bar and buttons follow.
        owner.onUIEnabledChange += setUIEnabled;

        // Set last so that any OnEnable call before this point does nothing.
        isInited = true;
    }

    protected void OnApplicationQuit() {
        isQuitting = true;
    }

    protected void OnEnable() {
        if (!isInited) {
            return;
        }

        // The pending type is applied before the tag. The tagType setter only falls back to Weapon
        // when the type is still None, so applying the type first keeps the requested type.
        if (targetUnitType != DisplayUnit.UnitType.None) {
            selectedUnitType = targetUnitType;
            targetUnitType = DisplayUnit.UnitType.None;
        }
        if (targetTagType != TagType.None) {
            tagType = targetTagType;
            // owner.selectTag takes the tag value plus one, e.g. Shop (1) becomes selectTag(2),
            // matching the selectTag(1) used for Bag in selectEquipmentItem.
            owner.selectTag((int) targetTagType+1);
            targetTagType = TagType.None;
        }

        // Setting a type while tagType is still None skips the grid build in updateScrollBar; this
        // assignment rebuilds the grid but picks no entry, so the panel can open with nothing
        // selected.
        if (tagType == TagType.None) {
            tagType = TagType.Bag;
        }

        if (selectedUnitType == DisplayUnit.UnitType.None) {
            selectedUnitType = DisplayUnit.UnitType.Weapon;
        }

        // Run unconditionally because the setters above may all have returned early on unchanged
        // values.
        updateDialog();
        updateDialogButton();
    }

    protected void OnDisable() {
        // Keeps the current state while the app quits or while the navigation controller reports
        // loading; otherwise the next enable starts fresh.
        if (isQuitting || NavigationController.sharedInstance.getIsLoading()) {
            return;
        }

        // Order matters. Clearing the selection refreshes the dialog first. Setting tagType to
        // None then makes updateScrollBar return at once. The type reset last returns before any
        // refresh, and getCategory maps None to GameUnit.
        selectedUnit = null;
        tagType = TagType.None;
        selectedUnitType = DisplayUnit.UnitType.None;
        displayingUnits.Clear();
    }

    protected void OnDestroy() {
        // Removing a handler that is not subscribed is a no-op for C# events, so the slot handler
        // can be removed here whether or not slot picking was active.
        DefaultUIGestureRecognizer.sharedInstance.onHTOTapped-=onUITapped;
        DefaultUIGestureRecognizer.sharedInstance.onHTOTapped -= onSelectUnitSlotUITapped;
    }

    /// <summary>
    /// Each select method returns true when the name has its prefix and then consumes the tap.
    /// Equipment-slot and tag taps are handled even while this panel's GameObject is inactive; the
    /// other handlers need it active.
    /// </summary>
    private void onUITapped(HitTestObject targetHTO) {
        if (selectEquipmentItem(targetHTO.name)) {
            return;
        }

        if (selectTag(targetHTO.name)) {
            return;
        }

        if (!gameObject.active) {
            return;
        }

        if (selectTypeButton(targetHTO.name)) {
            return;
        }

        if (selectScrollItem(targetHTO.name)) {
            return;
        }

        if (selectManageButton(targetHTO.name)) {
            return;
        }

        // Each arrow scrolls the content by one frame width, which is one page of four icons, and
        // is ignored while a scroll is already in progress.
        switch(targetHTO.name) {
            case "scroll arrow left":
                if (scrollBar.getScrollState() == ScrollBar.ScrollState_None) {
                    scrollBar.setTargetScrollPosAnimated(scrollBar.localContentPos() + Vector3.right * scrollBar.frame.width, true);
                }
                break;
            case "scroll arrow right":
                if (scrollBar.getScrollState() == ScrollBar.ScrollState_None) {
                    scrollBar.setTargetScrollPosAnimated(scrollBar.localContentPos() + Vector3.left * scrollBar.frame.width, true);
                }
                break;
            case "test":
                player.money = 99999;
                break;
        }
    }

/****************************************************/

    private TagType tagType {
        // Changing the tag rebuilds the grid but keeps selectedUnit; callers such as selectTag
        // choose the entry. A type is forced first so updateScrollBar has a category to list.
        get {
            return _tagType;
        }
        set {
            if (_tagType == value) {
                return;
            }

            _tagType = value;
            if (selectedUnitType == DisplayUnit.UnitType.None) {
                selectedUnitType = DisplayUnit.UnitType.Weapon;
            }

            updateScrollBar();
        }
    }
    /// <summary>
    /// Expects a separator after "tag", so "tag 0" parses to 0 (Bag) and "tag 1" to 1 (Shop).
    /// </summary>
    public bool selectTag(string btnName) {
        if (!btnName.StartsWith("tag")) {
            return false;
        }

        int newIndex = int.Parse(btnName.Substring(4));
        tagType = tagTypes[newIndex];

        // If the same tag was tapped again, the setter did not rebuild the grid and this
        // re-selects the first entry of the existing list; on an empty grid the selection is
        // cleared.
        selectedUnit = displayingUnits.Count==0? null : displayingUnits[0];
        return true;
    }

    public DisplayUnit.UnitType selectedUnitType {
        get {
            return _selectedUnitType;
        }
        // The category is updated before anything else because updateScrollBar and the
        // selectedUnit setter both branch on it. None stops early without a rebuild, which
        // OnDisable relies on.
        set {
            if (_selectedUnitType == value) {
                return;
            }

            _selectedUnitType = value;
            selectedUnitCategory = DisplayUnit.getCategory(_selectedUnitType);

            if (_selectedUnitType == DisplayUnit.UnitType.None) {
                return;
            }

            updateScrollBar();
            updateDisplayUnitTypeButton();

            // A selection of the new type is kept, for example an equipped slot chosen in
            // selectEquipmentItem; otherwise the first grid entry, or null on an empty grid, is
            // selected.
            if (selectedUnit==null || selectedUnit.type != _selectedUnitType) {
                selectedUnit = displayingUnits.Count==0? null : displayingUnits[0];
            }
        }
    }

    private DisplayUnit selectedUnit {
        get {
            return _selectedUnit;
        }
        // The comparison is by reference, and grid rebuilds create new DisplayUnit objects, so
        // reselecting the same underlying unit still counts as a change and refreshes.
        set {
            if (_selectedUnit == value) {
                return;
            }

            _selectedUnit = value;
            if (_selectedUnit!=null) {
                // Writes the backing field directly, so the grid is not rebuilt and
                // selectedUnitCategory is not recomputed.
                _selectedUnitType = _selectedUnit.type;
            }
            if (selectedUnitCategory==DisplayUnit.UnitCategory.GameUnit) {
                owner.previewGameUnit(_selectedUnit==null? null : _selectedUnit.gameUnit);
            }
            updateDialog();

            // updateSelection also calls updateDialogButton, so the action buttons are refreshed
            // here too.
            updateSelection();
        }
    }

    /// <summary>
    /// "scroll item " is 12 characters long, so "scroll item 5" selects displayingUnits[5];
    /// updateScrollBar names the grid sprites this way.
    /// </summary>
    private bool selectScrollItem(string btnName) {
        if (!btnName.StartsWith("scroll item")) {
            return false;
        }

        int newIndex = int.Parse(btnName.Substring(12));
        selectedUnit = displayingUnits[newIndex];
        return true;
    }

    /// <summary>
    /// Maps an equipment-slot name to a type and a slot index. Slots 0 and 1 of equipedGameUnits
    /// are weapon and armor, so items are offset by 2: "equip item 1" is slot 3. Skill slots use
    /// their own index.
    /// </summary>
    private bool selectEquipmentItem(string btnName) {
        int index = -1;
        if (btnName.StartsWith("equip weapon")) {
            selectedUnitType = DisplayUnit.UnitType.Weapon; index=0;
        }
        else if (btnName.StartsWith("equip armor")) {
            selectedUnitType = DisplayUnit.UnitType.Armor; index=1;
        }
        else if (btnName.StartsWith("equip item")) {
            selectedUnitType = DisplayUnit.UnitType.Item; index=2+int.Parse(btnName.Substring(11));
        }
        else if (btnName.StartsWith("equip skill")) {
            selectedUnitType = DisplayUnit.UnitType.Skill; index=int.Parse(btnName.Substring(12));
        }
        else {
            return false;
        }

        // Setting the type above may already have selected the first grid entry; this replaces it
        // with an Equipment-state unit for the tapped slot, or null when the slot is empty because
        // create returns null.
        switch (selectedUnitCategory) {
            case DisplayUnit.UnitCategory.GameUnit:
                selectedUnit = DisplayUnit.create(player.equipedGameUnits[index], DisplayUnit.State.Equipment);
                break;
            case DisplayUnit.UnitCategory.Skill:
                selectedUnit = DisplayUnit.create(player.getEquipedSkillAt(index), null, DisplayUnit.State.Equipment);
                break;
        }

        if (selectedUnitCategory!=DisplayUnit.UnitCategory.None) {
            // A skill slot tapped while the Shop tag is open stays in the shop. Every other case
            // switches the owner to the bag panel and tag, and re-shows the dialog and marker
            // because the grid rebuild in the tagType setter hides the marker.
            if (selectedUnitCategory!=DisplayUnit.UnitCategory.Skill || tagType!=TagType.Shop) {
                // set panel to unit selecting
                owner.displayPanel(1);
                owner.selectTag(1);
                tagType = TagType.Bag;
                updateDialog();
                updateSelection();
            }
        }

        return true;
    }

    /// <summary>
    /// "type button " is 12 characters, and the parsed number indexes DisplayUnit.unitTypes: 0
    /// Weapon, 1 Armor, 2 Item, 3 Skill. The first entry is selected even when the type did not
    /// change.
    /// </summary>
    protected bool selectTypeButton(string btnName) {
        if (btnName.StartsWith("type button")) {
            int newUnitTypeIndex = int.Parse(btnName.Substring(12));
            selectedUnitType = DisplayUnit.unitTypes[newUnitTypeIndex];
            selectedUnit = displayingUnits.Count==0? null : displayingUnits[0];

            return true;
        }
        return false;
    }

    /// <summary>
    /// "manage btn " is 11 characters. The action comes from the button's current label, so these
    /// case strings must match the labels that updateDialogButton writes exactly.
    /// </summary>
    private bool selectManageButton(string btnName) {
        if (!btnName.StartsWith("manage btn")) {
            return false;
        }

        int index = int.Parse(btnName.Substring(11));
        switch (btnTexts[index].text) {
            case "Upgrade":
                break;
            case "Unequip":
                unequipCurrentItem();
                break;
            case "Equip":
                equipCurrentItem();
                break;
            case "Buy":
                showBuyPanel();
                Utility.playOneShot("button");
                break;
        }

        return true;
    }

    public void showBuyPanel() {
        // The dismiss handler is added on every show and removes itself when it runs, so each show
        // gets exactly one callback.
        buyPanel.show(player, selectedUnit);
        buyPanel.onDismiss += onBuyPanelDismiss;
        // The owner's UI stays disabled until a branch of onBuyPanelDismiss or
        // onAskEquipDialogTapped re-enables it.
        owner.setUIEnabled(false);
    }

    public void onBuyPanelDismiss(int result) {
        buyPanel.onDismiss -= onBuyPanelDismiss;

        // Result 1 performs the purchase, result 2 opens GetSCGPPanel and leaves the UI disabled,
        // and any other result re-enables the UI.
        if (result == 1) {
            bool immediateUse = false;
            switch (selectedUnitCategory) {
                case DisplayUnit.UnitCategory.GameUnit:
                    player.buyGameUnit(selectedUnit.gameUnit);
                    break;
                case DisplayUnit.UnitCategory.Skill:
                    player.buySkill(selectedUnit.skill, selectedUnit.ppDef);
                    // Buying a skill that is already equipped needs no further question, so the UI
                    // is re-enabled and the method returns.
                    immediateUse = (player.getEquipedSkillIndex(selectedUnit.skill)>=0);
                    break;
            }
            // Saves before refreshing, then rebuilds the equipment and grid while keeping the
            // scroll position.
            SharedData.savePlayer(player);

            owner.updateStatus();
            updateUIAfterGUChange();

            if (immediateUse) {
                owner.setUIEnabled(true);
                return;
            }
            else {
                // The selection is cleared while the question is open and restored from boughtItem
                // if the player agrees.
                boughtItem = selectedUnit;
                selectedUnit = null;

                // Asks only when the player meets the level requirement, the same rule that
                // decides whether updateDialogButton shows Equip.
                if (player.level >= boughtItem.getRequiredLevel()) {
                    dialog.showDialog(string.Empty, "Equip now?");
                    dialog.onDialogButtonTapped += onAskEquipDialogTapped;
                }
                else {
                    owner.setUIEnabled(true);
                }
            }
        }
        else if (result == 2) {
            GetSCGPPanel.Show();
        }
        else {
            owner.setUIEnabled(true);
        }
    }

    protected void onAskEquipDialogTapped(Dialog sender, int index) {
        // Unsubscribes first so the handler runs once. The UI is re-enabled before equipping
        // because askForUnitSlot may disable this panel's UI again for slot picking.
        dialog.onDialogButtonTapped -= onAskEquipDialogTapped;
        owner.setUIEnabled(true);
            
        if (index == 1) {
            selectedUnit = boughtItem;
            equipCurrentItem();
        }
    }

    /// <summary>
    /// Unequips the selected game unit or skill, refreshes status and grid, then reselects the grid
    /// entry that wraps the same object so the highlight follows it into the bag. The loop has no
    /// break, so the last match wins; with no match, the old instance stays selected.
    /// </summary>
    protected void unequipCurrentItem() {
        switch (selectedUnitCategory) {
            case DisplayUnit.UnitCategory.GameUnit:
                player.unequipGameUnit(selectedUnit.gameUnit);
                owner.updateStatus();
                
                // Previews the unit that was just removed.
                owner.previewGameUnit(selectedUnit.gameUnit);

                updateUIAfterGUChange();
                foreach (DisplayUnit du in displayingUnits) {
                    if (du.equals(selectedUnit)) {
                        selectedUnit = du;
                    }
                }
                break;
            case DisplayUnit.UnitCategory.Skill:
                player.unequipSkill(selectedUnit.skill);
                owner.updateStatus();

                updateUIAfterGUChange();
                foreach (DisplayUnit du in displayingUnits) {
                    if (du.equals(selectedUnit)) {
                        selectedUnit = du;
                    }
                }
                break;
        }
        Utility.playOneShot("unequip");
    }

    /// <summary>
    /// Weapons and armor are equipped straight away without a slot index. Items and skills go
    /// through askForUnitSlot so the player picks the slot.
    /// </summary>
    protected void equipCurrentItem() {
        switch (selectedUnitCategory) {
            case DisplayUnit.UnitCategory.GameUnit:
                if (selectedUnitType == DisplayUnit.UnitType.Item) {
                    // special slot for item
                    askForUnitSlot();
                }
                else {
                    player.equipGameUnit(selectedUnit.gameUnit);
                    owner.updateStatus();

                    updateUIAfterGUChange();
                    // The grid rebuild hid the marker, so it is shown again for the current
                    // selection.
                    updateSelection();
                    Utility.playOneShot("equip");
                }
                break;
            case DisplayUnit.UnitCategory.Skill:
                askForUnitSlot();
                break;
        }
    }

    /// <summary>
    /// Enters slot-picking mode. It registers a cancel object, then one circular hit object of
    /// radius 0.15 over each candidate slot with a marker drawn without the particle. It disables
    /// this panel's normal tap handler so only onSelectUnitSlotUITapped receives taps.
    /// </summary>
    protected void askForUnitSlot() {
        cancelSelectUnitSlotBtn = new HTOAll();
        cancelSelectUnitSlotBtn.name = "cancelSelectUnitSlot";
        DefaultUIGestureRecognizer.sharedInstance.addHitTestObject(cancelSelectUnitSlotBtn);

        List<Transform> selectUnitSlotBtnsParent = new List<Transform>();
        selectUnitSlotBtns = new List<HitTestObject>();
        int selectionModeIndex = -1;
        List<int> indexes = new List<int>();

        switch (selectedUnitCategory) {
            case DisplayUnit.UnitCategory.GameUnit:
                selectionModeIndex = 0;
                // Game units may only go into slots whose Player.slotTypes entry matches the
                // unit's definition type; every skill icon is a candidate for skills.
                for (int i=0;i<Player.slotTypes.Length;i++) {
                    if (Player.slotTypes[i] == selectedUnit.gameUnit.definition.type) {
                        selectUnitSlotBtnsParent.Add(equipmentPanel.itemIcons[i].transform);
                        indexes.Add(i);
                    }
                }
                break;
            case DisplayUnit.UnitCategory.Skill:
                selectionModeIndex = 2;
                for (int i=0;i<equipmentPanel.skillIcons.Length;i++) {
                    tk2dSprite slot = equipmentPanel.skillIcons[i];
                    selectUnitSlotBtnsParent.Add(slot.transform);
                    indexes.Add(i);
                }
                break;
        }

        // This is the panel's own setUIEnabled; it unsubscribes onUITapped and disables the grid
        // and type buttons.
        setUIEnabled(false);

        Debug.LogWarning("selectUnitSlotBtnsParent:"+selectUnitSlotBtnsParent.Count);
        for (int i=0;i<selectUnitSlotBtnsParent.Count;i++) {
            Transform targetParent = selectUnitSlotBtnsParent[i];
            HitTestObject slotBtn = new HTO3DCircle(targetParent, Vector3.zero, 0.15f);
            // The name carries the real slot index, not the loop counter: if the matching slots
            // are 2, 3 and 4, the second button is "GUS3".
            slotBtn.name = "GUS"+indexes[i];
            DefaultUIGestureRecognizer.sharedInstance.addHitTestObject(slotBtn);
            selectUnitSlotBtns.Add(slotBtn);

            showSelectionIn(targetParent, selectionModeIndex, i, false);
        }

        // Subscribed last, after every hit object exists.
        DefaultUIGestureRecognizer.sharedInstance.onHTOTapped+=onSelectUnitSlotUITapped;
    }

    protected void onSelectUnitSlotUITapped(HitTestObject targetHTO) {
        if (targetHTO.name.StartsWith("GUS")) {
            // Skips the three-character prefix; "GUS3" equips into slot 3 of the player's game
            // units or skills.
            int newIndex = int.Parse(targetHTO.name.Substring(3));
            switch (selectedUnitCategory) {
                case DisplayUnit.UnitCategory.GameUnit:
                    player.equipGameUnit(selectedUnit.gameUnit, newIndex);
                    break;
                case DisplayUnit.UnitCategory.Skill:
                    player.equipSkill(selectedUnit.skill, newIndex);
                    break;
            }
            owner.updateStatus();

            // Leaves slot-picking mode before the rebuild, which also re-enables this panel's UI.
            cancelSelectUnitSlot();

            Utility.playOneShot("equip");
            updateUIAfterGUChange();
        } else {
            switch(targetHTO.name) {
                case "cancelSelectUnitSlot":
                    cancelSelectUnitSlot();
                    // Cancelling keeps the selection in the bag, but clears it in the shop, where
                    // the entry is not owned.
                    if (tagType!=TagType.Bag) {
                        selectedUnit = null;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Undoes everything askForUnitSlot set up: the tap handler, the cancel object, every slot hit
    /// object and the markers. It then re-enables the UI, which subscribes onUITapped again.
    /// </summary>
    protected void cancelSelectUnitSlot() {
        DefaultUIGestureRecognizer.sharedInstance.onHTOTapped-=onSelectUnitSlotUITapped;
        DefaultUIGestureRecognizer.sharedInstance.removeHitTestObject(cancelSelectUnitSlotBtn);
        cancelSelectUnitSlotBtn = null;

        foreach (HitTestObject slotBtn in selectUnitSlotBtns) {
            DefaultUIGestureRecognizer.sharedInstance.removeHitTestObject(slotBtn);
        }
        selectUnitSlotBtns = null;

        hideSelection();

        setUIEnabled(true);
    }

    /// <summary>
    /// updateScrollBar resets the scroll to the start, so the position is read first and restored
    /// after the rebuild. Button enabling is then recomputed for the restored position.
    /// </summary>
    protected void updateUIAfterGUChange() {
        Vector3 currentPos = scrollBar.localContentPos();

        updateEquipment();
        updateScrollBar();
        scrollBar.setTargetScrollPosAnimated(currentPos, false);

        updateScrollBarButtonEnable();
    }

    /// <summary>
    /// Re-enables the owner's UI whichever button was tapped.
    /// </summary>
    private void warningDialogButtonTapped(Dialog sender, int index) {
        owner.setUIEnabled(true);
    }

    private bool isUIEnabled = true;
    public void setUIEnabled(bool isEnabled) {
        isUIEnabled = isEnabled;

        // Always removes onUITapped first, so repeated enabling never stacks duplicate
        // subscriptions.
        DefaultUIGestureRecognizer.sharedInstance.onHTOTapped-=onUITapped;

        if (isUIEnabled) {
            DefaultUIGestureRecognizer.sharedInstance.onHTOTapped+=onUITapped;
            scrollBar.enabled = true;
            // Re-enables every type button except the selected one, and only the grid buttons that
            // lie inside the visible frame.
            updateDisplayUnitTypeButton();
            updateScrollBarButtonEnable();
        }
        else {
            scrollBar.enabled = false;
            foreach (HTOButton gameUnitTypeButton in gameUnitTypeButtons) {
                if (gameUnitTypeButton.enabled) {
                    // Reads the sprite id before disabling the button and writes it back with a
                    // rebuild, so the type button keeps the image it showed.
                    tk2dSprite spriteC = gameUnitTypeButton.GetComponent<tk2dSprite>();
                    int spriteId = spriteC.spriteId;
                    gameUnitTypeButton.enabled = false;
                    spriteC.spriteId = spriteId;
                    spriteC.Build();
                }
            }

            if (scrollBarButtons!=null) {
                foreach (HTOButton button in scrollBarButtons) {
                    button.enabled = false;
                }
            }
        }

        foreach (HTOButton otherButton in otherButtons) {
            otherButton.enabled = isUIEnabled;
        }
    }

    /// <summary>
    /// Builds labels for up to two buttons; a null label hides that button and its text. For a game
    /// unit, slot 1 shows Unequip when equipped, Equip when it is in the bag and the level is met,
    /// or Buy when it is in the shop; slot 0 shows Sell for premium bag units. For a skill, slot 0
    /// shows Unequip or Equip and slot 1 always shows Buy.
    /// </summary>
    private void updateDialogButton() {
        string[] btnStrings = new string[btns.Length];
        for (int i=0;i<btnStrings.Length;i++) {
            btnStrings[i] = null;
        }
        if (selectedUnit!=null) {
            switch (selectedUnitCategory) {
                case DisplayUnit.UnitCategory.GameUnit:
                    if (player.equipedGameUnits.Contains(selectedUnit.gameUnit)) {
                        btnStrings[1]="Unequip";
                    }
                    else if (player.getInBagGameUnits(selectedUnit.gameUnit.definition.type).Contains(selectedUnit.gameUnit)) {
                        if (selectedUnit.premium) {
                            btnStrings[0]="Sell";
                        }

                        if (player.level >= selectedUnit.getRequiredLevel()) {
                            btnStrings[1]="Equip";
                        }
                    }
                    else if (player.availableGameUnits.Contains(selectedUnit.gameUnit)) {
                        btnStrings[1]="Buy";
                    }
                    else {
                        Debug.Log("Unknow game unit location");
                    }
                    break;
                case DisplayUnit.UnitCategory.Skill:
                    if (player.isSkillEquiped(selectedUnit.skill)) {
                        btnStrings[0]="Unequip";
                    }
                    else if (selectedUnit.skill.amount>0) {
                        btnStrings[0]="Equip";
                    }
                    btnStrings[1]="Buy";
                    break;
            }
        }
        for (int i=0;i<btnStrings.Length;i++) {
            if (btnStrings[i]==null) {
                btns[i].active = false;
                btnTexts[i].gameObject.active = false;
            }
            else {
                btns[i].active = true;
                btnTexts[i].gameObject.active = true;
                btnTexts[i].text = btnStrings[i];
                btnTexts[i].Commit();
            }
        }
    }

    /// <summary>
    /// Grid entries are located by reference in displayingUnits, so an entry left over from an
    /// older grid list gets no marker. Equipped units are located by their slot index in the
    /// player's game units or skills.
    /// </summary>
    private void updateSelection() {
        if (selectedUnit==null) {
            hideSelection();
        }
        else {
            switch (selectedUnit.state) {
                case DisplayUnit.State.BagShop:
                    int pos;
                    if ((pos = displayingUnits.IndexOf(selectedUnit)) >= 0) {
                        showSelectionIn(scrollBarButtons[pos].transform, 1);
                    }
                    break;
                case DisplayUnit.State.Equipment:
                    switch (selectedUnitCategory) {
                        case DisplayUnit.UnitCategory.GameUnit:
                            pos = player.equipedGameUnits.IndexOf(selectedUnit.gameUnit);
                            showSelectionIn(equipmentPanel.itemIcons[pos].transform, 0);
                            break;
                        case DisplayUnit.UnitCategory.Skill:
                            pos = player.getEquipedSkillIndex(selectedUnit.skill);
                            showSelectionIn(equipmentPanel.skillIcons[pos].transform, 2);
                            break;
                    }
                    break;
            }
        }

        // Runs for every selection change, which is why the selectedUnit setter does not call
        // updateDialogButton itself.
        updateDialogButton();
    }

    protected void updateDisplayUnitTypeButton() {
        for (int i=0; i<gameUnitTypeButtons.Count; i++) {
            // Button i corresponds to DisplayUnit.unitTypes[i]. The selected type's button is
            // disabled to mark it as current; for None, IndexOf gives -1 and every button is
            // enabled.
            bool isSelectedType = (i==DisplayUnit.unitTypes.IndexOf(selectedUnitType));
            gameUnitTypeButtons[i].enabled = (!isSelectedType);
        }
    }

    protected tk2dSprite getSelectIcon(int index) {
        // Grows the pool up to the requested index, e.g. asking for index 2 with one marker
        // creates two more.
        while(index>=selectIcons.Count) {
            selectIcons.Add(TK2DUtility.sharedInstance.createSprite("SceneSpriteCollection3", "__SelectIcon"));
        }
        return selectIcons[index];
    }

    private GameObject selectionParticle {
        get {
            // Created on first use. Unity's == also reports a destroyed object as null, so a
            // destroyed particle is instantiated again.
            if (_selectionParticle==null) {
                _selectionParticle = (GameObject) Object.Instantiate(LocalResources.sharedInstance.load("VFX_UI_itempage_a"));
            }
            return _selectionParticle;
        }
    }

    private void hideSelection() {
        foreach (tk2dSprite selectIcon in selectIcons) {
            // Deactivates and unparents every marker and the shared particle so they no longer
            // follow a grid button or slot transform.
            selectIcon.gameObject.SetActiveRecursively(false);
            selectIcon.transform.parent = null;
            
            selectionParticle.gameObject.SetActiveRecursively(false);
            selectionParticle.transform.parent = null;
        }
    }

    /// <summary>
    /// The mode picks the sprite, local offset and particle setting; the index picks the pooled
    /// marker. There is one shared particle, so only the latest call that shows it keeps it, and
    /// slot picking passes false.
    /// </summary>
    private void showSelectionIn(Transform tarTran, int modeIndex, int index=0, bool showParticle=true) {
        tk2dSprite selectIcon = getSelectIcon(index);

        TK2DUtility.sharedInstance.changeSprite(selectIcon, selectionSpriteNames[modeIndex]);
        selectIcon.gameObject.SetActiveRecursively(true);

        selectIcon.transform.parent = tarTran;
        selectIcon.transform.localPosition = selectionPositions[modeIndex];
        selectIcon.transform.localScale = Vector3.one;

        if (showParticle && selectionShowParticle[modeIndex]) {
            selectionParticle.gameObject.SetActiveRecursively(true);

            selectionParticle.transform.parent = tarTran;
            selectionParticle.transform.localPosition = new Vector3(0, 0, -0.01f);
            selectionParticle.transform.localScale = Vector3.one;
        }
        else {
            selectionParticle.gameObject.SetActiveRecursively(false);
        }
    }

/********************************************************/
/*scroll bar buttons*/

    private List<HTOButton> scrollBarButtons = new List<HTOButton>();

    /// <summary>
    /// Rebuilds the grid for the current tag and category, replacing displayingUnits, and leaves
    /// selectedUnit untouched. Icons are laid out four per page, one page per frame width, in a
    /// single horizontal row of pages.
    /// </summary>
    private void updateScrollBar() {
        if (tagType == TagType.None) {
            return;
        }
        hideSelection();

        // get sizes
        Rect scrollFrame = scrollBar.frame;
        float halfFrameW = scrollFrame.width/2;
        float iconPitch = 0.18f;
        float iconYPos = 0.092f;
        int columnCount = 4;

        // remove old items
        Utility.removeAllChild(scrollBar.content.transform);

        switch (tagType) {
            case TagType.Bag:
                switch (selectedUnitCategory) {
                    case DisplayUnit.UnitCategory.GameUnit:
                        List<GameUnit> inBagGameUnits = player.getInBagGameUnits(DisplayUnit.getGameUnitType(selectedUnitType));
                        // Bag order puts premium units first, then sorts by price from highest to
                        // lowest.
                        inBagGameUnits.Sort(delegate(GameUnit a, GameUnit b) {
                            if (a.definition.premium && !b.definition.premium) {
                                return -1;
                            }
                            if (!a.definition.premium && b.definition.premium) {
                                return 1;
                            }
                            return Comparer<int>.Default.Compare(b.definition.price, a.definition.price);
                        });
                        displayingUnits = DisplayUnit.createByGameUnits(inBagGameUnits, DisplayUnit.State.BagShop);
                        break;
                    case DisplayUnit.UnitCategory.Skill:
                        List<Skill> inBagSkills = player.getInBagSkills();
                        displayingUnits = DisplayUnit.createBySkills(inBagSkills, DisplayUnit.State.BagShop);
                        break;
                }
                break;
            case TagType.Shop:
                switch (selectedUnitCategory) {
                    case DisplayUnit.UnitCategory.GameUnit:
                        List<GameUnit> availableItems = new List<GameUnit>();
                        GameUnitType targetType = DisplayUnit.getGameUnitType(selectedUnitType);
                        foreach (GameUnit availableItem in player.availableGameUnits) {
                            if (availableItem.definition.type == targetType) {
                                availableItems.Add(availableItem);
                            }
                        }
                        // Shop order is the reverse: non-premium units first, then price from
                        // lowest to highest.
                        availableItems.Sort(delegate(GameUnit a, GameUnit b) {
                            if (a.definition.premium && !b.definition.premium) {
                                return 1;
                            }
                            if (!a.definition.premium && b.definition.premium) {
                                return -1;
                            }
                            return Comparer<int>.Default.Compare(a.definition.price, b.definition.price);
                        });
                        displayingUnits = DisplayUnit.createByGameUnits(availableItems, DisplayUnit.State.BagShop);
                        break;
                    case DisplayUnit.UnitCategory.Skill:
                        // createBySkills adds one entry per purchase package, so a skill with
                        // three packages shows three icons.
                        displayingUnits = DisplayUnit.createBySkills(player.availableSkills, DisplayUnit.State.BagShop);
                        break;
                }
                break;
        }

        // fill ScrollBar with new Items at the begining
        float beginPos = halfFrameW-(columnCount-1)/2.0f*iconPitch;

        // One page per started group of four: 5 entries give (4/4+1) = 2 pages. With 0 entries, C#
        // integer division gives (-1/4) = 0, so the content is still one page wide.
        float sizeX = ((displayingUnits.Count-1)/columnCount+1)*scrollFrame.width;
        scrollBar.contentSize = new Vector2(sizeX, scrollFrame.height);

        scrollBarButtons = new List<HTOButton>();
        for(int i=0;i<displayingUnits.Count;i++) {
            tk2dSprite spriteEntry = displayingUnits[i].getIconSprite();

            int row = i/columnCount;
            int column = i%columnCount;
            // Here row is the page index. With a frame width of 1.0, entry 5 is on page 1, column
            // 1, so x = 1.0 + 0.23 + 0.18 = 1.41.
            Vector3 localPos = new Vector3(row*scrollFrame.width+beginPos+iconPitch*column, iconYPos, 0);

            spriteEntry.gameObject.name = "scroll item "+i;
            spriteEntry.transform.parent = scrollBar.content.transform;
            spriteEntry.transform.localPosition = localPos;
            spriteEntry.scale = new Vector3(0.65f,0.65f,1);

            HTOButton button = spriteEntry.gameObject.AddComponent<HTOButton>();
            // The hit rectangle of 0.17 is slightly smaller than the 0.18 pitch, so neighbouring
            // icons do not overlap.
            button.setParams(HTOButton.HTOType.Rectangle, 0.17f, 0.17f);

            // Packages that sell more than one unit get a count badge parented to the icon.
            if (displayingUnits[i].sellCount>1) {
                Transform sellCountMark = ((GameObject)GameObject.Instantiate(LocalResources.sharedInstance.load("CS_Scrollbar_SellCount"))).transform;

                tk2dTextMesh sellCountLabel = sellCountMark.Find("label").GetComponent<tk2dTextMesh>();
                sellCountLabel.text = ""+displayingUnits[i].sellCount;
                sellCountLabel.Commit();

                sellCountMark.parent = spriteEntry.transform;
                sellCountMark.localPosition = Vector3.zero;
            }

            scrollBarButtons.Add(button);
        }

        Vector3 emptyLabelPos = emptyLabel.transform.localPosition;
        // The label is moved along z instead of being deactivated: -0.1 when the grid is empty and
        // 0.1 otherwise.
        emptyLabelPos.z = (displayingUnits.Count==0)? -0.1f : 0.1f;
        emptyLabel.transform.localPosition = emptyLabelPos;

        // Resets the scroll to the first page; updateUIAfterGUChange restores its saved position
        // after this.
        scrollBar.setTargetScrollPosAnimated(Vector3.zero, false);
        updateScrollBarButtonEnable();
    }

    protected void didScrollBarMove(ScrollBar sender) {
        updateScrollBarButtonEnable();
    }

    /// <summary>
    /// Enables only the grid buttons whose world position lies inside the scroll bar's global frame
    /// (Rect.Contains tests x and y), so icons on other pages cannot be tapped. It runs after every
    /// scroll movement.
    /// </summary>
    protected void updateScrollBarButtonEnable() {
        if (scrollBarButtons==null) {
            return;
        }
        Rect frame = scrollBar.getGlobalFrame();
        foreach (HTOButton button in scrollBarButtons) {
            button.enabled = frame.Contains(button.transform.position);
        }
    }

    /// <summary>
    /// Fills the detail area from selectedUnit, or hides all of it when nothing is selected.
    /// </summary>
    private void updateDialog() {
        tk2dTextMesh cacheText;
        if (selectedUnit == null) {
            itemName.gameObject.active = false;
            description.gameObject.active = false;
            foreach (tk2dSprite icon in attributeIcons) {
                icon.gameObject.active = false;
            }
            foreach (tk2dTextMesh attribute in attributes) {
                attribute.gameObject.active = false;
            }
            itemIcon.gameObject.active = false;
            priceIcon.gameObject.active = false;
            price.gameObject.active = false;

            levelLockBg.gameObject.active = false;
            levelLock.gameObject.active = false;

            sellCountBg.gameObject.active = false;
            sellCount.gameObject.active = false;
        }
        else {
            cacheText = itemName;
            cacheText.gameObject.active = true;
            cacheText.text = selectedUnit.name;
            // Packs show their count after the name, e.g. a package of 5 adds " x 5".
            if (selectedUnit.sellCount>1) {
                cacheText.text += " x "+selectedUnit.sellCount;
            }
            cacheText.Commit();

            cacheText = description;
            cacheText.gameObject.active = true;
            cacheText.text = TextUtils.WordWrap(selectedUnit.description, 20);
            cacheText.Commit();

            int requiredLevel = selectedUnit.getRequiredLevel();
            if (requiredLevel>player.level) {
                levelLockBg.gameObject.active = true;
                levelLock.gameObject.active = true;

                // The level is shown plus one: a required level of 4 with a player at level 3
                // shows "Require lv5".
                levelLock.text = "Require lv"+(requiredLevel+1);

                levelLock.Commit();
            }
            else {
                levelLockBg.gameObject.active = false;
                levelLock.gameObject.active = false;
            }

            if (selectedUnit.sellCount>1) {
                sellCountBg.gameObject.active = true;
                sellCount.gameObject.active = true;

                sellCount.text = "" + selectedUnit.sellCount;

                sellCount.Commit();
            }
            else {
                sellCountBg.gameObject.active = false;
                sellCount.gameObject.active = false;
            }

            List<GameAttributeTypeEntry> significantEntries = selectedUnit.getSignificantTypeEntries();
            // Fills the first rows from the significant attribute entries and hides the rest;
            // skills return an empty list, so every row is hidden for them.
            for (int i=0;i<attributes.Length;i++) {
                if (i>=significantEntries.Count) {
                    attributeIcons[i].gameObject.active = false;
                    attributes[i].gameObject.active = false;
                }
                else {
                    attributeIcons[i].gameObject.active = true;
                    attributes[i].gameObject.active = true;
                    TK2DUtility.sharedInstance.changeSprite(attributeIcons[i], gameUnitTypeIconSpriteName[significantEntries[i].typeIndex]);
                    cacheText = attributes[i];
                    cacheText.text = "" + significantEntries[i].entry;
                    cacheText.Commit();
                }
            }


            // The price is hidden only for game units in the bag. Shop entries and every skill
            // entry show it, with a different currency sprite for premium entries.
            if (selectedUnitCategory!=DisplayUnit.UnitCategory.GameUnit || tagType!=TagType.Bag) {
                priceIcon.gameObject.active = true;
                if (selectedUnit.premium) {
                    TK2DUtility.sharedInstance.changeSprite(priceIcon, "gen_ui_17");
                }
                else {
                    TK2DUtility.sharedInstance.changeSprite(priceIcon, "gen_ui_11");
                }
                cacheText = price;
                cacheText.gameObject.active = true;
                cacheText.text = ""+selectedUnit.price;
                cacheText.Commit();
            }
            else {
                priceIcon.gameObject.active = false;
                price.gameObject.active = false;
            }
            itemIcon.gameObject.active = true;
            selectedUnit.setIconSprite(itemIcon);
        }
    }

    /// <summary>
    /// Redraws every equipment slot from the player's equipped game units and skills. Empty slots
    /// are hidden, and each skill slot also shows how many of that skill the player holds.
    /// </summary>
    private void updateEquipment() {
        tk2dSprite[] icons = equipmentPanel.itemIcons;
        for (int i=0;i<Player.slotCount;i++) {
            GameUnit gameUnit = player.equipedGameUnits[i];
            if (gameUnit == null) {
                icons[i].gameObject.SetActiveRecursively(false);
            }
            else {
                icons[i].gameObject.SetActiveRecursively(true);
                gameUnit.setIconSprite(icons[i]);
            }
        }
        icons = equipmentPanel.skillIcons;
        tk2dTextMesh[] amounts = equipmentPanel.skillAmounts;
        for (int i=0;i<Player.skillSlotCount;i++) {
            Skill skill = player.getEquipedSkillAt(i);
            if (skill == null) {
                icons[i].gameObject.SetActiveRecursively(false);
                amounts[i].gameObject.SetActiveRecursively(false);
            }
            else {
                icons[i].gameObject.SetActiveRecursively(true);
                skill.setIconSprite(icons[i]);
                amounts[i].gameObject.SetActiveRecursively(true);
                amounts[i].text = ""+skill.amount;
                amounts[i].Commit();
            }
        }
    }

    /// <summary>
    /// Wraps either a GameUnit or a Skill with a purchase package, plus a State saying whether it
    /// stands for an equipped slot or a grid entry. Each getter reads from the game unit when one
    /// is set, otherwise from the skill or package, and otherwise returns a fallback value.
    /// </summary>
    public class DisplayUnit {
        /// <summary>
        /// Built in the static constructor as Weapon, Armor, Item, Skill; this order fixes which
        /// type each "type button N" selects.
        /// </summary>
        public static List<DisplayUnit.UnitType> unitTypes;

/***********************************************/

        public enum UnitCategory {
            GameUnit = 0,
            Skill = 1,
            None = 2
        }

        public enum UnitType {
            Weapon = 0,
            Armor = 1,
            Item = 2,
            Skill = 3,
            None = 4
        }

        public enum State {
            Equipment,
            BagShop
        }

        public State state;

        public GameUnit gameUnit;
        public Skill skill;
        public PurchasePackageDef ppDef;

/***********************************************/

        protected DisplayUnit(State state) {
            this.state = state;
        }

        protected DisplayUnit(GameUnit gameUnit, State state):this(state) {
            this.gameUnit = gameUnit;
        }

        protected DisplayUnit(Skill skill, PurchasePackageDef ppDef, State state):this(state) {
            this.skill = skill;
            if (ppDef==null) {
                // A null package falls back to the skill's first package, as for equipped skills
                // created from a slot tap.
                this.ppDef = skill.skillDefProperty.purchasePackageDefs[0];
            } else {
                this.ppDef = ppDef;
            }
        }

/***********************************************/

        static DisplayUnit() {
            List<UnitType> unitTypes = new List<UnitType>();
            unitTypes.Add(UnitType.Weapon);
            unitTypes.Add(UnitType.Armor);
            unitTypes.Add(UnitType.Item);
            unitTypes.Add(UnitType.Skill);
            DisplayUnit.unitTypes = unitTypes;
        }

/***********************************************/

        public static UnitCategory getCategory(UnitType type) {
            switch (type) {
                case UnitType.Weapon:
                    return UnitCategory.GameUnit;
                case UnitType.Armor:
                    return UnitCategory.GameUnit;
                case UnitType.Item:
                    return UnitCategory.GameUnit;
                case UnitType.Skill:
                    return UnitCategory.Skill;
                default:
                    return UnitCategory.GameUnit;
            }
        }

/***********************************************/

        public static GameUnitType getGameUnitType(UnitType type) {
            switch (type) {
                case UnitType.Weapon:
                    return GameUnitType.Weapon;
                case UnitType.Armor:
                    return GameUnitType.Armor;
                case UnitType.Item:
                    return GameUnitType.Item;
                default:
                    return GameUnitType.None;
            }
        }

        public static UnitType getUnitType(GameUnitType type) {
            switch (type) {
                case GameUnitType.Weapon:
                    return UnitType.Weapon;
                case GameUnitType.Armor:
                    return UnitType.Armor;
                case GameUnitType.Item:
                    return UnitType.Item;
                default:
                    return UnitType.None;
            }
        }

/***********************************************/

        public static List<DisplayUnit> createByGameUnits(List<GameUnit> gameUnits, State state) {
            List<DisplayUnit> displayUnits = new List<DisplayUnit>();
            foreach (GameUnit gameUnit in gameUnits) {
                displayUnits.Add(DisplayUnit.create(gameUnit, state));
            }
            return displayUnits;
        }

        /// <summary>
        /// Creates one entry per purchase package of each skill, all wrapping the same Skill
        /// object.
        /// </summary>
        public static List<DisplayUnit> createBySkills(List<Skill> skills, State state) {
            List<DisplayUnit> displayUnits = new List<DisplayUnit>();
            foreach (Skill skill in skills) {
                foreach (PurchasePackageDef ppDef in skill.skillDefProperty.purchasePackageDefs) {
                    displayUnits.Add(DisplayUnit.create(skill, ppDef, state));
                }
            }
            return displayUnits;
        }

        public static DisplayUnit create(GameUnit gameUnit, State state) {
            // Returns null for an empty slot, which callers store directly as the selection.
            if (gameUnit==null) {
                return null;
            }
            return new DisplayUnit(gameUnit, state);
        }

        public static DisplayUnit create(Skill skill, PurchasePackageDef ppDef, State state) {
            if (skill==null) {
                return null;
            }
            return new DisplayUnit(skill, ppDef, state);
        }

/***********************************************/

        public bool equals(DisplayUnit tarDU) {
            return (gameUnit!=null && gameUnit == tarDU.gameUnit) ||
                   (skill!=null && skill == tarDU.skill); 
        }

        /// <summary>
        /// Derived from the game unit's definition type; a game unit of any other type, or an empty
        /// unit, gives None.
        /// </summary>
        public UnitType type {
            get {
                if (gameUnit!=null) {
                    switch (gameUnit.definition.type) {
                        case GameUnitType.Weapon:
                            return UnitType.Weapon;
                        case GameUnitType.Armor:
                            return UnitType.Armor;
                        case GameUnitType.Item:
                            return UnitType.Item;
                    }
                }
                else if (skill!=null) {
                    return UnitType.Skill;
                }
                return UnitType.None;
            }
        }

        public string name {
            get {
                return gameUnit!=null? gameUnit.definition.name :
                       skill!=null? skill.skillDefProperty.name :
                       null;
            }
        }

        public string description {
            get {
                return gameUnit!=null? gameUnit.definition.description :
                       skill!=null? skill.skillDefProperty.description :
                       null;
            }
        }

        public bool premium {
            get {
                return gameUnit!=null? gameUnit.definition.premium :
                       ppDef!=null? ppDef.premium :
                       false;
            }
        }

        /// <summary>
        /// Returns -1 when neither a game unit nor a package is set.
        /// </summary>
        public int price {
            get {
                return gameUnit!=null? gameUnit.definition.price :
                       ppDef!=null? ppDef.price :
                       -1;
            }
        }

        /// <summary>
        /// Comes from the purchase package's count; game units always count as 1.
        /// </summary>
        public int sellCount {
            get {
                return ppDef!=null? ppDef.count : 1;
            }
        }

        public tk2dSprite getIconSprite() {
            return gameUnit!=null? gameUnit.getIconSprite() :
                   skill!=null? skill.getIconSprite() :
                   null;
        }

        public void setIconSprite(tk2dSprite sprite) {
            if (gameUnit!=null) {
                gameUnit.setIconSprite(sprite);
            }
            else if (skill!=null) {
                skill.setIconSprite(sprite);
            }
        }

        /// <summary>
        /// Returns -1 when neither a game unit nor a skill is set.
        /// </summary>
        public int getRequiredLevel() {
            return gameUnit!=null? gameUnit.definition.getRequiredLevel() :
                   skill!=null? skill.skillDefProperty.getRequiredLevel() :
                   -1;
        }

        public List<GameAttributeTypeEntry> getSignificantTypeEntries() {
            return gameUnit!=null? gameUnit.getSignificantTypeEntries() : new List<GameAttributeTypeEntry>();
        }
    }
}
