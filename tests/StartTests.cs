/*
 * Checks the start gate: an unpaid run stays at InitScene with an OK dialog and never reaches the
 * scene asked for, while a paid run goes through InitScene to that scene.
 */
using System.Linq;
using Xunit;

namespace DXApp.Tests
{
    public class StartTests
    {
        [Fact]
        public void UnpaidStartStaysAtInitSceneWithTheErrorDialog()
        {
            var output = PlayerRun.Play("ArtWorkScene", false, "wait 2", "show");
            var screen = PlayerRun.Shows(output).Last();
            Assert.Contains("InitScene", screen);
            Assert.DoesNotContain("ArtWorkScene", screen);
            Assert.Contains("OkButton", screen);
        }

        [Fact]
        public void PaidStartPassesInitSceneToTheSceneStartedFrom()
        {
            var output = PlayerRun.Play("ArtWorkScene", true, "wait 2", "show");
            Assert.Contains("ArtWorkScene", PlayerRun.Shows(output).Last());
        }
    }
}
