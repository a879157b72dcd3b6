/*
 * Loads the sprite atlas for the soundtrack screen's UI. Loading, the loaded atlas data and its
 * release all come from the base loader; this subclass supplies only the atlas path.
 */
using Seldalia.AppCommon.AssetLoader;
using Seldalia.AppCommon.System;
using Seldalia.DXApp.System;

namespace Seldalia.DXApp.Soundtrack
{
    public class SoundtrackUISpriteAtlasLoader : ABaseSpriteAtlasLoader
    {
        /// <summary>
        /// アセットのパスを取得する
        /// </summary>
        /// <returns>アセットのパス</returns>
        protected override string GetAssetPath()
        {
            return SingletonMonoBehaviour<DXAppAssetPathManager>.Instance.GetSoundtrackUISpriteAtlasPath();
        }
    }
}
