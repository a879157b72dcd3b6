/*
 * Turns left and right d-pad input into page turns and cancel input into the back action for
 * PaginationController. None of the actions is null-checked, so Init must set them before the
 * viewer is activated.
 */
using System;
using Seldalia.AppCommon.UserInput;

namespace Seldalia.AppCommon.Pagination
{
    /// <summary>
    /// ページ送りの入力処理 (方向入力の左右でページ送り、キャンセルで戻る)
    /// </summary>
    public class PaginationInputViewer : ABaseUserInputViewer
    {
        private Action PreviousPageAction { get; set; }
        private Action NextPageAction { get; set; }
        private Action BackAction { get; set; }

        /// <summary>
        /// A new array is built on every read, and the cancel lambda reads BackAction only when it
        /// runs, so the action set by Init is the one invoked.
        /// </summary>
        public override UserInputAction[] UserInputActionArray => new[]
        {
            new UserInputAction(UserInputActionMap.Dpad, PressDpad),
            new UserInputAction(UserInputActionMap.CancelSelectContent, _ => BackAction.Invoke()),
        };

        /// <summary>
        /// 入力で実行するアクションを設定する
        /// </summary>
        public void Init(Action previousPageAction, Action nextPageAction, Action backAction)
        {
            PreviousPageAction = previousPageAction;
            NextPageAction = nextPageAction;
            BackAction = backAction;
        }

        protected override void ApplyDpadInputValue()
        {
            // Only the horizontal part counts: negative x turns back, positive x turns forward,
            // and a purely vertical press does nothing. Long hold is not enabled here, so one
            // press turns one page.
            if (CurrentInputDpadValue.x < 0)
            {
                PreviousPageAction.Invoke();
            }
            else if (CurrentInputDpadValue.x > 0)
            {
                NextPageAction.Invoke();
            }
        }
    }
}
