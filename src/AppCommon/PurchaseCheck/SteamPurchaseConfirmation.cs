/*
 * Asks Steam whether the current user owns the running app. If not, it opens the error dialog,
 * whose only button quits the application.
 */
using Seldalia.AppCommon.CommonDialog;
using Steamworks;
using UnityEngine;

namespace Seldalia.AppCommon.PurchaseCheck
{
    /// <summary>
    /// Steam で購入済みかを確認するクラス
    /// </summary>
    public class SteamPurchaseConfirmation : MonoBehaviour
    {
        /// <summary>
        /// 購入が確認できたかどうか
        /// </summary>
        public bool IsPurchaseConfirmed { get; private set; }

        /// <summary>
        /// 購入を確認し、未購入ならエラーダイアログを開く (ボタンでアプリを終了する)
        /// </summary>
        public void PurchaseConfirmation()
        {
            // The result is kept in IsPurchaseConfirmed for other code to read after this call.
            IsPurchaseConfirmed = SteamApps.BIsSubscribed();
            Debug.LogFormat("購入確認：{0}", IsPurchaseConfirmed);
            if (!IsPurchaseConfirmed)
            {
                // A single-action model gives the dialog one button, here Application.Quit.
                CommonDialogManager.Instance.Open(CommonDialogType.ErrorMessage, new CommonDialogModel(Application.Quit));
            }
        }
    }
}
