// Stand-in for the Muneris SDK (ads, offer wall, takeovers, messages, customer support): no ads, no offers, no messages; each call is printed.
using UnityEngine;

public static class Muneris {
	public enum MessageType { Credits = 1 }
	public enum AdAlignment { TOP }

	public class Message {
		public MessageType type;
		public string text;
		public int credits;
	}

	public interface MessagesListener { void onMessagesReceived(Message[] messages); }
	public interface TakeoverListener { void onTakeoverFailed(string zone); }
	public interface AdsListener { void onAdsFailed(string zone); }
	public interface OffersListener { void onOfferCreditsReceived(int credits); }

	static void print(string call) { Driver.Print("[muneris] " + call); }

	public static void ShowCustomerSupport() { print("ShowCustomerSupport"); }

	public static bool HasOffers() {
		print("HasOffers");
		return false;
	}

	public static void ShowOffers(OffersListener listener) { print("ShowOffers"); }

	public static void CheckMessages(MessageType[] types, MessagesListener listener) {
		print("CheckMessages");
		listener.onMessagesReceived(new Message[0]);
	}

	public static void LoadTakeover(string zone, TakeoverListener listener) {
		print("LoadTakeover " + zone);
		listener.onTakeoverFailed(zone);
	}

	public static void LoadAds(string zone, AdsListener listener, AdAlignment alignment) {
		print("LoadAds " + zone + " " + alignment);
		listener.onAdsFailed(zone);
	}

	public static void CloseAds() { print("CloseAds"); }
}
