/*
 * Base for components that load one localized ScriptableObject through AssetLoadManager and expose
 * it as MasterData; subclasses supply only the path. Each load removes the asset reference taken
 * by the previous load, and OnDestroy removes the current one, so the last loaded reference is
 * held until the next load or until destruction.
 */
using System.Threading.Tasks;
using Seldalia.AppCommon.AssetLoader;
using Seldalia.AppCommon.System;
using UnityEngine;

namespace Seldalia.AppCommon.Localize
{
    /// <summary>
    /// マスターデータ読み込みの基底クラス
    /// </summary>
    /// <typeparam name="T">マスターデータの型</typeparam>
    public abstract class ABaseMasterDataLoader<T> : MonoBehaviour where T : ScriptableObject
    {
        /// <summary>
        /// 読み込んだマスターデータのパス
        /// </summary>
        private string LoadedPath { get; set; }

        /// <summary>
        /// 読み込んだマスターデータ
        /// </summary>
        public T MasterData { get; private set; }

        /// <summary>
        /// マスターデータを読み込む（読み込み済みのものは解放する）
        /// </summary>
        public async Task LoadMasterData()
        {
            string loadPath = GetLocalizeContentFilePath();
            // The path is read before the await, so a language change during the load does not
            // change which asset this call loads.
            T masterData = await Singleton<AssetLoadManager>.Instance.LoadAsset<T>(loadPath);

            // Releasing after the await keeps the old data usable while the new data loads; if the
            // load throws, the old data and path stay as they were.
            RemoveLoadedMasterData();
            LoadedPath = loadPath;
            MasterData = masterData;
        }

        /// <summary>
        /// 言語毎のコンテンツのファイルパスを取得する
        /// </summary>
        /// <returns>言語毎のコンテンツのファイルパス</returns>
        protected abstract string GetLocalizeContentFilePath();

        /// <summary>
        /// 読み込んだマスターデータの参照を解除する
        /// </summary>
        private void RemoveLoadedMasterData()
        {
            // A null LoadedPath means nothing is held, so OnDestroy before any load, or a second
            // release, does nothing.
            if (LoadedPath != null)
            {
                Singleton<AssetLoadManager>.Instance.RemoveAssetReference(LoadedPath);
                LoadedPath = null;
            }
        }

        private void OnDestroy()
        {
            RemoveLoadedMasterData();
        }
    }
}
