/*
 * Tests the artwork and credit page scenes and the sample dialog scene. Most tests type commands
 * into a fresh player run and read its shows. One test runs in process, so it can load scenes one
 * after another and read the page sprite between loads.
 */
using Seldalia.DXApp.System;
using Xunit;

namespace DXApp.Tests
{
    public class PageSceneTests
    {
        [Fact]
        public void ArtworkPagesTurnWithinTheSetAndBackAsksFirst()
        {
            // Left on the first page keeps page 1 of 5. Four Next clicks reach page 5, and right
            // there keeps it. The cancel pad asks first, CancelButton stays in the scene, and Back
            // then OK reaches the top.
            var output = PlayerRun.Play("ArtWorkScene", true, "wait 2", "show",
                "pad Dpad -1 0", "release Dpad", "wait 0.2", "show",
                "click NextPageButton", "click NextPageButton", "click NextPageButton", "click NextPageButton", "pad Dpad 1 0", "release Dpad", "wait 0.2", "show",
                "pad CancelSelectContent", "release CancelSelectContent", "wait 0.2", "show", "click CancelButton", "wait 0.3", "show",
                "click BackToTopButton", "wait 0.2", "click OkButton", "wait 0.5", "show");
            var shows = PlayerRun.Shows(output);
            Assert.Contains("KeyGuide [alpha 1.00] [image sprite=Artwork_KeyGuide]", shows[0]);
            Assert.Contains("Page [image sprite=ArtWork_00]", shows[1]);
            Assert.Contains("\"1 / 5\"", shows[1]);
            Assert.Contains("Page [image sprite=ArtWork_04]", shows[2]);
            Assert.Contains("\"5 / 5\"", shows[2]);
            Assert.Contains("\"Return to the top menu?\"", shows[3]);
            Assert.Contains("ArtWorkScene", shows[4]);
            Assert.DoesNotContain("OkButton", shows[4]);
            Assert.Contains("TopScene", shows[5]);
        }

        [Fact]
        public void CreditsTurnPagesAndGoBackWithoutADialog()
        {
            // Right moves from Credit_00 to Credit_01. Two Next clicks end on Credit_02, so the
            // last page holds. Back leaves with no dialog, so no OkButton appears.
            var output = PlayerRun.Play("CreditScene", true, "wait 2", "pad Dpad 1 0", "release Dpad", "wait 0.2", "show",
                "click NextPageButton", "click NextPageButton", "wait 0.2", "show", "click BackToTopButton", "wait 0.5", "show");
            var shows = PlayerRun.Shows(output);
            Assert.Contains("Page [image sprite=Credit_01]", shows[0]);
            // Credits have no page number display, unlike the artwork pages.
            Assert.DoesNotContain("PageNumber", shows[0]);
            Assert.Contains("Page [image sprite=Credit_02]", shows[1]);
            Assert.Contains("TopScene", shows[2]);
            Assert.DoesNotContain("OkButton", shows[2]);
        }

        [Fact]
        public void ArtworkKeepsItsPageAndCreditsStartAtTheFirst()
        {
            InProcess.StartAtTop();
            InProcess.Load(DXAppConstant.SceneId.ArtWorkScene, 0.5f);
            // Two right presses move artwork from ArtWork_00 to ArtWork_02, the page that must
            // come back after the credit scene.
            InProcess.Press("Dpad", 1, 0);
            InProcess.Press("Dpad", 1, 0);

            InProcess.Load(DXAppConstant.SceneId.CreditScene, 0.5f);
            // Credits start again at their first page after each load.
            Assert.Equal("Credit_00", InProcess.Sprite("Page"));
            InProcess.Load(DXAppConstant.SceneId.ArtWorkScene, 0.5f);
            Assert.Equal("ArtWork_02", InProcess.Sprite("Page"));
        }

        [Fact]
        public void SampleToolOpensTheDialogInEachLanguageInTurn()
        {
            // The shown dialog text goes English, Japanese, English. The log must name both
            // languages it showed.
            var output = PlayerRun.Play("SampleScene", true, "wait 2", "key Space", "wait 0.2", "show", "click OkButton",
                "key A", "wait 0.8", "show", "click OkButton", "wait 1.2", "show", "click OkButton", "wait 1");
            var shows = PlayerRun.Shows(output);
            Assert.Contains("\"Return to the top menu?\"", shows[0]);
            Assert.Contains("\"トップメニューに戻りますか？\"", shows[1]);
            Assert.Contains("\"Return to the top menu?\"", shows[2]);
            Assert.Contains("ダイアログ表示：Japanese", output);
            Assert.Contains("ダイアログ表示：English", output);
        }
    }
}
