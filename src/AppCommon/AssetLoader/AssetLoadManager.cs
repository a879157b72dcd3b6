/*
 * Caches Resources loads per path and counts references to them. The first LoadAsset for a path
 * starts one async Resources load, and later calls share that task. Each call adds one reference,
 * and RemoveAssetReference takes one away. At zero the path is dropped and the asset unloaded.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Seldalia.AppCommon.System;
using UnityEngine;

namespace Seldalia.AppCommon.AssetLoader
{
    /// <summary>
    /// アセットをパス毎の参照数で管理して読み込み・解放するクラス
    /// </summary>
    public class AssetLoadManager : Singleton<AssetLoadManager>
    {
        /// <summary>
        /// パス毎の読み込みタスク（同じパスの読み込みは同じタスクを共有する）
        /// </summary>
        private Dictionary<string, Task<Object>> LoadTasks { get; set; } = new Dictionary<string, Task<Object>>();

        /// <summary>
        /// パス毎の参照数
        /// </summary>
        private Dictionary<string, int> ReferenceCounts { get; set; } = new Dictionary<string, int>();

        /// <summary>
        /// アセットを読み込み、参照数を1増やす
        /// </summary>
        /// <param name="path">Resources からのパス</param>
        /// <returns>読み込んだアセット</returns>
        public Task<T> LoadAsset<T>(string path) where T : Object
        {
            return LoadAsset<T>(path, CancellationToken.None);
        }

        /// <summary>
        /// アセットを読み込み、参照数を1増やす
        /// </summary>
        /// <remarks>
        /// 読み込み終了時にキャンセルされていた場合は null を返す。
        /// 参照は残るため、呼び出し側が RemoveAssetReference で解除する。
        /// </remarks>
        /// <param name="path">Resources からのパス</param>
        /// <param name="token">キャンセルトークン</param>
        /// <returns>読み込んだアセット（キャンセル時は null）</returns>
        public async Task<T> LoadAsset<T>(string path, CancellationToken token) where T : Object
        {
            // Example: two LoadAsset calls for one path start one request and leave the count at
            // 2. The first RemoveAssetReference brings it to 1 and keeps the asset. The second
            // unloads it.
            if (!LoadTasks.TryGetValue(path, out Task<Object> loadTask))
            {
                loadTask = LoadFromResources<T>(path);
                LoadTasks.Add(path, loadTask);
                ReferenceCounts.Add(path, 0);
            }
            ReferenceCounts[path]++;

            // Cancellation does not stop the shared load; it is checked only after the task ends.
            // The task holds the type the first caller asked for, so `as T` gives null to a later
            // caller whose T the asset isn't.
            Object asset = await loadTask;
            if (token.IsCancellationRequested)
            {
                return null;
            }
            return asset as T;
        }

        /// <summary>
        /// アセットの参照数を1減らし、0になったら解放する
        /// </summary>
        /// <param name="path">Resources からのパス</param>
        public void RemoveAssetReference(string path)
        {
            // Unknown or already released paths are ignored.
            if (!ReferenceCounts.ContainsKey(path))
            {
                return;
            }

            ReferenceCounts[path]--;
            if (ReferenceCounts[path] > 0)
            {
                return;
            }

            Task<Object> loadTask = LoadTasks[path];
            LoadTasks.Remove(path);
            ReferenceCounts.Remove(path);
            // If the count reaches zero before the load finishes, the path is forgotten without
            // unloading.
            if (loadTask.IsCompleted && loadTask.Result != null)
            {
                Resources.UnloadAsset(loadTask.Result);
            }
        }

        /// <summary>
        /// Resources から非同期で読み込む
        /// </summary>
        private Task<Object> LoadFromResources<T>(string path) where T : Object
        {
            var completionSource = new TaskCompletionSource<Object>();
            ResourceRequest request = Resources.LoadAsync<T>(path);
            // A request that is already done resolves the task at once. Otherwise the completed
            // callback resolves it.
            if (request.isDone)
            {
                completionSource.SetResult(request.asset);
            }
            else
            {
                request.completed += operation => completionSource.SetResult(request.asset);
            }
            return completionSource.Task;
        }
    }
}
