// Stand-in for Unity's UnityEngine.EventSystems UIBehaviour (plain, for running the game's scripts outside the engine).
namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI components. The life-cycle messages are virtual so UI subclasses can override them;
    /// the stand-in's player loop calls them by name like any other MonoBehaviour message.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }

        protected virtual void OnEnable() { }

        protected virtual void Start() { }

        protected virtual void OnDisable() { }

        protected virtual void OnDestroy() { }

        public virtual bool IsActive() => isActiveAndEnabled;
    }
}
