/*
 * Passes mouse wheel scrolling over the dialog on to the dialog display's CancelScroll.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DialogScrollDetector : MonoBehaviour, IScrollHandler {
    [SerializeField]
    private DialogDisplay m_DialogDisplay;

    public void OnScroll(PointerEventData _data) {
        if (_data.IsScrolling()) {
            m_DialogDisplay.CancelScroll();
        }
    }
}
