/*
 * Shows a "Slot N Saved" notice for one second after a save. Each new call stops any notice still
 * running, so the one-second timer restarts and an older coroutine cannot hide the newer text
 * early.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Selnelin;

public class DebugDisplay : MonoBehaviour {
    [SerializeField]
    private GameObject m_SaveSlotNode;
    [SerializeField]
    private Text m_SaveSlotText;

    private Coroutine m_ShowSaveSlotCoroutine;

    /// <summary>
    /// The notice starts hidden and appears only when ShowSaveSlot is called.
    /// </summary>
    private void Start() {
        m_SaveSlotNode.SetActive(false);
    }

    public void ShowSaveSlot(int _index) {
        if (m_ShowSaveSlotCoroutine != null) {
            StopCoroutine(m_ShowSaveSlotCoroutine);
            m_ShowSaveSlotCoroutine = null;
        }
        m_ShowSaveSlotCoroutine = StartCoroutine(DoShowSaveSlot(_index));
    }

    private IEnumerator DoShowSaveSlot(int _index) {
        m_SaveSlotNode.SetActive(true);
        m_SaveSlotText.text = "Slot " + _index + " Saved";
        yield return new WaitForSeconds(1.0f);
        m_SaveSlotNode.SetActive(false);
        m_ShowSaveSlotCoroutine = null;
    }
}
