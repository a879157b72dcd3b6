namespace Seldalia.DXApp.RuntimeData
{
    /// <summary>
    /// サウンド周りのランタイムデータのモデルクラス
    /// </summary>
    public class SoundRuntimeModel
    {
        /// <summary>
        /// 最後に再生したサウンドのインデックス
        /// </summary>
        public int CurrentPlayedSoundtrackIndex { get; set; } = -1;
        /// <summary>
        /// 最後に選択をしたサウンドのインデックス
        /// </summary>
        public int CurrentSelectedSoundtrackIndex { get; set; }
        /// <summary>
        /// サウンドボリューム
        /// </summary>
        public int SoundVolume { get; set; } = 50;
        /// <summary>
        /// サウンドのミュート状態
        /// </summary>
        public bool IsMute { get; set; } = false;
        /// <summary>
        /// アプリ起動時からの再生時間
        /// </summary>
        public float RunningTime { get; set; } = 0;
        /// <summary>
        /// 最後に再生したサウンドの再生時間
        /// </summary>
        public float CurrentPlayedSoundtrackPlayTime { get; set; }
    }
}
