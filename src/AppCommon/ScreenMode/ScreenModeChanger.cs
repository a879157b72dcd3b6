/*
 * Records the display resolution in Init and later switches to borderless full screen at that
 * size, waiting until the screen reports it. Init must run before ChangeToFullScreen so that the
 * size is known.
 */
using System.Collections;
using UnityEngine;

namespace Seldalia.AppCommon.ScreenMode
{
    /// <summary>
    /// 画面モードを切り替えるクラス
    /// </summary>
    public class ScreenModeChanger : MonoBehaviour
    {
        /// <summary>
        /// ディスプレイの解像度
        /// </summary>
        public Resolution DisplayResolution { get; private set; }

        /// <summary>
        /// ディスプレイの解像度を取得する
        /// </summary>
        public void Init()
        {
            DisplayResolution = Screen.currentResolution;
        }

        /// <summary>
        /// ディスプレイの解像度でフルスクリーンにし、反映されるまで待つ
        /// </summary>
        public IEnumerator ChangeToFullScreen()
        {
            // FullScreenWindow is the borderless full-screen mode at the given width and height.
            Screen.SetResolution(DisplayResolution.width, DisplayResolution.height, FullScreenMode.FullScreenWindow);
            // Checks once per frame; if the screen never reports exactly this size in full screen,
            // the coroutine keeps waiting.
            yield return new WaitUntil(() =>
                Screen.fullScreen && Screen.width == DisplayResolution.width && Screen.height == DisplayResolution.height);
            Debug.LogFormat("フルスクリーンに移行しました：{0}x{1} {2}", Screen.width, Screen.height, Screen.fullScreenMode);
        }
    }
}
