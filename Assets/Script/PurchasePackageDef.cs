/// <summary>
/// Purchasable package in a skill definition: count, price, premium flag.
/// </summary>
public class PurchasePackageDef {
	public int count;
	public int price;
	public bool premium;
}
