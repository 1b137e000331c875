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
            set { s_Current = value; }
        }

        public GameObject currentSelectedGameObject => m_CurrentSelected;

        public bool alreadySelecting => m_Selecting;

        public bool IsPointerOverGameObject() => IsPointerOverGameObject(-1);

        public bool IsPointerOverGameObject(int pointerId) => pointerOverObject != null && pointerOverObject.activeInHierarchy;

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_Selecting || selected == m_CurrentSelected)
                return;
            m_Selecting = true;
            try
            {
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
