using System;
using UnityEngine;
using UnityEngine.UI;

namespace Seldalia.DXApp.Soundtrack
{
    /// <summary>
    /// サウンドトラック再生曲の再生時間の表示処理を管理するクラス
    /// </summary>
    public class SoundtrackPlayingTimeViewer : MonoBehaviour
    {
        /// <summary>
        /// 再生時間の表示に係る処理を管理するクラス
        /// </summary>
        [SerializeField] private SoundtrackTimeViewer playingSoundtrackTimeViewer;
        /// <summary>
        /// サウンドトラック曲の終了表示の表示に係る処理を管理するクラス
        /// </summary>
        [SerializeField] private SoundtrackTimeViewer finishedSoundtrackTimeViewer;
        /// <summary>
        /// サウンドトラック曲の再生時間表示スライド
        /// </summary>
        [SerializeField] private Slider playingTimeSlider;
        /// <summary>
        /// サウンドトラック曲の再生時間表示のハンドル
        /// </summary>
        [SerializeField] private Image playingTimeHandle;
        /// <summary>
        /// 再生曲の再生時間
        /// </summary>
        private float PlayTime { get; set; }

        /// <summary>
        /// サウンドトラック再生曲の再生時間の初期化処理
        /// </summary>
        /// <param name="playTime">サウンドトラック曲の終了時間</param>
        public void InitPlayTime(float playTime)
        {
            PlayTime = playTime;
            // The total is rounded up to whole seconds while elapsed time is truncated. For
            // example, 125.2 s shows as 02:06.
            finishedSoundtrackTimeViewer.UpdatePlayTime(Mathf.CeilToInt(playTime));
        }

        /// <summary>
        /// サウンドトラック再生曲の再生時間の更新処理
        /// </summary>
        /// <param name="playingTime">サウンドトラック曲の経過時間</param>
        public void UpdatePlayTime(float playingTime)
        {
            playingSoundtrackTimeViewer.UpdatePlayTime(playingTime);
            // The slider runs from 0 to 1 as elapsed over PlayTime. With PlayTime 0, float
            // division gives NaN or infinity rather than throwing.
            playingTimeSlider.SetValueWithoutNotify(playingTime / PlayTime);
        }

        /// <summary>
        /// 再生時間の変更時に表示更新を行うスライドの設定処理
        /// </summary>
        /// <param name="changedValueAction">再生時間の変更時に呼ばれるアクション</param>
        public void SetChangedValue(Action<float> changedValueAction)
        {
            playingTimeSlider.onValueChanged.AddListener((float value) =>
            {
                changedValueAction(value);
            });
        }

        /// <summary>
        /// 再生時間の表示スライドのアクティブ状態を制御する処理
        /// </summary>
        /// <param name="isActive">activeFlag</param>
        public void SetActivePlayTimeSlide(bool isActive)
        {
            // The handle is hidden as well as made non-interactable.
            playingTimeSlider.interactable = isActive;
            playingTimeHandle.enabled = isActive;
        }
    }
}
