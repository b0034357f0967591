/*
 * A click asks the macro manager to open the pause menu.
 */
using UnityEngine;

using Selnelin;

public class PauseMenuButton : MonoBehaviour {
	public void OnClick() {
		MacroManager macroManager = LevelUtil.GetMacroManager();
		macroManager.SetPauseMenuActive(true);
	}
}
