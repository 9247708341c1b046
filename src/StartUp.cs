/*
 * Sets up shared game state when a scene's object wakes. A first pass, guarded by a static flag,
 * sets screen and quality options, sorts the device into a size class, computes virtual-resolution
 * ratios and copies saved PlayerPrefs into static Config fields. Every Awake then makes sure the
 * helper objects exist by name, creating each from a Resources prefab only when missing. When
 * initCAR is set, it spawns the player car at its saved position.
 */
using UnityEngine;

public class StartUp : MonoBehaviour
{
	public bool	initCAR = false;
	
	// Use this for initialization
	void Awake()
	{	
		// The flag is set only at the end of this block, so later scenes skip it and keep the
		// values already in Config.
		if (!Config.isInitailzed)
		{		
			Screen.sleepTimeout	= SleepTimeout.NeverSleep;
			QualitySettings.SetQualityLevel(1, true);
			Application.targetFrameRate = 60;
			
			int maxSide = Mathf.Max(Screen.width, Screen.height);
			int minSide = Mathf.Min(Screen.width, Screen.height);
			
			if (Application.platform == RuntimePlatform.WindowsEditor)
			{
				Config.screenDPI = 149f;
			}
			else
			{
				Config.screenDPI = Screen.dpi;
			}
			
			// Screen.dpi can be 0, and the check avoids dividing by it. For example, a 1920 px
			// side at 320 dpi is 6 inches, so Tablette; at 440 dpi it is about 4.36, so
			// MiniTablette. Sides from 700 to 1279 set no flag.
			if (maxSide >= 1280 && Config.screenDPI != 0f)
			{
				float inches = maxSide / Config.screenDPI;
				if (inches > 5.5f)
				{
					Config.Tablette = true;
				}
				else if (inches >= 4f)
				{
					Config.MiniTablette = true;
				}
			}
			else if (maxSide < 700)
			{
				Config.Mini = true;
			}
			
			if (Config.DEBUG)
			{
				Utils.Log("Mini : " + Config.Mini + " - Tablette : " + Config.Tablette + " - MiniTablette : " + Config.MiniTablette + " - DPI : " + Screen.dpi + "(" + Screen.width + ")");
			}
			
			// This runs before FictifWidth changes, so WidthRealRatio uses the unadjusted virtual
			// width. A 2160x1080 screen has aspect 2.0, so the height is kept and the width is
			// stretched to twice the height.
			float aspect = (float)maxSide / minSide;
			Config.WidthRealRatio = maxSide / Config.FictifWidth;
			if (aspect > 1.82f)
			{
				Config.FictifWidth = Config.FictifHeight * maxSide / minSide;
			}
			else
			{
				Config.FictifHeight = Config.FictifWidth * minSide / maxSide;
			}
			Config.WidthRatio = maxSide / Config.FictifWidth;
			Config.HeightRatio = minSide / Config.FictifHeight;
			Config.HeightRealRatio = minSide / 480f;
			
			InitMissions.setAllMissions();
			
			Config.STARS = PlayerPrefs.GetInt("stars", 0);
			Config.CAR = PlayerPrefs.GetInt("car", 1);
			
			float red = PlayerPrefs.GetFloat("color-r", 0.4862745f);
			float green = PlayerPrefs.GetFloat("color-g", 0f);
			float blue = PlayerPrefs.GetFloat("color-b", 0f);
			Config.COLORCAR = new Color(red, green, blue);
			
			Config.MaxSpeed = PlayerPrefs.GetFloat("maxspeed", 0f);
			Config.DistanceKM = PlayerPrefs.GetFloat("distancekm", 0f);
			
			Config.LOW_FPS = PlayerPrefs.GetInt("lowfps", 0) != 0;
			Config.leftHand = PlayerPrefs.GetInt("lefthand", 0) != 0;
			// Only the value 1 counts here, unlike the nonzero tests around it.
			Config.NOADS = PlayerPrefs.GetInt("nosda", 0) == 1;
			Config.PadMode = PlayerPrefs.GetInt("pad", 1);
			Config.Quality = PlayerPrefs.GetInt("quality", 0);
			
			// Muting all audio also pauses the global AudioListener.
			if (PlayerPrefs.GetInt("muteall", 0) == 0)
			{
				Config.muteAll = false;
				AudioListener.pause = false;
			}
			else
			{
				Config.muteAll = true;
				AudioListener.pause = true;
			}
			
			Config.muteMusic = PlayerPrefs.GetInt("mutemusic", 0) != 0;
			Config.forceLOWFPS = PlayerPrefs.GetInt("forcelowfps", 0) != 0;
			
			LoadPub();
			
			Config.guiskin = (GUISkin)Resources.Load("MainGui");
			Config.isInitailzed = true;
		}
		
		if (Config.DEBUG)
		{
			Debug.Log("LOW FPS : " + Config.LOW_FPS);
		}
		
		/* Invoque ClicButton */
		if (!GameObject.Find("ClicButton"))
		{
			GameObject clicButton = Instantiate(Resources.Load("ClicButton")) as GameObject;
			// Instantiate appends "(Clone)" to the name, so the rename lets the Find above see
			// this object in later scenes.
			clicButton.name = "ClicButton";
		}		
		
		/* Invoque IASController */
		if (!GameObject.Find("IASController"))
		{
			GameObject iasController = Instantiate(Resources.Load("IASController")) as GameObject;
			iasController.name = "IASController";
		}
		
		/* Invoque GoogleAnalytics */
		if (!GameObject.Find("GoogleAnalytics"))
		{
			GameObject ga = Instantiate(Resources.Load("GoogleAnalytics")) as GameObject;
			ga.name = "GoogleAnalytics";
		}
		
		/* Invoque Admob */
		if (!GameObject.Find("Admob"))
		{
			GameObject admob = Instantiate(Resources.Load("Admob")) as GameObject;
			admob.name = "Admob";
			// The interstitial is initialized and loaded only when the Admob object is first
			// created.
			AdmobController ac = (AdmobController)admob.GetComponent(typeof(AdmobController));
			ac.initInterstitial();
			ac.loadInterstitial();
		}
		
		if (initCAR)
		{		
			Vector3 destination = new Vector3(PlayerPrefs.GetFloat("lastposX", 267), PlayerPrefs.GetFloat("lastposY", 38), PlayerPrefs.GetFloat("lastposZ", 1202));
			
			// The prefab path comes from the saved car number, so car 1 loads "car/Car1".
			GameObject player = Instantiate(Resources.Load("car/Car"+Config.CAR), destination, Quaternion.identity) as GameObject;
			player.name = "Player";
		}
	}
	
	void LoadPub()
	{
		Config.PubProvider = PlayerPrefs.GetInt("pubprovider", 0);
	}
}
