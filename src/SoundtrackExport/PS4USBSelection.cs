/*
 * Runs the native USB storage selection dialog and returns how it ended. The dialog is initialized
 * and opened, then polled once per frame until its status leaves Showing. The native dialog is
 * terminated on every return path, including early init or open errors, which return Error. The
 * final status goes back to the caller for interpretation.
 */
using System.Collections;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Seldalia.AppCommon.Extension;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Seldalia.DXApp.SoundtrackExport
{
    public class PS4USBSelection
    {
        // USBStorage選択ダイアログの初期化
        [DllImport("PS4DXApp", EntryPoint = "InitializeUSBStorageDialog")]
        private static extern int InitializeUSBStorageDialog();

        // USBStorage選択ダイアログの表示
        [DllImport("PS4DXApp", EntryPoint = "OpenUSBStorageDialog")]
        private static extern int OpenUSBStorageDialog();

        // USBStorage選択ダイアログの更新
        [DllImport("PS4DXApp", EntryPoint = "UpdateUSBStorageDialog")]
        private static extern int UpdateUSBStorageDialog();

        //USBStorageダイアログの終了
        [DllImport("PS4DXApp", EntryPoint = "TerminateUSBStorageDialog")]
        private static extern int TerminateUSBStorageDialog();

        // 選択処理
        public async Task<PS4DialogStatus> SelectExportUSB()
        {
            // 選択ダイアログの初期化
            int ret = InitializeUSBStorageDialog();
            // Init and open failures skip the polling loop. They still terminate the dialog before
            // reporting Error.
            if (ret < 0)
            {
                Debug.LogErrorFormat("USB選択ダイアログ初期化エラー:{0}", ret);
                TerminatePlugin();
                return PS4DialogStatus.Error;
            }

            // 選択ダイアログの表示
            ret = OpenUSBStorageDialog();
            if (ret < 0)
            {
                Debug.LogErrorFormat("USB選択ダイアログ表示エラー:{0}", ret);
                TerminatePlugin();
                return PS4DialogStatus.Error;
            }

            // Starting at Showing matches the loop condition. The real status comes from the first
            // update after a frame has passed.
            var status = PS4DialogStatus.Showing;
            Debug.LogFormat("USB選択中:{0}", ret);

            // 選択するまで待つ
            do
            {
                // ダイアログの更新には1フレーム待つ必要がある
                await WaitFrame();

                // 選択ダイアログの更新
                ret = UpdateUSBStorageDialog();
                // The raw native code is cast straight to the enum. Any value other than Showing,
                // including unlisted ones, ends the loop and is returned as is.
                status = (PS4DialogStatus)ret;
                switch (status)
                {
                    case PS4DialogStatus.FinishSubmit:
                        Debug.LogFormat("USB選択成功:{0}", ret);
                        break;
                    case PS4DialogStatus.FinishCancel:
                        Debug.LogFormat("USB選択キャンセル:{0}", ret);
                        break;
                    case PS4DialogStatus.Showing:
                        break;
                    default:
                        Debug.LogErrorFormat("USB選択ダイアログエラー:{0}", ret);
                        break;
                }
            } while (status == PS4DialogStatus.Showing);

            // Runs after both submit and cancel, so the native dialog is always closed before the
            // status is returned.
            TerminatePlugin();
            return status;
        }

        private IEnumerator WaitFrame()
        {
            // Yielding null resumes on the next frame, giving the one-frame delay between updates.
            yield return null;
        }

        private void TerminatePlugin()
        {
            // USBStorageダイアログの終了
            int ret = TerminateUSBStorageDialog();
            Debug.LogFormat("USBStorageDialogの終了結果：{0}", ret);
            if (ret < 0) Debug.LogErrorFormat("USBStorageDialogの終了エラー：{0}", ret);
        }
    }
}
