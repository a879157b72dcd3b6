namespace Seldalia.AppCommon.Localize
{
    /// <summary>
    /// ローカライズ言語
    /// </summary>
    public enum LocalizeLanguage
    {
        /// <summary>
        /// 原文（言語指定なし）
        /// </summary>
        None,
        /// <summary>
        /// 日本語
        /// </summary>
        Japanese,
        /// <summary>
        /// 英語
        /// </summary>
        English,
    }
}
