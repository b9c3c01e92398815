// Stand-in for Unity's UnityEngine.UI ScrollRect (plain, for running the game's scripts outside the engine).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        private RectTransform m_Content;

        /// <summary>The scrolled content; the game moves it through anchoredPosition.</summary>
        public RectTransform content
        {
            get => m_Content;
            set => m_Content = value;
        }
    }
}
