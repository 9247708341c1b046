using UnityEngine;

public class Config
{
	public static bool DEBUG = false;
	public static bool isInitailzed = false;
	public static string BundleID = "com.example.cargarage";
	public static Toast myToast = new Toast();

	// The device's screen class and the ratios to the virtual screen the game is laid out for.
	public static float screenDPI;
	public static bool Tablette, MiniTablette, Mini;
	public static float FictifWidth = 800f, FictifHeight = 480f;
	public static float WidthRatio, HeightRatio, WidthRealRatio, HeightRealRatio;

	// Saved settings and progress.
	public static int STARS, CAR = 1, PadMode = 1, Quality, PubProvider;
	public static Color COLORCAR;
	public static float MaxSpeed, DistanceKM;
	public static bool LOW_FPS, leftHand, NOADS, muteAll, muteMusic, forceLOWFPS;
	public static GUISkin guiskin;

	// The music position, handed from one scene to the next.
	public static float AudioTime;
}
