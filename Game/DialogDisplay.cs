/*
 * Drives the dialog panel for one robot. SetHandler resets the panel and loads the robot's name,
 * profession and scroll settings, then text items and option items are created in the text
 * container as the conversation goes on. Options tied to a focus point stay out of the layout
 * until their focus point button is clicked; the click places the option at the index recorded
 * when the option list was added. Refresh rebuilds the layout and, one frame later, asks Update to
 * ease the view down to the bottom, but dragging the scroll bar drops that request.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Selnelin;

public class DialogDisplay : MonoBehaviour {
    [SerializeField]
    private ScrollRect m_ScrollRect;
    [SerializeField]
    private DialogScrollContainer m_ScrollContainer;
    [SerializeField]
    private ScrollBarHover m_ScrollBar;
    [SerializeField]
    private RectTransform m_TextScrollView;
    [SerializeField]
    private RectTransform m_TextContainer;
    [SerializeField]
    private FocusPointDisplay m_FocusPointDisplay;
    [SerializeField]
    private DialogTextItem m_PlayerTextPrefab;
    [SerializeField]
    private DialogTextItem m_NPCTextPrefab;
    [SerializeField]
    private DialogOptionItem m_OptionPrefab;
    [SerializeField]
    private DialogOptionItem m_OptionFocusPointPrefab;
    [SerializeField]
    private Image m_ProfessionIcon;
    [SerializeField]
    private Text m_ProfessionText;
    [SerializeField]
    private Text m_RobotNameText;
    [SerializeField]
    private Text m_TimeText;

    /// <summary>
    /// Rate of the exponential easing used here and, through GetScrollExpFactor, by the scroll
    /// container; larger values settle faster.
    /// </summary>
    [SerializeField]
    private float m_ScrollExpFactor = 8.0f;

    /// <summary>
    /// Every option item made by AddOptionList, including focus point options not yet parented, so
    /// ClearOptionList can destroy them all.
    /// </summary>
    private List<DialogOptionItem> m_PendingOptions = new List<DialogOptionItem>();
    /// <summary>
    /// Maps a focus point name to its option. Two options in one list that share a focus point make
    /// Dictionary.Add throw.
    /// </summary>
    private Dictionary<string, DialogOptionItem> m_FocusPointOptions = new Dictionary<string, DialogOptionItem>();

    private Robot m_Robot;
    private DialogHandler m_Handler;
    private float m_Timer;
    private bool m_ScrollRequested;
    private float m_ReadSpeedScale;

    /// <summary>
    /// Child count of the text container just before the plain options were appended, which is
    /// where an activated focus point option is placed.
    /// </summary>
    private int m_FocusPointInsertIndex;
    private DialogOptionItem m_ActiveFocusPoint;

    public void SetHandler(Robot _robot) {
        ClearTextContainer();
        ClearOptionList();
        ClearFocusPointContainer();

        m_Robot = _robot;
        m_Handler = m_Robot.GetDialogHandler();
        m_ProfessionText.text = m_Robot.GetProfession();
        m_RobotNameText.text = m_Robot.GetName();
        Sprite professionIcon = m_Robot.GetProfessionIcon();
        if (professionIcon != null) {
           m_ProfessionIcon.enabled = true;
           m_ProfessionIcon.sprite = professionIcon;
        } else {
           m_ProfessionIcon.enabled = false;
        }
        m_Timer = 0.0f;

        float scrollSpeedVal = SettingsSliderItem.GetValue(SettingsSliderItem.SliderSetting.ScrollSpeed);
        // Worked example: a setting of 0 gives 0.35 * 1^4 = 0.35, 0.5 gives 0.35 * 1.5^4 ≈ 1.77,
        // and 1 gives 0.35 * 16 = 5.6, so the top of the slider scrolls sixteen times faster than
        // the bottom.
        float scrollSensitivity = 0.35f * Mathf.Pow(Mathf.Lerp(1.0f, 2.0f, scrollSpeedVal), 4.0f);
        m_ScrollRect.scrollSensitivity = scrollSensitivity;

        RefreshReadingSpeed();

        // A y of zero is the bottom of a ScrollRect, so the view starts at the newest content.
        m_ScrollRect.normalizedPosition = Vector2.zero;

        m_ScrollContainer.Clear();
        m_ScrollContainer.SetMaxContentHeightMode(true);
    }

    private void Update() {
        float deltaTime = Time.deltaTime;

        if (m_Robot != null) {
            m_Timer += Time.deltaTime;
            string formattedTimer = StringUtil.GetTimeString(m_Timer);
            m_TimeText.text = formattedTimer;
        }

        // Drops a pending auto scroll while the user drags the scroll bar so the two never fight;
        // only a new Refresh scrolls again.
        if (!CanScroll()) {
            m_ScrollRequested = false;
        }

        if (m_ScrollRequested) {
            Vector2 pos = m_ScrollRect.normalizedPosition;
            if (pos.y > 0.0f) {
                pos.y = MathUtil.DeltExpGainF(pos.y, 0.0f, -m_ScrollExpFactor, deltaTime);
                // The easing only approaches zero and never reaches it, so it snaps once below
                // 0.001 to end the request.
                if (pos.y <= 0.001f) {
                    pos.y = 0.0f;
                    m_ScrollRequested = false;
                }
                m_ScrollRect.normalizedPosition = pos;
            } else {
                m_ScrollRequested = false;
            }
        }
    }

	public DialogHandler GetHandler() {
        return m_Handler;
	}

    public FocusPointDisplay GetFocusPointDisplay() {
        return m_FocusPointDisplay;
    }

    public float GetReadSpeedScale() {
        return m_ReadSpeedScale;
    }

    public DialogTextItem AddPlayerTextItem() {
        DialogTextItem item = CreateTextItem(m_PlayerTextPrefab);
        return item;
    }

    public void RemoveTextItem(DialogTextItem _item) {
        if (_item != null) {
            _item.transform.SetParent(null, false);
            InstanceUtil.DestroyInstance(_item.gameObject);
        }
    }

    public DialogTextItem AddNPCTextItem() {
        DialogTextItem item = CreateTextItem(m_NPCTextPrefab);
        return item;
    }

    public void AddOptionList(Robot _robot, List<DialogNode> _option_list) {
        // With max mode off, the scroll container's content height follows the real height,
        // including shrinking, while options are listed.
        m_ScrollContainer.SetMaxContentHeightMode(false);

        RectTransform parent = m_TextContainer;
        // Recorded before any plain option is parented, so an activated focus point option appears
        // above the plain options.
        m_FocusPointInsertIndex = parent.childCount;

        foreach (DialogNode node in _option_list) {
            string focusPoint = node.GetFocusPointCondition();
            bool isFocusPointOption = !string.IsNullOrEmpty(focusPoint);
            // Use focus point prefab, even if it'll will be reparented
            DialogOptionItem prefab = isFocusPointOption ? m_OptionFocusPointPrefab : m_OptionPrefab;
            DialogOptionItem item = InstanceUtil.CreateInstance(prefab);
            item.Setup(node);
            string text = node.GetPlayerText();
            text = ProcessText(_robot, text);
            item.SetText(text);
            if (isFocusPointOption) {
                m_FocusPointOptions.Add(focusPoint, item);
                AddFocusPoint(focusPoint);
            } else {
                item.transform.SetParent(parent);
                item.transform.localScale = Vector3.one;
                // Forces the option's layout now, so its size is correct before the next layout
                // pass.
                LayoutRebuilder.ForceRebuildLayoutImmediate(item.transform as RectTransform);
            }
            m_PendingOptions.Add(item);
        }
    }

    private void AddFocusPoint(string _focus_point) {
        m_FocusPointDisplay.EnableButton(_focus_point);
    }
    
    public void ActivateFocusPointOption(string _focus_point) {
        // Only one focus point option is shown at a time. The previous one is detached but stays
        // in m_PendingOptions, so ClearOptionList still destroys it.
        if (m_ActiveFocusPoint != null) {
            m_ActiveFocusPoint.transform.SetParent(null);
        }

        DialogOptionItem item;
        // An unknown name leaves no focus point option shown, but Refresh still runs.
        if (m_FocusPointOptions.TryGetValue(_focus_point, out item)) {
            RectTransform parent = m_TextContainer;
            item.transform.SetParent(parent);
            item.transform.SetSiblingIndex(m_FocusPointInsertIndex);
            item.transform.localScale = Vector3.one;
            m_ActiveFocusPoint = item;
        }

        Refresh();
    }

    public void ClearOptionList() {
        m_ScrollContainer.SetMaxContentHeightMode(true);

        // The null check uses Unity's overloaded equality, so items Unity reports as destroyed are
        // skipped.
        foreach (DialogOptionItem item in m_PendingOptions) {
            if (item != null) {
                InstanceUtil.DestroyInstance(item.gameObject);
            }
        }
        m_PendingOptions.Clear();
        // Also empties the focus point option map and disables every focus point button.
        ClearFocusPointContainer();
    }

    public float GetScrollExpFactor() {
        return m_ScrollExpFactor;
    }

    public void CloseDialog() {
        ClearTextContainer();
        ClearOptionList();
    }

    public void RefreshReadingSpeed() {
        float readingSpeed = SettingsSliderItem.GetValue(SettingsSliderItem.SliderSetting.ReadingSpeed);
        // Worked example: a slider value of 0 gives 1.5, 0.5 gives 1.0 and 1 gives 0.5, so a
        // faster reading setting gives a smaller scale.
        m_ReadSpeedScale = Mathf.Lerp(1.5f, 0.5f, readingSpeed);
    }

    public void Refresh() {
        // StartCoroutine cannot run on an inactive object, so an inactive panel skips both the
        // rebuild and the scroll.
        if (!gameObject.activeInHierarchy) {
            return;
        }
        LayoutRebuilder.ForceRebuildLayoutImmediate(m_TextContainer);
        StartCoroutine(RequestScrollDelayed());
    }

    private IEnumerator RequestScrollDelayed() {
        // Waits one frame so the layout and the scroll container's size changes settle before
        // scrolling toward the new bottom.
        yield return null;
        m_ScrollRequested = true;
    }

    public void SnapScroll() {
        // Clears any eased scroll so Update does not pull against the snap.
        m_ScrollRequested = false;
        StartCoroutine(RequestSnapScrollDelayed());
    }

    private IEnumerator RequestSnapScrollDelayed() {
        yield return null;

        // Moves the container straight to its target offset and the ScrollRect to the bottom,
        // skipping both easings.
        m_ScrollContainer.SnapPosition();
        m_ScrollRect.normalizedPosition = Vector2.zero;
    }

    public void CancelScroll() {
        // Do nothing
    }

    private bool CanScroll() {
        return !m_ScrollBar.IsDragging();
    }

    private void ClearTextContainer() {
        // Always takes child 0 and detaches it first, so childCount drops on each pass and the
        // loop ends.
        while (m_TextContainer.childCount > 0) {
            Transform t = m_TextContainer.GetChild(0);
            t.SetParent(null);
            InstanceUtil.DestroyInstance(t.gameObject);
        }
    }

    private void ClearFocusPointContainer() {
        m_FocusPointOptions.Clear();
        m_FocusPointDisplay.DisableAllButtons();
        m_ActiveFocusPoint = null;
    }

    private DialogTextItem CreateTextItem(DialogTextItem _prefab) {
        DialogTextItem item = InstanceUtil.CreateInstance(_prefab);
        item.transform.SetParent(m_TextContainer);
        item.transform.localScale = Vector3.one;
        return item;
    }

    private string ProcessText(Robot _robot, string _text) {
        ReplacementState replacementState = LevelUtil.GetReplacementState();
        return replacementState.ApplyReplacements(_text, _robot.GetInstanceReplacementMap(), null, null);
    }
}
