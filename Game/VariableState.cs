/*
 * Holds a set of flag strings with a dirty marker for saving. Any set or clear marks it dirty,
 * even when the set did not change, and only GetSaveGameData or ApplySaveGameData reset it. It
 * starts dirty, so a fresh state reports that it needs saving.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Generic set of strings that can be used for anything not covered otherwise
public class VariableState
{
    private HashSet<string> m_StringSet = new HashSet<string>();
    private bool m_Dirty = true;

    public VariableState()
    {
    }

    public void SetVariable(string _string)
    {
        m_StringSet.Add(_string);
        m_Dirty = true;
    }

    public void ClearVariable(string _string)
    {
        m_StringSet.Remove(_string);
        m_Dirty = true;
    }

    public bool IsVariableSet(string _string)
    {
        return m_StringSet.Contains(_string);
    }

    public bool IsDirty()
    {
        return m_Dirty;
    }

    public string[] GetSaveGameData()
    {
        m_Dirty = false;
        List<string> string_list = new List<string>();
        foreach (string str in m_StringSet)
        {
            string_list.Add(str);
        }
        return string_list.ToArray();
    }

    public void ApplySaveGameData(string[] _save_list)
    {
        // The whole set is replaced, and repeated saved entries collapse into one.
        m_StringSet.Clear();
        foreach (var save in _save_list)
        {
            m_StringSet.Add(save);
        }
        m_Dirty = false;
    }
}
