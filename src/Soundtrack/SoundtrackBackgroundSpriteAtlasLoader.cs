/*
 * Loads soundtrack background sprites on demand, one sprite atlas per background number, and
 * caches each sprite in an array indexed by that number. Init must run first to set the sprite
 * name prefix and the array size. LoadingBackground then stores the requested number, which is
 * used to build both the atlas path and the sprite name. Loads are serialized through IsLoading,
 * and RemoveLoadedAssets cancels a running load, clears the cache and releases each recorded
 * atlas.
 */
using System.Collections;
using System.Threading;
using System.Threading.Tasks;
using Seldalia.AppCommon.AssetLoader;
using Seldalia.AppCommon.Extension;
using Seldalia.AppCommon.System;
using Seldalia.DXApp.System;
using UnityEngine;
using UnityEngine.U2D;

namespace Seldalia.DXApp.Soundtrack
{
    public class SoundtrackBackgroundSpriteAtlasLoader : ABaseSpriteAtlasLoader
    {
        private string BackgroundSpriteName { get; set; }
        private int LoadSpriteNumber { get; set; }
        public Sprite[] BackgroundSprites { get; private set; }

        public void Init(string backgroundSpriteName, int spriteCount)
        {
            BackgroundSpriteName = backgroundSpriteName;
            // Valid background numbers run from 0 to spriteCount - 1; a larger number throws when
            // the array is indexed.
            BackgroundSprites = new Sprite[spriteCount];
        }

        /// <summary>
        /// スプライトアトラスを読み込む
        /// </summary>
        public override async Task LoadSpriteAtlas()
        {
            // すでに読み込みを開始している場合は、読み込みが終わるまで待つ
            if (IsLoading)
            {
                await WaitLoading();
            }

            // ロードするスプライトアトラスの中にある背景Spriteが、読み込み済みの場合は処理しない
            if (BackgroundSprites[LoadSpriteNumber] != null)
            {
                return;
            }

            // A fresh token source for each load lets RemoveLoadedAssets cancel the load in
            // progress; it is disposed and cleared once the load succeeds.
            CancelTokenSource = new CancellationTokenSource();
            IsLoading = true;

            // スプライトアトラスを読み込む
            string loadAssetPath = GetAssetPath();
            var loadSpriteAtlas = await Singleton<AssetLoadManager>.Instance.LoadAsset<SpriteAtlas>(loadAssetPath, CancelTokenSource.Token);

            // キャンセルの場合は、アセットの参照を解除して処理を止める
            if (CancelTokenSource.IsCancellationRequested)
            {
                Debug.LogWarning("サウンドトラック背景読み込みがキャンセルされました");

                // The cancelled atlas is released here and is not added to LoadedSpriteLists, so
                // RemoveLoadedAssets does not release it again.
                Singleton<AssetLoadManager>.Instance.RemoveAssetReference(loadAssetPath);

                return;
            }

            CancelTokenSource.Dispose();
            CancelTokenSource = null;

            // Recorded so that RemoveLoadedAssets can release this atlas when the backgrounds are
            // discarded.
            LoadedSpriteLists.Add(loadAssetPath);

            // ロードしたスプライトアトラスの中から、指定した番号の背景Spriteを取得する
            string backgroundSpriteName = string.Format("{0}{1}", BackgroundSpriteName, LoadSpriteNumber);
            // Example: prefix "Bg" and number 3 give the sprite name "Bg3", taken from the atlas
            // for number 3 and stored at index 3, which makes the already-loaded check above true
            // on the next request.
            BackgroundSprites[LoadSpriteNumber] = loadSpriteAtlas.GetSprite(backgroundSpriteName);

            IsLoading = false;
        }

        /// <summary>
        /// 目的の背景Spriteを読み込む
        /// </summary>
        /// <param name="number">背景Spriteの指定の値</param>
        public async Task LoadingBackground(int number)
        {
            LoadSpriteNumber = number;
            await LoadSpriteAtlas();
        }

        /// <summary>
        /// アセットのパスを取得する
        /// </summary>
        /// <returns>アセットのパス</returns>
        protected override string GetAssetPath()
        {
            return SingletonMonoBehaviour<DXAppAssetPathManager>.Instance
                        .GetSoundtrackBackgroundSpriteAtlasPath(LoadSpriteNumber);
        }

        /// <summary>
        /// スプライトアトラスの読み込み終了まで待つ
        /// </summary>
        private IEnumerator WaitLoading()
        {
            // WaitWhile checks IsLoading once per frame and ends when the running load sets it to
            // false.
            yield return new WaitWhile(() => IsLoading);
        }

        /// <summary>
        /// 読み込み済みのアセットを削除する
        /// </summary>
        public void RemoveLoadedAssets()
        {
            // 読み込み中の場合はキャンセルする
            if (CancelTokenSource != null)
            {
                CancelTokenSource.Cancel();
            }

            // ロードしたスプライトの参照をなくす
            for (int i = 0; i < BackgroundSprites.Length; i++)
            {
                // Clearing the cache makes the next LoadingBackground call for any number load its
                // atlas again.
                BackgroundSprites[i] = null;
            }

            // ロードしたスプライトアトラスの参照解除
            foreach (string loadedPath in LoadedSpriteLists)
            {
                Singleton<AssetLoadManager>.Instance.RemoveAssetReference(loadedPath);
            }
        }
    }
}
