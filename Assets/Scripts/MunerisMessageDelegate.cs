/*
 * Credits messages add their credits as tap points through GameDelegate. Any other message opens a
 * dialog with its text.
 */
using UnityEngine;

public class MunerisMessageDelegate : Muneris.MessagesListener {
	public void onMessagesReceived(Muneris.Message[] messages) {
		foreach (Muneris.Message message in messages) {
			if (message.type == Muneris.MessageType.Credits) {
				GameDelegate.sharedInstance.receiveTapPoints(message.credits);
			} else {
				Dialog.create().showDialog("Message", message.text);
			}
		}
	}
}
