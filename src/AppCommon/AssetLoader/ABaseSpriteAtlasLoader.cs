/*
 * Loads one sprite atlas through the shared AssetLoadManager, from a path each subclass supplies,
 * and later releases it. A cancellation source exists only while a load is in flight, so
 * RemoveSpriteAtlas can cancel it. Each completed path is recorded so its reference can be
 * returned.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Seldalia.AppCommon.System;
using UnityEngine.U2D;

namespace Seldalia.AppCommon.AssetLoader
{
    /// <summary>
    /// スプライトアトラス読み込みの基底クラス
    /// </summary>
    public abstract class ABaseSpriteAtlasLoader
    {
        /// <summary>
        /// 読み込み中かどうか
        /// </summary>
        protected bool IsLoading { get; set; }

        /// <summary>
        /// 読み込み中断用のトークンソース（読み込み中のみ保持）
        /// </summary>
        protected CancellationTokenSource CancelTokenSource { get; set; }

        /// <summary>
        /// 読み込み済みのスプライトアトラスのパス
        /// </summary>
        protected List<string> LoadedSpriteLists { get; set; } = new List<string>();

        /// <summary>
        /// 読み込んだスプライトアトラス
        /// </summary>
        public SpriteAtlas SpriteAtlasData { get; private set; }

        /// <summary>
        /// スプライトアトラスを読み込む
        /// </summary>
        public virtual async Task LoadSpriteAtlas()
        {
            // Each call takes a new source. LoadAsset adds a reference whether or not the load is
            // later cancelled.
            CancelTokenSource = new CancellationTokenSource();
            IsLoading = true;

            string loadAssetPath = GetAssetPath();
            var loadSpriteAtlas = await Singleton<AssetLoadManager>.Instance.LoadAsset<SpriteAtlas>(loadAssetPath, CancelTokenSource.Token);
            // Read before the source is disposed and set to null.
            bool isCancelled = CancelTokenSource.IsCancellationRequested;

            CancelTokenSource.Dispose();
            CancelTokenSource = null;
            IsLoading = false;

            // キャンセルの場合は、アセットの参照を解除して処理を止める
            if (isCancelled)
            {
                Singleton<AssetLoadManager>.Instance.RemoveAssetReference(loadAssetPath);
                return;
            }

            // A path loaded twice is listed twice, matching its two references. SpriteAtlasData
            // keeps only the newest atlas.
            LoadedSpriteLists.Add(loadAssetPath);
            SpriteAtlasData = loadSpriteAtlas;
        }

        /// <summary>
        /// アセットのパスを取得する
        /// </summary>
        /// <returns>アセットのパス</returns>
        protected abstract string GetAssetPath();

        /// <summary>
        /// 読み込み中の処理を中断し、読み込んだスプライトアトラスを解放する
        /// </summary>
        public void RemoveSpriteAtlas()
        {
            if (CancelTokenSource != null)
            {
                // An in-flight load still finishes. It then sees the cancellation and drops its
                // own reference, so the loop below returns only completed paths.
                CancelTokenSource.Cancel();
            }

            foreach (string loadedPath in LoadedSpriteLists)
            {
                Singleton<AssetLoadManager>.Instance.RemoveAssetReference(loadedPath);
            }

            LoadedSpriteLists.Clear();
            SpriteAtlasData = null;
        }
    }
}
