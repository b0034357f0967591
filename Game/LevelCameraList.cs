/*
 * Keeps one level's inspector-assigned cameras and hands them out by role; player and character
 * cameras come from two arrays indexed by the same character index.
 */
using UnityEngine;

/// <summary>
/// One level's cameras; player and character cameras are indexed by the spawn's character index.
/// </summary>
public class LevelCameraList : MonoBehaviour {
    [SerializeField]
    private Camera m_WideCamera;
    [SerializeField]
    private Camera[] m_PlayerCameraList;
    [SerializeField]
    private Camera[] m_CharacterCameraList;
    [SerializeField]
    private Camera m_CommentaryPlayerCamera;
    [SerializeField]
    private Camera m_CommentaryCamera;

    public Camera GetWideCamera() {
        return m_WideCamera;
    }

    public Camera GetPlayerCamera(int _character_index) {
        // An index outside the array throws, so both arrays need an entry for every character
        // index in use.
        return m_PlayerCameraList[_character_index];
    }

    public Camera GetCharacterCamera(int _character_index) {
        return m_CharacterCameraList[_character_index];
    }

    public Camera GetCommentaryPlayerCamera() {
        return m_CommentaryPlayerCamera;
    }

    public Camera GetCommentaryCamera() {
        return m_CommentaryCamera;
    }

    /// <summary>
    /// Deactivates each camera's whole GameObject rather than just the Camera component; nothing in
    /// this class turns a camera back on.
    /// </summary>
    public void DisableAllCameras() {
        m_WideCamera.gameObject.SetActive(false);
        m_CommentaryPlayerCamera.gameObject.SetActive(false);
        m_CommentaryCamera.gameObject.SetActive(false);
        foreach (Camera camera in m_PlayerCameraList) {
            camera.gameObject.SetActive(false);
        }
        foreach (Camera camera in m_CharacterCameraList) {
            camera.gameObject.SetActive(false);
        }
    }
}
