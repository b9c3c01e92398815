// Stand-in for TextMesh Pro's TMPro TMP_InputField (plain, for running the game's scripts outside the engine).
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>A text field. Setting text to a new value invokes onValueChanged; selecting it invokes onSelect and
    /// focuses it, deselecting invokes onEndEdit (when it was focused) and onDeselect; submitting (UIEvents.Submit)
    /// invokes onSubmit and onEndEdit and unfocuses it.</summary>
    public class TMP_InputField : Selectable, ISubmitHandler
    {
        public enum ContentType
        {
            Standard,
            Autocorrected,
            IntegerNumber,
            DecimalNumber,
            Alphanumeric,
            Name,
            EmailAddress,
            Password,
            Pin,
            Custom
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [Serializable]
        public class SelectionEvent : UnityEvent<string> { }

        private string m_Text = "";
        private ContentType m_ContentType = ContentType.Standard;
        private TMP_Text m_TextComponent;
        private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        private SubmitEvent m_OnEndEdit = new SubmitEvent();
        private SubmitEvent m_OnSubmit = new SubmitEvent();
        private SelectionEvent m_OnSelect = new SelectionEvent();
        private SelectionEvent m_OnDeselect = new SelectionEvent();

        [NonSerialized] private bool m_Focused;

        public string text
        {
            get => m_Text;
            set
            {
                value = value ?? "";
                if (m_Text == value) return;
                // This stub stores the text exactly as given, whatever contentType is, unlike
                // TextMesh Pro, which drops characters that the content type's validation refuses,
                // such as letters in an IntegerNumber field.
                m_Text = value;
                UpdateLabel();
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        public ContentType contentType
        {
            get => m_ContentType;
            set
            {
                m_ContentType = value;
                UpdateLabel();
            }
        }

        /// <summary>The label that shows the text (password fields show asterisks); may be null.</summary>
        public TMP_Text textComponent
        {
            get => m_TextComponent;
            set
            {
                m_TextComponent = value;
                UpdateLabel();
            }
        }

        public bool isFocused => m_Focused;

        public OnChangeEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        public SubmitEvent onEndEdit
        {
            get => m_OnEndEdit;
            set => m_OnEndEdit = value;
        }

        public SubmitEvent onSubmit
        {
            get => m_OnSubmit;
            set => m_OnSubmit = value;
        }

        public SelectionEvent onSelect
        {
            get => m_OnSelect;
            set => m_OnSelect = value;
        }

        public SelectionEvent onDeselect
        {
            get => m_OnDeselect;
            set => m_OnDeselect = value;
        }

        public void ForceLabelUpdate() => UpdateLabel();

        private void UpdateLabel()
        {
            if (!m_TextComponent) return;
            m_TextComponent.text = m_ContentType == ContentType.Password || m_ContentType == ContentType.Pin
                ? new string('*', m_Text.Length)
                : m_Text;
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            m_OnSelect.Invoke(m_Text);
            // This stub makes isFocused true at once, unlike TextMesh Pro, which activates the
            // field only on its next LateUpdate, so there isFocused is still false right after
            // selection.
            m_Focused = true;
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            if (m_Focused)
            {
                m_Focused = false;
                m_OnEndEdit.Invoke(m_Text);
            }
            m_OnDeselect.Invoke(m_Text);
            base.OnDeselect(eventData);
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            m_OnSubmit.Invoke(m_Text);
            // Submitting ends the edit; the field stays selected but is no longer focused.
            m_Focused = false;
            m_OnEndEdit.Invoke(m_Text);
        }
    }
}
