/*
 * Tests the soundtrack scene: list selection and wrapping, held-Dpad repeat, skips and scrolling,
 * hover, hiding and showing the list, playback buttons, moving on to the next track, volume and
 * mute, the background cross-fade, the back dialog, and what is kept on return. Most tests read
 * the player's shows through three helpers: the selected track number, one object's line, and a
 * four-digit time display. Two tests work in process so they can set runtime data or read the
 * scene between loads.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Seldalia.AppCommon.System;
using Seldalia.DXApp.RuntimeData;
using Seldalia.DXApp.System;
using UnityEngine;
using Xunit;

namespace DXApp.Tests
{
    public class SoundtrackTests
    {
        private const string Scene = "SoundtrackScene";
        /// <summary>
        /// Each press is followed by Release, so the Dpad moves the selection once and does not
        /// start the hold repeat.
        /// </summary>
        private const string Up = "pad Dpad 0 1", Down = "pad Dpad 0 -1", Release = "release Dpad";

        /// <summary>
        /// The number of the selected track in a screen.
        /// </summary>
        private static string Selected(string show)
        {
            // Group 1 lets the match succeed while the name is hidden. Group 2 is the two-digit
            // number. With no match the result is an empty string.
            return Regex.Match(show, @"SelectedName (\(hidden\) )?\[image sprite=SoundTitle_Selecting_(\d+)\]").Groups[2].Value;
        }

        /// <summary>
        /// The line of the named object in a screen, from its name on.
        /// </summary>
        private static string Line(string show, string name)
        {
            // Trim removes the indentation. The trailing space keeps one name from matching a
            // longer name that begins with it. First throws if no line matches.
            return show.Split('\n').Select(line => line.Trim()).First(line => line.StartsWith(name + " "));
        }

        private static string Digits(string show, string display)
        {
            // Joins the digit sprites of Digit0 to Digit3 in order. For example, sprites Digit_0,
            // Digit_0, Digit_0 and Digit_1 give "0001".
            return string.Concat(Enumerable.Range(0, 4).Select(i => Regex.Match(Line(show, display + "Digit" + i), @"Digit_(\d)").Groups[1].Value));
        }

        [Fact]
        public void SelectionWrapsAtBothEndsWithTheCursorOnIt()
        {
            var shows = PlayerRun.Shows(PlayerRun.Play(Scene, true, "wait 2.5", Up, Release, "wait 0.2", "show",
                Down, Release, "wait 0.2", "show", Down, Release, "wait 0.2", "show"));
            // Up on the first track wraps to 20 with the scrollbar at the end. Down wraps back to
            // 01 with it at the start.
            Assert.Equal("20", Selected(shows[0]));
            Assert.Contains("[scrollbar value=1.00", shows[0]);
            // The Cursor line must come straight after the selected cell's names, so the cursor
            // sits on the selected track.
            Assert.Matches(@"Selecting_20\]\n\s+Name \[image sprite=SoundTitle_NotSelected_20\]\n\s+Cursor", shows[0]);
            Assert.Equal("01", Selected(shows[1]));
            Assert.Contains("[scrollbar value=0.00", shows[1]);
            Assert.Equal("02", Selected(shows[2]));
            Assert.Matches(@"Selecting_02\]\n\s+Name \[image sprite=SoundTitle_NotSelected_02\]\n\s+Cursor", shows[2]);
        }

        [Fact]
        public void HoldingTheDpadRepeatsUntilTheLastTrack()
        {
            var shows = PlayerRun.Shows(PlayerRun.Play(Scene, true, "wait 2.5", Down, "wait 1", "show", "wait 2.5", "show", Release));
            // Repeat speed depends on frame timing, so after one second only a range is checked.
            // After 3.5 s the repeat has stopped at 20 and does not wrap.
            Assert.InRange(int.Parse(Selected(shows[0])), 5, 12);
            Assert.Equal("20", Selected(shows[1]));
        }

        [Fact]
        public void TheListScrollsAndSkipsWithinItsEnds()
        {
            var shows = PlayerRun.Shows(PlayerRun.Play(Scene, true, "wait 2.5", "pad SkipPrevious", "wait 0.2", "show",
                "pad SkipNext", "wait 0.2", "show", "click SkipNextButton", "wait 0.2", "show", "click SkipPreviousButton", "wait 0.2", "show",
                "mouse Scroll 0 -120", "wait 0.2", "show", "click ScrollDownButton", "wait 0.2", "show", "drag Scrollbar 1", "wait 0.2", "show"));
            // SkipPrevious at 01 stays there. Skips go 01 to 12, then 14 at the end, then back to
            // 04. Each skip moves the scrollbar with it.
            Assert.Equal("01", Selected(shows[0]));
            Assert.Contains("[scrollbar value=0.00", shows[0]);
            Assert.Equal("12", Selected(shows[1]));
            Assert.Contains("[scrollbar value=0.83", shows[1]);
            Assert.Equal("14", Selected(shows[2]));
            Assert.Contains("[scrollbar value=1.00", shows[2]);
            Assert.Equal("04", Selected(shows[3]));
            Assert.Contains("[scrollbar value=0.17", shows[3]);
            // Scrolling the wheel, the down button and the scrollbar drag move only the view. The
            // drag to 1 brings the last cell, track 20, into view.
            Assert.Contains("[scrollbar value=0.33", shows[4]);
            Assert.Contains("[scrollbar value=0.42", shows[5]);
            Assert.Contains("NotSelected_20", shows[6]);
        }

        [Fact]
        public void HoverSelectsAndTheListHidesAndShows()
        {
            var shows = PlayerRun.Shows(PlayerRun.Play(Scene, true, "wait 2.5", "hover Cell(Clone)#4", "wait 0.2", "show",
                "pad SwitchSoundtrackVisibility", "wait 0.5", Down, Release, "show", "click FrameButton", "wait 0.5", "show",
                "click CloseButton", "wait 0.5", "show", "pad SwitchSoundtrackVisibility", "wait 0.5", "show"));
            // Hovering a cell selects its track.
            Assert.Equal("04", Selected(shows[0]));
            // While the list is hidden, Down does not move the selection, which stays at 04.
            Assert.Contains("List (hidden)", shows[1]);
            Assert.Equal("04", Selected(shows[1]));
            Assert.Contains("List [alpha 1.00]", shows[2]);
            Assert.Contains("List (hidden)", shows[3]);
            Assert.Contains("List [alpha 1.00]", shows[4]);
        }

        [Fact]
        public void ClickPlaysPausesAndResumesAndDoubleAndLongClickMove()
        {
            var shows = PlayerRun.Shows(PlayerRun.Play(Scene, true, "wait 2.5", Down, Release, Down, Release, "wait 0.2",
                "pad Click", "wait 1.2", "show", "pad Click", "wait 0.4", "show", "pad Click", "wait 0.4", "show", Up, Release, "wait 0.2", "show",
                "pad DoubleClick", "wait 0.5", "show", "pad DoubleClick", "wait 0.5", "show", "pad LongClick", "wait 0.5", "show"));
            // Two Downs select 03. After 1.2 s of Track03 the elapsed display reads 0001 and the
            // total reads 0003.
            Assert.Contains("Title [image sprite=SoundTitle_03]", shows[0]);
            Assert.Contains("PlayButton [image sprite=StopIcon]", shows[0]);
            Assert.Equal("0001", Digits(shows[0], "Elapsed"));
            Assert.Equal("0003", Digits(shows[0], "Total"));
            Assert.Contains("[audio clip=Track03 time=1.", shows[0]);
            Assert.Contains("paused", Line(shows[1], "Audio"));
            Assert.Contains("PlayButton [image sprite=PlayIcon]", shows[1]);
            Assert.Contains("playing", Line(shows[2], "Audio"));
            // Up moves the selection to 02 while 03 keeps playing, so the 03 cell shows its
            // unselected name.
            Assert.Matches(@"PlayMark \[image sprite=none\]\n\s+SelectedName \[image off\]\n\s+Name \[image sprite=SoundTitle_NotSelected_03\]", shows[3]);
            // The first DoubleClick restarts Track03 from 0, the second goes back to Track02, and
            // LongClick moves on to Track03.
            Assert.Contains("[audio clip=Track03 time=0.", shows[4]);
            Assert.Contains("[audio clip=Track02 time=0.", shows[5]);
            Assert.Contains("[audio clip=Track03 time=0.", shows[6]);
        }

        [Fact]
        public void TheNextTrackFollowsAndPlaybackStopsAfterTheLast()
        {
            // Two Ups select 19 by way of 20's wrap. After 1.8 s, play has moved on by itself to
            // Track20.
            var shows = PlayerRun.Shows(PlayerRun.Play(Scene, true, "wait 2.5", Up, Release, Up, Release, "wait 0.2",
                "pad Click", "wait 1.8", "show", "wait 2.5", "show"));
            Assert.Contains("[audio clip=Track20", shows[0]);
            Assert.Contains("playing", Line(shows[0], "Audio"));
            // After the last track, play stops, the title is hidden, and the selection returns to
            // 01 with the list at the top.
            Assert.Contains("stopped", Line(shows[1], "Audio"));
            Assert.Contains("[image off]", Line(shows[1], "Title"));
            Assert.Equal("01", Selected(shows[1]));
            Assert.Contains("[scrollbar value=0.00", shows[1]);
        }

        [Fact]
        public void VolumeChangesAndMuteKeepsItsLevel()
        {
            var shows = PlayerRun.Shows(PlayerRun.Play(Scene, true, "wait 2.5", "pad Dpad 1 0", Release, "wait 0.2", "show",
                "click MuteButton", "wait 0.3", "show", "pad ChangeMute", "wait 0.3", "show", "drag VolumeSlider 0.25", "show",
                Down, Release, Down, Release, "pad Click", "wait 0.6", "drag TimeSlider 0.5", "show"));
            // Right on the Dpad raises the volume to 0.56.
            Assert.Contains("VolumeSlider [slider 0.56]", shows[0]);
            Assert.Contains("volume=0.56", shows[0]);
            // Mute sets the audio volume to 0 but keeps the slider at 0.56, and ChangeMute
            // restores that level.
            Assert.Contains("VolumeIcon [image sprite=MuteIcon]", shows[1]);
            Assert.Contains("volume=0.00", shows[1]);
            Assert.Contains("VolumeSlider [slider 0.56]", shows[2]);
            Assert.Contains("volume=0.56", shows[2]);
            Assert.Contains("volume=0.25", shows[3]);
            // Dragging the time slider to 0.5 on the 3 s Track03 seeks to 1.5 s.
            Assert.Contains("[audio clip=Track03 time=1.5/3.0", shows[4]);
        }

        [Fact]
        public void TheBackgroundCrossFadesAtEachInterval()
        {
            var shows = PlayerRun.Shows(PlayerRun.Play(Scene, true, "wait 2.5", "show", "wait 3", "show"));
            Assert.Contains("NextBackground [image sprite=SoundtrackBackground_0]", shows[0]);
            Assert.Contains("NextBackground [image sprite=SoundtrackBackground_1]", shows[1]);
            // The alpha must start with 0.4 to 0.9, so the old background is still fading out, not
            // yet gone.
            Assert.Matches(@"PreviousBackground \[image sprite=SoundtrackBackground_0\] \[alpha 0\.[4-9]", shows[1]);

            // A preload of the next sprite that runs past the switch time still switches to that sprite.
            InProcess.StartAtTop();
            // The running time is set just before a background switch, so the preload of the next
            // background starts.
            Singleton<DXAppRuntimeDataManager>.Instance.RunningTime = 3.9f;
            InProcess.Load(DXAppConstant.SceneId.SoundtrackScene, 0f);
            // Frames run until the log shows the background load for number 1, capped at 100
            // frames.
            for (int frame = 0; frame < 100 && !EngineHost.Log.ToString().Contains("背景画像の読み込み 番号:1"); frame++)
            {
                EngineHost.RunFrame();
            }
            // The time jumps past the switch while the preload is still running. The scene must
            // still end on that sprite.
            Singleton<DXAppRuntimeDataManager>.Instance.RunningTime = 4.5f;
            InProcess.Pump(0.5f);
            Assert.Equal("SoundtrackBackground_1", InProcess.Sprite("NextBackground"));
        }

        [Fact]
        public void BackAsksAndGoesToTheTopScene()
        {
            var shows = PlayerRun.Shows(PlayerRun.Play(Scene, true, "wait 2.5", "click BackToTopButton", "wait 0.2", "show",
                "click CancelButton", "pad CancelSelectContent", "wait 0.2", "show", "click OkButton", "wait 0.5", "show"));
            // Cancel closes the dialog and the cancel pad opens it again, so the second show still
            // has the question in SoundtrackScene. OK then reaches the top.
            Assert.Contains("\"Return to the top menu?\"", shows[0]);
            Assert.Contains("\"Return to the top menu?\"", shows[1]);
            Assert.Contains("SoundtrackScene", shows[1]);
            Assert.Contains("TopScene", shows[2]);
        }

        [Fact]
        public void ComingBackShowsTheLastTrackAndVolume()
        {
            InProcess.StartAtTop();
            InProcess.Load(DXAppConstant.SceneId.SoundtrackScene, 1f);
            // One diagonal press both moves the selection down to 02 and raises the volume to
            // 0.56.
            InProcess.Press("Dpad", 1, -1);
            InProcess.Press("Click", 0, 0);
            InProcess.Pump(0.5f);

            InProcess.Load(DXAppConstant.SceneId.TopScene, 0.3f);
            InProcess.Load(DXAppConstant.SceneId.SoundtrackScene, 1f);
            var show = EngineHost.Describe();
            // After going to the top scene and back, the title, the total time 0002 and the volume
            // are those of the last play.
            Assert.Contains("Title [image sprite=SoundTitle_02]", show);
            Assert.Equal("0002", Digits(show, "Total"));
            Assert.Contains("VolumeSlider [slider 0.56]", show);

            // A seek made before playing applies to that play alone: the restart begins at 0.
            EngineHost.Drag("TimeSlider", 0.6f);
            InProcess.Press("Click", 0, 0);
            InProcess.Pump(0.3f);
            InProcess.Press("DoubleClick", 0, 0);
            InProcess.Pump(0.3f);
            Assert.Contains("[audio clip=Track02 time=0.", EngineHost.Describe());
        }
    }
}
