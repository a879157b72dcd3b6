/*
 * Exports the soundtrack to USB storage through a native plugin. The pre-export hook runs a fixed
 * chain: initialize the storage plugin, set the device, let the user pick a device, connect, check
 * free space, map the export directory and read back the mount path. Each step after
 * initialization returns early once IsCancelled or IsFailed is set, so the first problem stops the
 * rest of the chain. Any negative native result goes through SetFailedErrorType, which sets
 * IsFailed and picks the matching failure dialog. Files are then written under the mount path.
 * Afterwards the post-export hook unmaps and terminates only what succeeded, tracked by IsMap and
 * IsInitializedPlugin.
 */
using System.Runtime.InteropServices;
using System.Text;
using Seldalia.AppCommon.CommonDialog;
using Seldalia.AppCommon.Extension;
using Seldalia.AppCommon.System;
using UnityEngine;
using System;
using System.IO;
using System.Threading.Tasks;
using Debug = UnityEngine.Debug;

namespace Seldalia.DXApp.SoundtrackExport
{
    /// <summary>
    /// Ps4のサウンドトラックのエクスポートクラス
    /// </summary>
    public class PS4SoundtrackExport : ABaseSoundtrackExport
    {
        /// <summary>
        /// The same directory is passed to both RequestMap and RequestUnmap, so the unmap targets
        /// exactly what was mapped.
        /// </summary>
        private const string ExportDirectoryPath = "/MUSIC";

        //USBStorageの初期化
        [DllImport("PS4DXApp", EntryPoint = "InitializeUSBStorage")]
        private static extern int
            InitializeUSBStorage();

        //USBStorageのデバイスの情報を設定
        [DllImport("PS4DXApp", EntryPoint = "SetUSBDevice")]
        private static extern int SetUSBDevice();

        //USBStorageのデバイスに接続する
        [DllImport("PS4DXApp", EntryPoint = "ConnectUSBDevice")]
        private static extern int ConnectUSBDevice();

        //USBの空き容量をbyte単位で取得する
        [DllImport("PS4DXApp", EntryPoint = "GetStorageSpace")]
        private static extern ulong GetStorageSpace();

        //USBStorageのマップ要求
        [DllImport("PS4DXApp", EntryPoint = "RequestMap")]
        private static extern int RequestMap(string exportDirectoryPath);

        //USBStorageのマップ先ディレクトリパスを取得する
        [DllImport("PS4DXApp", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall,
            EntryPoint = "GetMapDirectoryPath")]
        private static extern bool
            GetMapDirectoryPath(StringBuilder path, int bufsize);

        //USBStorageのアンマップ要求
        [DllImport("PS4DXApp", EntryPoint = "RequestUnmap")]
        private static extern int RequestUnmap(string exportDirectoryPath);

        //USBStorageの終了
        [DllImport("PS4DXApp", EntryPoint = "TerminateUSBStorage")]
        private static extern int TerminateUSBStorage();

        /// <summary>
        /// ネイティブプラグインの初期化が成功したか
        /// </summary>
        private bool IsInitializedPlugin { get; set; }

        /// <summary>
        /// USBストレージのマップが成功したか
        /// </summary>
        private bool IsMap { get; set; }

        /// <summary>
        /// マウントパス(空文字だとエラー発生)
        /// </summary>
        private string MapDirectoryPath { get; set; }

        /// <summary>
        /// ネイティブプラグイン エラー内容の設定
        /// </summary>
        private PS4USBErrorType ErrorType { get; set; }

        /// <summary>
        /// Runs the device selection dialog during SettingUSBDevice.
        /// </summary>
        private PS4USBSelection USBSelection { get; set; } = new PS4USBSelection();

        /// <summary>
        /// サウンドトラック出力ダイアログを実行する
        /// </summary>
        public override void ConfirmExport()
        {
            Debug.Log("サウンドトラックエクスポート確認");
            var dialogModel = new CommonDialogModel(
                // OK
                () => ExportSoundtrack(),
                // キャンセル
                () => { }
            );
            // IsPS5AndJapanese returns false, so this always opens SoundSource_ExportConfirm.
            SingletonMonoBehaviour<CommonDialogManager>.Instance.Open(
                IsPS5AndJapanese()
                    ? CommonDialogType.SoundSource_ExportConfirm_PS5
                    : CommonDialogType.SoundSource_ExportConfirm,
                dialogModel);
        }

        protected override async Task PreExportSoundtrack()
        {
            await base.PreExportSoundtrack();
            Debug.LogFormat("MapPath:{0}", ExportDirectoryPath);
            // Clears the previous run's error before any native call can set a new one.
            ErrorType = PS4USBErrorType.None;
            // The result is kept so TerminatePlugin only shuts down a plugin that actually
            // started.
            IsInitializedPlugin = InitializePlugin();
            await SettingUSBDevice();
            // The result is kept so UnmapUSB only issues an unmap after a successful map.
            IsMap = MapUSB();
            // Holds "" when an earlier step cancelled or failed. The base class then returns
            // before any file path is built from it.
            MapDirectoryPath = GetMountDirectoryPath();
        }

        protected override void PostExportSoundtrack()
        {
            base.PostExportSoundtrack();
            // Unmapping comes before termination, while the plugin is still initialized.
            UnmapUSB();
            TerminatePlugin();
        }

        protected override string GetExportFilePath(string soundSourceName)
        {
            // For a source named "track01", this gives the export directory under the mount path
            // followed by "/track01.mp3".
            return string.Format("{0}/{1}.mp3", GetExportDirectoryPath(MapDirectoryPath), soundSourceName);
        }

        //ネイティブプラグインの初期化とエラーチェック
        private bool InitializePlugin()
        {
            // Pressing cancel on the connecting dialog sets IsCancelled. Each later step checks
            // that flag and skips itself.
            var dialogModel = new CommonDialogModel(
                // キャンセル
                () =>
                {
                    IsCancelled = true;
                    Debug.LogWarning("USB接続キャンセル");
                }
            );
            SingletonMonoBehaviour<CommonDialogManager>.Instance.Open(
                IsPS5AndJapanese() ? CommonDialogType.InitializingUsbStorage_PS5 : CommonDialogType.Connecting,
                dialogModel);
            Debug.Log("ダイアログ表示：USB接続中");
            int ret = InitializeUSBStorage();
            Debug.LogFormat("USBStorageの初期化結果：{0}", ret);

            // A negative code is an error. It is passed on to SetFailedErrorType, which chooses
            // the dialog to show.
            if (ret < 0)
            {
                Debug.LogErrorFormat("USBStorageの初期化エラー：{0}", ret);
                SetFailedErrorType(ret);
                return false;
            }

            return true;
        }

        //USBStorageのデバイスを設定する
        private async Task SettingUSBDevice()
        {
            if (IsCancelled || IsFailed)
            {
                return;
            }

            int ret = SetUSBDevice();
            Debug.LogFormat("USBStorageのデバイス設定結果：{0}", ret);

            if (ret < 0)
            {
                Debug.LogErrorFormat("USBStorageのデバイス設定エラー：{0}", ret);
                SetFailedErrorType(ret);
                return;
            }

            // 出力先の外部ストレージデバイスを選択する
            if (!await SelectExportUSB())
            {
                return;
            }

            ret = ConnectUSBDevice();

            if (ret < 0)
            {
                Debug.LogErrorFormat("USBStorageのデバイス接続エラー：{0}", ret);
                SetFailedErrorType(ret);
                return;
            }

            ulong availableSpace = GetStorageSpace();
            Debug.LogFormat("USBの空き容量:{0} byte", availableSpace);

            // The shortage is reported as the NotCapacity member, cast to int and converted back
            // inside SetFailedErrorType.
            if (!IsCapacityEnough(availableSpace))
            {
                // 容量不足
                SetFailedErrorType((int)PS4USBErrorType.NotCapacity);
            }
        }

        private bool MapUSB()
        {
            if (IsCancelled || IsFailed)
            {
                return false;
            }

            var dialogModel = new CommonDialogModel(
                // キャンセル
                () =>
                {
                    IsCancelled = true;
                    Debug.LogWarning("USBアクセスキャンセル");
                }
            );
            SingletonMonoBehaviour<CommonDialogManager>.Instance.Open(
                IsPS5AndJapanese() ? CommonDialogType.UsbStorageAccessing_PS5 : CommonDialogType.Accessing,
                dialogModel);
            Debug.Log("ダイアログ表示：USBアクセス中");
            // Maps the /MUSIC directory on the connected device. GetMountDirectoryPath reads back
            // where it became reachable.
            int ret = RequestMap(ExportDirectoryPath);
            Debug.LogFormat("USBStorageのマップ結果：{0}", ret);

            if (ret < 0)
            {
                Debug.LogErrorFormat("USBStorageのマップエラー：{0}", ret);
                SetFailedErrorType(ret);
                return false;
            }

            return true;
        }

        private string GetMountDirectoryPath()
        {
            if (IsCancelled || IsFailed)
            {
                // An empty string is returned without calling the plugin once a step has cancelled
                // or failed.
                return "";
            }

            // A 256-character buffer, whose capacity is passed as the size limit for the native
            // call to fill.
            var sbPath = new StringBuilder(256);

            if (GetMapDirectoryPath(sbPath, sbPath.Capacity))
            {
                var mountDirectoryPath = sbPath.ToString();
                Debug.LogFormat("マウントパス：{0}", mountDirectoryPath);

                // エクスポートディレクトリを作成する
                if (!Directory.Exists(GetExportDirectoryPath(mountDirectoryPath)))
                {
                    // Creates the export folder under the mount path on first use, so the later
                    // File.WriteAllBytes calls have a directory to write into.
                    Directory.CreateDirectory(GetExportDirectoryPath(mountDirectoryPath));
                    Debug.LogFormat("フォルダがなかったため、作成：{0}", GetExportDirectoryPath(mountDirectoryPath));
                }

                return mountDirectoryPath;
            }
            else
            {
                Debug.LogErrorFormat("マウントパスの取得に失敗");
                // Code 0 goes through the same enum conversion and switch as the native error
                // codes.
                SetFailedErrorType(0);
                return "";
            }
        }

        private void UnmapUSB()
        {
            // If the map never succeeded, there is nothing to release.
            if (!IsMap)
            {
                return;
            }

            int ret = RequestUnmap(ExportDirectoryPath);
            Debug.LogFormat("USBStorageのアンマップ結果：{0}", ret);

            if (ret < 0)
            {
                Debug.LogErrorFormat("USBStorageのアンマップエラー：{0}", ret);
                // An unmap failure after a good export still sets IsFailed and shows the error
                // dialog instead of the completion dialog.
                SetFailedErrorType(ret);
                FailedExportSoundtrack();
            }
        }

        private void TerminatePlugin()
        {
            // Termination is skipped when initialization failed, because InitializePlugin returned
            // false.
            if (!IsInitializedPlugin)
            {
                return;
            }

            // USBの終了
            int ret = TerminateUSBStorage();
            Debug.LogFormat("USBStorageの終了結果：{0}", ret);

            if (ret < 0)
            {
                Debug.LogErrorFormat("USBStorageの終了エラー：{0}", ret);
            }
        }

        private async Task<bool> SelectExportUSB()
        {
            // ダイアログのプラグイン
            PS4DialogStatus ret = await USBSelection.SelectExportUSB();

            // Only Error and FinishCancel stop the flow. Every other status returned by the
            // selection counts as a device chosen.
            switch (ret)
            {
                case PS4DialogStatus.Error:
                {
                    Debug.LogError("USBStorageのデバイス選択エラー");
                    SetFailedErrorType(0);
                    return false;
                }

                // キャンセルされた場合
                case PS4DialogStatus.FinishCancel:
                {
                    Debug.Log("USBStorageのデバイス選択キャンセル");
                    IsCancelled = true;
                    return false;
                }
            }

            return true;
        }

        private void SetFailedErrorType(int ret)
        {
            // IsFailed is set before the conversion, so even a code with no named member fails the
            // export.
            IsFailed = true;

            try
            {
                // Enum.ToObject also converts integers with no named member. Those values fall to
                // the switch's default arm and get StorageErrorOccurred.
                ErrorType = (PS4USBErrorType)Enum.ToObject(typeof(PS4USBErrorType), ret);
            }
            catch (Exception e)
            {
                Debug.LogWarningFormat("設定されていないエラーが発生しました\n{0}", e.Message);
                ErrorType = PS4USBErrorType.None;
            }

            Debug.LogErrorFormat("エラーが発生しました：{0}", ErrorType.ToString());

            // Each error kind is mapped to its own dialog. Nodev and NotFound share the same
            // dialog types.
            FailedDialogType = ErrorType switch
            {
                PS4USBErrorType.Nodev => IsPS5AndJapanese()
                    ? CommonDialogType.StorageNotFound_PS5
                    : CommonDialogType.StorageDetached,
                PS4USBErrorType.Inval => CommonDialogType.StorageNotFound,
                PS4USBErrorType.Busy => IsPS5AndJapanese()
                    ? CommonDialogType.StorageIsBusy_PS5
                    : CommonDialogType.StorageIsBusy,
                PS4USBErrorType.NotFound => IsPS5AndJapanese()
                    ? CommonDialogType.StorageNotFound_PS5
                    : CommonDialogType.StorageDetached,
                // 容量足りない場合
                PS4USBErrorType.NotCapacity => IsPS5AndJapanese()
                    ? CommonDialogType.StorageByteCapacityShortageMutiMedia
                    : CommonDialogType.StorageByteCapacityShortage,
                PS4USBErrorType.Failed => CommonDialogType.ErrorMessage,
                _ => CommonDialogType.StorageErrorOccurred
            };
        }

        private bool IsPS5AndJapanese()
        {
            // Always false, so every ternary on this method picks its second dialog type.
            return false;
        }
    }
}
