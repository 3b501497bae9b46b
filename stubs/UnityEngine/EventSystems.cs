// Part of the plain stand-in for the Unity engine, not Unity itself.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	public class EventSystem : Behaviour
	{
		public GameObject currentSelectedGameObject;

		// The first EventSystem found, or null.
		public static EventSystem current
		{
			get { return Object.FindObjectOfType<EventSystem>(); }
		}

		/// <summary>
		/// Only stores the object in this stub, unlike Unity, whose SetSelectedGameObject also
		/// sends deselect and select events to the old and new objects.
		/// </summary>
		public void SetSelectedGameObject(GameObject selected)
		{
			currentSelectedGameObject = selected;
		}
	}

	public class BaseEventData
	{
	}

	public class PointerEventData : BaseEventData
	{
		public Vector2 position;
	}

	public interface IPointerEnterHandler
	{
		void OnPointerEnter(PointerEventData eventData);
	}

	public interface IPointerExitHandler
	{
		void OnPointerExit(PointerEventData eventData);
	}

	public enum EventTriggerType
	{
		PointerEnter,
		PointerExit
	}

	public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
	{
		[System.Serializable]
		public class TriggerEvent : UnityEvent<BaseEventData> { }

		[System.Serializable]
		public class Entry
		{
			public EventTriggerType eventID;
			public TriggerEvent callback = new TriggerEvent();
		}

		public List<Entry> triggers = new List<Entry>();

		void Execute(EventTriggerType id, BaseEventData eventData)
		{
			foreach (Entry e in triggers)
				if (e.eventID == id)
					e.callback.Invoke(eventData);
		}

		public virtual void OnPointerEnter(PointerEventData eventData)
		{
			Execute(EventTriggerType.PointerEnter, eventData);
		}

		public virtual void OnPointerExit(PointerEventData eventData)
		{
			Execute(EventTriggerType.PointerExit, eventData);
		}
	}
}
