// Stand-in for Unity's EventSystem: the selected UI object and whether the pointer is over UI.
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public partial class EventSystem : UIBehaviour
    {
        static EventSystem s_Current;

        // Set by the Player: the UI object the pointer is over (null: none).
        public static GameObject pointerOverObject;

        GameObject m_CurrentSelected;
        bool m_Selecting;

        public static EventSystem current
        {
            get
            {
                if (s_Current == null)
                {
                    s_Current = FindObjectOfType<EventSystem>();
                    if (s_Current == null)
                        s_Current = new GameObject("EventSystem").AddComponent<EventSystem>();
                }
                return s_Current;
            }
        }

        public GameObject currentSelectedGameObject => m_CurrentSelected;

        public bool IsPointerOverGameObject() => pointerOverObject != null && pointerOverObject.activeInHierarchy;

        // Selecting again while a selection change is under way (from an OnSelect/OnDeselect) does nothing.
        public void SetSelectedGameObject(GameObject selected)
        {
            if (m_Selecting || selected == m_CurrentSelected)
                return;
            m_Selecting = true;
            try
            {
                var pointer = new BaseEventData(this);
                GameObject old = m_CurrentSelected;
                m_CurrentSelected = selected;
                if (old != null)
                    foreach (var s in old.GetComponents<Selectable>())
                        s.OnDeselect(pointer);
                if (selected != null)
                    foreach (var s in selected.GetComponents<Selectable>())
                        s.OnSelect(pointer);
            }
            finally
            {
                m_Selecting = false;
            }
        }
    }
}
