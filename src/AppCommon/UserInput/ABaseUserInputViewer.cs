/*
 * Base for views that receive input through UserInputManager: Active registers the view, Inactive
 * unregisters it, and subclasses list their input handlers in UserInputActionArray. D-pad presses
 * go through PressDpad, which stores the vector and calls ApplyDpadInputValue once. If a subclass
 * enables long hold, a coroutine repeats that call until ReleaseDpad, the next press or Inactive
 * stops it, or IsProcessableLongPressHold returns false.
 */
using System.Collections;
using Seldalia.AppCommon.System;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Seldalia.AppCommon.UserInput
{
    /// <summary>
    /// 入力を受け取るビューの基底クラス (最後に Active にしたビューが入力を受け取る)
    /// </summary>
    public abstract class ABaseUserInputViewer : MonoBehaviour
    {
        private const float LongHoldStartTime = 0.4f; // 長押しの繰り返しを始めるまでの時間
        private const float LongHoldIntervalTime = 0.1f; // 長押しの繰り返し間隔

        /// <summary>
        /// 受け取る入力と処理の一覧 (入力の度に読む)
        /// </summary>
        public abstract UserInputAction[] UserInputActionArray { get; }

        /// <summary>
        /// 方向入力の長押しで処理を繰り返すかどうか
        /// </summary>
        public virtual bool IsLongHoldInputProcess { get; } = false;

        /// <summary>
        /// キーガイドの表示位置
        /// </summary>
        public KeyGuideViewMode KeyGuideViewModeType { get; protected set; }

        /// <summary>
        /// 押されている方向入力の値
        /// </summary>
        protected Vector2 CurrentInputDpadValue { get; private set; }

        /// <summary>
        /// At most one repeat runs per view, because each press and release stops the previous one.
        /// </summary>
        private Coroutine LongHoldCoroutine { get; set; }

        /// <summary>
        /// キーガイド画像名 (シーン名の後ろに付ける部分)
        /// </summary>
        public virtual string GetKeyGuideImagePath()
        {
            // Suffix appended to the scene name to build the key guide image name; subclasses
            // override it to use another image.
            return "KeyGuide";
        }

        /// <summary>
        /// 長押しの繰り返しを続けるかどうか
        /// </summary>
        protected virtual bool IsProcessableLongPressHold()
        {
            // Subclasses can end the repeat early, e.g. at the end of a list; once this returns
            // false the coroutine ends and clears its handle.
            return true;
        }

        /// <summary>
        /// 方向入力の値を反映する
        /// </summary>
        protected virtual void ApplyDpadInputValue()
        {
        }

        /// <summary>
        /// 方向入力を押した時の処理 (1回反映し、長押しなら繰り返す)
        /// </summary>
        protected void PressDpad(InputAction.CallbackContext context)
        {
            // Stopping an earlier repeat first means a new direction never runs alongside the old
            // direction's coroutine.
            StopLongHold();
            CurrentInputDpadValue = context.ReadValue<Vector2>();
            ApplyDpadInputValue();
            if (IsLongHoldInputProcess)
            {
                LongHoldCoroutine = StartCoroutine(LongHold());
            }
        }

        /// <summary>
        /// 方向入力を離した時の処理
        /// </summary>
        protected void ReleaseDpad()
        {
            StopLongHold();
            CurrentInputDpadValue = Vector2.zero;
        }

        /// <summary>
        /// 入力を受け取るようにする
        /// </summary>
        public void Active()
        {
            SingletonMonoBehaviour<UserInputManager>.Instance.AddActiveViewer(this);
        }

        /// <summary>
        /// 入力を受け取らないようにする
        /// </summary>
        public void Inactive()
        {
            // Releasing first stops any long-hold repeat, so ApplyDpadInputValue is not called
            // after the view stops receiving input.
            ReleaseDpad();
            SingletonMonoBehaviour<UserInputManager>.Instance.RemoveActiveViewer(this);
        }

        private IEnumerator LongHold()
        {
            // If held from t = 0, the action runs at 0, then at about 0.4, 0.5 and 0.6 seconds and
            // so on.
            yield return new WaitForSeconds(LongHoldStartTime);
            while (IsProcessableLongPressHold())
            {
                ApplyDpadInputValue();
                yield return new WaitForSeconds(LongHoldIntervalTime);
            }
            // Clearing the handle here lets StopLongHold skip a coroutine that has already ended.
            LongHoldCoroutine = null;
        }

        private void StopLongHold()
        {
            if (LongHoldCoroutine != null)
            {
                StopCoroutine(LongHoldCoroutine);
                LongHoldCoroutine = null;
            }
        }
    }
}
