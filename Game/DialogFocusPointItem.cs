/*
 * A focus point button. Setup shows the focus point's display name and starts the button disabled;
 * a click shows the matching option in the dialog display and marks focus points as used. Until
 * any focus point has been used, enabling a button also starts a loop that briefly forces its
 * hover look to draw attention.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

using Selnelin;

public class DialogFocusPointItem : MonoBehaviour {
    [SerializeField]
    private HoverButton m_Button;
    [SerializeField]
    private Text m_Text;

    private string m_FocusPoint;
    private Coroutine m_FlashCoroutine;
    
    public void Setup(string _focus_point) {
        FocusPointState focusPointState = LevelUtil.GetFocusPointState();
        FocusPoint focusPoint = focusPointState.GetFocusPoint(_focus_point);
        m_FocusPoint = _focus_point;
        m_Text.text = focusPoint.GetDisplayName();
        SetInteractable(false);
    }

    public void SetInteractable(bool _interactable) {
        FocusPointState focusPointState = LevelUtil.GetFocusPointState();
        // Flashing happens only before the first use of any focus point; after that, enabling just
        // toggles the button.
        if (!focusPointState.IsFocusPointEverUsed()) {
            if (_interactable) {
                m_Button.SetInteractable(_interactable);
                m_FlashCoroutine = StartCoroutine(DoColorFlash());
            } else {
                StopColorFlash();
                m_Button.SetInteractable(_interactable);
            }
        } else {
            StopColorFlash();
            m_Button.SetInteractable(_interactable);
        }
    }

    public string GetFocusPoint() {
        return m_FocusPoint;
    }

    public void OnClick() {
        AudioEvents audioEvents = AudioEvents.GetInstance();
        audioEvents.DialogFocusPointClicked();
        GameUI gameUI = GameUI.GetInstance();
        DialogDisplay dialogDisplay = gameUI.GetDialogDisplay();
        dialogDisplay.ActivateFocusPointOption(m_FocusPoint);

        FocusPointState focusPointState = LevelUtil.GetFocusPointState();
        // Once this is marked, later SetInteractable calls on any button no longer flash.
        focusPointState.SetFocusPointUsed();

        StopColorFlash();
    }

    private IEnumerator DoColorFlash() {
        while (true) {
            // One cycle is 0.5 seconds normal, then 0.1 seconds highlighted, repeated until
            // StopColorFlash.
            yield return new WaitForSeconds(0.5f);
            m_Button.SetPointerEnteredOverride(true);
            yield return new WaitForSeconds(0.1f);
            m_Button.SetPointerEnteredOverride(false);
        }
    }

    private void StopColorFlash() {
        if (m_FlashCoroutine != null) {
            StopCoroutine(m_FlashCoroutine);
            m_FlashCoroutine = null;
        }
        // The override is cleared even when no flash was running, so a flash stopped mid-highlight
        // does not leave the button lit.
        m_Button.SetPointerEnteredOverride(false);
    }
}
