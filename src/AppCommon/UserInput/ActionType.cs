namespace Seldalia.AppCommon.UserInput
{
    /// <summary>
    /// 入力アクションのどの段階で実行するか
    /// </summary>
    public enum ActionType
    {
        /// <summary>
        /// 押した時 (started)
        /// </summary>
        Press,
        /// <summary>
        /// 入力が確定した時 (performed)
        /// </summary>
        Performed,
        /// <summary>
        /// 離した時 (canceled)
        /// </summary>
        Release,
    }
}
