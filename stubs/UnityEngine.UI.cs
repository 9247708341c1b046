// Engine stand-in (see UnityEngine.cs): the UI, event and event-system members that src/ calls.
// Nothing is drawn; the host clicks a Button by invoking its onClick.
namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		UnityAction listeners;

		public void AddListener(UnityAction call) { listeners += call; }

		public void Invoke() { listeners?.Invoke(); }
	}
}

namespace UnityEngine.UI
{
	public class Text : Component
	{
		public string text = string.Empty;
	}

	public class Image : Component
	{
		public Sprite sprite;
	}

	public class Button : Component
	{
		public Events.UnityEvent onClick = new Events.UnityEvent();
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current;
		public GameObject currentSelectedGameObject;

		void OnEnable() { current = this; }
	}
}
