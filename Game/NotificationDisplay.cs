using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Queues topic and objective notices as they happen; DisplayPending shows them one after another.
/// </summary>
public class NotificationDisplay : MonoBehaviour {
    [SerializeField]
    private GameObject m_NoticeNode;
    [SerializeField]
    private Text m_NoticeText;
    [SerializeField]
    private float m_NoticeSeconds = 2.5f;

    private Queue<string> m_PendingQueue = new Queue<string>();
    private Coroutine m_DisplayCoroutine;

    private void Awake() {
        m_NoticeNode.SetActive(false);
    }

    /// <summary>
    /// Deactivation stops the coroutine, so the notice is hidden and the rest of the queue waits
    /// for the next DisplayPending.
    /// </summary>
    private void OnDisable() {
        m_DisplayCoroutine = null;
        m_NoticeNode.SetActive(false);
    }

    public void FocusPointAdded(FocusPoint _focus_point) {
        m_PendingQueue.Enqueue("New topic: " + _focus_point.GetDisplayName());
    }

    public void FocusPointRemoved(FocusPoint _focus_point) {
        m_PendingQueue.Enqueue("Topic removed: " + _focus_point.GetDisplayName());
    }

    public void ObjectiveStarted(Objective _objective) {
        m_PendingQueue.Enqueue("New objective: " + _objective.m_Text);
    }

    public void ObjectiveCompleted(Objective _objective) {
        m_PendingQueue.Enqueue("Objective complete: " + _objective.m_Text);
    }

    /// <summary>
    /// A display already running takes up notices queued since it started.
    /// </summary>
    public void DisplayPending() {
        if (m_DisplayCoroutine == null && m_PendingQueue.Count > 0 && gameObject.activeInHierarchy) {
            m_DisplayCoroutine = StartCoroutine(DoDisplayPending());
        }
    }

    private IEnumerator DoDisplayPending() {
        while (m_PendingQueue.Count > 0) {
            m_NoticeText.text = m_PendingQueue.Dequeue();
            m_NoticeNode.SetActive(true);
            yield return new WaitForSeconds(m_NoticeSeconds);
        }
        m_NoticeNode.SetActive(false);
        m_DisplayCoroutine = null;
    }
}
