/*
 * Runs the credit scene. On load it starts at page 0, switches the asset path manager to credit
 * sprites and initialises the shared pagination controller in non-art mode. Its back action loads
 * the top scene directly, without the confirmation dialog the artwork scene shows.
 */
using Seldalia.AppCommon.AssetLoader;
using Seldalia.AppCommon.Pagination;
using Seldalia.AppCommon.RuntimeData;
using Seldalia.AppCommon.SceneLoad;
using Seldalia.AppCommon.System;
using Seldalia.DXApp.System;
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Seldalia.DXApp.Credit
{
    /// <summary>
    /// クレジットシーン
    /// </summary>
    public class CreditSceneController : ABaseScene
    {
        [SerializeField]
        private PaginationController paginationController;

        public override string GetInputKeySceneName()
        {
            return string.Empty;
        }

        public override void PreImmediatelyUnloadScene()
        {
            paginationController.InactiveArtImageInputViewer();
        }

        public override async Task PostImmediatelyLoadScene()
        {
            await Init();
        }

        /// <summary>
        /// 初期化 シーン開始
        /// </summary>
        private async Task Init()
        {
            UpdateSceneCanvas();
            // Credits always open at the first page, because the page is not saved on unload as it
            // is in the artwork scene.
            Singleton<RuntimeDataManager>.Instance.CurrentSelectedPage = 0;
            Singleton<AssetPathManager>.Instance.SetCreditSprite();

            //ページネーションの初期化
            await paginationController.Init(
                () =>
                {
                    SceneLoadManager.Instance.LoadScene((int)DXAppConstant.SceneId.TopScene);
                },
                isArt: false);
        }
    }
}
