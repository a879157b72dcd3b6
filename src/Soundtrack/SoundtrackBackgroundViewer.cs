/*
 * Cycles the soundtrack-mode background through a set number of sprites, keyed to a running time
 * that Update adds to every frame in the shared runtime data singleton. Init takes an atlas prefix
 * from the name of the initial sprite, loads the sprite for the current slot, shows it in both
 * images and starts an async loop. Each pass of the loop loads the next slot's sprite and waits
 * until that slot's time boundary. It then copies the shown sprite to the previous image at full
 * alpha, puts the new sprite in the next image and fades the previous image out. OnDestroy cancels
 * the loop, clears both images and releases the loaded assets.
 */
using System.Collections;
using System.Threading;
using System.Threading.Tasks;
using Seldalia.AppCommon.Extension;

namespace Seldalia.DXApp.Soundtrack
{
    using Seldalia.AppCommon.Fade;
    using Seldalia.AppCommon.System;
    using Seldalia.DXApp.RuntimeData;
    using UnityEngine;
    using UnityEngine.UI;

    public class SoundtrackBackgroundViewer : MonoBehaviour
    {
        // SoundtrackMode用背景Viewer
        [SerializeField] private Image nextImage;
        [SerializeField] private Image previousImage;
        [SerializeField] private UIFadeController previousImageFadeController; // previousImageのフェードをさせるコントローラー
        /// <summary>
        /// Number of slots the running time cycles through; every slot index is taken modulo this
        /// value, so it must be above zero.
        /// </summary>
        [SerializeField] private int backgroundSpriteCount;
        /// <summary>
        /// Seconds each sprite stays on screen; the running time divided by this value gives the
        /// count of switches so far.
        /// </summary>
        [SerializeField] private float switchInterval;
        [SerializeField] private Sprite targetBackgroundSprite; // 初期表示に使用する背景SpriteSetのスプライト

        private const float FadeTime = 5.0f; // フェード時間(秒)

        private SoundtrackBackgroundSpriteAtlasLoader BackgroundLoader { get; set; } // 背景スプライト読み込み担当
        private CancellationTokenSource CancelTokenSource { get; set; }

        private void Update()
        {
            UpdateRunningTime();
        }

        public async Task Init()
        {
            this.BackgroundLoader = new SoundtrackBackgroundSpriteAtlasLoader();

            var targetName = targetBackgroundSprite.name;
            var index = targetName.LastIndexOf("_");
            // Keeps everything up to and including the last underscore, e.g. a sprite named
            // "Bg_03" gives "Bg_".
            var atlasPrefix = targetName.Remove(index + 1); // "_"以降を削除したAtlasの名前
            this.BackgroundLoader.Init(atlasPrefix, this.backgroundSpriteCount);
            // e.g. RunningTime 130, interval 60 and count 4 give 130 / 60 = 2.16, truncated to 2,
            // and 2 % 4 = 2.
            var targetSpriteNumber = (int) (Singleton<DXAppRuntimeDataManager>.Instance.RunningTime / this.switchInterval) % this.backgroundSpriteCount;
            await this.BackgroundLoader.LoadingBackground(targetSpriteNumber);

            this.previousImage.sprite = this.GetBackgroundSprite();
            // Both images start with the same sprite, so the first fade-out begins from what is
            // already on screen.
            this.nextImage.sprite = this.previousImage.sprite;

            this.CancelTokenSource = new CancellationTokenSource();
            // Not awaited; the loop keeps itself going until the token is cancelled.
            this.ChangeBackground(this.CancelTokenSource.Token);
        }

        private void UpdateRunningTime()
        {
            // The clock lives in the shared runtime data, so Init, ChangeBackground and
            // GetBackgroundSprite all read the same value.
            Singleton<DXAppRuntimeDataManager>.Instance.RunningTime += Time.deltaTime;
        }

        // 背景切り替え処理
        private async void ChangeBackground(CancellationToken cancelToken)
        {
            // 次回の表示予定のスプライトを先に読みこんでおく
            var nextSwitchCount = (int) (Singleton<DXAppRuntimeDataManager>.Instance.RunningTime / this.switchInterval) + 1;
            // e.g. RunningTime 125, interval 60 and count 4 give nextSwitchCount 3 and sprite 3 %
            // 4 = 3.
            var nextSpriteNumber = nextSwitchCount % this.backgroundSpriteCount;
            Debug.LogFormat("背景画像の読み込み 番号:{0}", nextSpriteNumber);
            await this.BackgroundLoader.LoadingBackground(nextSpriteNumber);

            // Waits until the boundary of the preloaded sprite, even when the load ran past it; e.g.
            // RunningTime 125, interval 60 gives 180 - 125 = 55 seconds.
            var waitTime = nextSwitchCount * this.switchInterval - Singleton<DXAppRuntimeDataManager>.Instance.RunningTime;
            Debug.LogFormat("待ち時間:{0}秒　経過時間:{1}秒", waitTime, Singleton<DXAppRuntimeDataManager>.Instance.RunningTime);
            await this.WaitForSeconds(waitTime);

            // Cancellation is only checked after the wait, so after OnDestroy the loop ends at its
            // next boundary without touching the images.
            if (cancelToken.IsCancellationRequested)
            {
                Debug.Log("サウンドトラック背景切り替え処理終了");
                return;
            }

            this.previousImage.sprite = this.nextImage.sprite;
            // The previous image holds the outgoing sprite at full opacity so that it covers the
            // new one before the fade starts.
            this.previousImageFadeController.SetUIAlpha(1);

            // RunningTime is now past the boundary, so this picks the slot that was loaded above.
            this.nextImage.sprite = this.GetBackgroundSprite();
            this.StartCoroutine(this.previousImageFadeController.FadeOut(FadeTime));

            // Starts the next pass without awaiting it, which repeats the cycle every interval.
            this.ChangeBackground(cancelToken);
        }

        private IEnumerator WaitForSeconds(float waitTime)
        {
            yield return new WaitForSeconds(waitTime);
        }

        private Sprite GetBackgroundSprite()
        {
            var spriteNumber = (int) (Singleton<DXAppRuntimeDataManager>.Instance.RunningTime / this.switchInterval) % this.backgroundSpriteCount;
            // Assumes the loader has already loaded this slot, as both Init and ChangeBackground
            // do before calling this.
            return this.BackgroundLoader.BackgroundSprites[spriteNumber];
        }

        private void OnDestroy()
        {
            // Cancelling first makes a loop that is still waiting return instead of writing to the
            // images after the cleanup below.
            this.CancelTokenSource?.Cancel();

            // The images are cleared before the assets are removed, so no image refers to a
            // released sprite.
            this.previousImage.sprite = null;
            this.nextImage.sprite = null;
            this.BackgroundLoader?.RemoveLoadedAssets();
        }
    }
}
