/*
 * One row of the soundtrack list. It keeps the sound index it shows, switches the green selected
 * name on and off above the normal name, shows a playing marker and places itself within its
 * parent. The owner supplies the click and hover callbacks. When the pointer enters the row, it
 * passes the row's SoundIndex to the select callback.
 */
namespace Seldalia.DXApp.Soundtrack
{
    using global::System;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    /// <summary>
    /// サウンドトラックリストセルViewer
    /// </summary>
    public class SoundtrackListCellViewer : MonoBehaviour, IPointerEnterHandler
    {
        [SerializeField] private RectTransform targetRectTransform;
        [SerializeField] private Image soundPlayImage;          // 再生中の番号にスプライトを表示する画像
        [SerializeField] private Image selectedSoundNameImage;  // 選択されたセルの緑色サウンド名画像
        [SerializeField] private Image notSelectedSoundNameImage;
        [SerializeField] private Button uiButton;

        public RectTransform TargetPlayImageRectTransform => this.soundPlayImage.rectTransform;

        private Action<int> SelectAction { get; set; } // 選んだ時に処理を変える(アクションリスト)

        public int SoundIndex { get; private set; }

        /// <summary>
        /// Row height taken from the RectTransform's rect, in local units.
        /// </summary>
        public float Height => this.targetRectTransform.rect.height;


        // 緑色のサウンド名画像変更
        public void SetActiveSoundNameImage(bool isActive)
        {
            // Only the selected name image is toggled; the not-selected image is never enabled or
            // disabled here.
            this.selectedSoundNameImage.enabled = isActive;
        }

        public void SetSoundInfo(int soundIndex, Sprite selectedSoundNameSprite, Sprite notSelectedSoundNameSprite)
        {
            // Both markers are cleared first, so a cell reused for another index does not keep the
            // old row's state.
            this.SetActiveSoundPlayImage(false);
            this.SetActiveSoundNameImage(false);

            this.SoundIndex = soundIndex;
            this.selectedSoundNameImage.sprite = selectedSoundNameSprite;
            this.notSelectedSoundNameImage.sprite = notSelectedSoundNameSprite;
        }

        // 位置セット
        public void SetPosition(Vector2 position)
        {
            this.targetRectTransform.localPosition = position;
        }

        // 再生中の番号にスプライトを表示する画像
        public void SetActiveSoundPlayImage(bool isActive)
        {
            this.soundPlayImage.enabled = isActive;
        }

        public void SetClickEvent(Action clickAction)
        {
            // Listeners build up: each call adds one more and none are removed. A missing button
            // is skipped.
            this.uiButton?.onClick.AddListener(() => { clickAction?.Invoke(); });
        }

        public void SetSelectEvent(Action<int> selectAction)
        {
            // Replaces any earlier callback, unlike SetClickEvent, which adds.
            this.SelectAction = selectAction;
        }

        // マウスカーソルが当たったときの処理
        public void OnPointerEnter(PointerEventData pointerEventData)
        {
            this.SelectAction?.Invoke(this.SoundIndex);
        }
    }
}
