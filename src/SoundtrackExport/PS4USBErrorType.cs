namespace Seldalia.DXApp.SoundtrackExport
{
    /// <summary>
    /// PS4USBエラーの種類
    /// </summary>
    public enum PS4USBErrorType
    {
        /// <summary>
        /// 正常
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
        /// <summary>
        /// ストレージが接続されていない
        /// </summary>
        NotFound = -11,
        /// <summary>
        /// 引数が正しくない
        /// </summary>
        Inval = -2131492862,
        /// <summary>
        /// リソースの枯渇により現在は使用できない
        /// </summary>
        Busy = -2131492861,
        /// <summary>
        /// ストレージデバイスが存在しない
        /// </summary>
        Nodev = -2131492857,
    }
}
