/*
 * Gives the base sprite-atlas loader the pagination atlas path, read from AssetPathManager each
 * time the path is requested.
 */
using Seldalia.AppCommon.AssetLoader;
using Seldalia.AppCommon.System;

namespace Seldalia.AppCommon.Pagination
{
    /// <summary>
    /// AssetPathManager が指定するページのスプライトアトラスを読み込むクラス
    /// </summary>
    public class PaginationSpriteAtlasLoader : ABaseSpriteAtlasLoader
    {
        /// <summary>
        /// アセットのパスを取得する
        /// </summary>
        /// <returns>アセットのパス</returns>
        protected override string GetAssetPath()
        {
            return Singleton<AssetPathManager>.Instance.PaginationSpriteAtlasPath;
        }
    }
}
