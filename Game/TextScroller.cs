using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The train's environment text.
/// </summary>
public class TextScroller : MonoBehaviour {
    [SerializeField]
    private Text m_Text;

    public void SetText(string _text) {
        m_Text.text = _text;
    }
}
