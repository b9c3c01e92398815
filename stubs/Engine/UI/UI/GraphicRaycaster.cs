// Stand-in for Unity's UnityEngine.UI GraphicRaycaster (plain, for running the game's scripts outside the engine).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Nothing is drawn, so there is nothing to hit-test: Raycast reports the objects the host has put under
    /// the pointer through UIEvents (the hovered object, or the dragged object and its drop target), topmost first,
    /// or nothing.</summary>
    public class GraphicRaycaster : UIBehaviour
    {
        public virtual void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            int index = resultAppendList.Count;
            foreach (var go in UIEvents.PointerOver)
                resultAppendList.Add(new RaycastResult { gameObject = go, index = index++ });
        }
    }
}
