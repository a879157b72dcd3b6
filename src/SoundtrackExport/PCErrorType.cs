namespace Seldalia.DXApp.SoundtrackExport
{
    /// <summary>
    /// PCエラーの種類
    /// </summary>
    public enum PCErrorType
    {
        /// <summary>
        /// エラーなし
        /// </summary>
        None = 0,
        /// <summary>
        /// 失敗
        /// </summary>
        Failed = -1,
        /// <summary>
        /// 容量不足
        /// </summary>
        NotCapacity = -2,
    }
}
