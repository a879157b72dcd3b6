/*
 * Shows the sprites of one atlas as pages, one at a time, and keeps the current page index in
 * RuntimeDataManager rather than in this component. Init loads the atlas, shows the stored page,
 * and passes page-turn and back actions to the input viewer and, on PC, to the mouse overlay. Both
 * input routes end in ShowPage, which clamps the index. RemoveSpriteAtlas is called before each
 * load and on destroy.
 */
using System;
using System.Threading.Tasks;
using Seldalia.AppCommon.MouseUI;
using Seldalia.AppCommon.RuntimeData;
using Seldalia.AppCommon.RuntimeDevice;
using Seldalia.AppCommon.System;
using UnityEngine;
using UnityEngine.UI;

namespace Seldalia.AppCommon.Pagination
{
    /// <summary>
    /// スプライトアトラスのスプライトをページとして1枚ずつ表示するクラス
    /// </summary>
    public class PaginationController : MonoBehaviour
    {
        [SerializeField]
        private Image pageImage;
        [SerializeField]
        private Image backgroundImage;
        [SerializeField]
        private Color backgroundDefaultColor;
        [SerializeField]
        private Text pageNumberText;
        [SerializeField]
        private PaginationInputViewer inputViewer;

        private PaginationSpriteAtlasLoader PageSpriteAtlasLoader { get; set; } = new PaginationSpriteAtlasLoader();
        private Sprite[] PageSprites { get; set; }

        /// <summary>
        /// AssetPathManager のページを読み込み、選択中のページを表示して入力を受け付ける
        /// </summary>
        /// <param name="backAction">戻る操作で実行するアクション</param>
        /// <param name="isArt">アートワークの時はページ番号を表示する</param>
        public async Task Init(Action backAction, bool isArt)
        {
            PageSpriteAtlasLoader.RemoveSpriteAtlas();
            // The await means the sprites, text and input below are only set up once the atlas has
            // loaded.
            await PageSpriteAtlasLoader.LoadSpriteAtlas();
            // Page index n shows PageSprites[n], in the order GetSprites fills the array.
            PageSprites = new Sprite[PageSpriteAtlasLoader.SpriteAtlasData.spriteCount];
            PageSpriteAtlasLoader.SpriteAtlasData.GetSprites(PageSprites);

            pageNumberText.gameObject.SetActive(isArt);
            // Shows the stored page before input is enabled; a stored index beyond this atlas is
            // clamped, e.g. 12 with 10 sprites shows 10 / 10 and stores 9.
            ShowPage(Singleton<RuntimeDataManager>.Instance.CurrentSelectedPage);

            inputViewer.Init(PreviousPage, NextPage, backAction);
            inputViewer.Active();

            // Only standalone PC players get the mouse overlay; the editor is reported as Editor,
            // not PC, so it is skipped there.
            if (Singleton<RuntimeDeviceManager>.Instance.IsRuntimeOnPC())
            {
                var mouseUIManager = SingletonMonoBehaviour<MouseUIManager>.Instance;
                mouseUIManager.SetActivePaginationMouseUI(true);
                mouseUIManager.SetPaginationAction(PreviousPage, NextPage);
                // The back-to-top button runs the same back action as the cancel input.
                mouseUIManager.SetBackToTopSceneAction(backAction);
                mouseUIManager.SetActiveBackToTopSceneButton(true);
                mouseUIManager.ShowMouseUI();
            }
        }

        /// <summary>
        /// 入力を受け付けないようにする
        /// </summary>
        public void InactiveArtImageInputViewer()
        {
            // Inactive also clears the held d-pad value and stops any long-hold repeat before
            // unregistering the viewer.
            inputViewer.Inactive();
        }

        /// <summary>
        /// 背景色を既定の色に戻す
        /// </summary>
        public void UpdatePaginationBackgroundImageDefaultColor()
        {
            backgroundImage.color = backgroundDefaultColor;
        }

        private void PreviousPage()
        {
            ShowPage(Singleton<RuntimeDataManager>.Instance.CurrentSelectedPage - 1);
        }

        private void NextPage()
        {
            ShowPage(Singleton<RuntimeDataManager>.Instance.CurrentSelectedPage + 1);
        }

        /// <summary>
        /// ページを表示する (最初と最後のページで止まる)
        /// </summary>
        private void ShowPage(int page)
        {
            // The ends stop rather than wrap: on the first page PreviousPage asks for -1 and the
            // view stays at 0.
            page = Mathf.Clamp(page, 0, PageSprites.Length - 1);
            // The clamped index is written back, so the next turn starts from the page actually
            // shown.
            Singleton<RuntimeDataManager>.Instance.CurrentSelectedPage = page;
            pageImage.sprite = PageSprites[page];
            // The label is 1-based, so index 2 of 5 sprites reads 3 / 5; it is updated even when
            // hidden because isArt was false.
            pageNumberText.text = string.Format("{0} / {1}", page + 1, PageSprites.Length);
        }

        private void OnDestroy()
        {
            PageSpriteAtlasLoader.RemoveSpriteAtlas();
        }
    }
}
