/*
 * Shows a hint's text in this panel; closing the panel hides it and asks the hint state to update
 * the hint button.
 */
using UnityEngine;
using UnityEngine.UI;

using Selnelin;

public class HintDisplay : MonoBehaviour {
    [SerializeField]
    private Text m_Text;

    public void Activate(Hint _hint) {
        m_Text.text = _hint.GetText();
        gameObject.SetActive(true);
    }

    public void Deactivate() {
        gameObject.SetActive(false);

        HintState hintState = LevelUtil.GetHintState();
        hintState.UpdateHintButton();
    }
}
