/*
 * Chooses the dialog text asset for the user's selected language, leaving loading and release to
 * the base loader.
 */
using Seldalia.AppCommon.Localize;
using Seldalia.AppCommon.UserData;

namespace Seldalia.AppCommon.CommonDialog
{
    /// <summary>
    /// 選択中の言語のダイアログ文言を読み込むクラス
    /// </summary>
    public class DialogMasterDataLoader : ABaseMasterDataLoader<DialogMasterData>
    {
        private const string DialogMasterDataPathFormat = "CommonDialog/DialogMasterData_{0}";

        /// <summary>
        /// 言語毎のコンテンツのファイルパスを取得する
        /// </summary>
        /// <returns>言語毎のコンテンツのファイルパス</returns>
        protected override string GetLocalizeContentFilePath()
        {
            // The enum is formatted by name, so the default English setting gives the path
            // CommonDialog/DialogMasterData_English.
            return string.Format(DialogMasterDataPathFormat, UserDataManager.Instance.SelectedLocalizeLanguage);
        }
    }
}
