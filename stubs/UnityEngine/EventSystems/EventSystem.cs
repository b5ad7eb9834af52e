// Stand-in for UnityEngine.EventSystems: EventSystem (tracks the selected object), UIBehaviour, EventTrigger, event data
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
    }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is ignored in this stub, unlike Unity, whose event data keeps
        /// it and reads the selected object and input module from it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();
        GameObject selected;
        bool selecting;

        public static EventSystem current { get { return systems.Count > 0 ? systems[0] : null; } }

        public bool sendNavigationEvents = true;
        public GameObject currentSelectedGameObject { get { return selected; } }
        public bool alreadySelecting { get { return selecting; } }

        protected override void OnEnable() { if (!systems.Contains(this)) systems.Add(this); }
        protected override void OnDisable() { systems.Remove(this); }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (selecting)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }
            if (selected == this.selected) return;
            selecting = true;
            try
            {
                // Only EventTrigger entries on the objects hear Select and Deselect here, unlike
                // Unity, which sends them to every component with a select or deselect handler.
                EventTrigger.Send(this.selected, EventTriggerType.Deselect, pointer);
                this.selected = selected;
                EventTrigger.Send(selected, EventTriggerType.Select, pointer);
            }
            finally
            {
                selecting = false;
            }
        }
    }

    public enum EventTriggerType
    {
        PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerUp = 3, PointerClick = 4, Drag = 5, Drop = 6, Scroll = 7,
        UpdateSelected = 8, Select = 9, Deselect = 10, Move = 11, InitializePotentialDrag = 12, BeginDrag = 13, EndDrag = 14,
        Submit = 15, Cancel = 16
    }

    public class EventTrigger : MonoBehaviour
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        [SerializeField] List<Entry> _triggers;
        public List<Entry> triggers { get { return _triggers ?? (_triggers = new List<Entry>()); } set { _triggers = value; } }

        internal static void Send(GameObject target, EventTriggerType id, BaseEventData data)
        {
            if (target == null) return;
            foreach (EventTrigger t in target.GetComponents<EventTrigger>())
                if (t.isActiveAndEnabled)
                    foreach (Entry e in t.triggers.ToArray())
                        if (e.eventID == id) e.callback.Invoke(data);
        }
    }
}
