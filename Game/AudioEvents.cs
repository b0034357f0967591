using System;

using UnityEngine;

/// <summary>
/// Plays the clip set for each game event. Robot events use the clip set for the event and the
/// spawn's audio key; an event with no clip set stays silent.
/// </summary>
public class AudioEvents : MonoBehaviour {
    [Serializable]
    public class EventClip {
        public string m_Event;
        public string m_AudioKey = string.Empty;
        public AudioClip m_Clip;
    }

    private static AudioEvents s_Instance;

    [SerializeField]
    private AudioSource m_AudioSource;
    [SerializeField]
    private EventClip[] m_EventClipList;

    /// <summary>
    /// The loaded scene's instance; after a scene change the destroyed one compares equal to null
    /// and the new one is found.
    /// </summary>
    public static AudioEvents GetInstance() {
        if (s_Instance == null) {
            s_Instance = FindObjectOfType<AudioEvents>();
        }
        return s_Instance;
    }

    public void ButtonHoverOver() {
        Play(nameof(ButtonHoverOver));
    }

    public void ButtonHoverOut() {
        Play(nameof(ButtonHoverOut));
    }

    public void DialogOptionsAdded() {
        Play(nameof(DialogOptionsAdded));
    }

    public void DialogOptionClicked() {
        Play(nameof(DialogOptionClicked));
    }

    public void DialogFocusPointClicked() {
        Play(nameof(DialogFocusPointClicked));
    }

    public void DialogPlayerTextShown() {
        Play(nameof(DialogPlayerTextShown));
    }

    public void DialogNPCTextShown() {
        Play(nameof(DialogNPCTextShown));
    }

    public void RobotSpawned(Robot _robot, RobotSpawn _spawn) {
        Play(nameof(RobotSpawned), _spawn.GetAudioKey());
    }

    public void RobotDialogStart(Robot _robot, RobotSpawn _spawn) {
        Play(nameof(RobotDialogStart), _spawn.GetAudioKey());
    }

    public void RobotDialogEnd(Robot _robot, RobotSpawn _spawn) {
        Play(nameof(RobotDialogEnd), _spawn.GetAudioKey());
    }

    private void Play(string _event_name, string _audio_key = "") {
        foreach (EventClip event_clip in m_EventClipList) {
            if (event_clip.m_Event == _event_name && event_clip.m_AudioKey == _audio_key) {
                m_AudioSource.PlayOneShot(event_clip.m_Clip);
                return;
            }
        }
    }
}
