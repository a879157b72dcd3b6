/*
 * Connects the soundtrack screen to the scene-loading base class. Each lifecycle override forwards
 * to SoundtrackController: pre-unload blocks input, immediate unload tears the screen down, and
 * post-load refreshes the scene canvas before the controller's Init runs.
 */
using System.Threading.Tasks;
using Seldalia.AppCommon.SceneLoad;
using UnityEngine;

namespace Seldalia.DXApp.Soundtrack
{
    public class SoundtrackSceneController : ABaseScene
    {
        [SerializeField]
        private SoundtrackController soundtrackController;

        public override string GetInputKeySceneName()
        {
            return "Soundtrack";
        }

        public override void PreUnloadScene()
        {
            soundtrackController.PreTerminate();
        }

        public override void PreImmediatelyUnloadScene()
        {
            soundtrackController.Terminate();
        }

        public override async Task PostImmediatelyLoadScene()
        {
            await Init();
        }

        private async Task Init()
        {
            UpdateSceneCanvas();
            await soundtrackController.Init();
        }
    }
}
