/*
 * Checks what Host.Start and the later scene loads leave in Config, the scene and the log. Every
 * test begins from the fresh run that GameTest's constructor prepares. Inside a test, NewRun must
 * come before each further Host.Start so that the start sets the game up again. Saved settings are
 * written with PlayerPrefs before the start that is meant to read them.
 */
using UnityEngine;
using Xunit;

public class StartUpTests : GameTest
{
	[Fact]
	public void ClassifiesTheScreenAndComputesTheRatios()
	{
		(int width, int height, float dpi, RuntimePlatform platform, bool tablette, bool miniTablette, bool mini)[] screens =
		{
			(1920, 1080, 320, RuntimePlatform.Android, true, false, false),
			(1280, 720, 320, RuntimePlatform.Android, false, true, false),
			(640, 360, 160, RuntimePlatform.Android, false, false, true),
			(1920, 1080, 0, RuntimePlatform.Android, false, false, false),
			(1280, 720, 0, RuntimePlatform.WindowsEditor, true, false, false),
		};
		foreach (var screen in screens)
		{
			// Each screen needs a fresh run; otherwise later starts would not classify again and
			// would report the flags left by an earlier entry.
			NewRun();
			Application.platform = screen.platform;
			Host.Start(screen.width, screen.height, screen.dpi);
			Assert.Equal((screen.tablette, screen.miniTablette, screen.mini), (Config.Tablette, Config.MiniTablette, Config.Mini));
		}
		Assert.Equal(149f, Config.screenDPI);
		Assert.Equal((SleepTimeout.NeverSleep, 1, 60), (Screen.sleepTimeout, QualitySettings.level, Application.targetFrameRate));

		// 1280 x 720 is narrower than 1.82:1, so the virtual height follows the device's aspect.
		NewRun();
		Start();
		// Worked: 1280/800 = 1.6, and 800·720/1280 = 450 for the virtual height, so HeightRatio =
		// 720/450 = 1.6 while HeightRealRatio = 720/480 = 1.5.
		Assert.Equal((800f, 450f, 1.6f, 1.6f, 1.6f, 1.5f), (Config.FictifWidth, Config.FictifHeight, Config.WidthRatio, Config.HeightRatio, Config.WidthRealRatio, Config.HeightRealRatio));

		// 2400 x 1080 is wider, so the virtual width stretches instead; WidthRealRatio uses the design width.
		NewRun();
		Host.Start(2400, 1080, 320);
		Assert.Equal(480f, Config.FictifHeight);
		// Worked: 480·2400/1080 ≈ 1066.667, so WidthRatio = 2400/1066.667 = 2.25 and HeightRatio =
		// 1080/480 = 2.25, while WidthRealRatio = 2400/800 = 3.
		Assert.Equal(1066.667f, Config.FictifWidth, 3);
		Assert.Equal(2.25f, Config.WidthRatio, 3);
		Assert.Equal(2.25f, Config.HeightRatio, 3);
		Assert.Equal(3f, Config.WidthRealRatio);
		Assert.Equal(2.25f, Config.HeightRealRatio);
	}

	[Fact]
	public void ReadsTheSavedSettingsOnceARun()
	{
		// Each flag is stored as 2, and the assertions below expect every one to read back as
		// true.
		foreach (string key in new[] { "lowfps", "lefthand", "muteall", "mutemusic", "forcelowfps" })
		{
			PlayerPrefs.SetInt(key, 2);
		}
		PlayerPrefs.SetInt("stars", 7);
		PlayerPrefs.SetInt("car", 2);
		PlayerPrefs.SetFloat("color-g", 0.25f);
		PlayerPrefs.SetFloat("maxspeed", 180f);
		PlayerPrefs.SetFloat("distancekm", 12.5f);
		PlayerPrefs.SetInt("nosda", 2);
		PlayerPrefs.SetInt("pad", 0);
		PlayerPrefs.SetInt("quality", 2);
		PlayerPrefs.SetInt("pubprovider", 3);
		Start();
		Assert.Equal((7, 2, 0, 2, 3), (Config.STARS, Config.CAR, Config.PadMode, Config.Quality, Config.PubProvider));
		// Only the green channel is saved; the red and blue values are what the start is expected
		// to produce without a saved value.
		Assert.Equal(new Color(0.4862745f, 0.25f, 0f), Config.COLORCAR);
		Assert.Equal((180f, 12.5f), (Config.MaxSpeed, Config.DistanceKM));
		Assert.Equal((true, true, true, true, true), (Config.LOW_FPS, Config.leftHand, Config.muteAll, Config.muteMusic, Config.forceLOWFPS));
		Assert.False(Config.NOADS);
		Assert.True(AudioListener.pause);
		Assert.Equal("MainGui", Config.guiskin.name);

		// These changes come after the first start, so the unchanged values show that LoadGarage
		// does not read the settings again.
		PlayerPrefs.SetInt("stars", 9);
		PlayerPrefs.SetInt("nosda", 1);
		Host.LoadGarage();
		Assert.Equal(7, Config.STARS);
		Assert.False(Config.NOADS);
	}

	[Fact]
	public void MakesEachHelperObjectOnceWithThePreparedInterstitial()
	{
		Start();
		Host.LoadFreeFlight();
		foreach (string name in new[] { "ClicButton", "IASController", "GoogleAnalytics", "Admob" })
		{
			Assert.Single(Engine.scene, g => g.name == name);
		}
		Assert.DoesNotContain(Engine.scene, g => g.name.EndsWith("(Clone)"));
		Assert.True(GameObject.Find("ClicButton").audio);
		// The log holds everything written to Console since GameTest's constructor redirected it,
		// so each Admob message must appear exactly once.
		string[] lines = log.ToString().Split('\n');
		Assert.Single(lines, l => l == "Admob: interstitial ready");
		Assert.Single(lines, l => l == "Admob: interstitial loaded");
	}

	[Fact]
	public void MakesThePlayerFromTheSavedCarAtTheSavedPosition()
	{
		PlayerPrefs.SetFloat("lastposX", 10f);
		PlayerPrefs.SetFloat("lastposY", 20f);
		PlayerPrefs.SetFloat("lastposZ", -30f);
		PlayerPrefs.SetInt("car", 2);
		Start();
		Host.LoadFreeFlight();
		GameObject player = GameObject.Find("Player");
		Assert.Equal("car/Car2", player.GetComponent<CarInfo>().Name);
		Assert.Equal(new Vector3(10f, 20f, -30f), player.transform.position);
	}
}
