// Stand-in for Unity's UI, event system and events (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events):
// only the members the project calls, written from those calls.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
	// Listeners as a scene stores them: a target, its method's name and an argument, so that a copy can be relinked.
	public class UnityEvent
	{
		List<(Object target, string method, object arg)> calls = new List<(Object, string, object)>();

		public void AddListener(Object target, string method, object arg = null) => calls.Add((target, method, arg));

		public void Invoke()
		{
			foreach (var c in calls.ToList()) c.target.GetType().GetMethod(c.method).Invoke(c.target, c.arg == null ? null : new[] { c.arg });
		}

		internal UnityEvent Copy(Dictionary<object, object> map)
		{
			object Map(object o) => o != null && map.TryGetValue(o, out var n) ? n : o;
			return new UnityEvent { calls = calls.Select(c => ((Object)Map(c.target), c.method, Map(c.arg))).ToList() };
		}
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;
	using UnityEngine.EventSystems;

	public class Text : Component { public string text; }

	public class Image : Component
	{
		public Color color = Color.white;
		public Sprite sprite;
		public float fillAmount = 1;
		public bool raycastTarget = true;
	}

	public class Button : Component
	{
		public UnityEvent onClick = new UnityEvent();
		internal override void Relink(Dictionary<object, object> map) { base.Relink(map); onClick = onClick.Copy(map); }
	}

	public class Slider : Component { public float value; }

	public class InputField : Component { public void OnSelect(PointerEventData eventData) { } }

	public class Scrollbar : Component
	{
		public void OnPointerDown(PointerEventData eventData) { }
		public void OnPointerUp(PointerEventData eventData) { }
	}

	public class CanvasScaler : Component { public Vector2 referenceResolution; }
}

namespace UnityEngine.EventSystems
{
	using UnityEngine.Events;
	using UnityEngine.UI;

	public class PointerEventData
	{
		public Vector2 position;
		public PointerEventData(EventSystem eventSystem) { }
	}

	public struct RaycastResult { public GameObject gameObject; }

	public class EventSystem
	{
		public static EventSystem current = new EventSystem();

		// The active objects with an Image that takes raycasts under the point, topmost first.
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			foreach (var g in Enumerable.Reverse(Loop.Active()))
			{
				var image = g.GetComponent<Image>();
				if (image && image.raycastTarget && ((RectTransform)g.transform).Area().Contains(eventData.position))
					raycastResults.Add(new RaycastResult { gameObject = g });
			}
		}
	}

	// Entries by event name: PointerDown, PointerUp, BeginDrag, Drag, EndDrag.
	public class EventTrigger : Component
	{
		Dictionary<string, UnityEvent> entries = new Dictionary<string, UnityEvent>();
		public UnityEvent Entry(string id) => entries.TryGetValue(id, out var e) ? e : entries[id] = new UnityEvent();
		public void OnPointerDown(PointerEventData eventData) => Entry("PointerDown").Invoke();
	}
}
