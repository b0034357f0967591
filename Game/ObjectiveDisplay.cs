using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lists the started, unfinished objectives with their progress; a completed one leaves the list.
/// </summary>
public class ObjectiveDisplay : MonoBehaviour {
    [SerializeField]
    private RectTransform m_ItemContainer;
    [SerializeField]
    private Text m_ItemPrefab;

    private Dictionary<string, Text> m_ItemMap = new Dictionary<string, Text>();

    public void ClearList() {
        InstanceUtil.DestroyAllChildren(m_ItemContainer);
        m_ItemMap.Clear();
    }

    /// <summary>
    /// Called again for an objective already listed, which then only updates.
    /// </summary>
    public void OnQuestStart(string _id) {
        if (!m_ItemMap.ContainsKey(_id)) {
            Text item = InstanceUtil.CreateInstance(m_ItemPrefab);
            item.transform.SetParent(m_ItemContainer, false);
            m_ItemMap.Add(_id, item);
        }
        OnQuestProgress(_id);
    }

    /// <summary>
    /// Progress on an objective that is not listed changes nothing here.
    /// </summary>
    public void OnQuestProgress(string _id) {
        Text item;
        if (m_ItemMap.TryGetValue(_id, out item)) {
            ObjectiveState objective_state = LevelUtil.GetObjectiveState();
            if (objective_state.IsObjectiveComplete(_id)) {
                m_ItemMap.Remove(_id);
                InstanceUtil.DestroyInstance(item.gameObject);
            } else {
                Objective objective = objective_state.GetObjective(_id);
                int progress = objective_state.GetObjectiveProgress(_id);
                item.text = objective.m_Text + " (" + progress + "/" + objective.m_GoalAmount + ")";
            }
        }
    }
}
