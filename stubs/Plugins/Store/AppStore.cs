// Stand-in for the app store's in-app purchase SDK: no payment can be made here, so every purchase is answered unpaid unless a test sets answerPaid.
using System;
using UnityEngine;

public static class AppStore {
	public static bool answerPaid;

	public static void purchase(string productId, Action<bool> onAnswer) {
		Driver.Print("[store] purchase " + productId + ": " + (answerPaid ? "paid" : "unpaid"));
		onAnswer(answerPaid);
	}
}
