/*
 * Loads the soundtrack master asset. The base loader does the loading; this subclass supplies only
 * the path, taken from DXAppAssetPathManager's sound master data path.
 */
using Seldalia.AppCommon.Localize;
using Seldalia.AppCommon.System;
using Seldalia.DXApp.System;

namespace Seldalia.DXApp.Soundtrack
{
    public class SoundInfoMasterDataLoader : ABaseMasterDataLoader<SoundInfoMasterData>
    {
        /// <summary>
        /// 言語毎のコンテンツのファイルパスを取得する
        /// </summary>
        /// <returns>言語毎のコンテンツのファイルパス</returns>
        protected override string GetLocalizeContentFilePath()
        {
            return SingletonMonoBehaviour<DXAppAssetPathManager>.Instance.GetSoundMasterDataPath();
        }
    }
}
