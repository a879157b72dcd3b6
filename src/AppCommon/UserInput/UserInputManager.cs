using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Seldalia.AppCommon.AssetLoader;
using Seldalia.AppCommon.Fade;
using Seldalia.AppCommon.SceneLoad;
using Seldalia.AppCommon.System;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace Seldalia.AppCommon.UserInput
{
    /// <summary>
    /// 入力アクションを有効なビューへ渡し、使用中のデバイスとキーガイド表示を管理するクラス
    /// </summary>
    public class UserInputManager : SingletonMonoBehaviour<UserInputManager>
    {
        private const string KeyGuideSpriteAtlasPath = "UserInput/KeyGuideSpriteAtlas";

        [SerializeField]
        private Canvas managerCanvas;
        [SerializeField]
        private Image keyGuideImage;
        [SerializeField]
        private CanvasGroup keyGuideCanvasGroup;
        [SerializeField]
        private float keyGuideDisplayTime;

        /// <summary>
        /// 最後の入力がゲームパッドかどうか
        /// </summary>
        public bool IsUsingGamepad { get; private set; }

        /// <summary>
        /// Active にしたビュー (最後のものが入力を受け取る)
        /// </summary>
        private List<ABaseUserInputViewer> ActiveViewers { get; set; } = new List<ABaseUserInputViewer>();

        private Action SwitchedGamepadAction { get; set; }
        private SpriteAtlas KeyGuideSpriteAtlas { get; set; }
        private float FadeInTime { get; set; }
        private float FadeOutTime { get; set; }
        private Coroutine KeyGuideCoroutine { get; set; }

        private void Awake()
        {
            // 入力アクションの種類毎に、同じ名前のバインディングで作る (ReleaseDpad は Dpad を離した時に届く)
            foreach (UserInputActionMap actionMap in Enum.GetValues(typeof(UserInputActionMap)))
            {
                // Because ReleaseDpad shares the Dpad binding, one physical press raises events on
                // both actions. Viewers choose the stage through ActionType.
                var binding = actionMap == UserInputActionMap.ReleaseDpad ? UserInputActionMap.Dpad : actionMap;
                // The enum name is used as the binding path, so each UserInputActionMap name must
                // be a valid control path.
                var inputAction = new InputAction(actionMap.ToString(), binding: binding.ToString());
                // started maps to Press, performed to Performed, and canceled to Release. Each
                // lambda captures its own actionMap.
                inputAction.started += context => OnInput(actionMap, ActionType.Press, context);
                inputAction.performed += context => OnInput(actionMap, ActionType.Performed, context);
                inputAction.canceled += context => OnInput(actionMap, ActionType.Release, context);
                inputAction.Enable();
            }
        }

        /// <summary>
        /// マネージャーの Canvas に現在のメインカメラを設定する
        /// </summary>
        public void UpdateManagerUICanvas()
        {
            managerCanvas.worldCamera = Camera.main;
        }

        /// <summary>
        /// ビューを入力を受け取るビューにする
        /// </summary>
        public void AddActiveViewer(ABaseUserInputViewer viewer)
        {
            // Removing first keeps one entry per viewer and moves a re-activated viewer to the
            // end, making it the receiver.
            ActiveViewers.Remove(viewer);
            ActiveViewers.Add(viewer);
        }

        /// <summary>
        /// ビューを入力を受け取るビューから外す
        /// </summary>
        public void RemoveActiveViewer(ABaseUserInputViewer viewer)
        {
            // Removing a viewer that is not in the list does nothing.
            ActiveViewers.Remove(viewer);
        }

        /// <summary>
        /// ゲームパッドに切り替わった時のイベントを追加する
        /// </summary>
        public void AddSwitchedGamepadEvent(Action switchedAction)
        {
            // Adding the same handler twice makes it run twice, and one removal takes off only one
            // of them.
            SwitchedGamepadAction += switchedAction;
        }

        /// <summary>
        /// ゲームパッドに切り替わった時のイベントを削除する
        /// </summary>
        public void RemoveSwitchedGamepadEvent(Action switchedAction)
        {
            SwitchedGamepadAction -= switchedAction;
        }

        /// <summary>
        /// キーガイドのスプライトアトラスを読み込む
        /// </summary>
        public async void LoadInputKeyGuideSpriteAtlas()
        {
            // async void cannot be awaited. ShowUserInputGuideView does nothing until this
            // assignment has happened.
            KeyGuideSpriteAtlas = await Singleton<AssetLoadManager>.Instance.LoadAsset<SpriteAtlas>(KeyGuideSpriteAtlasPath);
        }

        /// <summary>
        /// キーガイドのフェードイン時間を設定する
        /// </summary>
        public void SetFadeInTime(float fadeTime)
        {
            FadeInTime = fadeTime;
        }

        /// <summary>
        /// キーガイドのフェードアウト時間を設定する
        /// </summary>
        public void SetFadeOutTime(float fadeTime)
        {
            FadeOutTime = fadeTime;
        }

        /// <summary>
        /// 現在のシーンと入力を受け取るビューのキーガイドを一定時間表示する (呼ぶ度にやり直す)
        /// </summary>
        public void ShowUserInputGuideView()
        {
            var scene = FindObjectOfType<ABaseScene>();
            var viewer = GetActiveViewer();
            // If any piece is missing, return and leave the current guide sprite and fade
            // unchanged.
            if (scene == null || viewer == null || KeyGuideSpriteAtlas == null || string.IsNullOrEmpty(scene.GetInputKeySceneName()))
            {
                return;
            }

            // The sprite name is the scene name, an underscore, and the viewer suffix, e.g.
            // Title_KeyGuide for a scene named Title with the default suffix.
            keyGuideImage.sprite = KeyGuideSpriteAtlas.GetSprite(string.Format("{0}_{1}", scene.GetInputKeySceneName(), viewer.GetKeyGuideImagePath()));
            // Restart from the current alpha instead of stacking two fades.
            if (KeyGuideCoroutine != null)
            {
                StopCoroutine(KeyGuideCoroutine);
            }
            KeyGuideCoroutine = StartCoroutine(ShowKeyGuideCoroutine());
        }

        private IEnumerator ShowKeyGuideCoroutine()
        {
            // Fade in, hold for keyGuideDisplayTime, then fade out, e.g. 0.3 + 2 + 0.3 seconds.
            yield return UIFadeController.FadeCanvasGroup(keyGuideCanvasGroup, 1.0f, FadeInTime);
            yield return new WaitForSeconds(keyGuideDisplayTime);
            yield return UIFadeController.FadeCanvasGroup(keyGuideCanvasGroup, 0.0f, FadeOutTime);
        }

        /// <summary>
        /// 入力を受け取るビュー (破棄されたものは除く)
        /// </summary>
        private ABaseUserInputViewer GetActiveViewer()
        {
            // Destroyed viewers stay in the list but are skipped, so the newest live viewer gets
            // input.
            return ActiveViewers.LastOrDefault(viewer => viewer != null);
        }

        /// <summary>
        /// 使用中のデバイスを更新し、入力を受け取るビューの同じ種類・段階の処理を実行する
        /// </summary>
        private void OnInput(UserInputActionMap actionMap, ActionType actionType, InputAction.CallbackContext context)
        {
            var device = context.control.device;
            // The switch event fires only on the change to a gamepad, not on every gamepad input.
            // Other device types leave the flag unchanged.
            if (device is Gamepad && !IsUsingGamepad)
            {
                IsUsingGamepad = true;
                SwitchedGamepadAction?.Invoke();
            }
            else if (device is Keyboard || device is Mouse)
            {
                IsUsingGamepad = false;
            }

            // Device tracking runs before this check, so input with no active viewer still updates
            // IsUsingGamepad.
            var viewer = GetActiveViewer();
            if (viewer == null)
            {
                return;
            }

            // Every matching entry runs, so duplicate entries in the array all fire.
            foreach (var userInputAction in viewer.UserInputActionArray)
            {
                if (userInputAction.ActionMap == actionMap && userInputAction.ActionType == actionType)
                {
                    userInputAction.CallbackAction.Invoke(context);
                }
            }
        }
    }
}
