/*
 * Fades a CanvasGroup's alpha frame by frame. FadeCanvasGroup is static so other components, such
 * as MouseUIManager, can run it as their own coroutine on any group.
 */
using System.Collections;
using UnityEngine;

namespace Seldalia.AppCommon.Fade
{
    /// <summary>
    /// CanvasGroup の透明度をフェードさせるクラス
    /// </summary>
    public class UIFadeController : MonoBehaviour
    {
        [SerializeField]
        private CanvasGroup targetCanvasGroup;

        /// <summary>
        /// 透明度を設定する
        /// </summary>
        public void SetUIAlpha(float alpha)
        {
            targetCanvasGroup.alpha = alpha;
        }

        /// <summary>
        /// 指定秒数で透明度を0にする
        /// </summary>
        public IEnumerator FadeOut(float seconds)
        {
            return FadeCanvasGroup(targetCanvasGroup, 0.0f, seconds);
        }

        /// <summary>
        /// 透明度を目標値へ一定の速さで変える (0から1まで seconds 秒、0以下は即時)
        /// </summary>
        public static IEnumerator FadeCanvasGroup(CanvasGroup canvasGroup, float targetAlpha, float seconds)
        {
            while (canvasGroup.alpha != targetAlpha)
            {
                // Each frame moves alpha by deltaTime / seconds, so a full 0-to-1 change takes
                // seconds seconds; for example, 0.5 s at 60 fps moves about 0.033 per frame.
                // MoveTowards lands exactly on the target, which ends the equality loop.
                canvasGroup.alpha = seconds > 0.0f
                    ? Mathf.MoveTowards(canvasGroup.alpha, targetAlpha, Time.deltaTime / seconds)
                    : targetAlpha;
                // Waits one frame between steps; the seconds <= 0 branch still yields once after
                // setting the target.
                yield return null;
            }
        }
    }
}
