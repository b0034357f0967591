using UnityEngine;
using UnityEngine.UI;

namespace Selnelin {
    /// <summary>
    /// The title shown as a level starts: its number, counted from 1, and its name.
    /// </summary>
    public class SequenceTitle : MonoBehaviour {
        [SerializeField]
        private Text m_NumberText;
        [SerializeField]
        private Text m_NameText;

        public void Setup(int _index, LevelData _level_data) {
            m_NumberText.text = (_index + 1).ToString();
            m_NameText.text = _level_data.GetDisplayName();
        }
    }
}
