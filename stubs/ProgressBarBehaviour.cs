// Stand-in for the progress-bar package's ProgressBarBehaviour: it holds the bar's value and draws nothing.
using UnityEngine;

namespace ProgressBar
{
	public class ProgressBarBehaviour : MonoBehaviour
	{
		public float Value;
	}
}
