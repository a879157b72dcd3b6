/*
 * Tests shared app library parts in process: sound sources that are loaded and released by
 * reference count, the sound master data loader, the hooks a scene load calls, and the common
 * dialog manager. Each test calls InProcess.Boot first. The app's static state lives on between
 * tests, so a test that records into a static list clears that list before it starts.
 * InProcess.Wait drives async loads to the end by running engine frames, and InProcess.Pump lets
 * scene and dialog changes run.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Seldalia.AppCommon.CommonDialog;
using Seldalia.AppCommon.SceneLoad;
using Seldalia.DXApp.Soundtrack;
using UnityEngine;
using Xunit;

namespace DXApp.Tests
{
    public class CommonLibraryTests
    {
        /// <summary>
        /// Resources path prefix that takes the track's last digit, so Track + "1" loads the clip
        /// that the loaders get for "Track01".
        /// </summary>
        private const string Track = "Soundtrack/SoundSource/Track0";

        [Fact]
        public void SoundSourcesAreReleasedWhenTheirLastReferenceGoes()
        {
            InProcess.Boot();
            var first = new SoundSourceLoader();
            var second = new SoundSourceLoader();
            // Both loaders load the same name, so Assert.Same below checks that they share one
            // clip instance, not just two equal clips.
            InProcess.Wait(first.LoadSoundSource("Track01", CancellationToken.None));
            InProcess.Wait(second.LoadSoundSource("Track01", CancellationToken.None));
            var clip = first.SoundSourceAudioClip;
            Assert.Same(clip, second.SoundSourceAudioClip);

            // The first loader moves on: Track01 is still held by the second.
            InProcess.Wait(first.LoadSoundSource("Track02", CancellationToken.None));
            // The first loader now releases the references it no longer needs. The second loader
            // still holds Track01, so Resources.Load must return the very same instance.
            first.RemoveUnnecessaryAssetReference();
            Assert.Same(clip, Resources.Load<AudioClip>(Track + "1"));

            // The last reference goes: the clip is released, a new load reads it again.
            second.RemoveAllAssetReference();
            // With the last holder gone, a fresh load gives a new instance, which shows the clip
            // was unloaded and read again.
            Assert.NotSame(clip, Resources.Load<AudioClip>(Track + "1"));
            // This release keeps the first loader's Track02 reference from lasting into later
            // tests, since static state is shared between them.
            first.RemoveAllAssetReference();
        }

        [Fact]
        public void ACancelledLoadLeavesNothingReferenced()
        {
            InProcess.Boot();
            var loader = new SoundSourceLoader();
            // The token starts cancelled. InProcess.Wait rethrows a failed task's exception, so
            // this line also requires the cancelled load to end without throwing.
            InProcess.Wait(loader.LoadSoundSource("Track03", new CancellationToken(true)));
            Assert.Null(loader.SoundSourceAudioClip);
            // This instance is taken before the cleanup, so that the comparison below can show
            // whether the cancelled load's asset was released.
            var loaded = Resources.Load<AudioClip>(Track + "3");

            loader.RemoveUnnecessaryAssetReference();
            Assert.NotSame(loaded, Resources.Load<AudioClip>(Track + "3"));
        }

        [Fact]
        public void MasterDataLoadsThroughItsLoader()
        {
            InProcess.Boot();
            // The loader is a component, so it must be added to a GameObject rather than
            // constructed.
            var loader = new GameObject("Loader").AddComponent<SoundInfoMasterDataLoader>();
            InProcess.Wait(loader.LoadMasterData());

            var tracks = loader.MasterData.TargetSoundInfoArray;
            // There are 20 entries, numbered from 1. Sprite names carry the two-digit track
            // number, e.g. entry 0 gives SoundTitle_01.
            Assert.Equal(20, tracks.Length);
            Assert.Equal(1, tracks[0].SoundNumber);
            Assert.Equal("Track20", tracks[19].SoundSourceName);
            Assert.Equal("SoundTitle_01", tracks[0].SoundTitleSpriteName);
            Assert.Equal("SoundTitle_Selecting_01", tracks[0].SelectingSoundTitleSpriteName);
            Assert.Equal("SoundTitle_NotSelected_01", tracks[0].NotSelectedSoundTitleSpriteName);
        }

        [Fact]
        public void SceneLoadCallsTheHooksInOrder()
        {
            InProcess.Boot();
            RecordingScene.Calls.Clear();
            new GameObject("From").AddComponent<RecordingScene>();
            // Scene 11's builder creates the "To" object only when the load reaches that scene.
            // That is why "To Awake" comes after From's unload hooks in the expected list.
            EngineHost.RegisterScene(11, "To", () => new GameObject("To").AddComponent<RecordingScene>());
            // This pump runs From's Awake before the load starts.
            InProcess.Pump(0.1f);

            SceneLoadManager.Instance.LoadScene(11);
            InProcess.Pump(0.3f);
            // The old scene gets PreUnloadScene and then PreImmediatelyUnloadScene before the new
            // scene wakes, and PostImmediatelyLoadScene is called last.
            Assert.Equal(new[] { "From Awake", "From PreUnloadScene", "From PreImmediatelyUnloadScene", "To Awake", "To PostImmediatelyLoadScene" },
                RecordingScene.Calls);
        }

        [Fact]
        public void ADialogButtonClosesItAndRunsItsAction()
        {
            InProcess.Boot();
            InProcess.Pump(0.1f);
            var ran = new List<string>();
            var dialogs = CommonDialogManager.Instance;
            // A second Open replaces this dialog. Its callbacks must never reach ran, as the
            // assert after the cancel click shows.
            dialogs.Open(CommonDialogType.Confirm, new CommonDialogModel(() => ran.Add("replaced ok"), () => ran.Add("replaced cancel")));
            dialogs.Open(CommonDialogType.BackToTopDialog, new CommonDialogModel(() => ran.Add("ok"), () => ran.Add("cancel")));
            Assert.Equal(CommonDialogType.BackToTopDialog, dialogs.OpeningDialogType);

            // Cancel runs only the open dialog's cancel action, then closes it: the type returns
            // to None and the Dialog object is gone.
            EngineHost.Click("CancelButton");
            Assert.Equal(new[] { "cancel" }, ran);
            Assert.Equal(CommonDialogType.None, dialogs.OpeningDialogType);
            Assert.Null(EngineHost.Find("Dialog"));

            // This model has one action. The Progress dialog shows no CancelButton, and OK runs
            // that single action.
            dialogs.Open(CommonDialogType.Progress, new CommonDialogModel(() => ran.Add("only")));
            Assert.Null(EngineHost.Find("CancelButton"));
            EngineHost.Click("OkButton");
            Assert.Equal(new[] { "cancel", "only" }, ran);
        }

        /// <summary>
        /// Every instance appends "name hook" to one static list, so the call order is recorded
        /// across both scenes. The list lives on between tests, which is why the scene test clears
        /// it first.
        /// </summary>
        private class RecordingScene : ABaseScene
        {
            public static readonly List<string> Calls = new List<string>();

            public override string GetInputKeySceneName() => string.Empty;

            private void Awake() => Calls.Add(name + " Awake");

            public override void PreUnloadScene() => Calls.Add(name + " PreUnloadScene");

            public override void PreImmediatelyUnloadScene() => Calls.Add(name + " PreImmediatelyUnloadScene");

            public override Task PostImmediatelyLoadScene()
            {
                Calls.Add(name + " PostImmediatelyLoadScene");
                return Task.CompletedTask;
            }
        }
    }
}
