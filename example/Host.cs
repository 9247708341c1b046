/*
 * Plays the engine's part for the garage from the console. Main sets a 1280 by 720 screen at 320
 * dpi, then turns each typed line into a button click, a pointer drag, a key press, a run of
 * frames or a listing of the scene. After each command, FollowLevel loads any level the game asked
 * for. Prefabs and scenes are built inside Engine.Build, so what is made there wakes only once its
 * fields are set. Drag, Key and Wait advance time only through Frame, while Press calls the
 * listeners at once.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The engine's part and no more: the device screen, the prefabs, the scenes, the frames, and the
/// player's input from typed lines.
/// </summary>
public static class Host
{
	/// <summary>
	/// One frame at 60 per second, so Wait(1) runs 60 frames and Wait(0.2f) runs 12.
	/// </summary>
	public const float FrameTime = 1f / 60f;

	public static void Main()
	{
		Start(1280, 720, 320);
		for (string line; (line = Console.ReadLine()) != null;)
		{
			Console.WriteLine("> " + line);
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			// Parsing uses the invariant culture so that "0.5" reads the same on any locale. A
			// missing or non-numeric argument throws, which ends the run.
			Func<int, float> number = i => float.Parse(words[i], CultureInfo.InvariantCulture);
			switch (words.FirstOrDefault())
			{
				case "press": Press(words[1]); break;
				case "drag": Drag(number(1), number(2), number(3), number(4)); break;
				case "key": Key(words[1]); break;
				case "wait": Wait(number(1)); break;
				case "show": Show(); break;
				default: Console.WriteLine("Input: press NAME, drag X1 Y1 X2 Y2, key Escape, wait SECONDS, show"); break;
			}
			// This runs after every command, since a click or key may have asked for a level; any
			// level but FreeFlight ends the loop.
			if (!FollowLevel()) return;
		}
	}

	/// <summary>
	/// Sets the device screen, registers the prefabs, loads the garage and runs its first frame.
	/// </summary>
	public static void Start(int width, int height, float dpi)
	{
		Screen.width = width;
		Screen.height = height;
		Screen.dpi = dpi;
		RegisterPrefabs();
		LoadGarage();
		// Runs Start on every behaviour the garage woke, before the first command.
		Frame();
	}

	public static void RegisterPrefabs()
	{
		// Resources.Add takes each GameObject out of the scene, so these prefabs never wake; only
		// their Instantiate copies run Awake and OnEnable.
		Engine.Build(() =>
		{
			Resources.Add("ClicButton", Add<AudioSource>("ClicButton").gameObject);
			IAS_Manager ads = Add<IAS_Manager>("IASController");
			ads.BundleID = Config.BundleID;
			ads.MainLinks.Add("https://play.google.com/store/apps/details?id=com.example.other");
			ads.MainTextures.Add(new Texture2D(1, 1) { name = "ad banner" });
			Resources.Add("IASController", ads.gameObject);
			Resources.Add("GoogleAnalytics", Add<GoogleAnalytics>("GoogleAnalytics").gameObject);
			Resources.Add("Admob", Add<AdmobController>("Admob").gameObject);
			for (int i = 1; i <= 4; i++)
			{
				CarInfo car = Add<CarInfo>("Car" + i);
				car.Name = "car/Car" + i;
				Resources.Add(car.Name, car.gameObject);
			}
			Resources.Add("MainGui", new GUISkin { name = "MainGui" });
		});
	}

	public static void LoadGarage()
	{
		// LoadScene destroys the last build's objects first, so calling this again gives a fresh
		// garage while the prefabs stay registered.
		Engine.LoadScene(() =>
		{
			Add<StartUp>("StartUp");
			GameObject camera = new GameObject("Camera");
			camera.AddComponent<AudioSource>();
			CamGarage garage = camera.AddComponent<CamGarage>();
			garage.myIap = camera.AddComponent<Iap>();
			garage.allCars = new List<GameObject>
			{
				Car("car1", "Coupe", 0, false, false, true, 40, 45, 60),
				Car("car2", "Roadster", 3, false, false, true, 55, 60, 50),
				Car("car3", "Rally", 5, true, false, false, 70, 65, 75),
				Car("car4", "Classic", 8, false, true, false, 45, 80, 40),
			};
			garage.gameobjectLock = new GameObject("Lock");
			garage.txtTimeUnlock = Add<Text>("LockTime");
			garage.gameobjectLockTime = garage.txtTimeUnlock.gameObject;
			garage.gameobjectLockDate = new GameObject("LockDate");
			garage.gameobjectLockColor = new GameObject("LockColor");
			garage.guiColorPick = Add<GUITexture>("ColorPick");
			garage.guiColorPickLock = Add<GUITexture>("ColorPickLock");
			garage.txtColorPick = new Texture2D(281, 281) { name = "picker" };
			garage.progressAcc = Add<ProgressBar.ProgressBarBehaviour>("Acceleration");
			garage.progressSpeed = Add<ProgressBar.ProgressBarBehaviour>("Speed");
			garage.progressHand = Add<ProgressBar.ProgressBarBehaviour>("Handling");
			garage.carName = Add<Text>("CarName");
			garage.txtStars = Add<Text>("StarCount");
			garage.allPoints = Enumerable.Range(1, 4).Select(i => Add<Image>("Dot" + i)).ToList();
			garage.pointOn = Sprite.Create(new Texture2D(1, 1) { name = "pointOn" }, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
			garage.pointOff = Sprite.Create(new Texture2D(1, 1) { name = "pointOff" }, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
			Add<EventSystem>("EventSystem");
			Button("Previous", garage.PreviousCar);
			Button("Next", garage.NextCar);
			garage.txtBuyPrice = Button("Buy", garage.clickBuyCar).AddComponent<Text>();
			garage.txtStarU = Button("Stars", garage.clickStarCar).AddComponent<Text>();
			Button("Play", garage.clickPlay);
			Button("Back", garage.clickBack);
			Button("Update", garage.clickUpdateGame);
			Button("BuyColor", () => garage.myIap.Launch("color"));
			Add<Image>("Banner").gameObject.AddComponent<IAS_HandlerCanvas>().bannerID = 1;
		});
	}

	public static void LoadFreeFlight()
	{
		// The lines below expect an active object named Player once this build has woken StartUp;
		// Find gives null otherwise.
		Engine.LoadScene(() => Add<StartUp>("StartUp").initCAR = true);
		GameObject player = GameObject.Find("Player");
		Console.WriteLine("FreeFlight: Player at " + player.transform.position + ", made from " + player.GetComponent<CarInfo>().Name);
	}

	/// <summary>
	/// Loads the level that the game asked for; false when it is not among these sources.
	/// </summary>
	public static bool FollowLevel()
	{
		// The level is read and cleared together, so each LoadLevel request is handled once
		// although this runs after every command.
		string level = Application.levelToLoad;
		Application.levelToLoad = null;
		if (level == "FreeFlight")
		{
			LoadFreeFlight();
		}
		else if (level != null)
		{
			Console.WriteLine("\"" + level + "\" is not among these sources: the run ends.");
			return false;
		}
		return true;
	}

	public static void Frame()
	{
		Engine.Frame(FrameTime);
	}

	public static void Wait(float seconds)
	{
		// Rounds to whole frames: 0.1 s gives 6, 1.5 s gives 90, and anything under half a frame
		// gives none.
		for (int i = Mathf.RoundToInt(seconds / FrameTime); i > 0; i--)
		{
			Frame();
		}
	}

	/// <summary>
	/// Clicks the Button on an active object; the button is the selected object while it runs.
	/// </summary>
	public static void Press(string name)
	{
		GameObject target = GameObject.Find(name);
		Button button = target ? target.GetComponent<Button>() : null;
		if (!button)
		{
			Console.WriteLine("No button " + name + " on the screen");
			return;
		}
		// The button is selected only while the listeners run, so they can tell which object was
		// clicked. No frame runs, so effects that wait for Update need a later Frame or Wait.
		EventSystem.current.currentSelectedGameObject = target;
		button.onClick.Invoke();
		EventSystem.current.currentSelectedGameObject = null;
	}

	/// <summary>
	/// Finger down at the first point, moved over five frames, up at the second; equal points make a tap.
	/// </summary>
	public static void Drag(float x1, float y1, float x2, float y2)
	{
		Input.mousePosition = new Vector3(x1, y1, 0);
		Input.mouseDown = true;
		Frame();
		// Five even steps, so a drag from x 300 to 600 passes 360, 420, 480, 540 and 600. Equal
		// points skip the loop, which makes a tap two frames long.
		for (int i = 1; i <= 5 && (x1 != x2 || y1 != y2); i++)
		{
			Input.mousePosition = new Vector3(x1 + (x2 - x1) * i / 5, y1 + (y2 - y1) * i / 5, 0);
			Frame();
		}
		Input.mouseUp = true;
		Frame();
	}

	public static void Key(string name)
	{
		// Throws for a name that is not a KeyCode member; Engine.Frame clears the key after this
		// one frame.
		Input.keyDown = Enum.Parse<KeyCode>(name);
		Frame();
	}

	public static void Show()
	{
		foreach (GameObject go in Engine.scene.Where(g => g.activeSelf))
		{
			Console.WriteLine(go.name + string.Concat(go.components.Select(Describe)));
		}
	}

	static string Describe(Component component)
	{
		switch (component)
		{
			case Text text: return " text \"" + text.text + "\"";
			case Image image: return " sprite " + (image.sprite ? image.sprite.name : "none");
			case GUITexture texture: return " rect " + texture.pixelInset;
			case ProgressBar.ProgressBarBehaviour bar: return " value " + bar.Value;
			case CarInfo car: return " scale " + car.transform.localScale + (car.MainTexture ? " colour " + car.MainTexture.color : "");
			case CamGarage: return " at " + component.transform.position + " facing " + component.transform.forward;
			case AudioSource audio: return audio.isPlaying ? " playing at " + audio.time.ToString("F2", CultureInfo.InvariantCulture) + " s" : " silent";
			default: return "";
		}
	}

	/// <summary>
	/// The constructor puts the object in the scene. AddComponent wakes it at once outside a build,
	/// and only after the build inside one.
	/// </summary>
	static T Add<T>(string name) where T : Component, new()
	{
		return new GameObject(name).AddComponent<T>();
	}

	/// <summary>
	/// The object is named by display name, which Show prints and the tests find it by. Its own
	/// Material, white by default, lets one car be coloured alone.
	/// </summary>
	static GameObject Car(string id, string carName, int stars, bool timeLock, bool dateLock, bool canColor, float acc, float speed, float hand)
	{
		CarInfo car = Add<CarInfo>(carName);
		car.ID = id;
		car.Name = carName;
		car.StarToUnlock = stars;
		car.TimeToUnlock = timeLock;
		car.DateToUnlock = dateLock;
		car.canColor = canColor;
		car.Acc100 = acc;
		car.Speed100 = speed;
		car.Hand100 = hand;
		car.MainTexture = new Material();
		return car.gameObject;
	}

	/// <summary>
	/// Returns the object so that the Buy and Stars buttons can carry a Text label beside the
	/// Button.
	/// </summary>
	static GameObject Button(string name, UnityEngine.Events.UnityAction onClick)
	{
		Button button = Add<Button>(name);
		button.onClick.AddListener(onClick);
		return button.gameObject;
	}
}
