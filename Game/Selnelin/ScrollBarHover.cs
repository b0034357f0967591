using UnityEngine;
using UnityEngine.EventSystems;

namespace Selnelin {
    /// <summary>
    /// Tells whether the player is dragging the dialog scroll bar.
    /// </summary>
    public class ScrollBarHover : MonoBehaviour, IBeginDragHandler, IEndDragHandler {
        private bool m_Dragging;

        public void OnBeginDrag(PointerEventData _data) {
            m_Dragging = true;
        }

        public void OnEndDrag(PointerEventData _data) {
            m_Dragging = false;
        }

        public bool IsDragging() {
            return m_Dragging;
        }
    }
}
