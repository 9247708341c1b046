// Stand-in for the ad service: it shows no ad and prints what it was asked to do.
using UnityEngine;

public class AdmobController : MonoBehaviour
{
	public void initInterstitial()
	{
		Debug.Log("Admob: interstitial ready");
	}

	public void loadInterstitial()
	{
		Debug.Log("Admob: interstitial loaded");
	}
}
