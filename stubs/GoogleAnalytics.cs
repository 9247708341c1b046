// Stand-in for the analytics service: it sends nothing and prints each event.
using UnityEngine;

public class GoogleAnalytics : MonoBehaviour
{
	public static GoogleAnalytics Instance;

	void Awake()
	{
		Instance = this;
	}

	public void LogEvent(string category, string action, string label, int value)
	{
		Debug.Log("GoogleAnalytics event: " + category + " | " + action + " | " + label + " | " + value);
	}

	public void IASLogEvent(string category, string action, string label, int value)
	{
		LogEvent(category, action, label, value);
	}
}
