using System;

namespace Seldalia.AppCommon.CommonDialog
{
    /// <summary>
    /// ダイアログのボタンで実行するアクション
    /// </summary>
    public class CommonDialogModel
    {
        /// <summary>
        /// OKボタン (ボタンが1つの時はそのボタン) のアクション
        /// </summary>
        public Action OkAction { get; private set; }

        /// <summary>
        /// キャンセルボタンのアクション (null の時はキャンセルボタンを出さない)
        /// </summary>
        public Action CancelAction { get; private set; }

        /// <summary>
        /// ボタン1つのダイアログ
        /// </summary>
        public CommonDialogModel(Action okAction)
        {
            OkAction = okAction;
        }

        /// <summary>
        /// OK・キャンセルのダイアログ
        /// </summary>
        public CommonDialogModel(Action okAction, Action cancelAction)
        {
            OkAction = okAction;
            CancelAction = cancelAction;
        }
    }
}
