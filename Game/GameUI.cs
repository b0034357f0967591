/*
 * Scene-wide access point for the game's UI panels. The first instance to wake registers itself as
 * the static instance, and other scripts reach panels through its getters. On wake it shows the
 * main UI, hides the dialog, hint, pause and sequence title panels, and keeps a blackout screen up
 * for three frames. Showing the sequence title hides the main UI root, and hiding the title
 * restores it.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Selnelin;

public class GameUI : MonoBehaviour {
	/// <summary>
	/// Set by the first Awake and cleared only when that object is destroyed, so a later GameUI
	/// never replaces it while the first one exists.
	/// </summary>
	private static GameUI s_Instance;

	[SerializeField]
	private DialogDisplay m_DialogDisplay;
	[SerializeField]
	private RobotListDisplay m_RobotListDisplay;
    [SerializeField]
    private ObjectiveDisplay m_ObjectiveDisplay;
    [SerializeField]
    private MapDisplay m_MapDisplay;
    [SerializeField]
    private NotificationDisplay m_NotificationDisplay;
	[SerializeField]
	private RectTransform m_PauseMenu;
    [SerializeField]
    private HintDisplay m_HintDisplay;
    [SerializeField]
    private HintButton m_HintButton;
    [SerializeField]
	private GameObject m_BlackoutScreen;
    [SerializeField]
    private UIBorders m_Borders;
    [SerializeField]
    private RectTransform m_MainUIRoot;
    [SerializeField]
    private SequenceTitle m_SequenceTitle;
    [SerializeField]
    private UIData m_UIData;
    [SerializeField]
    private DebugDisplay m_DebugDisplay;

	public static GameUI GetInstance() {
		return s_Instance;
	}

	private void Awake() {
		if (s_Instance == null) {
			s_Instance = this;
		}

        m_MainUIRoot.gameObject.SetActive(true);
        m_SequenceTitle.gameObject.SetActive(false);
        // The dialog panel starts inactive, so DialogDisplay.Refresh returns early until the panel
        // is shown.
        m_DialogDisplay.gameObject.SetActive(false);
        m_HintDisplay.gameObject.SetActive(false);
        m_PauseMenu.gameObject.SetActive(false);
		m_BlackoutScreen.SetActive(true);
		StartCoroutine(HideBlackoutScreen());
	}

	private void OnDestroy() {
		if (s_Instance == this) {
			s_Instance = null;
		}
	}

	public DialogDisplay GetDialogDisplay() {
		return m_DialogDisplay;
	}

    public FocusPointDisplay GetFocusPointDisplay() {
        // Forwards to the dialog display, which owns the focus point row.
        return m_DialogDisplay.GetFocusPointDisplay();
    }

    public RobotListDisplay GetRobotListDisplay() {
		return m_RobotListDisplay;
	}

    public ObjectiveDisplay GetObjectiveDisplay() {
        return m_ObjectiveDisplay;
    }

    public MapDisplay GetMapDisplay() {
        return m_MapDisplay;
    }

    public NotificationDisplay GetNotificationDisplay() {
        return m_NotificationDisplay;
    }

    public RectTransform GetPauseMenu() {
		return m_PauseMenu;
	}

    public UIBorders GetBorders() {
        return m_Borders;
    }

    public UIData GetUIData() {
        return m_UIData;
    }

    public DebugDisplay GetDebugDisplay() {
        return m_DebugDisplay;
    }

    public HintDisplay GetHintDisplay() {
        return m_HintDisplay;
    }

    public HintButton GetHintButton() {
        return m_HintButton;
    }

    public void ShowSequenceTitle(int _level_index, LevelData _level_data) {
        m_SequenceTitle.Setup(_level_index, _level_data);
        m_SequenceTitle.gameObject.SetActive(true);
        m_MainUIRoot.gameObject.SetActive(false);
    }

    public bool IsSequenceTitleActive() {
        // Uses activeInHierarchy, so it returns false when any parent of the title is inactive,
        // even if the title itself is active.
        return m_SequenceTitle.gameObject.activeInHierarchy;
    }

    public void HideSequenceTitle() {
        m_SequenceTitle.gameObject.SetActive(false);
        m_MainUIRoot.gameObject.SetActive(true);
    }

	private IEnumerator HideBlackoutScreen() {
		// Keeps the blackout up for three frames after Awake before revealing the scene.
		for (int i = 0; i < 3; ++i) {
			yield return null;
		}
		m_BlackoutScreen.SetActive(false);
	}
}
