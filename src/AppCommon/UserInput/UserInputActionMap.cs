namespace Seldalia.AppCommon.UserInput
{
    /// <summary>
    /// 入力アクションの種類 (名前が入力アクション名とバインディングになる)
    /// </summary>
    public enum UserInputActionMap
    {
        Click,
        DoubleClick,
        LongClick,
        Dpad,
        /// <summary>
        /// Dpad と同じバインディング (離した時に Release が届く)
        /// </summary>
        ReleaseDpad,
        SkipPrevious,
        SkipNext,
        RePlay,
        ChangeMute,
        SwitchSoundtrackVisibility,
        Scroll,
        ShowUserInputGuideList,
        CancelSelectContent,
        ExportContent,
        ShowSoundInfoButton,
    }
}
