using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// The seated robots the player can talk to, one item each, in the order they sat down.
/// </summary>
public class RobotListDisplay : MonoBehaviour {
    [SerializeField]
    private RectTransform m_ItemContainer;
    [SerializeField]
    private RobotListItem m_ItemPrefab;

    private Dictionary<Robot, RobotListItem> m_ItemMap = new Dictionary<Robot, RobotListItem>();

    public void CreateItemForRobot(Robot _robot) {
        RobotListItem item = InstanceUtil.CreateInstance(m_ItemPrefab);
        item.transform.SetParent(m_ItemContainer, false);
        item.Setup(_robot);
        m_ItemMap.Add(_robot, item);
    }

    /// <summary>
    /// Robots that never sat down have no item; they are passed here too when all robots are
    /// cleared.
    /// </summary>
    public void RemoveItemForRobot(Robot _robot) {
        RobotListItem item;
        if (m_ItemMap.TryGetValue(_robot, out item)) {
            m_ItemMap.Remove(_robot);
            InstanceUtil.DestroyInstance(item.gameObject);
        }
    }

    public void Activate() {
        gameObject.SetActive(true);
    }

    public void Deactivate() {
        gameObject.SetActive(false);
    }

    public void RefreshVisual() {
        foreach (RobotListItem item in m_ItemMap.Values) {
            item.Refresh();
        }
    }
}
