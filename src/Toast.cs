/*
 * Shows toast messages as "Toast: " log lines, which tests search for.
 */
using UnityEngine;

public class Toast
{
	public void showToast(string message)
	{
		Debug.Log("Toast: " + message);
	}
}
