/*
 * Sample soundtrack exporter that writes each sound source as an mp3 under Application.dataPath.
 * It creates the target directory before the export starts.
 */
using Seldalia.DXApp.SoundtrackExport;
using System;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;

namespace Seldalia.DXApp.Sample
{
    public class SampleSoundtrackExport : ABaseSoundtrackExport
    {
        /// <summary>
        /// エクスポートディレクトリのパス
        /// </summary>
        private string ExportDirectoryPath { get; set; }

        protected override async Task PreExportSoundtrack()
        {
            // The base preparation runs first. GetExportFilePath depends on the
            // ExportDirectoryPath value set here.
            await base.PreExportSoundtrack();

            //エクスポートディレクトリを作成
            ExportDirectoryPath = string.Format("{0}/{1}",
                Application.dataPath, "_DXApp/Sample/SampleExportSoundtrack");
            if (!Directory.Exists(GetExportDirectoryPath(ExportDirectoryPath)))
            {
                Directory.CreateDirectory(GetExportDirectoryPath(ExportDirectoryPath));
            }
        }

        protected override string GetExportFilePath(string soundSourceName)
        {
            // For example, a source named Track01 becomes <resolved directory>/Track01.mp3.
            return string.Format("{0}/{1}.mp3", GetExportDirectoryPath(ExportDirectoryPath), soundSourceName);
        }
    }
}
