/*
 * A serializable objective definition with id, display text, a step goal and an auto-start flag,
 * plus a sequence index that is set at runtime.
 */
using System;
using UnityEngine;

[Serializable]
public class Objective
{
    [SerializeField]
    public string m_Id;
    [SerializeField]
    public string m_Text;
    [SerializeField]
    public int m_GoalAmount = 1;
    [SerializeField]
    public bool m_AutoStart;

    private int m_SequenceIndex;

    public Objective()
    {
    }

    public void SetSequenceIndex(int _sequence_index)
    {
        m_SequenceIndex = _sequence_index;
    }

    public int GetSequenceIndex()
    {
        return m_SequenceIndex;
    }
}
