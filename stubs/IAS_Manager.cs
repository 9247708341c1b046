// Stand-in for the cross-promotion ad manager: it reaches no ad server. The host hands it the ads
// (link and texture) as the server would, and it is ready once it holds them.
using System.Collections.Generic;
using UnityEngine;

public class IAS_Manager : MonoBehaviour
{
	public static IAS_Manager Instance;
	public string BundleID;
	public List<string> MainLinks = new List<string>(), BackscreenLinks = new List<string>();
	public List<Texture> MainTextures = new List<Texture>(), BackscreenTextures = new List<Texture>();
	public float MainLastUpdated, BackscreenLastUpdated;

	public bool Main_IASReady { get { return MainLinks.Count > 0; } }
	public bool Backscreen_IASReady { get { return BackscreenLinks.Count > 0; } }

	void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// bannerID counts from 1.
	/// </summary>
	public Texture GetAdTexture(int bannerID, bool backscreen)
	{
		return (backscreen ? BackscreenTextures : MainTextures)[bannerID - 1];
	}

	public string GetAdURL(int bannerID, bool backscreen)
	{
		return (backscreen ? BackscreenLinks : MainLinks)[bannerID - 1];
	}

	/// <summary>
	/// Stamps the main banners with the current time, so that the banners load again.
	/// </summary>
	public void ResetMainBanners(int bannerID)
	{
		MainLastUpdated = Time.time;
	}
}
