/*
 * Offers to refill the player's energy for gold. ShowGetEnergyPanel creates one shared panel and
 * shows its refill dialog one fixed update later. Confirming spends refillCashPrice and saves.
 * With too little gold, a message dialog opens, and its yes button shows the purchase panel.
 * Declining, refilling or returning from the purchase panel calls the static onFinish.
 */
using UnityEngine;
using System.Collections;

public class GetEnergyPanel : MonoBehaviour{
	
	public static void ShowGetEnergyPanel()
	{
		if(sharedPanel == null) {
			GameObject go = (GameObject) (Instantiate(LocalResources.sharedInstance.load("GetEnergyPanel")));
			sharedPanel = go.GetComponent<GetEnergyPanel>();
		}
		
		sharedPanel.delayShow();
	}
	
	public const int refillCashPrice = 10;
	
	public Dialog refilDialog;
	public Dialog messageDialog;
	
	public delegate void OnFinish();
	public static OnFinish onFinish;
	public static GetEnergyPanel sharedPanel;
	
	protected Player player;
	
	protected void Awake()
	{
		player = SharedData.currentPlayer;
		
		messageDialog = Dialog.create();
		
		refilDialog.onDialogButtonTapped += onRefilDialogDialogButtonTapped;
		messageDialog.onDialogButtonTapped += onMessageDialogDialogButtonTapped;
	}
	
	protected void OnDestroy()
	{
		refilDialog.onDialogButtonTapped -= onRefilDialogDialogButtonTapped;
		messageDialog.onDialogButtonTapped -= onMessageDialogDialogButtonTapped;
	}
	
	protected void delayShow()	{
		StartCoroutine(_delayShow());
	}
	
	/// <summary>
	/// The wait lets the dialogs' Start run first. With disableOnStart set, Start hides the dialog
	/// and would undo a show made before it.
	/// </summary>
	protected IEnumerator _delayShow()
	{
		yield return new WaitForFixedUpdate();
		show();
	}
	
	public void show() {
		refilDialog.showDialog(null, "" + refillCashPrice);
	}
	
	/// <summary>
	/// Index 1 is the yes button. For example, with 25 gold, paying leaves 15, refills energy, and
	/// saves both the global status and the player.
	/// </summary>
	protected void onRefilDialogDialogButtonTapped(Dialog sender, int index)
	{
		if(index==1) {
			
			if(GlobalStatus.sharedInstance.cash < refillCashPrice) {
				messageDialog.showDialog(string.Empty, "Not enough gold piece\nPurchase gold piece now?");
			} else {
				GlobalStatus.sharedInstance.cash -= refillCashPrice;
				GlobalStatus.Save();
				player.energyGenerator.refill();
				SharedData.savePlayer(player);
				
				onFinish();
			}
		} else {
			onFinish();
		}
	}
	
	protected void onMessageDialogDialogButtonTapped(Dialog sender, int index)
	{
		if(index == 1) {
			GetSCGPPanel.Show();
			// It listens on GetGPPanel.onFinish because the SCGP panel is a GetGPPanel instance.
			// The handler unsubscribes itself, so it fires only once.
			GetGPPanel.onFinish += onGPPanelFinish;
		} else {
			onFinish();
		}
	}
	
	protected void onGPPanelFinish()
	{
		GetGPPanel.onFinish -= onGPPanelFinish;
		onFinish();
	}
}
