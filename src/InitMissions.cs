public class InitMissions
{
	// The missions belong to the driving scenes, which these files don't hold; nothing here reads them.
	public static void setAllMissions()
	{
	}
}
