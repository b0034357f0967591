/*
 * Positions the dialog content inside a mask. Whenever its own rect height changes, it resizes the
 * parent to at least the mask height and the content height, and picks a target y that keeps short
 * content at the bottom of the mask. Update eases the local position toward that target each
 * frame; SnapPosition jumps there at once.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DialogScrollContainer : UIBehaviour {
    [SerializeField]
    private DialogDisplay m_DialogDisplay;
    [SerializeField]
    private RectTransform m_ParentTransform;
    [SerializeField]
    private RectTransform m_MaskTransform;

    private float m_ContentHeight;
    private float m_IdealPosY;
    private bool m_MaxContentHeightMode;

    public void Clear() {
        m_ContentHeight = 0.0f;
        m_ParentTransform.sizeDelta = Vector3.zero;
        // Starts the content one mask height below its place, so it eases up into view.
        transform.localPosition = new Vector3(0, -m_MaskTransform.rect.height, 0);
    }

    protected override void OnRectTransformDimensionsChange() {
        RectTransform rectTransform = transform as RectTransform;
        UpdateParentTransform(rectTransform.rect.height);
    }

    public void Update() {
        Vector3 pos = transform.localPosition;
        if (pos.y != m_IdealPosY) {
            float expFactor = m_DialogDisplay.GetScrollExpFactor();
            pos.y = MathUtil.DeltExpGainF(pos.y, m_IdealPosY, -expFactor, Time.deltaTime);
            transform.localPosition = pos;
        }
    }

    public void UpdateParentTransform(float _height) {
        if (m_MaxContentHeightMode) {
            // In max mode the content height can only grow, so the container does not shrink while
            // only text is shown.
            m_ContentHeight = Mathf.Max(m_ContentHeight, _height);
        } else {
            m_ContentHeight = _height;
        }

        float maskHeight = m_MaskTransform.rect.height;
        float parentHeight = m_ParentTransform.rect.height;            
        float desiredHeight = Mathf.Max(maskHeight, parentHeight, m_ContentHeight);
        m_ParentTransform.sizeDelta = new Vector2(0, desiredHeight);

        // Snap to bottom if we're too small
        if (m_ContentHeight < maskHeight) {
            // Worked example: content 100 tall in a 300-tall mask gives a target of -200, pushing
            // the content down so its end meets the bottom of the mask.
            m_IdealPosY = m_ContentHeight - maskHeight;
        } else {
            m_IdealPosY = 0;
        }
    }

    public void SetMaxContentHeightMode(bool _max) {
        m_MaxContentHeightMode = _max;
    }

    public void SnapPosition() {
        Vector3 pos = transform.localPosition;
        pos.y = m_IdealPosY;
        transform.localPosition = pos;
    }
}
