/*
 * Keeps the AudioClip of the current sound and the asset path it came from, and collects the paths
 * of clips that are no longer needed so they can be released later in one batch. LoadSoundSource
 * swaps in a new clip and queues the old path. RemoveUnnecessaryAssetReference releases the queue,
 * and RemoveAllAssetReference also queues the current path and drops the current clip before
 * releasing.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Seldalia.AppCommon.AssetLoader;
using Seldalia.AppCommon.System;
using Seldalia.DXApp.System;
using UnityEngine;

namespace Seldalia.DXApp.Soundtrack
{
    public class SoundSourceLoader
    {
        private string LoadAssetPath { get; set; }
        public AudioClip SoundSourceAudioClip { get; private set; }

        /// <summary>
        /// Paths waiting for release; loads add to it, and RemoveUnnecessaryAssetReference empties
        /// it.
        /// </summary>
        private List<string> RemoveAssetPathList { get; set; } = new List<string>();

        public async Task LoadSoundSource(string soundName, CancellationToken token)
        {
            string loadAssetPath = SingletonMonoBehaviour<DXAppAssetPathManager>.Instance.GetSoundSourcePath(soundName);

            Debug.Log(loadAssetPath);

            var loadedAudioClip = await Singleton<AssetLoadManager>.Instance.LoadAsset<AudioClip>(loadAssetPath);

            // Unity6012だとキャンセルしてもロードは継続する
            if (token.IsCancellationRequested)
            {
                Debug.Log("アセット読み込みの中断" + loadAssetPath);
                // A load that finished after cancellation is queued for release at once and does
                // not replace the current clip or path.
                RemoveAssetPathList.Add(loadAssetPath);
                return;
            }

            // キャンセル以外、読み込んだアセットの解放
            if (LoadAssetPath != null)
            {
                // Example: loading A and then B queues A's path here, so B becomes current and A
                // is released on the next flush.
                RemoveAssetPathList.Add(LoadAssetPath);
            }

            LoadAssetPath = loadAssetPath;
            SoundSourceAudioClip = loadedAudioClip;
        }

        /// <summary>
        /// 不必要となったアセットの解放
        /// </summary>
        /// <remarks>
        /// シーンを開く時にまとめて解放すると読み込みが重くなるため別で用意
        /// </remarks>
        public void RemoveUnnecessaryAssetReference()
        {
            foreach (var assetPath in RemoveAssetPathList)
            {
                Singleton<AssetLoadManager>.Instance.RemoveAssetReference(assetPath);
            }

            RemoveAssetPathList.Clear();
        }

        /// <summary>
        /// シーン終了時に読み込んだアセットを解放する
        /// </summary>
        public void RemoveAllAssetReference()
        {
            if (LoadAssetPath != null)
            {
                RemoveAssetPathList.Add(LoadAssetPath);
            }

            SoundSourceAudioClip = null;

            RemoveUnnecessaryAssetReference();
        }
    }
}
