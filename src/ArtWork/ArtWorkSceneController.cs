/*
 * Runs the artwork gallery scene. On load it restores the page last viewed here, points the asset
 * path manager at art sprites, initialises the shared pagination controller in art mode and shows
 * the input guide with this scene's fade times. On unload it deactivates the image input viewer
 * and saves the current page for the next visit. The back action asks for confirmation before it
 * returns to the top scene.
 */
using Seldalia.AppCommon.AssetLoader;
using Seldalia.AppCommon.CommonDialog;
using Seldalia.AppCommon.Pagination;
using Seldalia.AppCommon.RuntimeData;
using Seldalia.AppCommon.SceneLoad;
using Seldalia.AppCommon.System;
using Seldalia.AppCommon.UserInput;
using Seldalia.DXApp.System;
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Seldalia.DXApp.ArtWork
{
    /// <summary>
    /// アートワークシーン
    /// </summary>
    public class ArtWorkSceneController : ABaseScene
    {
        [SerializeField]
        private PaginationController paginationController;

        [SerializeField]
        private float guideFadeInTime;
        [SerializeField]
        private float guideFadeOutTime;

        public override string GetInputKeySceneName()
        {
            // Unlike the credit and init scenes, which return an empty string, this scene supplies
            // a name for input key lookup.
            return "Artwork";
        }

        public override void PreImmediatelyUnloadScene()
        {
            paginationController.InactiveArtImageInputViewer();
            // The page is copied out before the scene goes so that Init can restore it. The credit
            // scene resets CurrentSelectedPage to 0, so the artwork page needs its own slot.
            Singleton<RuntimeDataManager>.Instance.SelectedPageInArtWorkScene = Singleton<RuntimeDataManager>.Instance.CurrentSelectedPage;
        }

        public override async Task PostImmediatelyLoadScene()
        {
            await Init();
            // This runs only after Init's await completes, so pagination is already initialised.
            paginationController.UpdatePaginationBackgroundImageDefaultColor();
        }

        /// <summary>
        /// 初期化 シーン開始
        /// </summary>
        private async Task Init()
        {
            UpdateSceneCanvas();
            Singleton<RuntimeDataManager>.Instance.CurrentSelectedPage = Singleton<RuntimeDataManager>.Instance.SelectedPageInArtWorkScene;
            Singleton<AssetPathManager>.Instance.SetArtSprite();

            //ページネーションの初期化
            await paginationController.Init(BackToTopSceneAction, isArt: true);

            // Both fade times are set from the serialized fields before the guide is shown.
            UserInputManager.Instance.SetFadeInTime(guideFadeInTime);
            UserInputManager.Instance.SetFadeOutTime(guideFadeOutTime);
            UserInputManager.Instance.ShowUserInputGuideView();
        }

        /// <summary>
        /// 戻るボタン押下時の処理　ダイアログ表示
        /// </summary>
        private void BackToTopSceneAction()
        {
            //Topシーンに戻る
            void openAction()
            {
                SceneLoadManager.Instance.LoadScene((int)DXAppConstant.SceneId.TopScene);
            }

            //何もしない
            void closeAction()
            {
                // Cancel leaves the app on this scene.
                return;
            }

            var model = new CommonDialogModel(openAction, closeAction);
            CommonDialogManager.Instance.Open(CommonDialogType.ConfirmationMessageWithCancel, model);
        }
    }
}
