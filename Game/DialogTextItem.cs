/*
 * Holds one line of dialog text; SetText writes it to the label.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogTextItem : MonoBehaviour {
    [SerializeField]
    private Text m_Text;

    public void SetText(string _text) {
        m_Text.text = _text;
    }
}
