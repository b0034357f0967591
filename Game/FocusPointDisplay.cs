/*
 * Keeps the row of focus point buttons, with one button per name. Buttons are held in a map for
 * lookup and in a list whose order matches their sibling order in the container. New buttons are
 * inserted by the focus point's sort order, so the row stays sorted whatever order focus points
 * are added in.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class FocusPointDisplay : MonoBehaviour {
    [SerializeField]
    private RectTransform m_ItemContainer;
    [SerializeField]
    private DialogFocusPointItem m_ItemPrefab;

    private Dictionary<string, DialogFocusPointItem> m_ItemMap = new Dictionary<string, DialogFocusPointItem>();
    private List<DialogFocusPointItem> m_ItemList = new List<DialogFocusPointItem>();

    public void AddFocusPoint(string _focus_point) {
        // A name already present is ignored, so each focus point has at most one button.
        if (!m_ItemMap.ContainsKey(_focus_point)) {
            DialogFocusPointItem item = InstanceUtil.CreateInstance(m_ItemPrefab);
            item.Setup(_focus_point);
            int index = GetInsertIndex(_focus_point);
            InsertItem(item, index);
            LayoutRebuilder.ForceRebuildLayoutImmediate(m_ItemContainer);
        }
    }

    public void RemoveFocusPoint(string _focus_point) {
        DialogFocusPointItem item;
        if (m_ItemMap.TryGetValue(_focus_point, out item)) {
            m_ItemMap.Remove(_focus_point);
            m_ItemList.Remove(item);
            InstanceUtil.DestroyInstance(item.gameObject);
        }
    }

    public void EnableButton(string _focus_point) {
        DialogFocusPointItem item;
        if (m_ItemMap.TryGetValue(_focus_point, out item)) {
            item.SetInteractable(true);
        }
    }

    public void DisableAllButtons() {
        foreach(var pair in m_ItemMap) {
            DialogFocusPointItem item = pair.Value;
            item.SetInteractable(false);
        }
    }

    public void ClearList() {
        InstanceUtil.DestroyAllChildren(m_ItemContainer);
        m_ItemList.Clear();
        m_ItemMap.Clear();
    }

    private int GetInsertIndex(string _focus_point) {
        FocusPointState focusPointState = LevelUtil.GetFocusPointState();
        FocusPoint focusPoint = focusPointState.GetFocusPoint(_focus_point);
        // Worked example: with existing sort orders 1, 3 and 5, a new order of 4 returns index 2;
        // an equal order goes after the existing ones, and an order above all of them returns the
        // count, appending at the end.
        int sortOrder = focusPoint.GetSortOrder();

        int listCount = m_ItemList.Count;
        for (int i = 0; i < listCount; ++i) {
            DialogFocusPointItem item = m_ItemList[i];
            FocusPoint otherPoint = focusPointState.GetFocusPoint(item.GetFocusPoint());
            if (sortOrder < otherPoint.GetSortOrder()) {
                return i;
            }
        }
        return listCount;
    }

    private void InsertItem(DialogFocusPointItem _item, int _index) {
        _item.transform.SetParent(m_ItemContainer, false);
        // The sibling position and the list position come from the same index, so the on-screen
        // order matches m_ItemList.
        _item.transform.SetSiblingIndex(_index);
        m_ItemList.Insert(_index, _item);
        m_ItemMap.Add(_item.GetFocusPoint(), _item);
    }
}
