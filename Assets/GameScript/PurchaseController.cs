using System;
using UnityEngine;

// In-app GP purchases offered by the GP shop (GetGPPanel / GetSCGPPanel): productIndex is the shop's choice (1 = its first product);
// the store is asked for the shop's productId of it, and a paid answer credits its productCashValues GP.
public class PurchaseController {
	public static event Action OnPurchaseLoading;
	public static event Action<string> OnPurcahseCompleted;
	public static event Action OnPurchaseFail;

	/// <summary>
	/// GetSCGPPanel is checked first; null when neither shop dialog is shown.
	/// </summary>
	protected static GetGPPanel shownShop() {
		foreach (string name in new string[] { "GetSCGPPanel", "GetGPPanel" }) {
			GameObject go = GameObject.Find(name);
			GetGPPanel shop = go == null ? null : go.GetComponent<GetGPPanel>();
			if (shop != null && shop.dialog.gameObject.active) {
				return shop;
			}
		}
		return null;
	}

	public static void PurchaseInAppProduct(string productIndex) {
		GetGPPanel shop = shownShop();
		// int.Parse throws on non-numeric input before any fail event fires; "1" is index 0.
		int i = int.Parse(productIndex) - 1;
		if (shop == null || i < 0 || i >= shop.productId.Length) {
			Debug.LogWarning("Unknown product:" + productIndex);
			if (OnPurchaseFail != null) OnPurchaseFail();
			return;
		}
		// Read before the store call, so the callback credits this amount; productCashValues must
		// be as long as productId.
		int gp = shop.productCashValues[i];
		if (OnPurchaseLoading != null) OnPurchaseLoading();
		AppStore.purchase(shop.productId[i].ToString(), delegate(bool isPaid) {
			if (!isPaid) {
				if (OnPurchaseFail != null) OnPurchaseFail();
				return;
			}
			GlobalStatus.sharedInstance.cash += gp;
			GlobalStatus.Save();
			if (OnPurcahseCompleted != null) OnPurcahseCompleted(productIndex);
			if (GetGPPanel.onPurchased != null) GetGPPanel.onPurchased();
		});
	}
}
