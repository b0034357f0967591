using UnityEngine;

/// <summary>
/// The main menu panel; DebugSaveSlots checks for it to know it runs in the menu.
/// </summary>
public class MainMenuDisplay : MonoBehaviour {
}
