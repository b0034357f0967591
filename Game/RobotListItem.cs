using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One seated robot in the list; clicking it opens that robot's conversation.
/// </summary>
public class RobotListItem : MonoBehaviour {
    [SerializeField]
    private Text m_Text;

    private Robot m_Robot;

    public void Setup(Robot _robot) {
        m_Robot = _robot;
        Refresh();
    }

    public void Refresh() {
        m_Text.text = m_Robot.GetName();
    }

    public void OnClick() {
        DialogState dialog_state = LevelUtil.GetDialogState();
        dialog_state.StartDialog(m_Robot, false, false);
    }
}
