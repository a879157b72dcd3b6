/*
 * Runs the player end to end through the export flow on each platform and checks the dialogs it
 * shows and the files it writes. Tests point the app at a temp folder through environment
 * variables written with libc setenv; Dispose resets them and deletes the folder. Export puts
 * commands in front of each test's own commands: they wait for the scene, press ExportContent and
 * show the screen. So shows[0] is the export prompt, and later shows come from the test's
 * commands. Exported checks every written file byte for byte against its source.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Xunit;

namespace DXApp.Tests
{
    public class ExportTests : IDisposable
    {
        private const string Scene = "SoundtrackScene";
        /// <summary>
        /// xUnit creates a new class instance for each test, so each test gets its own temp folder,
        /// which Dispose deletes.
        /// </summary>
        private readonly string folder = Directory.CreateTempSubdirectory("export").FullName;

        /// <summary>
        /// libc setenv changes the process's native environment, which
        /// Environment.SetEnvironmentVariable leaves untouched on Unix. This ties the tests to a
        /// glibc system.
        /// </summary>
        [DllImport("libc.so.6", EntryPoint = "setenv")]
        private static extern int SetEnvironment(string name, string value, int overwrite);

        public void Dispose()
        {
            // Dispose runs after every test, so a folder or USB path set by one test does not
            // carry into the next test's player run.
            SetEnvironment("WINDOWSDXAPP_FOLDER", "", 1);
            SetEnvironment("PS4DXAPP_USB", "", 1);
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// The files written in the one export folder under the given folder, checked against their sources.
        /// </summary>
        private static string[] Exported(string under)
        {
            // Single throws unless exactly one export folder was created under the given folder.
            // Only files directly in that folder are checked.
            var files = Directory.GetFiles(Directory.GetDirectories(under).Single());
            foreach (var file in files)
            {
                // Each file is matched by its name without the extension, e.g. Track01.mp3 is
                // compared with ByteSoundSource/Track01.bytes.
                var source = Path.Combine(AppContext.BaseDirectory, "Resources/Soundtrack/ByteSoundSource", Path.GetFileNameWithoutExtension(file) + ".bytes");
                Assert.Equal(File.ReadAllBytes(source), File.ReadAllBytes(file));
            }
            // The names are sorted, so index 0 is the first track.
            return files.Select(Path.GetFileName).OrderBy(name => name).ToArray();
        }

        private static string Export(string args, params string[] commands)
        {
            // The 2.5 s wait lets the scene start before the pad press. The 0.2 s wait lets the
            // prompt open before the first show.
            return PlayerRun.Play(args, true, new[] { "wait 2.5", "pad ExportContent", "wait 0.2", "show" }.Concat(commands).ToArray());
        }

        [Fact]
        public void PcWritesEveryTrackInTheChosenFolder()
        {
            SetEnvironment("WINDOWSDXAPP_FOLDER", folder, 1);
            // The first OK opens the folder picker. With the folder variable set, the picker
            // returns and the export runs to the end within 1.5 s.
            var shows = PlayerRun.Shows(Export(Scene, "click OkButton", "wait 1.5", "show"));
            Assert.Contains("\"Choose a folder to save to.\"", shows[0]);
            Assert.Contains("\"Export complete.\"", shows[1]);
            var files = Exported(folder);
            Assert.Equal(20, files.Length);
            Assert.Equal("Track01.mp3", files[0]);
        }

        [Fact]
        public void PcCancelledPickerOrProgressShowsTheCancelDialog()
        {
            // No folder has been set in this test, so the picker gives nothing and the app shows
            // the cancel dialog.
            var shows = PlayerRun.Shows(Export(Scene, "click OkButton", "wait 0.5", "show"));
            Assert.Contains("\"The export was cancelled.\"", shows[1]);

            SetEnvironment("WINDOWSDXAPP_FOLDER", folder, 1);
            // The second OK click lands 0.1 s in, while the progress dialog is up, and cancels the
            // export part way.
            shows = PlayerRun.Shows(Export(Scene, "click OkButton", "wait 0.1", "show", "click OkButton", "wait 1", "show"));
            Assert.Contains("\"Exporting the soundtrack...\"", shows[1]);
            Assert.Contains("\"The export was cancelled.\"", shows[2]);
            // A cancel part way leaves some but not all of the 20 files. Exported still requires
            // each file that was written to match its source in full.
            Assert.InRange(Exported(folder).Length, 1, 19);
        }

        [Fact]
        public void Ps4WritesUnderTheUsbStorageAndReportsItsErrors()
        {
            // A USB path that does not exist makes the app report that the device was removed.
            SetEnvironment("PS4DXAPP_USB", Path.Combine(folder, "none"), 1);
            var shows = PlayerRun.Shows(Export(Scene + " --platform PS4", "click OkButton", "wait 0.5", "show"));
            Assert.Contains("\"The USB storage device was removed.\"", shows[1]);

            SetEnvironment("PS4DXAPP_USB", folder, 1);
            shows = PlayerRun.Shows(Export(Scene + " --platform PS4", "click OkButton", "wait 1.5", "show"));
            Assert.Contains("\"Export the soundtrack to the USB storage device?\"", shows[0]);
            Assert.Contains("\"Export complete.\"", shows[1]);
            // On PS4 the export folder is created under MUSIC in the USB storage.
            Assert.Equal(20, Exported(Path.Combine(folder, "MUSIC")).Length);

            // A file where the export folder goes: the error dialog, and the storage is unmapped.
            var blocked = Directory.CreateDirectory(Path.Combine(folder, "blocked")).FullName;
            // A plain file named MUSIC stands where the export folder must go, so creating the
            // folder fails.
            File.WriteAllText(Path.Combine(blocked, "MUSIC"), "");
            SetEnvironment("PS4DXAPP_USB", blocked, 1);
            var output = Export(Scene + " --platform PS4", "click OkButton", "wait 0.5", "show");
            Assert.Contains("\"An error occurred.\"", PlayerRun.Shows(output)[1]);
            // Besides the error dialog, the log must show the storage unmap, with result 0.
            Assert.Contains("USBStorageのアンマップ結果：0", output);

            // A USB storage on a filesystem smaller than the export needs.
            var small = Directory.CreateDirectory(Path.Combine(folder, "small")).FullName;
            // Mounting a 1 MB tmpfs needs root. The filesystem is smaller than the 20 tracks need.
            Process.Start("mount", $"-t tmpfs -o size=1m tmpfs {small}").WaitForExit();
            try
            {
                SetEnvironment("PS4DXAPP_USB", small, 1);
                shows = PlayerRun.Shows(Export(Scene + " --platform PS4", "click OkButton", "wait 0.5", "show"));
                Assert.Contains("\"There is not enough free space on the USB storage device.\"", shows[1]);
                // Nothing at all is written, so free space is checked before any file is created.
                Assert.Empty(Directory.GetFileSystemEntries(small));
            }
            finally
            {
                // The unmount runs in finally so that a failed assert does not leave the mount
                // behind when Dispose deletes the folder.
                Process.Start("umount", small).WaitForExit();
            }
        }

        [Fact]
        public void EditorWritesUnderTheDataPath()
        {
            // In the Editor the export lands under _DXApp in the app's base directory, not in the
            // temp folder.
            var sample = Path.Combine(AppContext.BaseDirectory, "_DXApp/Sample/SampleExportSoundtrack");
            var shows = PlayerRun.Shows(Export(Scene + " --platform Editor", "click OkButton", "wait 1.5", "show"));
            try
            {
                Assert.Contains("\"Export the soundtrack?\"", shows[0]);
                Assert.Contains("\"Export complete.\"", shows[1]);
                Assert.Equal(20, Exported(sample).Length);
            }
            finally
            {
                // The whole _DXApp tree is removed, even if an assert fails, so later runs start
                // without it.
                Directory.Delete(Path.Combine(AppContext.BaseDirectory, "_DXApp"), true);
            }
        }

        [Fact]
        public void XboxHasNoExport()
        {
            // Only the prefix commands run here. On Xbox the ExportContent press opens no prompt,
            // and the screen shows only the normal key guide.
            var shows = PlayerRun.Shows(Export(Scene + " --platform Xbox"));
            Assert.DoesNotContain("ExportButton", shows[0]);
            Assert.DoesNotContain("OkButton", shows[0]);
            Assert.Contains("KeyGuide [alpha 1.00] [image sprite=Soundtrack_KeyGuide]", shows[0]);
        }
    }
}
