/*
 * Drives the PC mouse overlay: a back-to-top button, previous and next page arrows whose handlers
 * are swapped in at runtime, and a fade that shows or hides the whole group. PaginationController
 * sets the actions and calls ShowMouseUI when running on PC. The buttons are wired once and call
 * whatever action is stored at click time, so the setters can be called in any order and each call
 * replaces the previous action.
 */
using System;
using Seldalia.AppCommon.Fade;
using Seldalia.AppCommon.System;
using UnityEngine;
using UnityEngine.UI;

namespace Seldalia.AppCommon.MouseUI
{
    /// <summary>
    /// PC 用のマウス操作 UI (トップへ戻る・ページ送り) を管理するクラス
    /// </summary>
    public class MouseUIManager : SingletonMonoBehaviour<MouseUIManager>
    {
        [SerializeField]
        private Canvas managerCanvas;
        [SerializeField]
        private CanvasGroup mouseUICanvasGroup;
        [SerializeField]
        private Button backToTopSceneButton;
        [SerializeField]
        private Button previousPageButton;
        [SerializeField]
        private Button nextPageButton;

        /// <summary>
        /// Seconds for a full 0-to-1 fade. It stays 0 until SetFadeTime is called, and with 0 each
        /// show or hide reaches its target in one frame.
        /// </summary>
        private float FadeTime { get; set; }
        private Action BackToTopSceneAction { get; set; }
        private Action PreviousPageAction { get; set; }
        private Action NextPageAction { get; set; }
        /// <summary>
        /// Handle of the running fade, kept so that a new show or hide can stop it; without this,
        /// two fades would pull alpha toward opposite targets.
        /// </summary>
        private Coroutine FadeCoroutine { get; set; }

        /// <summary>
        /// Listeners read the action properties only when clicked, so actions set before or after
        /// Start both apply, and a null action makes a click do nothing.
        /// </summary>
        private void Start()
        {
            // ボタンは最後に設定したアクションを実行する
            backToTopSceneButton.onClick.AddListener(() => BackToTopSceneAction?.Invoke());
            previousPageButton.onClick.AddListener(() => PreviousPageAction?.Invoke());
            nextPageButton.onClick.AddListener(() => NextPageAction?.Invoke());
        }

        /// <summary>
        /// マネージャーの Canvas に現在のメインカメラを設定する
        /// </summary>
        public void UpdateManagerUICanvas()
        {
            // Reads Camera.main at call time, so call it once the current scene's main camera
            // exists.
            managerCanvas.worldCamera = Camera.main;
        }

        /// <summary>
        /// ページ送りの矢印を表示・非表示にする
        /// </summary>
        public void SetActivePaginationMouseUI(bool isActive)
        {
            // Only the two arrows are toggled; the back-to-top button has its own switch.
            previousPageButton.gameObject.SetActive(isActive);
            nextPageButton.gameObject.SetActive(isActive);
        }

        /// <summary>
        /// ページ送りの矢印のアクションを設定する
        /// </summary>
        public void SetPaginationAction(Action previousPageAction, Action nextPageAction)
        {
            PreviousPageAction = previousPageAction;
            NextPageAction = nextPageAction;
        }

        /// <summary>
        /// 表示・非表示のフェード時間を設定する
        /// </summary>
        public void SetFadeTime(float fadeTime)
        {
            FadeTime = fadeTime;
        }

        /// <summary>
        /// トップへ戻るボタンのアクションを設定する
        /// </summary>
        public void SetBackToTopSceneAction(Action backToTopSceneAction)
        {
            BackToTopSceneAction = backToTopSceneAction;
        }

        /// <summary>
        /// トップへ戻るボタンを表示・非表示にする
        /// </summary>
        public void SetActiveBackToTopSceneButton(bool isActive)
        {
            backToTopSceneButton.gameObject.SetActive(isActive);
        }

        /// <summary>
        /// マウス UI をフェードインし、クリックを受け付ける
        /// </summary>
        public void ShowMouseUI()
        {
            StartFade(1.0f, true);
        }

        /// <summary>
        /// マウス UI をフェードアウトし、クリックを受け付けない
        /// </summary>
        public void HideMouseUI()
        {
            StartFade(0.0f, false);
        }

        private void StartFade(float targetAlpha, bool isShowing)
        {
            // Raycast blocking changes at once: hidden UI stops taking clicks immediately while
            // its alpha is still fading out, and shown UI takes clicks before it is fully opaque.
            mouseUICanvasGroup.blocksRaycasts = isShowing;
            if (FadeCoroutine != null)
            {
                // Stopping the previous fade lets the new one start from the current alpha; for
                // example, hiding halfway through a show fades down from about 0.5.
                StopCoroutine(FadeCoroutine);
            }
            FadeCoroutine = StartCoroutine(UIFadeController.FadeCanvasGroup(mouseUICanvasGroup, targetAlpha, FadeTime));
        }
    }
}
