/*
 * Fades a CanvasGroup in or out with UIFadeController coroutines, optionally hiding it again after
 * displayTime. Every request goes through StartVisibility, which stops the running coroutine
 * first, so only one fade sets the alpha at a time. IsShowing changes when a request is made, not
 * when its fade ends.
 */
using System.Collections;
using Seldalia.AppCommon.Fade;
using UnityEngine;

namespace Seldalia.AppCommon.AutoVisibility
{
    /// <summary>
    /// CanvasGroup をフェードで表示・非表示にするクラス (一定時間後に自動で非表示にもできる)
    /// </summary>
    public class UIAutoVisibility : MonoBehaviour
    {
        [SerializeField]
        private CanvasGroup targetCanvasGroup;
        [SerializeField]
        private float fadeInTime;
        [SerializeField]
        private float fadeOutTime;
        [SerializeField]
        private float displayTime;

        /// <summary>
        /// 表示中かどうか (フェード中も含め、表示を指示してから非表示を指示するまで)
        /// </summary>
        public bool IsShowing { get; private set; }

        /// <summary>
        /// true の時、blocksRaycasts を IsShowing に合わせる
        /// </summary>
        public bool IsBlocksRaycastsAutomatically { get; set; }

        private Coroutine VisibilityCoroutine { get; set; }

        private void Awake()
        {
            // Any alpha above zero at start counts as showing.
            IsShowing = targetCanvasGroup.alpha > 0.0f;
        }

        /// <summary>
        /// フェードイン時間を設定する
        /// </summary>
        public void SetFadeInTime(float fadeTime)
        {
            fadeInTime = fadeTime;
        }

        /// <summary>
        /// フェードアウト時間を設定する
        /// </summary>
        public void SetFadeOutTime(float fadeTime)
        {
            fadeOutTime = fadeTime;
        }

        /// <summary>
        /// フェードインして表示したままにする
        /// </summary>
        public void Show()
        {
            SetShowing(true);
            StartVisibility(UIFadeController.FadeCanvasGroup(targetCanvasGroup, 1.0f, fadeInTime));
        }

        /// <summary>
        /// フェードアウトして非表示にする
        /// </summary>
        public void Hide()
        {
            SetShowing(false);
            StartVisibility(UIFadeController.FadeCanvasGroup(targetCanvasGroup, 0.0f, fadeOutTime));
        }

        /// <summary>
        /// フェードインし、displayTime 後に非表示にする (呼ぶ度に時間をやり直す)
        /// </summary>
        public void ShowHideAutomatically()
        {
            SetShowing(true);
            StartVisibility(ShowHideCoroutine());
        }

        private IEnumerator ShowHideCoroutine()
        {
            // Each yielded IEnumerator runs to its end before the next step starts. Example: a 0.2
            // s fade-in, 3 s display and 0.2 s fade-out keep IsShowing true for about 3.2 s after
            // the call.
            yield return UIFadeController.FadeCanvasGroup(targetCanvasGroup, 1.0f, fadeInTime);
            yield return new WaitForSeconds(displayTime);
            SetShowing(false);
            yield return UIFadeController.FadeCanvasGroup(targetCanvasGroup, 0.0f, fadeOutTime);
        }

        private void SetShowing(bool isShowing)
        {
            IsShowing = isShowing;
            // When this is off, blocksRaycasts is left untouched.
            if (IsBlocksRaycastsAutomatically)
            {
                targetCanvasGroup.blocksRaycasts = isShowing;
            }
        }

        /// <summary>
        /// 実行中のフェードを止めて新しいフェードを始める
        /// </summary>
        private void StartVisibility(IEnumerator visibilityRoutine)
        {
            if (VisibilityCoroutine != null)
            {
                // Stopping part-way leaves the alpha wherever the old fade had reached.
                StopCoroutine(VisibilityCoroutine);
            }
            VisibilityCoroutine = StartCoroutine(visibilityRoutine);
        }
    }
}
