/*
 * One clickable dialog option. It keeps the node given to Setup and, on click, plays the click
 * sound and passes that node to the dialog handler of the shared dialog display.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogOptionItem : MonoBehaviour {
    [SerializeField]
    private Text m_Text;

    private DialogNode m_DialogNode;

    public void Setup(DialogNode _node) {
        m_DialogNode = _node;
    }

    public void SetText(string _text) {
        m_Text.text = _text;
    }

    public void OnClick() {
        AudioEvents audioEvents = AudioEvents.GetInstance();
        audioEvents.DialogOptionClicked();
	    GameUI gameUI = GameUI.GetInstance();
	    DialogDisplay dialogDisplay = gameUI.GetDialogDisplay();
		var dialogHandler = dialogDisplay.GetHandler();
		dialogHandler.SelectDialogNode(m_DialogNode);
	}
}
