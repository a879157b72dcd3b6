namespace Seldalia.DXApp.System
{
    /// <summary>
    /// DXAppプロジェクト定数クラス
    /// </summary>
    public static class DXAppConstant
    {
        /// <summary>
        /// シーンID
        /// </summary>
        public enum SceneId
        {
            /// <summary>
            /// なし
            /// </summary>
            None = -1,
            /// <summary>
            /// 初期化シーン
            /// </summary>
            InitScene = 0,
            /// <summary>
            /// トップシーン
            /// </summary>
            TopScene,
            /// <summary>
            /// アートワークシーン
            /// </summary>
            ArtWorkScene,
            /// <summary>
            /// サウンドトラックシーン
            /// </summary>
            SoundtrackScene,
            /// <summary>
            /// クレジットシーン
            /// </summary>
            CreditScene,
        }
        #region 再生時間S表示フォーマット

        /// <summary>
        /// Minutes and zero-padded seconds, e.g. 3 and 5 give "3:05".
        /// </summary>
        public const string TimeFormatMSS = "{0}:{1:D2}";

        #endregion 再生時間S表示フォーマット
    }
}
