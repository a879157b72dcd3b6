namespace Seldalia.AppCommon.UserInput
{
    /// <summary>
    /// キーガイドの表示位置
    /// </summary>
    public enum KeyGuideViewMode
    {
        /// <summary>
        /// 左上
        /// </summary>
        LeftUp,
    }
}
