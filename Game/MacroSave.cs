using System;
using UnityEngine;

//! class MacroSave
[Serializable]
public class MacroSave
//! \cond
{
    // The version of save games supported by the current code-base.
    // There is no support for backtracking.
    [SerializeField]
	public int m_VersionNumber;

    // Whether or not the game loop has ever been completed.
    [SerializeField]
	public bool m_EverCompleted;

    // The furthest (higher index) sequence reached.
    [SerializeField]
	public int m_MaxSequenceIndex;

    // The user's volume setting for sound effects.
    [SerializeField]
	public float m_SoundEffectVolume;

    // The user's volume setting for music.
    [SerializeField]
	public float m_MusicVolume;

    // The user's setting for scroll speed.
    [SerializeField]
	public float m_ScrollSpeed;

    // The user's setting for reading speed.
    [SerializeField]
	public float m_ReadingSpeed;

    // The user's settings for various graphics options.
    [SerializeField]
	public bool m_DepthOfField;
    [SerializeField]
	public bool m_AmbientOcclusion;
    [SerializeField]
	public bool m_CameraPan;

    // Create a default version of a macro save usually used for the first playthrough.
    public static MacroSave CreateNew()
    {
	    // The version number is left at 0 here.
	    return new MacroSave()
		       {
			       m_EverCompleted = false,
			       m_MaxSequenceIndex = 0,
			       m_SoundEffectVolume = 1.0f,
			       m_MusicVolume = 1.0f,
			       m_ScrollSpeed = 0.5f,
			       m_ReadingSpeed = 0.5f,
			       m_DepthOfField = true,
			       m_AmbientOcclusion = true,
			       m_CameraPan = true
		       };
    }
}
//! \endcond
