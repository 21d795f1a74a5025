/*
 * show fills the dialog with the item's name, its count when above one, and the total of unit
 * price times sell count. It then subscribes for one button tap. The handler unsubscribes first,
 * so each show yields one onDismiss. Only button index 1 checks a balance: global cash for premium
 * items, otherwise the player's money.
 */
using UnityEngine;

// Asks whether to buy the selected item; onDismiss gets 1 = buy, 2 = not enough money (or GP), 0 = cancelled.
public class BuyPanel : MonoBehaviour
{
    public delegate void OnDismiss(int result);
    public OnDismiss onDismiss;

    public Dialog normalItemDialog;

    protected Player player;
    protected ScrollSelectPanel.DisplayUnit unit;

    protected int totalPrice {
        get { return unit.price * unit.sellCount; }
    }

    public void show(Player player, ScrollSelectPanel.DisplayUnit unit) {
        this.player = player;
        this.unit = unit;
        string title = unit.sellCount > 1 ? unit.name + " x" + unit.sellCount : unit.name;
        normalItemDialog.showDialog(title, "Buy for " + totalPrice + (unit.premium ? " GP?" : " money?"));
        normalItemDialog.onDialogButtonTapped += onDialogButtonTapped;
    }

    protected void onDialogButtonTapped(Dialog sender, int index) {
        normalItemDialog.onDialogButtonTapped -= onDialogButtonTapped;
        int result = 0;
        if (index == 1) {
            int balance = unit.premium ? GlobalStatus.sharedInstance.cash : player.money;
            // Example: a price of 30 times 3 is 90, so 100 money gives 1 and 80 gives 2.
            result = balance >= totalPrice ? 1 : 2;
        }
        if (onDismiss != null) {
            onDismiss(result);
        }
    }
}
