/*
 * Exports the soundtrack on Windows. After the user confirms a save dialog, a native folder picker
 * from the WindowsDXApp library returns a directory, the export subfolder is created if it is
 * missing, and the base export runs. PreExportSoundtrack stops early when the picker was cancelled
 * or failed; otherwise it checks the free space on the chosen drive. Failures go through
 * SetFailedErrorType, which sets IsFailed and chooses FailedDialogType.
 */
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using Seldalia.AppCommon.CommonDialog;
using Seldalia.AppCommon.System;
using UnityEngine;

namespace Seldalia.DXApp.SoundtrackExport
{
    public class WindowsSoundtrackExport : ABaseSoundtrackExport
    {
        /// <summary>
        /// Fills path with the chosen folder. OpenSelectDirectoryDialog reads a return of 0 as
        /// success, a positive value as cancel, and a negative value as a failure to open the
        /// dialog.
        /// </summary>
        [DllImport("WindowsDXApp", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        private static extern int GetDirectoryPath(StringBuilder path, int capacity);

        private string ExportDirectoryPath { get; set; }

        /// <summary>
        /// 「OK」ボタンを押した
        /// </summary>
        public override void ConfirmExport()
        {
            // 既にディレクトリ選択を開いている場合は処理しない
            if (IsOpeningSelectDirectoryDialog)
            {
                Debug.LogWarning("すでにフォルダ選択を開いているため、処理しない");
                return;
            }

            // Confirming the save dialog starts the folder choice and the export; declining runs
            // nothing.
            var commonDialogModel = new CommonDialogModel(
                    () =>
                    {
                        // フォルダ選択を行う
                        SelectExportDirectory();
                    },
                    () =>
                    {
                    }
                );

            SingletonMonoBehaviour<CommonDialogManager>.Instance.Open(CommonDialogType.SaveDialog, commonDialogModel);
        }

        /// <summary>
        /// フォルダ選択ダイアログを開いているかどうか
        /// </summary>
        private bool IsOpeningSelectDirectoryDialog { get; set; }

        /// <summary>
        /// ゲームプレイエラーの種類
        /// </summary>
        private PCErrorType ErrorType { get; set; }

        /// <summary>
        /// 音源の書き出し先のファイルパスを取得する
        /// </summary>
        /// <param name="soundSourceName">音源名</param>
        /// <returns>音源の書き出し先のファイルパス</returns>
        protected override string GetExportFilePath(string soundSourceName)
        {
            // Example: the source name "Theme" becomes the folder returned by
            // GetExportDirectoryPath for the chosen path, followed by "/Theme.mp3".
            return $"{GetExportDirectoryPath(ExportDirectoryPath)}/{soundSourceName}.mp3";
        }

        /// <summary>
        /// サウンドトラックの書き出し前の前処理
        /// </summary>
        protected override async Task PreExportSoundtrack()
        {
            // A cancelled or failed folder choice skips both the base step and the capacity check.
            if (IsCancelled || IsFailed)
            {
                return;
            }

            await base.PreExportSoundtrack();

            // Cleared before the check, so an error type from an earlier attempt does not carry
            // over.
            ErrorType = PCErrorType.None;

            // 指定したディレクトリのドライブの容量を確認する
            var driveInfo = new DriveInfo(ExportDirectoryPath.Substring(0, 1));
            // Example: the chosen path D:\Music gives drive "D", and IsCapacityEnough decides from
            // that drive's free bytes whether the export may proceed.
            IsFailed = !IsCapacityEnough((ulong)driveInfo.AvailableFreeSpace);
            Debug.LogFormat("指定先のドライブの空き容量：{0} Byte", (ulong)driveInfo.AvailableFreeSpace);
            // 容量が足りない場合は処理を無視する
            if (IsFailed)
            {
                SetFailedErrorType(PCErrorType.NotCapacity);
            }
        }

        /// <summary>
        /// 書き出し先に使うフォルダを選択する
        /// </summary>
        private void SelectExportDirectory()
        {
            // Both flags are reset on each attempt, so a cancelled or failed attempt does not stop
            // the next one.
            IsCancelled = false;
            IsFailed = false;

            // ExportSoundtrack still runs after a cancel or failure here; those outcomes are
            // carried in IsCancelled and IsFailed, which PreExportSoundtrack reads.
            OpenSelectDirectoryDialog();

            // 取得したディレクトリパスを使用して、サウンドトラックデータを取得する
            ExportSoundtrack();
        }

        /// <summary>
        /// ダウンロード時にフォルダ選択ダイアログを開く
        /// </summary>
        private void OpenSelectDirectoryDialog()
        {
            Debug.Log("フォルダ選択を開く");

            Cursor.visible = true;

            IsOpeningSelectDirectoryDialog = true;

            // The buffer holds up to 1024 UTF-16 characters, and its capacity is passed to the
            // native call as the size limit.
            var sb = new StringBuilder(1024);
            var dirRet = GetDirectoryPath(sb, sb.Capacity);
            Debug.LogFormat("フォルダ選択結果:{0}", dirRet.ToString());

            // キャンセルをクリックした
            if (dirRet > 0)
            {
                // A cancel is not treated as an error: neither an error type nor a failure dialog
                // is set.
                IsCancelled = true;
                IsOpeningSelectDirectoryDialog = false;
                return;
            }
            // ダイアログの起動に失敗している
            else if (dirRet < 0)
            {
                SetFailedErrorType(PCErrorType.Failed);
                IsOpeningSelectDirectoryDialog = false;
                return;
            }

            // ファイルパス
            ExportDirectoryPath = sb.ToString();
            Debug.LogFormat("取得したファイルパス：{0}", ExportDirectoryPath);

            try
            {
                // ディレクトリがない場合は作成する
                if (!Directory.Exists(GetExportDirectoryPath(ExportDirectoryPath)))
                {
                    // Creation errors are caught below and turned into a Failed error, which makes
                    // PreExportSoundtrack stop the export later.
                    Directory.CreateDirectory(GetExportDirectoryPath(ExportDirectoryPath));
                }
            }
            catch (global::System.Exception exception)
            {
                Debug.LogErrorFormat("ファイルエラー：{0}", exception.Message);
                SetFailedErrorType(PCErrorType.Failed);
            }

            // Cleared on each of the method's three exits, so ConfirmExport accepts the next
            // request.
            IsOpeningSelectDirectoryDialog = false;
        }

        /// <summary>
        /// ゲームプレイエラーの失敗を設定する
        /// </summary>
        /// <param name="errorType">ゲームプレイエラーの種類</param>
        private void SetFailedErrorType(PCErrorType errorType)
        {
            // 処理を失敗する
            IsFailed = true;
            ErrorType = errorType;
            Debug.LogErrorFormat("エラーが発生しました：{0}", ErrorType.ToString());

            // Maps the error to FailedDialogType; None or any other value falls back to the
            // unknown-error dialog.
            switch (ErrorType)
            {
                case PCErrorType.NotCapacity:
                    FailedDialogType = CommonDialogType.UnacceptableCapacityDialog;
                    break;
                case PCErrorType.Failed:
                    FailedDialogType = CommonDialogType.FailedOutputDialog;
                    break;
                default:
                    FailedDialogType = CommonDialogType.UnknownErrorDialog;
                    break;
            }
        }
    }
}
