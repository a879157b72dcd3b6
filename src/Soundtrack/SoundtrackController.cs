/*
 * Runs the soundtrack screen. At scene start it loads the sound master data and the UI sprite
 * atlas, then initializes the background, list, play, export and input viewers and wires them
 * together with callbacks: input calls into the list and play viewers, and the play viewer reports
 * back to the list. It also sets up the gamepad guide and, on PC, the mouse UI. Teardown is split
 * into PreTerminate, which blocks pointer input, and Terminate, which unhooks events and releases
 * the UI atlas. The play and select handlers share the selection stored in
 * DXAppRuntimeDataManager.CurrentSelectedSoundtrackIndex.
 */
using System.Threading.Tasks;
using Seldalia.AppCommon.RuntimeDevice;
using Seldalia.AppCommon.System;
using Seldalia.DXApp.RuntimeData;
using Seldalia.DXApp.System;
using Seldalia.AppCommon.CommonDialog;
using Seldalia.AppCommon.SceneLoad;
using Seldalia.AppCommon.UserInput;
using Seldalia.AppCommon.MouseUI;
using UnityEngine;
using UnityEngine.UI;

namespace Seldalia.DXApp.Soundtrack
{
    [RequireComponent(typeof(SoundInfoMasterDataLoader))]
    public class SoundtrackController : MonoBehaviour
    {
        private SoundtrackUISpriteAtlasLoader SoundtrackUISpriteAssetLoader { get; set; }
            = new SoundtrackUISpriteAtlasLoader();

        [SerializeField] private SoundtrackBackgroundViewer targetSoundBackgroundViewer;
        [SerializeField] private SoundInfoMasterDataLoader targetSoundMasterDataLoader;
        [SerializeField] private SoundtrackListViewer targetSoundtrackListViewer;
        [SerializeField] private SoundtrackPlayViewer targetSoundtrackPlayViewer;
        [SerializeField] private SoundtrackListInputViewer targetSoundtrackListInputViewer;
        [SerializeField] private SoundtrackExportViewer targetSoundtrackExportViewer;

        [SerializeField]
        private Image mouseInputLimitImage;

        [SerializeField]
        private float userInputGuideListViewFadeTime;

        [SerializeField]
        private float mouseUIFadeTime;

        /// <summary>
        /// シーン開始時の初期化処理
        /// </summary>
        public async Task Init()
        {
            // Lets pointer clicks pass through the limit image during the scene; PreTerminate
            // turns raycasts back on.
            mouseInputLimitImage.raycastTarget = false;

            // Must finish first, because the list, play and export viewers below each receive
            // MasterData.
            await targetSoundMasterDataLoader.LoadMasterData();

            // サウンドトラックで使用するUIのスプライトアトラスをロードする
            await SoundtrackUISpriteAssetLoader.LoadSpriteAtlas();

            await targetSoundBackgroundViewer.Init();

            // Passes this controller's play and select handlers, so list events update the shared
            // selection index and move the input viewer's cursor; the atlas data comes from the
            // load awaited above.
            targetSoundtrackListViewer.Init
            (
                targetSoundMasterDataLoader.MasterData,
                PlaySelectingSoundtrack,
                SelectSoundtrackView,
                targetSoundtrackListInputViewer.ChangeActiveCursorUI,
                // スプライトアトラスの情報を保持する
                SoundtrackUISpriteAssetLoader.SpriteAtlasData
            );

            // The play viewer reports back through these callbacks: FinishedLastSound when the
            // last sound ends, the list's play-view update, and ScrollSoundtrackPlaySound to bring
            // a sound into view in the list.
            targetSoundtrackPlayViewer.Init
            (
                targetSoundMasterDataLoader.MasterData,
                FinishedLastSound,
                targetSoundtrackListViewer.UpdateSoundPlayViewObject,
                ScrollSoundtrackPlaySound,
                targetSoundtrackListViewer.IsShowingSoundtrackList,
                // スプライトアトラスの情報を保持する
                SoundtrackUISpriteAssetLoader.SpriteAtlasData
            );

            targetSoundtrackExportViewer.Init(targetSoundMasterDataLoader.MasterData);

            // Initialized after the other viewers because it receives their methods as bound
            // delegates; each input action calls straight into the list, play or export viewer, or
            // into a handler here.
            targetSoundtrackListInputViewer.Init
            (
                targetSoundtrackListViewer.GetCurrentViewObjectRectTransform,
                targetSoundtrackListViewer.SelectPreviousSoundtrackView,
                targetSoundtrackListViewer.SelectNextSoundtrackView,
                targetSoundtrackPlayViewer.UpVolume,
                targetSoundtrackPlayViewer.DownVolume,
                PlaySelectingSoundtrack,
                targetSoundtrackPlayViewer.CuePlayingSoundtrack,
                targetSoundtrackPlayViewer.PlayNextSoundtrack,
                targetSoundtrackPlayViewer.ChangeMute,
                targetSoundtrackListViewer.UpdateScrollValue,
                targetSoundtrackListViewer.SwitchSoundtrackVisibility,
                targetSoundtrackExportViewer.ConfirmExportAction,
                targetSoundtrackListViewer.SkipPreviousSoundtrack,
                targetSoundtrackListViewer.SkipNextSoundtrack,
                targetSoundtrackListViewer.UpdatePlayingCursorUI,
                targetSoundtrackListViewer.UpdateSelectedImage,
                BackToTopSceneAction,
                targetSoundtrackPlayViewer.ShowSoundPlayInfoUI,
                targetSoundtrackListViewer.IsSelectedMaxSoundtrackIndex
            );

            // Input is enabled only after every callback above is in place.
            targetSoundtrackListInputViewer.Active();

            // ゲームパッドのUIのフェード時間を設定する
            SingletonMonoBehaviour<UserInputManager>.Instance.SetFadeInTime(userInputGuideListViewFadeTime);
            SingletonMonoBehaviour<UserInputManager>.Instance.SetFadeOutTime(userInputGuideListViewFadeTime);

            SingletonMonoBehaviour<UserInputManager>.Instance.ShowUserInputGuideView();
            // Registered with the same method group that Terminate removes; delegates for the same
            // target and method compare equal, so the removal matches.
            SingletonMonoBehaviour<UserInputManager>.Instance.AddSwitchedGamepadEvent(targetSoundtrackPlayViewer.ShowSoundPlayInfoUI);

            // PCの場合はマウスUIを設定して表示する
            if (Singleton<RuntimeDeviceManager>.Instance.IsRuntimeOnPC())
            {
                SingletonMonoBehaviour<MouseUIManager>.Instance.SetActivePaginationMouseUI(false);
                SingletonMonoBehaviour<MouseUIManager>.Instance.SetFadeTime(mouseUIFadeTime);
                SingletonMonoBehaviour<MouseUIManager>.Instance.SetBackToTopSceneAction(BackToTopSceneAction);
                SingletonMonoBehaviour<MouseUIManager>.Instance.SetActiveBackToTopSceneButton(true);
                SingletonMonoBehaviour<MouseUIManager>.Instance.ShowMouseUI();
            }

            // Runs on every platform, so the mouse UI fade time is set even when the PC branch is
            // skipped.
            SingletonMonoBehaviour<MouseUIManager>.Instance.SetFadeTime(mouseUIFadeTime);
        }

        /// <summary>
        /// シーン終了時の事前終了処理
        /// </summary>
        public void PreTerminate()
        {
            // With raycasts on, the limit image catches pointer clicks aimed at the UI it covers
            // while the scene is being left.
            mouseInputLimitImage.raycastTarget = true;
        }

        /// <summary>
        /// シーン終了時の終了処理
        /// </summary>
        public void Terminate()
        {
            SingletonMonoBehaviour<UserInputManager>.Instance.RemoveSwitchedGamepadEvent(targetSoundtrackPlayViewer.ShowSoundPlayInfoUI);
            targetSoundtrackListInputViewer.Inactive();

            // サウンドトラックで使用したUIのスプライトアトラスを削除する
            SoundtrackUISpriteAssetLoader.RemoveSpriteAtlas();

            targetSoundtrackListViewer.Terminate();
        }

        /// <summary>
        /// 選択しているサウンドトラックを再生する
        /// </summary>
        private void PlaySelectingSoundtrack()
        {
            // Plays whichever index the runtime data holds, which is the value last stored by
            // SelectSoundtrackView or by another writer of that index.
            targetSoundtrackPlayViewer.OperateSoundSourcePlay(Singleton<DXAppRuntimeDataManager>.Instance.CurrentSelectedSoundtrackIndex);
        }

        /// <summary>
        /// サウンドトラック表示で指定のサウンドトラックを表示する
        /// </summary>
        /// <param name="soundIndex">選択しているサウンドトラックのindex</param>
        private void SelectSoundtrackView(int soundIndex)
        {
            // 最小値未満の場合は処理しない
            if(soundIndex < 0)
            {
                // Only negative indexes are turned away here; this method checks no upper bound.
                return;
            }

            Singleton<DXAppRuntimeDataManager>.Instance.CurrentSelectedSoundtrackIndex = soundIndex;
            
            // カーソル用UIを移動する
            targetSoundtrackListInputViewer.MoveCursorUI();
        }

        /// <summary>
        /// サウンドトラック再生の音源のスクロール画面に目的の音源名を表示する
        /// </summary>
        /// <param name="soundIndex">指定の音源名のインデックス</param>
        private void ScrollSoundtrackPlaySound(int soundIndex)
        {
            // サウンドトラック表示でスクロールする必要があるか
            int topShowingSoundIndex = targetSoundtrackListViewer.GetShowingTopSoundtrackIndex();
            // Example for the lower case: with top 3 and 5 visible rows, sound 7 meets 3 + 5 - 1
            // <= 7 and scrolls to 7 - 5 + 2 = 4. A sound strictly between the edges, such as 4 to
            // 6, causes no scroll.
            int maxVisibleOneSceneViewCount = targetSoundtrackListViewer.MaxVisibleViewCount;

            // 上の場合
            if (topShowingSoundIndex >= soundIndex)
            {
                // サウンドトラックを一段下げる
                if (soundIndex == 0)
                {
                    // Index 0 has no row above it, so the list scrolls to 0 instead of -1.
                    targetSoundtrackListViewer.ScrollTargetSoundtrackIndex(soundIndex);
                }
                else
                {
                    // Example: top 3 and sound 3 scroll to 2, which leaves one row above the
                    // selected sound.
                    targetSoundtrackListViewer.ScrollTargetSoundtrackIndex(soundIndex - 1);
                }
            }
            // 下の場合
            else if (topShowingSoundIndex + maxVisibleOneSceneViewCount - 1 <= soundIndex)
            {
                // サウンドトラックを一段上げる
                targetSoundtrackListViewer.ScrollTargetSoundtrackIndex(
                    soundIndex - maxVisibleOneSceneViewCount + 2);
            }

            // The selection and the selected image are updated in every case, whether or not a
            // scroll happened.
            SelectSoundtrackView(soundIndex);
            targetSoundtrackListViewer.UpdateSelectedImage();
        }

        /// <summary>
        /// 最後の音源の再生が終了_サウンドトラックの演出を終える
        /// </summary>
        private void FinishedLastSound()
        {
            // Resets the screen after the final sound: selection goes back to the first entry, the
            // list scrolls to the top, and -1 is passed to the list's play-view update.
            SelectSoundtrackView(0);
            targetSoundtrackListViewer.ScrollTargetSoundtrackIndex(0);
            targetSoundtrackListViewer.UpdateSoundPlayViewObject(-1);
            targetSoundtrackListViewer.UpdateSelectedImage();
        }

        /// <summary>
        /// Shared by the input viewer and, on PC, the mouse UI button to ask about returning to the
        /// top scene.
        /// </summary>
        private void BackToTopSceneAction()
        {
            if (Singleton<RuntimeDeviceManager>.Instance.IsRuntimeOnPC())
            {
                SingletonMonoBehaviour<MouseUIManager>.Instance.HideMouseUI();
            }

            // The mouse UI is hidden first; moving to the top scene happens only if the dialog is
            // confirmed.
            var commonDialogModel = new CommonDialogModel(
                    () =>
                    {
                        SingletonMonoBehaviour<SceneLoadManager>.Instance.LoadScene((int)DXAppConstant.SceneId.TopScene);
                    },
                    () =>
                    {
                    }
                );

            // The cancel callback is empty, so declining runs nothing here.
            SingletonMonoBehaviour<CommonDialogManager>.Instance.Open(CommonDialogType.BackToTopDialog, commonDialogModel);
        }
    }
}
