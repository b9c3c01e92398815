// Stand-in for Unity's UnityEngine.UI InputField, the legacy text field (plain, for running the game's scripts outside the engine).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable, IPointerClickHandler
    {
        private string m_Text = "";

        public string text
        {
            get => m_Text;
            set => m_Text = value ?? "";
        }

        /// <summary>A click focuses the field for typing (the caret is not modelled).</summary>
        public virtual void OnPointerClick(PointerEventData eventData) { }
    }
}
