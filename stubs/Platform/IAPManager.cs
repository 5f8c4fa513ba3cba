// Stands in for the game's in-app purchase manager over the store SDK: the store is never reachable,
// so it is never initialised and a purchase never completes (the product stays unpaid, callbackObj is never called back).
using UnityEngine;

public class IAPManager
{
	public static CarouselEntry callbackObj;

	private static readonly IAPManager instance = new IAPManager();

	public static IAPManager Instance()
	{
		return instance;
	}

	public bool IsInited()
	{
		return false;
	}

	public string GetProductPrice(string productId)
	{
		return string.Empty;
	}

	public void PurchaseProduct(string productId)
	{
		Debug.Log("IAP: store not reachable, purchase of " + productId + " not made");
	}
}
