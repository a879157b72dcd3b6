using Seldalia.AppCommon.System;

namespace Seldalia.AppCommon.RuntimeData
{
    /// <summary>
    /// 実行中に保持するページ情報を管理するクラス
    /// </summary>
    public class RuntimeDataManager : Singleton<RuntimeDataManager>
    {
        /// <summary>
        /// 現在選択しているページ
        /// </summary>
        public int CurrentSelectedPage { get; set; }

        /// <summary>
        /// アートワークシーンで最後に選択していたページ
        /// </summary>
        public int SelectedPageInArtWorkScene { get; set; }
    }
}
