/// <summary>
/// Passes credits received from offers to GameDelegate as tap points.
/// </summary>
public class MunerisOfferDelegate : Muneris.OffersListener {
	public void onOfferCreditsReceived(int credits) {
		GameDelegate.sharedInstance.receiveTapPoints(credits);
	}
}
