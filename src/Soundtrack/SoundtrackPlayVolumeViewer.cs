using System;
using UnityEngine;
using UnityEngine.UI;

namespace Seldalia.DXApp.Soundtrack
{
    /// <summary>
    /// サウンドトラック再生時の音量の表示に係る処理を管理するクラス
    /// </summary>
    public class SoundtrackPlayVolumeViewer : MonoBehaviour
    {
        /// <summary>
        /// ミュート切り替え時に表示されるイメージ
        /// </summary>
        [SerializeField] private Image volumeImage;
        /// <summary>
        /// ミュートOFF時のスプライト
        /// </summary>
        [SerializeField] private Sprite volumeSprite;
        /// <summary>
        /// ミュートON時のスプライト
        /// </summary>
        [SerializeField] private Sprite muteSprite;
        /// <summary>
        /// 音量設定のスライド
        /// </summary>
        [SerializeField] private Slider volumeSlider;
        /// <summary>
        /// ミュート切り替えのボタン
        /// </summary>
        [SerializeField] private Button muteButton;

        /// <summary>
        /// Imageの再生音量を更新する処理
        /// </summary>
        /// <param name="volume">再生音量</param>
        public void UpdateView(float volume)
        {
            // A volume of 0 shows the mute sprite, so muting and sliding to zero look the same.
            volumeImage.sprite = volume > 0 ? volumeSprite : muteSprite;
            // SetValueWithoutNotify keeps a display update from firing onValueChanged back into
            // the volume handler.
            volumeSlider.SetValueWithoutNotify(volume);
        }

        /// <summary>
        /// ムーブスライダーで表示を変更する処理
        /// </summary>
        /// <param name="changedValueAction">再生音量の変更時に呼ばれるアクション</param>
        public void SetChangedValue(Action<float> changedValueAction)
        {
            // Each call adds another listener, so this is called only once.
            volumeSlider.onValueChanged.AddListener((float value) =>
            {
                changedValueAction(value);
            });
        }

        /// <summary>
        /// ボタンを選択して再生音量のミュート設定を切り替える処理
        /// </summary>
        /// <param name="muteAction">ミュート設定を切り替えるアクション</param>
        public void SetMuteAction(Action muteAction)
        {
            muteButton.onClick.AddListener(() =>
            {
                muteAction();
            });
        }
    }
}
