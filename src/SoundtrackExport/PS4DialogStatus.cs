namespace Seldalia.DXApp.SoundtrackExport
{
    /// <summary>
    ///警告ダイアログステータス
    /// </summary>
    public enum PS4DialogStatus
    {
        /// <summary>
        /// 不明な状態
        /// </summary>
        None = -2,
        /// <summary>
        /// 表示エラー
        /// </summary>
        Error = -1,
        /// <summary>
        /// OKボタンを押してダイアログを閉じた
        /// </summary>
        FinishSubmit = 0,
        /// <summary>
        /// Cancelボタンを押してダイアログを閉じた
        /// </summary>
        FinishCancel = 1,
        /// <summary>
        /// 表示中
        /// </summary>
        Showing = 2,

    }
}
