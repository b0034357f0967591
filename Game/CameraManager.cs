/*
 * Chooses which scene camera is shown: a wide shot, per-player and per-character shots, or one of
 * two overrides (an intro sequence camera or a camera picked by name). Wide, player and character
 * calls only fill a pending request, which Update applies through ApplyRequest once the current
 * camera has been held long enough and the request's own delay has run out. While an override is
 * active those calls are ignored, and clearing it picks a default camera and applies it at once.
 * Every change of active status also refreshes the robot list display in the game UI.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraManager : MonoBehaviour {
    /// <summary>
    /// Cameras reachable through SetNamedCamera, keyed in Awake by their GameObject name; two
    /// entries with the same name make Dictionary.Add throw.
    /// </summary>
    [SerializeField] Camera[] m_NamedCameraList;
    /// <summary>
    /// Seconds a changed request must wait (set by ResetTimer) before Update may apply it.
    /// </summary>
    [SerializeField] float m_Delay = 1.5f;
    /// <summary>
    /// Minimum seconds the current camera stays on screen before a pending request may replace it.
    /// </summary>
    [SerializeField] float m_MinHoldTime = 1.5f;
    /// <summary>
    /// Seconds a player camera may stay with nothing pending before Update falls back to the
    /// default camera.
    /// </summary>
    [SerializeField] float m_MaxPlayerCameraTime = 5f;

    /// <summary>
    /// Countdown for the pending request; it only runs while a request differs from the active
    /// status.
    /// </summary>
    float m_Timer = 0f;
    /// <summary>
    /// Seconds since SetCamera last switched camera.
    /// </summary>
    float m_ActiveCameraTimer = 0f;

    Dictionary <string, Camera> m_NamedCameraMap;

    /// <summary>
    /// A camera choice: the state plus the sequence and character indices it refers to, with -1
    /// meaning no index.
    /// </summary>
    class CameraStatus {
        public InternalState m_State;
        public int m_SequenceIndex = -1;
        public int m_CharacterIndex = -1;
    };

    /// <summary>
    /// m_ActiveStatus describes the camera on screen; m_RequestedStatus the pending one, where
    /// Invalid means nothing is pending.
    /// </summary>
    CameraStatus m_ActiveStatus = new CameraStatus();
    CameraStatus m_RequestedStatus = new CameraStatus();
    Camera m_ActiveCamera;

    enum InternalState {
        Invalid = 0,
        Wide = 1,
        Player = 2,
        Character = 3,
        IntroSequence = 4,
        Named = 5
    };

    void Awake() {
        // Level cameras start disabled so that only cameras later passed to SetCamera are enabled.
        DisableAllCameras();

        m_NamedCameraMap = new Dictionary<string, Camera>();
        foreach (var camera in m_NamedCameraList) {
            m_NamedCameraMap.Add(camera.name, camera);
        }
    }

    void Start() {
        // Refresh re-applies only Wide or Player states, so with the status Invalid this call
        // switches no camera.
        SetActiveStatus(InternalState.Invalid);
        Refresh();
    }

    void Update() {
        float dt = Time.deltaTime;
        m_ActiveCameraTimer += dt;

        if (m_RequestedStatus.m_State != InternalState.Invalid) {
            // A request equal to what is already active is dropped without a switch.
            if (m_RequestedStatus.m_State == m_ActiveStatus.m_State && m_RequestedStatus.m_SequenceIndex == m_ActiveStatus.m_SequenceIndex && m_RequestedStatus.m_CharacterIndex == m_ActiveStatus.m_CharacterIndex) {
                m_RequestedStatus.m_State = InternalState.Invalid;
            } else {
                m_Timer -= dt;
                // Both limits must pass: with a 1.5s delay and 1.5s hold, a request made 1.0s
                // after a switch is applied at 2.5s, when the countdown ends.
                if (m_ActiveCameraTimer > m_MinHoldTime && m_Timer <= 0f) {
                    ApplyRequest();
                }
            }
        } else if (m_ActiveStatus.m_State == InternalState.Player && m_ActiveCameraTimer > m_MaxPlayerCameraTime) {
            SetDefaultCamera();
        }
    }

    public bool IsWideCameraActive() {
        return (m_ActiveStatus.m_State == InternalState.Wide);
    }

    public void SetWideCamera() {
        if (IsOverrideActive()) {
            return;
        }

        // Repeating the same request does not restart the delay, so calling this every frame
        // cannot postpone the switch.
        if (m_RequestedStatus.m_State != InternalState.Wide) {
            m_RequestedStatus.m_State = InternalState.Wide;
            ResetTimer();
        }
    }

    public void SetPlayerCamera(RobotSpawn _spawn, bool _commentary) {
        if (IsOverrideActive()) {
            return;
        }

        int seqIndex = _spawn.GetSequenceIndex();
        int charIndex = _spawn.GetCharacterIndex();

        // A different spawn, even in the same state, counts as a new request and restarts the
        // delay.
        if (m_RequestedStatus.m_State != InternalState.Player || m_RequestedStatus.m_SequenceIndex != seqIndex  || m_RequestedStatus.m_CharacterIndex != charIndex) {
            m_RequestedStatus.m_State = InternalState.Player;
            m_RequestedStatus.m_SequenceIndex = seqIndex;
            m_RequestedStatus.m_CharacterIndex = charIndex;
            ResetTimer();
        }
    }

    public void SetCharacterCamera(RobotSpawn _spawn, bool _commentary) {
        if (IsOverrideActive()) {
            return;
        }

        int seqIndex = _spawn.GetSequenceIndex();
        int charIndex = _spawn.GetCharacterIndex();

        if (m_RequestedStatus.m_State != InternalState.Character || m_RequestedStatus.m_SequenceIndex != seqIndex || m_RequestedStatus.m_CharacterIndex != charIndex) {
            m_RequestedStatus.m_State = InternalState.Character;
            m_RequestedStatus.m_SequenceIndex = seqIndex;
            m_RequestedStatus.m_CharacterIndex = charIndex;
            ResetTimer();
        }
    }

    /// <summary>
    /// The intro override takes effect at once, skipping the delay and hold time, and discards any
    /// pending request.
    /// </summary>
    public void SetIntroSequenceCamera(Camera _camera) {
        SetActiveStatus(InternalState.IntroSequence);
        m_RequestedStatus.m_State = InternalState.Invalid;
        SetCamera(_camera);
    }

    public void ClearIntroSequenceCamera() {
        // SetDefaultCamera can queue a request here because the status is already Invalid, so
        // IsOverrideActive is false; ApplyRequest then switches at once instead of waiting for
        // Update.
        if (m_ActiveStatus.m_State == InternalState.IntroSequence) {
            SetActiveStatus(InternalState.Invalid);
            SetDefaultCamera();
            ApplyRequest();
        }
    }

    public void SetNamedCamera(string _name) {
        Camera camera;
        // Unknown names are ignored and leave the current camera in place.
        if (m_NamedCameraMap.TryGetValue(_name, out camera)) {
            SetActiveStatus(InternalState.Named);
            m_RequestedStatus.m_State = InternalState.Invalid;
            SetCamera(camera);
        }
    }

    public void ClearNamedCamera() {
        if (m_ActiveStatus.m_State == InternalState.Named) {
            SetActiveStatus(InternalState.Invalid);
            SetDefaultCamera();
            ApplyRequest();
        }
    }

    public string GetActiveNamedCamera() {
        // Returns null unless the named override is active.
        if (m_ActiveCamera != null && m_ActiveStatus.m_State == InternalState.Named) {
            return m_ActiveCamera.name;
        }
        return null;
    }

    public Camera GetActiveCamera() {
        return m_ActiveCamera;
    }

    void ResetTimer() {
        m_Timer = m_Delay;
    }

    public void ApplyRequest() {
        // Player and Character look up the level config by the request's own sequence index; a
        // negative character index selects the commentary camera instead. Any other state sets no
        // camera, yet the active status is still overwritten below.
        switch (m_RequestedStatus.m_State) {
        case InternalState.Wide:
            LevelCameraList cameraList = GetCameraList();
            Camera wideCamera = cameraList.GetWideCamera();
            SetCamera(wideCamera);
            break;

        case InternalState.Player: {
            MacroManager mm = LevelUtil.GetMacroManager();
            MacroManager.LevelConfig[] configs = mm.GetLevelConfigList();
            MacroManager.LevelConfig config = configs[m_RequestedStatus.m_SequenceIndex];
            LevelCameraList levelCameraList = config.m_CameraList;
            Camera camera;
            if (m_RequestedStatus.m_CharacterIndex >= 0) {
                camera = levelCameraList.GetPlayerCamera(m_RequestedStatus.m_CharacterIndex);
            } else {
                camera = levelCameraList.GetCommentaryPlayerCamera();
            }
            SetCamera(camera);
            break;
        }
        case InternalState.Character: {
            MacroManager mm = LevelUtil.GetMacroManager();
            MacroManager.LevelConfig[] configs = mm.GetLevelConfigList();
            MacroManager.LevelConfig config = configs[m_RequestedStatus.m_SequenceIndex];
            LevelCameraList levelCameraList = config.m_CameraList;
            Camera camera;
            if (m_RequestedStatus.m_CharacterIndex >= 0) {
                camera = levelCameraList.GetCharacterCamera(m_RequestedStatus.m_CharacterIndex);
            } else {
                camera = levelCameraList.GetCommentaryCamera();
            }
            SetCamera(camera);
            break;
        }
        }
        // Copies the request into the active status and then clears it, so Update sees nothing
        // pending.
        SetActiveStatus(m_RequestedStatus.m_State, m_RequestedStatus.m_SequenceIndex, m_RequestedStatus.m_CharacterIndex);
        m_RequestedStatus.m_State = InternalState.Invalid;
    }

    public void SnapToWide() {
        // Bypasses the override check, the delay and the hold time.
        m_RequestedStatus.m_State = InternalState.Wide;
        ApplyRequest();
    }

    public void Refresh() {
        if (m_ActiveStatus.m_State == InternalState.Wide || m_ActiveStatus.m_State == InternalState.Player) {
            // Only the state is copied; a Player camera uses whatever indices remain in
            // m_RequestedStatus.
            m_RequestedStatus.m_State = m_ActiveStatus.m_State;
            ApplyRequest();
        }
    }

    bool IsOverrideActive() {
        return (m_ActiveStatus.m_State == InternalState.IntroSequence || m_ActiveStatus.m_State == InternalState.Named);
    }

    void SetDefaultCamera() {
        // A robot active in dialog gets its character camera, otherwise the wide shot; both go
        // through the request path, so they wait for Update unless ApplyRequest follows.
        DialogState dialogState = LevelUtil.GetDialogState();
        Robot robot = dialogState.GetActiveRobot();
        if (robot != null) {
            SetCharacterCamera(robot.GetRobotSpawn(), robot.IsCommentary());
        } else {
            SetWideCamera();
        }
    }

    LevelCameraList GetCameraList() {
        // The wide camera comes from the macro manager's current sequence index, not from the
        // request.
        MacroManager mm = LevelUtil.GetMacroManager();
        MacroManager.LevelConfig[] configs = mm.GetLevelConfigList();
        int seqIndex = mm.GetSequenceIndex();
        var config = configs[seqIndex];
        return config.m_CameraList;
    }

    void DisableAllCameras() {
        MacroManager mm = LevelUtil.GetMacroManager();
        MacroManager.LevelConfig[] configs = mm.GetLevelConfigList();
        foreach (var config in configs) {
            LevelCameraList camList = config.m_CameraList;
            camList.DisableAllCameras();
        }
    }

    void SetCamera(Camera _camera) {
        // Turns off the previous camera's GameObject before enabling the new one; _camera must not
        // be null, and the hold timer restarts from zero.
        if (m_ActiveCamera != null) {
            m_ActiveCamera.gameObject.SetActive(false);
        }
        m_ActiveCamera = _camera;
        m_ActiveCamera.gameObject.SetActive(true);
        m_ActiveCameraTimer = 0f;
    }

    void SetActiveStatus(InternalState _state, int _seq_index = -1, int _char_index = -1) {
        m_ActiveStatus.m_State = _state;
        m_ActiveStatus.m_SequenceIndex = _seq_index;
        m_ActiveStatus.m_CharacterIndex = _char_index;

        RefreshRobotList();
    }

    void RefreshRobotList() {
        GameUI game_ui = GameUI.GetInstance();
        RobotListDisplay robot_list = game_ui.GetRobotListDisplay();
        robot_list.RefreshVisual();
    }
};
