/*
 * Input layer for the soundtrack list. It maps each input action to a handler that forwards to a
 * callback supplied through Init, so the list logic lives with the owner and this class only reads
 * input and moves the selection cursor. Directional input goes through ApplyDpadInputValue: the
 * vertical axis moves the selection, the horizontal axis changes volume, and the info UI is shown.
 * Hold repetition is refused when it would go past the first or last row. Init must run before any
 * input arrives, because the handlers call the stored delegates without null checks.
 */
namespace Seldalia.DXApp.Soundtrack
{
    using global::System;
    using AppCommon.RuntimeDevice;
    using AppCommon.System;
    using AppCommon.UserInput;
    using DXApp.RuntimeData;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.InputSystem;

    /// <summary>
    /// サウンドトラックの入力処理定義クラス
    /// </summary>
    public class SoundtrackListInputViewer : ABaseUserInputViewer
    {
        /// <summary>
        /// Suffix added to the key guide path on every runtime except Xbox.
        /// </summary>
        private const string ExportKeyGuideImagePath = "_Export";

        /// <summary>
        /// Expression-bodied, so each read builds a new array with new delegate instances.
        /// </summary>
        public override UserInputAction[] UserInputActionArray => new[]
        {
            new UserInputAction(UserInputActionMap.Click, this.PlaySoundtrack),
            new UserInputAction(UserInputActionMap.DoubleClick, this.CuePlayingSoundtrack),
            new UserInputAction(UserInputActionMap.LongClick, this.PlayNextSoundtrack),
            new UserInputAction(UserInputActionMap.Dpad, this.PressDpad),
            new UserInputAction(UserInputActionMap.ReleaseDpad, (x) => { this.ReleaseDpad(); }, ActionType.Release),
            new UserInputAction(UserInputActionMap.SkipPrevious, this.SkipPreviousSoundtrack),
            new UserInputAction(UserInputActionMap.SkipNext, this.SkipNextSoundtrack),
            new UserInputAction(UserInputActionMap.RePlay, _ =>
            {
                // UserInputActionMap.Playのデバイスはマウスと方向ボタン押下でボタンが被るため無効化
                return;
            }),
            new UserInputAction(UserInputActionMap.ChangeMute, this.ChangeMute),
            new UserInputAction(UserInputActionMap.SwitchSoundtrackVisibility, this.SwitchSoundtrackVisibility),
            new UserInputAction(UserInputActionMap.Scroll, this.ScrollList),
            new UserInputAction(UserInputActionMap.ShowUserInputGuideList, this.ShowUserInputGuideListView),
            new UserInputAction(UserInputActionMap.CancelSelectContent, this.TransitionToTopScene),
            new UserInputAction(UserInputActionMap.ExportContent, this.ExportSoundtrack),
            new UserInputAction(UserInputActionMap.ShowSoundInfoButton, this.ShowSoundPlayInfoUI, ActionType.Performed),
        };

        [SerializeField] private Image cursorImage;
        /// <summary>
        /// Returns the RectTransform of the selected row, which the cursor copies; MoveCursorUI
        /// does nothing when this returns null.
        /// </summary>
        private Func<RectTransform> GetCurrentViewObjectTransformAction { get; set; }
        private Action SelectPreviousSoundtrackViewAction { get; set; } // 上のサウンドトラック項目選択時のアクション
        private Action SelectNextSoundtrackViewAction { get; set; } // 下のサウンドトラック項目選択時のアクション
        private Action UpSoundVolumeAction { get; set; } // 音量上昇アクション
        private Action DownSoundVolumeAction { get; set; } // 音量減少アクション
        private Action PlaySoundtrackAction { get; set; } // サウンドトラック再生
        private Action CuePlayingSoundtrackAction { get; set; } // 再生中のサウンドトラックを再生し直し
        private Action PlayNextSoundtrackAction { get; set; } // 次のサウンドトラック再生(長押し)
        private Action ChangeMuteAction { get; set; } // サウンドボリューム0に変更
        private Action<float> ScrollAction { get; set; } // サウンドトラックリストスクロールアクション
        private Action SwitchSoundtrackVisibilityAction { get; set; } // サウンドトラックリスト表示非表示切り替え
        private Action ExportSoundtrackAction { get; set; } // サウンドトラック抽出
        private Action SkipPreviousSoundtrackAction { get; set; } // 前の項目へスキップ
        private Action SkipNextSoundtrackAction { get; set; } // 次の項目へスキップ

        /// <summary>
        /// This callback and the next are run at the end of every MoveCursorUI that finds a target.
        /// </summary>
        private Action UpdatePlayingCursorUIAction { get; set; } // 再生中のカーソル状態更新
        private Action UpdateSelectedImageAction { get; set; } // 項目選択状態更新
        private Action TransitionToTopSceneAction { get; set; } // スキーム画面に戻る
        private Action ShowSoundPlayInfoUIAction { get; set; } // 視聴画面にInfoUIを表示する
        /// <summary>
        /// Used by IsProcessableLongPressHold to stop a downward hold at the last row.
        /// </summary>
        private Func<bool> IsSelectedMaxSoundtrackIndexAction { get; set; } // 現在選択されているサウンドトラックが、サウンドトラックMasterData内の最大値かどうか

        public override bool IsLongHoldInputProcess { get; } = true; // サウンドトラックコンテンツは長押し処理を常に監視

        public override string GetKeyGuideImagePath()
        {
            var keyGuideItemPath = "KeyGuide";
            // e.g. the result is "KeyGuide_Export" on non-Xbox runtimes and "KeyGuide" on Xbox.
            if (!Singleton<RuntimeDeviceManager>.Instance.IsRuntimeOnXbox())
            {
                keyGuideItemPath += ExportKeyGuideImagePath;
            }

            return keyGuideItemPath;
        }

        public void Init(
            Func<RectTransform> getCurrentViewObjectTransformAction,
            Action selectPreviousSoundtrackViewAction,
            Action selectNextSoundtrackViewAction,
            Action upSoundVolumeAction,
            Action downSoundVolumeAction,
            Action playSoundtrackAction,
            Action cuePlayingSoundtrackAction,
            Action playNextSoundtrackAction,
            Action changeMuteAction,
            Action<float> scrollAction,
            Action switchSoundtrackVisibilityAction,
            Action exportSoundtrackAction,
            Action skipPreviousSoundtrackAction,
            Action skipNextSoundtrackAction,
            Action updatePlayingCursorUIAction,
            Action updateSelectedImageAction,
            Action transitionToTopSceneAction,
            Action showSoundPlayInfoUIAction,
            Func<bool> isSelectedMaxSoundtrackIndexAction
        )
        {
            this.GetCurrentViewObjectTransformAction = getCurrentViewObjectTransformAction;
            this.SelectPreviousSoundtrackViewAction = selectPreviousSoundtrackViewAction;
            this.SelectNextSoundtrackViewAction = selectNextSoundtrackViewAction;
            this.UpSoundVolumeAction = upSoundVolumeAction;
            this.DownSoundVolumeAction = downSoundVolumeAction;
            this.PlaySoundtrackAction = playSoundtrackAction;
            this.CuePlayingSoundtrackAction = cuePlayingSoundtrackAction;
            this.PlayNextSoundtrackAction = playNextSoundtrackAction;
            this.ChangeMuteAction = changeMuteAction;
            this.ScrollAction = scrollAction;
            this.SwitchSoundtrackVisibilityAction = switchSoundtrackVisibilityAction;
            this.ExportSoundtrackAction = exportSoundtrackAction;
            this.SkipPreviousSoundtrackAction = skipPreviousSoundtrackAction;
            this.SkipNextSoundtrackAction = skipNextSoundtrackAction;
            this.UpdatePlayingCursorUIAction = updatePlayingCursorUIAction;
            this.UpdateSelectedImageAction = updateSelectedImageAction;
            this.TransitionToTopSceneAction = transitionToTopSceneAction;
            this.ShowSoundPlayInfoUIAction = showSoundPlayInfoUIAction;
            this.IsSelectedMaxSoundtrackIndexAction = isSelectedMaxSoundtrackIndexAction;
            // The cursor is placed last, once all the callbacks that MoveCursorUI needs are
            // stored.
            this.KeyGuideViewModeType = KeyGuideViewMode.LeftUp;
            this.MoveCursorUI();
        }

        protected override bool IsProcessableLongPressHold()
        {
            // Only the vertical axis is checked, so a purely horizontal hold (volume) with y 0
            // always passes.
            var dpadValue = this.CurrentInputDpadValue.y;

            // 最初の項目で、上にスクロールしようとしている
            var isTopScrollAttempt = Singleton<DXAppRuntimeDataManager>.Instance.CurrentSelectedSoundtrackIndex == 0 && dpadValue > 0;

            // 最後の項目で、下にスクロールしようとしている
            var isBottomScroll = this.IsSelectedMaxSoundtrackIndexAction.Invoke() && dpadValue < 0;
            // False when the hold would move past either end of the list, true in every other
            // case.
            return !(isTopScrollAttempt || isBottomScroll);
        }

        protected override void ApplyDpadInputValue()
        {
            // Both axes are applied in one call, so a diagonal input moves the selection and
            // changes the volume together.
            this.MoveCursorInVertical();
            this.ChangeVolume();
            this.ShowSoundPlayInfoUIAction.Invoke(); // 視聴中のInfoWindowを表示
        }

        // カーソルを上下に移動
        private void MoveCursorInVertical()
        {
            // Only the sign is used: any negative y, e.g. -0.3, moves one row down, whatever its
            // size.
            var isDownDpad = this.CurrentInputDpadValue.y < 0;
            var isUpDpad = this.CurrentInputDpadValue.y > 0;

            if (isDownDpad) // 一つ下のサウンドトラック項目へ移動
            {
                this.SelectNextSoundtrackViewAction.Invoke();
            }
            else if (isUpDpad) // 一つ上のサウンドトラック項目へ移動
            {
                this.SelectPreviousSoundtrackViewAction.Invoke();
            }
            else
            {
                // With no vertical input the method returns before MoveCursorUI, so the cursor and
                // markers are not refreshed for volume-only input.
                return;
            }

            this.MoveCursorUI();
        }

        private void ChangeVolume()
        {
            var dpadValueX = this.CurrentInputDpadValue.x;
            // A zero x calls neither volume callback.
            var isDownDpad = dpadValueX < 0;
            var isUpDpad = dpadValueX > 0;

            if (isDownDpad)
            {
                this.DownSoundVolumeAction.Invoke();
            }
            else if (isUpDpad)
            {
                this.UpSoundVolumeAction.Invoke();
            }
        }

        private void PlaySoundtrack(InputAction.CallbackContext context)
        {
            this.PlaySoundtrackAction.Invoke();
        }

        private void CuePlayingSoundtrack(InputAction.CallbackContext context)
        {
            this.CuePlayingSoundtrackAction.Invoke();
        }

        private void PlayNextSoundtrack(InputAction.CallbackContext context)
        {
            this.PlayNextSoundtrackAction.Invoke();
        }

        private void ChangeMute(InputAction.CallbackContext context)
        {
            this.ChangeMuteAction.Invoke();
        }

        private void ScrollList(InputAction.CallbackContext context)
        {
            // Only the vertical part of the scroll vector is passed on; horizontal scrolling is
            // dropped.
            var scrollValue = context.ReadValue<Vector2>().y;
            this.ScrollAction.Invoke(scrollValue);
        }

        private void ShowUserInputGuideListView(InputAction.CallbackContext context)
        {
            SingletonMonoBehaviour<UserInputManager>.Instance.ShowUserInputGuideView();
            // The info UI is shown again after the guide view opens.
            this.ShowSoundPlayInfoUIAction.Invoke();
        }

        private void SwitchSoundtrackVisibility(InputAction.CallbackContext context)
        {
            this.SwitchSoundtrackVisibilityAction.Invoke();
        }

        private void ExportSoundtrack(InputAction.CallbackContext context)
        {
            this.ExportSoundtrackAction.Invoke();
        }

        private void SkipPreviousSoundtrack(InputAction.CallbackContext context)
        {
            this.SkipPreviousSoundtrackAction.Invoke();
        }

        private void SkipNextSoundtrack(InputAction.CallbackContext context)
        {
            this.SkipNextSoundtrackAction.Invoke();
        }

        private void ShowSoundPlayInfoUI(InputAction.CallbackContext context)
        {
            this.ShowSoundPlayInfoUIAction.Invoke();
        }

        // カーソル更新
        public void MoveCursorUI()
        {
            var targetTransform = this.GetCurrentViewObjectTransformAction.Invoke();
            if (targetTransform == null)
            {
                // 読み込み途中でNULL参照にならないように
                return;
            }

            // Reparenting to the row's parent puts the cursor in the same coordinate space, so the
            // copied anchors and offsets place it over the row.
            this.cursorImage.transform.SetParent(targetTransform.parent.transform);
            // Anchors are copied before position and size, because those values are measured from
            // the anchors.
            this.cursorImage.rectTransform.anchorMax = targetTransform.anchorMax;
            this.cursorImage.rectTransform.anchorMin = targetTransform.anchorMin;
            this.cursorImage.rectTransform.anchoredPosition = targetTransform.anchoredPosition;
            this.cursorImage.rectTransform.sizeDelta = targetTransform.sizeDelta;
            // Offsets are set last; since they move the rect's edges, the cursor's edges match the
            // row's even if the two pivots differ.
            this.cursorImage.rectTransform.offsetMax = targetTransform.offsetMax;
            this.cursorImage.rectTransform.offsetMin = targetTransform.offsetMin;

            // Shows the cursor again in case ChangeActiveCursorUI(false) hid it.
            this.ChangeActiveCursorUI(true);

            // The owner refreshes the playing and selected markers only after the cursor is
            // placed.
            this.UpdatePlayingCursorUIAction();
            this.UpdateSelectedImageAction();
        }

        // チェックフラグ切り替え
        public void ChangeActiveCursorUI(bool isActive)
        {
            // Turns the cursor's whole GameObject on or off, not only the Image component.
            this.cursorImage.gameObject.SetActive(isActive);
        }

        private void TransitionToTopScene(InputAction.CallbackContext context)
        {
            this.TransitionToTopSceneAction.Invoke();
        }
    }
}
