// Stand-in for the billing service: a purchase is never paid here. Only a test's own call, setting
// paid, makes Launch complete it; then it hands the sku to the garage on the same object.
using UnityEngine;

public class Iap : MonoBehaviour
{
	public bool paid;

	public void Launch(string sku)
	{
		Debug.Log("Iap: purchase of " + sku + (paid ? " paid" : " not paid"));
		if (paid)
		{
			GetComponent<CamGarage>().retourPurchaseOK(sku);
		}
	}
}
