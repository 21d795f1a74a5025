/*
 * Shows a shared purchase dialog for gold products and runs in-app purchases through
 * PurchaseController. Extra dialog buttons map to products, the button after them opens offers,
 * and any other index closes the panel and fires onFinish. While a purchase runs, the buttons are
 * disabled and a loading overlay is shown. They come back when the purchase completes or fails.
 */
using UnityEngine;

public class GetGPPanel : MonoBehaviour {
	
	public delegate void OnPurchased();
	public static OnPurchased onPurchased;
	public delegate void OnFinish();
	public static OnFinish onFinish;
	
	/// <summary>
	/// Creates the panel from its prefab on first access and sets its name on every access.
	/// </summary>
	public static GetGPPanel sharedInstance {
		get{
			if(_sharedInstance == null) {
				_sharedInstance = ((GameObject)Instantiate(LocalResources.sharedInstance.load("GetGPPanel"))).GetComponent<GetGPPanel>();
			}
			_sharedInstance.name = "GetGPPanel";
			return _sharedInstance;
		}
	}
	
	protected static GetGPPanel _sharedInstance;

	public Dialog dialog;
	public Dialog messageDialog;
	
	protected int choiceId;
	
	protected GameObject loading;
	
	public bool[] productIsGP;
	public int[] productCashValues;
	public int[] productId;
	
	protected HitTestObject separateHTO = new HTOAll();
	
	public void Awake()
	{
		dialog.closeOnOtherButtonTapped = false;
		
		PurchaseController.OnPurchaseLoading += onPurchaseLoading;
		PurchaseController.OnPurcahseCompleted += onPurchaseComplete;
		PurchaseController.OnPurchaseFail += onPurchaseFail;
	}
	
	public void OnDestroy()
	{
		PurchaseController.OnPurchaseLoading -= onPurchaseLoading;
		PurchaseController.OnPurcahseCompleted -= onPurchaseComplete;
		PurchaseController.OnPurchaseFail -= onPurchaseFail;
	}
	
	public void setUIEnabled (bool isEnabled){
		dialog.setUIEnable(isEnabled);
		setLoading(!isEnabled);
	}
	
	public static void Show()
	{
		sharedInstance.show();
	}
	
	/// <summary>
	/// The no button is hidden, leaving yes to close the panel. The tap handler is added on each
	/// show and removed in hide.
	/// </summary>
	public virtual void show()
	{
		dialog.disableOnStart = false;
		dialog.showDialog(null, null);
		dialog.hideNoButton();
		dialog.onDialogButtonTapped += onDialogButtonTapped;
	}
	
	public virtual void hide()
	{
		dialog.onDialogButtonTapped -= onDialogButtonTapped;
	}
	
	/// <summary>
	/// The loading object is created once and reused; separateHTO is registered with the recognizer
	/// only while the overlay is shown.
	/// </summary>
	protected void setLoading(bool isShow)
	{
		if(isShow) {
			if(loading == null) {
				loading = (GameObject) Instantiate(LocalResources.sharedInstance.load("Loading"));
			}
			loading.SetActiveRecursively(true);
			DefaultUIGestureRecognizer.sharedInstance.addHitTestObject(separateHTO);
		} else {
			if(loading != null)
				loading.SetActiveRecursively(false);
			DefaultUIGestureRecognizer.sharedInstance.removeHitTestObject(separateHTO);
		}
	}
	
	/// <summary>
	/// Extra buttons start at index 2, and choiceId is the index minus 1, so the first product
	/// sends "1" to PurchaseController. For example, with three products, indexes 2 to 4 buy
	/// products 1 to 3, index 5 opens offers, and any other index closes the panel.
	/// </summary>
	public void onDialogButtonTapped(Dialog sender, int index)
	{
		if(index>=2 && index<2+productId.Length) {
			setUIEnabled(false);
			
			choiceId = index - 1;
			if(Debug.isDebugBuild) {
				PurchaseController.PurchaseInAppProduct(choiceId.ToString());
			} else {
				PurchaseController.PurchaseInAppProduct(choiceId.ToString());
			}
		} else if(index == 2+productId.Length) {
			if(Muneris.HasOffers())
				Muneris.ShowOffers(new MunerisOfferDelegate());
		} else {
			hide();
			if(onFinish != null)
				onFinish();
		}
	}
	
	private void onPurchaseLoading()
	{
		
	}
	
	private void onPurchaseComplete(string s)
	{
		setUIEnabled(true);
	}
	
	private void onPurchaseFail()
	{
		setUIEnabled(true);
	}
	
}
