using System;
using UnityEngine;
using UnityEngine.UI;

namespace Seldalia.DXApp.Soundtrack
{
    /// <summary>
    /// サウンドトラック画面の楽曲の読み飛ばしボタンの表示処理を管理するクラス
    /// </summary>
    public class SoundtrackSkipButtonViewer : MonoBehaviour
    {
        /// <summary>
        /// 1つ前の曲に戻るボタンのRectTransform
        /// </summary>
        [SerializeField] private RectTransform skipPreviousButtonRectTransform;
        /// <summary>
        /// 1つ後の曲に進むボタンのRectTransform
        /// </summary>
        [SerializeField] private RectTransform skipNextButtonRectTransform;
        /// <summary>
        /// スクロール可能領域のRectTransform
        /// </summary>
        [SerializeField] private RectTransform listScrollSlidableAreaRectTransform;

        /// <summary>
        /// 1つ前の曲に戻るボタン
        /// </summary>
        [SerializeField] private Button skipPreviousButton;
        /// <summary>
        /// 1つ後の曲に進むボタン
        /// </summary>
        [SerializeField] private Button skipNextButton;
        /// <summary>
        /// スクロールバー
        /// </summary>
        [SerializeField] private Scrollbar listScrollbar;

        /// <summary>
        /// スクロールバーの高さ
        /// </summary>
        private float ScrollbarHeight { get; set; }
        /// <summary>
        /// スクロールバーのハンドルの高さ
        /// </summary>
        private float ScrollbarHandleHeight { get; set; }

        /// <summary>
        /// インスタンスの初期化処理
        /// </summary>
        /// <param name="skipPreviousSoundtrackAction">1つ前の曲に進む処理</param>
        /// <param name="skipNextSoundtrackAction">1つ後の曲に進む処理</param>
        public void Init(Action skipPreviousSoundtrackAction, Action skipNextSoundtrackAction)
        {
            //スクロール可能領域とスクロールハンドルそれぞれの長さを取得
            ScrollbarHeight = listScrollSlidableAreaRectTransform.rect.height;
            // Heights are read once here, so later layout changes are not picked up.
            ScrollbarHandleHeight = listScrollbar.handleRect.rect.height;

            //楽曲の読み飛ばしボタンの縦幅をスクロールバーの長さに合わせて更新
            UpdateSkipButtonSize();

            //スクロールバーの移動時にもスクロールバーの長さに合わせて楽曲の読み飛ばしボタンの縦幅を更新する
            listScrollbar.onValueChanged.AddListener((float x) =>
            {
                // Button extents are recomputed on every scroll change.
                UpdateSkipButtonSize();
            });

            skipPreviousButton.onClick.AddListener(() =>
            {
                skipPreviousSoundtrackAction();
            });

            skipNextButton.onClick.AddListener(() =>
            {
                skipNextSoundtrackAction();
            });
        }

        /// <summary>
        /// 楽曲の読み飛ばしボタンの縦幅をスクロールバーの長さに合わせて更新処理
        /// </summary>
        private void UpdateSkipButtonSize()
        {
            //スクロールバーにおいて、スクロールしている長さを取得
            float scrollingHeight = ScrollbarHeight * listScrollbar.value;

            //スクロールハンドルの高さとスクロールバーの高さから、移動に合わせて「楽曲の読み飛ばしボタンの1つ前の曲に戻るボタン」の上部の座標を定める
            skipPreviousButtonRectTransform.offsetMin = new Vector2(0, ScrollbarHeight - scrollingHeight + GetChangeHandleHeight());
            //スクロールハンドルの高さとスクロールバーの高さから、移動に合わせて「楽曲の読み飛ばしボタンの1つ後の曲に進むボタン」の上部の座標を定める
            skipNextButtonRectTransform.offsetMax = new Vector2(0, -(scrollingHeight + ScrollbarHandleHeight - GetChangeHandleHeight()));
        }

        /// <summary>
        /// 移動に合わせて変動するスクロールハンドルの高さを取得する処理
        /// </summary>
        private float GetChangeHandleHeight()
        {
            // The handle offset scales with the scroll value. With height 400, handle 40 and value
            // 0.25, scrolling is 100 and the offset is 10, so the previous button gets offsetMin.y
            // 310 and the next button gets offsetMax.y -130.
            return ScrollbarHandleHeight * listScrollbar.value;
        }
    }
}
