using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BannerTests : GameTest
{
	[Fact]
	public void TheBannerShowsTheAdAndATapOpensItsLink()
	{
		Start();
		Assert.Same(IAS_Manager.Instance.MainTextures[0], Get<Image>("Banner").sprite.texture);
		Host.Press("Banner");
		Assert.Contains("GoogleAnalytics event: IAS Clicks | " + Config.BundleID + " (main) | com.example.other | 0", log.ToString());
		Assert.Contains("OpenURL https://play.google.com/store/apps/details?id=com.example.other", log.ToString());
	}

	[Fact]
	public void TheBannerWaitsForAnAdReloadsAfterAResetAndNeedsAnImage()
	{
		Start();
		IAS_Manager ads = IAS_Manager.Instance;
		string link = ads.MainLinks[0];
		ads.MainLinks.Clear();
		ads.MainTextures.Clear();
		Host.LoadGarage();
		Host.Frame();
		Image banner = Get<Image>("Banner");
		Assert.Null(banner.sprite);
		Host.Press("Banner");
		Assert.DoesNotContain("OpenURL", log.ToString());

		Texture2D first = new Texture2D(1, 1), second = new Texture2D(1, 1);
		ads.MainLinks.Add(link);
		ads.MainTextures.Add(first);
		Host.Frame();
		Assert.Same(first, banner.sprite.texture);
		ads.MainTextures[0] = second;
		// Swapping the texture alone shows nothing new within 0.1 s; the banner reloads only after
		// the reset stamp.
		Host.Wait(0.1f);
		Assert.Same(first, banner.sprite.texture);
		ads.ResetMainBanners(-1);
		Host.Wait(0.1f);
		Assert.Same(second, banner.sprite.texture);

		new GameObject("NoImage").AddComponent<IAS_HandlerCanvas>();
		Assert.Contains("Error: You have the Unity Canvas version of IAS_Handler.cs attached to an object which doesn't have an Image component!", log.ToString());
		Assert.False(GameObject.Find("NoImage"));
	}
}
