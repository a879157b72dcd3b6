/*
 * Drives the playback panel of the soundtrack screen. It swaps the play/stop icon and the title
 * sprite, passes time and volume values and their change callbacks to the time and volume
 * sub-viewers, and wires the play and export buttons to actions supplied by the caller. It holds
 * no playback logic itself: PlayTime is the only state it keeps. Whether the title image and time
 * slider show depends on the played flag in the shared runtime data singleton.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Seldalia.AppCommon.AutoVisibility;
using Seldalia.DXApp.RuntimeData;
using Seldalia.AppCommon.System;

namespace Seldalia.DXApp.Soundtrack
{
    /// <summary>
    /// サウンドトラックの再生情報ビューの操作を担うクラス
    /// </summary>
    public class SoundtrackPlayInfoViewer : MonoBehaviour
    {
        [SerializeField]
        private Image soundPlayStateImage = default;
        [SerializeField]
        private Image soundPlayNameImage = default;
        [SerializeField]
        private Button soundPlayStateButton = default;
        [SerializeField]
        private Sprite soundPlaySprite = default;
        [SerializeField]
        private Sprite soundStopSprite = default;
        [SerializeField]
        private Button soundtrackExportButton = default;
        [SerializeField]
        private SoundtrackPlayingTimeViewer targetSoundtrackPlayingTimeViewer = default;
        [SerializeField]
        private SoundtrackPlayVolumeViewer targetSoundtrackPlayVolumeViewer = default;
        [SerializeField]
        private UIAutoVisibility soundInfoVisibility = default;

        /// <summary>
        /// 曲の長さ
        /// </summary>
        public float PlayTime { get; private set; } = default;

        /// <summary>
        /// 初期化時に行う処理の記述
        /// </summary>
        private void Start()
        {
            // ビューを表示・非表示の時、レイキャストの影響を受けるようにする
            soundInfoVisibility.IsBlocksRaycastsAutomatically = true;
        }

        /// <summary>
        /// ビューを表示する
        /// </summary>
        public void Show()
        {
            soundInfoVisibility.ShowHideAutomatically();
        }

        /// <summary>
        /// ビューを非表示する
        /// </summary>
        public void Hide()
        {
            soundInfoVisibility.Hide();
        }

        /// <summary>
        /// 再生時間を設定する
        /// </summary>
        /// <param name="playTime">曲の長さ[秒]</param>
        public void SetPlayTime(float playTime)
        {
            // Kept so callers can read the length back, and handed to the time viewer's
            // InitPlayTime.
            PlayTime = playTime;
            targetSoundtrackPlayingTimeViewer.InitPlayTime(PlayTime);
        }

        /// <summary>
        /// サウンドタイトルの画像を設定する
        /// </summary>
        /// <param name="soundTitleSprite">サウンドタイトルの画像</param>
        public void SetSoundTitleSprite(Sprite soundTitleSprite)
        {
            soundPlayNameImage.sprite = soundTitleSprite;
        }

        /// <summary>
        /// 再生時間のスライドバーを、ユーザが変更したときのアクションを設定する
        /// </summary>
        public void SetPlayingTimeChangedValue(Action<float> changedValueAction)
        {
            // Forwarded unchanged to the time viewer, which owns the slider.
            targetSoundtrackPlayingTimeViewer.SetChangedValue(changedValueAction);
        }

        /// <summary>
        /// 再生ボリュームのスライドバーが変更された時のアクションを設定する
        /// </summary>
        public void SetSoundVolumeChangedValue(Action<float> changedValueAction)
        {
            // Forwarded unchanged to the volume viewer, which owns the volume slider.
            targetSoundtrackPlayVolumeViewer.SetChangedValue(changedValueAction);
        }

        /// <summary>
        /// 音の再生状態の画像を更新する
        /// </summary>
        /// <param name="isPlaying">音が再生中： true</param>
        public void UpdateSoundPlayStateImage(bool isPlaying)
        {
            // The button shows what a press would do: a stop icon while playing, a play icon
            // otherwise.
            soundPlayStateImage.sprite = isPlaying ? soundStopSprite : soundPlaySprite;
        }

        /// <summary>
        /// 現在再生中の時間を更新する
        /// </summary>
        /// <param name="playingTime">再生した時間[秒]</param>
        public void UpdateSoundPlayingTime(float playingTime)
        {
            targetSoundtrackPlayingTimeViewer.UpdatePlayTime(playingTime);
        }

        /// <summary>
        /// 再生ボリュームを更新する
        /// </summary>
        /// <param name="volume">再生ボリューム</param>
        public void UpdateSoundVolume(float volume)
        {
            targetSoundtrackPlayVolumeViewer.UpdateView(volume);
        }

        /// <summary>
        /// 音の再生状態の変更にかかるアクションを設定する
        /// </summary>
        /// <param name="changeSoundPlayAction">アクション</param>
        public void SetChangeSoundPlayAction(Action changeSoundPlayAction)
        {
            // 押した時
            soundPlayStateButton.onClick.AddListener(() => changeSoundPlayAction());
        }

        /// <summary>
        /// ミュート状態を切り替えた時に実行するアクションを設定する
        /// </summary>
        /// <param name="muteAction">ミュートの時に実行するアクション</param>
        public void SetMuteAction(Action muteAction)
        {
            // The mute toggle lives in the volume viewer, so the action is registered there.
            targetSoundtrackPlayVolumeViewer.SetMuteAction(muteAction);
        }

        /// <summary>
        /// サウンドトラック出力にかかるアクションを設定する
        /// </summary>
        /// <param name="exportAction">サウンドトラック出力にかかるアクション</param>
        public void SetExportSoundtrackAction(Action exportAction)
        {
            // 押した時
            soundtrackExportButton.onClick.AddListener(() => exportAction());
        }

        /// <summary>
        /// サウンドトラックの曲を再生したかに応じて、UIを更新する
        /// </summary>
        public void UpdatePlayedSoundtrack()
        {
            // Before anything has been played, the title image and the time slider are hidden;
            // both appear once the runtime data's played flag is set.
            soundPlayNameImage.enabled = Singleton<DXAppRuntimeDataManager>.Instance.HasPlayedSoundtrack;
            targetSoundtrackPlayingTimeViewer.SetActivePlayTimeSlide(Singleton<DXAppRuntimeDataManager>.Instance.HasPlayedSoundtrack);
        }
    }
}
