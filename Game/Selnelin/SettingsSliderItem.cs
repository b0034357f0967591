namespace Selnelin {
    /// <summary>
    /// The player's slider settings, 0 to 1, as kept in the macro save.
    /// </summary>
    public static class SettingsSliderItem {
        public enum SliderSetting {
            ScrollSpeed,
            ReadingSpeed
        }

        public static float GetValue(SliderSetting _setting) {
            MacroSave macro_save = SaveGameManager.GetInstance().GetMacroSave();
            return _setting == SliderSetting.ScrollSpeed ? macro_save.m_ScrollSpeed : macro_save.m_ReadingSpeed;
        }
    }
}
