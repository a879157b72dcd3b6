/*
 * Boots the app. Before the first scene loads, a static hook sends any other starting scene
 * through the init scene and remembers where to go next. Start then refreshes the UI canvases of
 * the shared managers, loads user data and the input guide atlas, switches PC builds to full
 * screen, loads dialog master data and checks the purchase. Only a confirmed purchase leads on to
 * audio setup and loading the remembered scene, which is the top scene unless the hook recorded
 * another.
 */
using Seldalia.AppCommon.CommonDialog;
using Seldalia.AppCommon.Extension;
using Seldalia.AppCommon.MouseUI;
using Seldalia.AppCommon.PurchaseCheck;
using Seldalia.AppCommon.RuntimeDevice;
using Seldalia.AppCommon.SceneLoad;
using Seldalia.AppCommon.ScreenMode;
using Seldalia.AppCommon.System;
using Seldalia.AppCommon.UserData;
using Seldalia.AppCommon.UserInput;
using Seldalia.DXApp.System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Seldalia.DXApp.Init
{
    /// <summary>
    /// 初期化シーン
    /// </summary>
    public class InitSceneController : ABaseScene
    {
        [SerializeField]
        private SteamPurchaseConfirmation steamPurchaseConfirmation;
        [SerializeField]
        private ScreenModeChanger screenModeChanger;

        public override string GetInputKeySceneName()
        {
            return string.Empty;
        }

        private async void Start()
        {
            UpdateSceneCanvas();
            MouseUIManager.Instance.UpdateManagerUICanvas();
            CommonDialogManager.Instance.UpdateManagerUICanvas();
            UserInputManager.Instance.UpdateManagerUICanvas();
            SceneLoadManager.Instance.UpdateManagerUICanvas();
            UserDataManager.Instance.LoadUserData();
            UserInputManager.Instance.LoadInputKeyGuideSpriteAtlas();

            if (RuntimeDeviceManager.Instance.IsRuntimeOnPC())
            {
                //フルスクリーンに移行
                screenModeChanger.Init();
                // This is awaited, so the screen mode switch finishes before dialog data loads and
                // the purchase check runs.
                await screenModeChanger.ChangeToFullScreen();
            }
            await CommonDialogManager.Instance.LoadDialogMasterData();
            steamPurchaseConfirmation.PurchaseConfirmation();
            // If the purchase is not confirmed, no next scene is loaded and the app stays in this
            // scene.
            if (steamPurchaseConfirmation.IsPurchaseConfirmed)
            {
                //Audioコンフィグの設定
                if (RuntimeDeviceManager.Instance.IsRuntimeOnPC())
                {
                    var audioConfiguration = AudioSettings.GetConfiguration();
                    Debug.LogFormat("Audioコンフィグ設定前\nDSPBufferSize：{0}\nSampleRate：{1}", audioConfiguration.dspBufferSize, audioConfiguration.sampleRate);
                    audioConfiguration.dspBufferSize = 2048;
                    audioConfiguration.sampleRate = 96000;
                    // Reset applies the 2048-sample DSP buffer and the 96000 Hz sample rate to the
                    // audio output. The log at the next step then reads the configuration back on
                    // every platform.
                    AudioSettings.Reset(audioConfiguration);
                    Debug.LogFormat("Audioコンフィグを設定します\nDSPBufferSize：{0}\nSampleRate：{1}", audioConfiguration.dspBufferSize, audioConfiguration.sampleRate);
                }

                var config = AudioSettings.GetConfiguration();
                Debug.LogFormat("Audio設定 DSP:{0} SampleRate:{1}", config.dspBufferSize, config.sampleRate);

                SceneLoadManager.Instance.LoadScene((int)nextSceneId);
            }
        }
        /// <summary>
        /// Only SceneLoadViaInitScene changes this value, so a normal start from the init scene
        /// keeps the TopScene default.
        /// </summary>
        private static DXAppConstant.SceneId nextSceneId = DXAppConstant.SceneId.TopScene;
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void SceneLoadViaInitScene()
        {
            var initScene = SceneManager.GetSceneByName(DXAppConstant.SceneId.InitScene.ToString());
            // When the init scene is not loaded, play began in another scene. That scene's build
            // index is cast straight to SceneId, which requires build indices to match the enum.
            // For example, index 4 becomes CreditScene before build index 0 is loaded.
            if (!initScene.IsValid())
            {
                //InitSceneを通してから遷移したいシーンを検知
                //読み込みが必要になるため、InitSceneへ遷移する
                var nextScene = SceneManager.GetActiveScene();
                Debug.LogFormat("InitScene経由で読み込みます。：{0}", nextScene.name);
                nextSceneId = (DXAppConstant.SceneId)nextScene.buildIndex;
                SceneManager.LoadScene((int)DXAppConstant.SceneId.InitScene);
            }
        }
    }
}
