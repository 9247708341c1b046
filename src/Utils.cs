/*
 * Passes messages straight to Debug.Log, which prints them here.
 */
using UnityEngine;

public class Utils
{
	public static void Log(string message)
	{
		Debug.Log(message);
	}
}
