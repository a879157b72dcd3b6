/*
 * Holds the Resources path the pagination atlas is read from. It stays null until a setter runs,
 * and each setter overwrites the last choice.
 */
using Seldalia.AppCommon.System;

namespace Seldalia.AppCommon.AssetLoader
{
    /// <summary>
    /// ページネーションで表示するスプライトアトラスのパスを管理するクラス
    /// </summary>
    public class AssetPathManager : Singleton<AssetPathManager>
    {
        /// <summary>
        /// ページネーションで表示するスプライトアトラスのパス
        /// </summary>
        public string PaginationSpriteAtlasPath { get; private set; }

        /// <summary>
        /// アートワークのページを表示する
        /// </summary>
        public void SetArtSprite()
        {
            PaginationSpriteAtlasPath = "Pagination/ArtWorkSpriteAtlas";
        }

        /// <summary>
        /// クレジットのページを表示する
        /// </summary>
        public void SetCreditSprite()
        {
            PaginationSpriteAtlasPath = "Pagination/CreditSpriteAtlas";
        }
    }
}
