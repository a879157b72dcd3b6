using System;
using UnityEngine.InputSystem;

namespace Seldalia.AppCommon.UserInput
{
    /// <summary>
    /// 入力アクションと、その入力で実行する処理の組
    /// </summary>
    public class UserInputAction
    {
        /// <summary>
        /// 入力アクションの種類
        /// </summary>
        public UserInputActionMap ActionMap { get; private set; }

        /// <summary>
        /// 入力時に実行する処理
        /// </summary>
        public Action<InputAction.CallbackContext> CallbackAction { get; private set; }

        /// <summary>
        /// 実行する入力の段階
        /// </summary>
        public ActionType ActionType { get; private set; }

        /// <summary>
        /// If actionType is omitted, default(ActionType) is used. The callback runs only when both
        /// the map and the stage match what the manager reports.
        /// </summary>
        public UserInputAction(UserInputActionMap actionMap, Action<InputAction.CallbackContext> callbackAction, ActionType actionType = default)
        {
            ActionMap = actionMap;
            CallbackAction = callbackAction;
            ActionType = actionType;
        }
    }
}
