/*
 * Drives the garage through Host as a player would and checks its texts, sprites, visible objects,
 * PlayerPrefs and Config. It covers browsing the four cars, each kind of lock, unlocking by stars
 * or by a completed purchase, colouring a car by dragging on the picker, orbiting the camera,
 * keeping the music position between scenes, the mute settings and the first-visit toast.
 * Visibility is judged through GameObject.Find, so an inactive object counts as not shown. Most
 * checks follow a Wait, because several changes appear only frames after a click.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CamGarageTests : GameTest
{
	static bool Shown(string name)
	{
		return GameObject.Find(name);
	}

	static int SecondsLeft()
	{
		// Reads the countdown text in the form "23h 59m 55s", which gives 23 * 3600 + 59 * 60 + 55
		// = 86395 seconds.
		return (int)TimeSpan.ParseExact(Get<Text>("LockTime").text, @"hh\h\ mm\m\ ss\s", null).TotalSeconds;
	}

	static void Browse(string button)
	{
		Host.Press(button);
		Host.Wait(0.2f);
	}

	/// <summary>
	/// A picker texture whose pixel (x, y) is (x / 280, y / 280, 0.5).
	/// </summary>
	static void UseGradientPicker()
	{
		// With 281 pixels per side, 0 to 280 maps onto 0 to 1, so pixel (140, 140) is (0.5, 0.5,
		// 0.5), the colour the centre drag expects.
		Texture2D picker = new Texture2D(281, 281);
		for (int x = 0; x < 281; x++)
		{
			for (int y = 0; y < 281; y++)
			{
				picker.SetPixel(x, y, new Color(x / 280f, y / 280f, 0.5f));
			}
		}
		Get<CamGarage>("Camera").txtColorPick = picker;
	}

	static Vector3 CameraOffset()
	{
		return GameObject.Find("Camera").transform.position - new Vector3(0f, 0.5f, 0f);
	}

	static double Yaw()
	{
		return Math.Atan2(-CameraOffset().x, -CameraOffset().z) * 180 / Math.PI;
	}

	static double Turned(Action act)
	{
		double before = Yaw();
		act();
		// Wraps the change into -180 to 180: a turn from 170 to -170 gives (-340 + 540) % 360 -
		// 180 = 20.
		return (Yaw() - before + 540) % 360 - 180;
	}

	[Fact]
	public void NextAndPreviousSwapTheShownCar()
	{
		Start();
		Host.Press("Next");
		Host.Press("Next");
		Host.Wait(0.2f);
		Assert.Equal(("Roadster", "buy", "or 3"), (Get<Text>("CarName").text, Get<Text>("Buy").text, Get<Text>("Stars").text));
		Assert.Equal((55f, 60f, 50f), (Get<ProgressBar.ProgressBarBehaviour>("Acceleration").Value, Get<ProgressBar.ProgressBarBehaviour>("Speed").Value, Get<ProgressBar.ProgressBarBehaviour>("Handling").Value));
		Assert.Equal(("pointOff", "pointOn"), (Get<Image>("Dot1").sprite.name, Get<Image>("Dot2").sprite.name));
		Assert.False(Shown("Coupe"));
		Assert.Equal(Vector3.one, GameObject.Find("Roadster").transform.localScale);

		Browse("Previous");
		Assert.Equal("Coupe", Get<Text>("CarName").text);
		Assert.False(Shown("Roadster"));
	}

	[Fact]
	public void BrowsingStopsAtEitherEnd()
	{
		Start();
		Browse("Previous");
		Assert.Equal("Coupe", Get<Text>("CarName").text);
		for (int i = 0; i < 4; i++)
		{
			Browse("Next");
		}
		Assert.Equal("Classic", Get<Text>("CarName").text);
		Assert.Equal("pointOn", Get<Image>("Dot4").sprite.name);
		Browse("Previous");
		Assert.Equal("Rally", Get<Text>("CarName").text);
	}

	[Fact]
	public void ShowsEachLockAndSavesOnlyAnUnlockedCar()
	{
		Start();
		Assert.Equal((1, 1f), (PlayerPrefs.GetInt("car", 0), PlayerPrefs.GetFloat("color-r", 0f)));
		Host.Press("Next");
		Host.Wait(0.1f);
		Assert.False(Shown("Lock"));
		Host.Wait(0.1f);
		Assert.True(Shown("Lock"));

		Host.Press("Next");
		Host.Wait(0.5f);
		Assert.False(Shown("Lock"));
		int left = SecondsLeft();
		// A fresh time lock starts from 24 hours, 86400 s, so the first reading lies within ten
		// seconds below that.
		Assert.InRange(left, 86390, 86399);
		Host.Wait(1f);
		Assert.Equal(left - 1, SecondsLeft());

		Browse("Next");
		Assert.Equal((false, true), (Shown("LockTime"), Shown("LockDate")));
		Assert.Equal(1, PlayerPrefs.GetInt("car", 0));
	}

	[Fact]
	public void TheTimeLockComesBeforeThePurchaseFlagAndStars()
	{
		Start();
		Config.STARS = 5;
		Browse("Next");
		Browse("Next");
		Host.Press("Stars");
		// The Rally's cost of 5 stars, from the host's car list, takes Config.STARS from 5 to 0.
		Assert.Equal((0, 1), (Config.STARS, PlayerPrefs.GetInt("iap-car3", 0)));
		Browse("Previous");
		Browse("Next");
		Assert.Equal((true, false), (Shown("LockTime"), Shown("Lock")));
	}

	[Fact]
	public void TheCountdownCarriesTheOvershootOver()
	{
		Start();
		Browse("Next");
		Host.Press("Next");
		// Frames of 0.3 s instead of 1/60: ten more add 3 s, so the countdown falls by exactly 3,
		// with each frame's spare fraction of a second carried into the next.
		Engine.Frame(0.3f);
		int left = SecondsLeft();
		for (int i = 0; i < 10; i++)
		{
			Engine.Frame(0.3f);
		}
		Assert.Equal(left - 3, SecondsLeft());
	}

	[Fact]
	public void StarsUnlockACarOnlyWhenThereAreEnough()
	{
		Start();
		Browse("Next");
		Host.Press("Stars");
		Assert.Contains("Toast: Not enough Stars", log.ToString());
		Assert.Equal((0, 1), (PlayerPrefs.GetInt("iap-car2", 0), PlayerPrefs.GetInt("car", 0)));

		Config.STARS = 4;
		Host.Press("Stars");
		// Four stars minus the Roadster's 3 leaves 1, saved under stars; iap-car2 is set and car 2
		// becomes the saved choice.
		Assert.Equal((1, 1, 1, 2), (Config.STARS, PlayerPrefs.GetInt("stars", 0), PlayerPrefs.GetInt("iap-car2", 0), PlayerPrefs.GetInt("car", 0)));
		Assert.Equal("1", Get<Text>("StarCount").text);
		Assert.False(Shown("Lock"));
	}

	[Fact]
	public void BuyingUnlocksOnlyWhatTheBillingServiceCompletes()
	{
		PlayerPrefs.SetInt("iap-color", 0);
		Start();
		Host.Drag(1190, 630, 1190, 630);
		Assert.True(Shown("LockColor"));
		Browse("Next");
		Host.Press("Buy");
		Host.Press("BuyColor");
		Assert.Contains("Iap: purchase of car2 not paid", log.ToString());
		Assert.Contains("Iap: purchase of color not paid", log.ToString());
		Assert.Equal((0, 0, 1), (PlayerPrefs.GetInt("iap-car2", 0), PlayerPrefs.GetInt("iap-color", 1), PlayerPrefs.GetInt("car", 0)));
		Assert.True(Shown("Lock"));

		Get<Iap>("Camera").paid = true;
		Host.Press("Buy");
		Host.Press("BuyColor");
		Assert.Equal((1, 1, 2), (PlayerPrefs.GetInt("iap-car2", 0), PlayerPrefs.GetInt("iap-color", 0), PlayerPrefs.GetInt("car", 0)));
		Assert.Equal((false, false), (Shown("Lock"), Shown("ColorPickLock")));
	}

	[Fact]
	public void DraggingOnThePickerColoursAndSavesTheCar()
	{
		Start();
		UseGradientPicker();
		// From the small picker to the centre of the enlarged one.
		Host.Drag(1190, 630, 1094.4f, 534.4f);
		Color picked = new Color(0.5f, 0.5f, 0.5f);
		Assert.Equal(picked, Get<CarInfo>("Coupe").MainTexture.color);
		Assert.Equal((0.5f, 0.5f), (PlayerPrefs.GetFloat("color-car1-g", 0f), PlayerPrefs.GetFloat("color-g", 0f)));
		Assert.Equal(128f, Get<GUITexture>("ColorPick").pixelInset.width);

		Host.LoadGarage();
		Host.Frame();
		Assert.Equal(picked, Get<CarInfo>("Coupe").MainTexture.color);
	}

	[Fact]
	public void ADragPastThePickersRimKeepsTheRimsColour()
	{
		Start();
		UseGradientPicker();
		// The end point lies far right of the picker, so the red channel stops at 277 / 280, short
		// of the texture's edge pixel.
		Host.Drag(1190, 630, 2094.4f, 534.4f);
		Assert.Equal(new Color(277 / 280f, 0.5f, 0.5f), Get<CarInfo>("Coupe").MainTexture.color);
	}

	[Fact]
	public void DraggingOrbitsTheCameraWithinThePitchLimits()
	{
		Start();
		// A 300-pixel horizontal drag turns about 30 degrees and the next second of waiting 10
		// more; after a 100-pixel drag back, the drift runs the other way.
		Assert.InRange(Turned(() => Host.Drag(300, 300, 600, 300)), 30, 30.5);
		Assert.InRange(Turned(() => Host.Wait(1f)), 9.9, 10.1);
		Host.Drag(600, 300, 500, 300);
		Assert.InRange(Turned(() => Host.Wait(1f)), -10.1, -9.9);

		// A full-height drag upward stops at 15 degrees above this starting pitch and one downward
		// at 10 below; each is read back from the offset's height over the 5.6 orbit radius.
		double pitch = Math.Atan(Math.Sin(12 * Math.PI / 180)) * 180 / Math.PI;
		Host.Drag(300, 710, 300, 10);
		Assert.Equal(pitch + 15, Math.Asin(CameraOffset().y / 5.6) * 180 / Math.PI, 1);
		Host.Drag(300, 10, 300, 710);
		Assert.Equal(pitch - 10, Math.Asin(CameraOffset().y / 5.6) * 180 / Math.PI, 1);
		Vector3 facing = GameObject.Find("Camera").transform.forward, towardsCar = (CameraOffset() * -1).normalized;
		Assert.Equal((towardsCar.x, towardsCar.y, towardsCar.z), (facing.x, facing.y, facing.z));
	}

	[Fact]
	public void LeavingKeepsTheMusicPosition()
	{
		Start();
		Host.Wait(2f);
		Host.Press("Back");
		// Back asks for Menu, which Host.FollowLevel would treat as the end of a run; the 2 s
		// already played are kept in Config.AudioTime.
		Assert.Equal("Menu", Application.levelToLoad);
		Assert.InRange(Config.AudioTime, 2f, 2.1f);

		Host.LoadGarage();
		Assert.True(GameObject.Find("Camera").audio.isPlaying);
		Assert.InRange(GameObject.Find("Camera").audio.time, 2f, 2.1f);
		Host.Wait(1f);
		Host.Key("Escape");
		// Escape stores the position too: the 2 s carried over plus the 1 s waited.
		Assert.InRange(Config.AudioTime, 3f, 3.1f);

		Host.Press("Play");
		Assert.True(Host.FollowLevel());
		Assert.True(GameObject.Find("Player"));
	}

	[Fact]
	public void MutedMusicStaysOffAndMuteAllOutlastsAPause()
	{
		PlayerPrefs.SetInt("mutemusic", 1);
		PlayerPrefs.SetInt("muteall", 1);
		Start();
		Assert.False(GameObject.Find("Camera").audio.isPlaying);
		AudioListener.pause = false;
		Engine.Pause(false);
		Assert.True(AudioListener.pause);
	}

	[Fact]
	public void TheFirstFourVisitsShowTheToastAndUpdateOpensTheStore()
	{
		Start();
		string firstLaunch = PlayerPrefs.GetString("secfirstlaunch", "0");
		for (int i = 0; i < 4; i++)
		{
			Host.LoadGarage();
			Host.Frame();
		}
		// Five pieces mean four toasts across five garage visits, Start plus four reloads, so the
		// fifth visit shows none.
		Assert.Equal(5, log.ToString().Split("Toast: Any purchase will remove ads").Length);
		Assert.NotEqual("0", firstLaunch);
		Assert.Equal(firstLaunch, PlayerPrefs.GetString("secfirstlaunch", "0"));

		Host.Press("Update");
		Assert.Contains("OpenURL market://details?id=" + Config.BundleID, log.ToString());
	}
}
