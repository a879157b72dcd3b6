namespace Seldalia.AppCommon.RuntimeDevice
{
    /// <summary>
    /// 実行しているデバイスの種類
    /// </summary>
    public enum DeviceModelType
    {
        /// <summary>
        /// 不明
        /// </summary>
        None,
        /// <summary>
        /// エディタ
        /// </summary>
        Editor,
        /// <summary>
        /// PC（Windows / macOS / Linux）
        /// </summary>
        PC,
        /// <summary>
        /// PlayStation 4
        /// </summary>
        PS4,
        /// <summary>
        /// PlayStation 5
        /// </summary>
        PS5,
        /// <summary>
        /// Xbox
        /// </summary>
        Xbox,
        /// <summary>
        /// Nintendo Switch
        /// </summary>
        Switch,
    }
}
