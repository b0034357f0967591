/*
 * The first click ever opens the hint with id "info" and records the click; later clicks open the
 * current hint instead. Nothing opens when the hint lookup returns null, and then the click is not
 * recorded.
 */
using UnityEngine;

using Selnelin;

public class HintButton : MonoBehaviour {
    public void OnClick() {
        MacroManager macroManager = LevelUtil.GetMacroManager();
        HintState hintState = LevelUtil.GetHintState();
        if (hintState.CheckEverClicked()) {
            Hint hint = hintState.GetCurrentHint();
            if (hint != null) {
                macroManager.SetHintMenuActive(hint, true);
            }
        } else {
            Hint hint = hintState.GetHintById("info");
            if (hint != null) {
                macroManager.SetHintMenuActive(hint, true);
                hintState.SetClicked();
            }
        }
    }
}
