using Seldalia.AppCommon.System;

namespace Seldalia.DXApp.RuntimeData
{
    /// <summary>
    /// 実行時間中のグローバル値（サウンド・ゲーム情報）を管理するインスタンスクラス
    /// </summary>
    public class DXAppRuntimeDataManager : Singleton<DXAppRuntimeDataManager>
    {
        /// <summary>
        /// サウンド関係のランタイムデータのモデルクラス
        /// </summary>
        private SoundRuntimeModel TargetSoundRuntimeModel { get; set; } = new SoundRuntimeModel();

        /// <summary>
        /// サウンドトラックを再生したかどうかを表す値
        /// </summary>
        public bool HasPlayedSoundtrack => TargetSoundRuntimeModel.CurrentPlayedSoundtrackIndex >= 0;

        /// <summary>
        /// 最後に再生したサウンドのインデックスを取得・設定をする値
        /// </summary>
        public int CurrentPlayedSoundtrackIndex
        {
            // -1 means nothing played. HasPlayedSoundtrack derives from it, so writing -1 clears
            // it.
            get { return TargetSoundRuntimeModel.CurrentPlayedSoundtrackIndex; }
            set { TargetSoundRuntimeModel.CurrentPlayedSoundtrackIndex = value; }
        }

        /// <summary>
        /// 最後に選択したサウンドのインデックスを取得・設定をする値
        /// </summary>
        public int CurrentSelectedSoundtrackIndex
        {
            get { return TargetSoundRuntimeModel.CurrentSelectedSoundtrackIndex; }
            set { TargetSoundRuntimeModel.CurrentSelectedSoundtrackIndex = value; }
        }

        /// <summary>
        /// サウンドボリュームを取得・設定をする値
        /// </summary>
        public int SoundVolume
        {
            // Defaults to 50, on the viewer's integer scale of 0 to 104.
            get { return TargetSoundRuntimeModel.SoundVolume; }
            set { TargetSoundRuntimeModel.SoundVolume = value; }
        }

        /// <summary>
        /// サウンドのミュート状態を取得・設定をする値
        /// </summary>
        public bool IsMute
        {
            get { return TargetSoundRuntimeModel.IsMute; }
            set { TargetSoundRuntimeModel.IsMute = value; }
        }

        /// <summary>
        /// アプリ起動時からの再生時間を取得・設定をする値
        /// </summary>
        public float RunningTime
        {
            get { return TargetSoundRuntimeModel.RunningTime; }
            set { TargetSoundRuntimeModel.RunningTime = value; }
        }

        /// <summary>
        /// 最後に再生したサウンドの再生時間を取得・設定をする値
        /// </summary>
        public float CurrentPlayedSoundtrackPlayTime
        {
            // Length in seconds of the last played clip, shown again when the screen reopens.
            get { return TargetSoundRuntimeModel.CurrentPlayedSoundtrackPlayTime; }
            set { TargetSoundRuntimeModel.CurrentPlayedSoundtrackPlayTime = value; }
        }

        /// <summary>
        /// ランタイムデータのインスタンスを初期化する処理
        /// </summary>
        public DXAppRuntimeDataManager()
        {
        }
    }
}
