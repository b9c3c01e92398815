// Stand-in for Unity's UnityEngine Canvas, CanvasGroup and CanvasRenderer (plain, for running the game's scripts outside the engine; nothing is drawn).
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        /// <summary>Layout is not computed, so there is nothing to bring up to date.</summary>
        public static void ForceUpdateCanvases() { }
    }

    public class CanvasGroup : Behaviour
    {
        private float m_Alpha = 1f;

        /// <summary>Kept between 0 and 1, as Unity does.</summary>
        public float alpha
        {
            get => m_Alpha;
            set => m_Alpha = Mathf.Clamp01(value);
        }

        /// <summary>When false, the Selectables under this group are not interactable.</summary>
        public bool interactable { get; set; } = true;

        public bool ignoreParentGroups { get; set; }
    }

    public class CanvasRenderer : Component
    {
        /// <summary>When true the graphic is not drawn.</summary>
        public bool cull { get; set; }
    }
}
