// Stand-in for Unity's InputField: text (onValueChanged on change), focus through selection, onEndEdit when it leaves.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public partial class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string> { }

        public class OnChangeEvent : UnityEvent<string> { }

        string m_Text = "";
        bool m_Focused;

        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

        public string text
        {
            get => m_Text;
            set => SetText(value, true);
        }

        public bool isFocused => m_Focused;

        public void SetTextWithoutNotify(string input) => SetText(input, false);

        void SetText(string value, bool sendCallback)
        {
            value ??= "";
            if (m_Text == value)
                return;
            m_Text = value;
            if (sendCallback)
                onValueChanged.Invoke(m_Text);
        }

        public void ActivateInputField()
        {
            // Focus is set at once here, whereas Unity's ActivateInputField only marks the field
            // to take focus on its next LateUpdate and also requires a text component with a font.
            if (IsActive() && IsInteractable())
                m_Focused = true;
        }

        // Focus leaves the field: onEndEdit gets its text, as when the user finishes editing.
        public void DeactivateInputField()
        {
            if (!m_Focused)
                return;
            m_Focused = false;
            onEndEdit.Invoke(m_Text);
        }

        public override void OnSelect(BaseEventData eventData) => ActivateInputField();

        public override void OnDeselect(BaseEventData eventData) => DeactivateInputField();

        void OnDisable()
        {
            DeactivateInputField();
        }
    }
}
