/*
 * Exports soundtrack audio to files and reports each outcome through common dialogs.
 * SetSoundExportData must be called first, because the export reads MasterData and the capacity
 * check reads RequiredByteCapacity. ConfirmExport opens a confirm dialog whose OK action starts
 * ExportSoundtrack without awaiting it. ExportSoundtrack runs the overridable pre-export hook,
 * shows a progress dialog, then loads and writes each distinct sound source in turn. The
 * IsCancelled and IsFailed flags are shared between the hooks, the dialog callbacks and the loop.
 * They decide which single dialog (cancel, failure or completion) ends the run. Subclasses supply
 * the file path and may override the hooks and the dialogs.
 */
using Seldalia.AppCommon.AssetLoader;
using Seldalia.AppCommon.CommonDialog;
using Seldalia.AppCommon.System;
using Seldalia.DXApp.Soundtrack;
using Seldalia.DXApp.System;
using Seldalia.AppCommon.Extension;
using UnityEngine;
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Debug = UnityEngine.Debug;

namespace Seldalia.DXApp.SoundtrackExport
{
    /// <summary>
    /// サウンドトラックのエクスポートクラス基底
    /// </summary>
    public abstract class ABaseSoundtrackExport
    {
        /// <summary>
        /// Folder name that GetExportDirectoryPath appends under whatever root a subclass passes
        /// in.
        /// </summary>
        protected const string ExportDirectoryName = "ELDEN RING SOUNDTRACK";

        /// <summary>
        /// エクスポート先のファイルパス取得
        /// </summary>
        /// <param name="soundSourceName">音源名</param>
        protected abstract string GetExportFilePath(string soundSourceName);

        /// <summary>
        /// キャンセルフラグ
        /// </summary>
        protected bool IsCancelled { get; set; } = false;

        /// <summary>
        /// 失敗フラグ
        /// </summary>
        protected bool IsFailed { get; set; } = false;

        /// <summary>
        /// エラー時のダイアログタイプ
        /// </summary>
        protected CommonDialogType FailedDialogType { get; set; } = CommonDialogType.ErrorMessage;

        /// <summary>
        /// 楽曲情報一覧マスターデータ
        /// </summary>
        private SoundInfoMasterData MasterData { get; set; }

        /// <summary>
        /// 必要容量
        /// </summary>
        private ulong RequiredByteCapacity { get; set; }


        /// <summary>
        /// サウンドトラックのエクスポートデータ設定
        /// </summary>
        /// <param name="masterData"></param>
        /// <param name="mb"></param>
        public void SetSoundExportData(SoundInfoMasterData masterData, uint mb)
        {
            MasterData = masterData;
            // The cast to ulong comes before the multiplication so large sizes do not wrap in uint
            // arithmetic. For example, 5000 MB gives 5,242,880,000 bytes, which is above the uint
            // maximum of 4,294,967,295.
            RequiredByteCapacity = (ulong)mb * 1024 * 1024;
        }

        /// <summary>
        /// サウンドトラックエクスポート確認を実行する
        /// </summary>
        public virtual void ConfirmExport()
        {
            Debug.Log("サウンドトラックエクスポート確認");
            var dialogModel = new CommonDialogModel(
                // OK
                () => ExportSoundtrack(),
                // キャンセル
                () => { }
            );
            // The cancel action does nothing, so declining leaves every flag and all stored data
            // untouched.
            SingletonMonoBehaviour<CommonDialogManager>.Instance.Open(CommonDialogType.Confirm, dialogModel);
        }

        /// <summary>
        /// サウンドトラックのエクスポートを実行する
        /// </summary>
        protected async void ExportSoundtrack()
        {
            // Pre-export runs inside the try, so its flags decide the early exits below and an
            // exception from it shows the error dialog. The finally still runs
            // PostExportSoundtrack on those early returns, so cleanup happens on cancel and
            // failure too.
            try
            {
                //エクスポート前の処理
                await PreExportSoundtrack();

                if (IsCancelled)
                {
                    // The cancel dialog opens here, and the return still passes through the
                    // finally. IsCancelled stays true, so the completion dialog is skipped.
                    CancelledExportSoundtrack();
                    return;
                }

                if (IsFailed)
                {
                    // The failure dialog uses whatever FailedDialogType the pre-export hook set.
                    FailedExportSoundtrack();
                    return;
                }

                // エクスポート中ダイアログでキャンセルされた時にキャンセルフラグを立てるダイアログモデル
                var keepEnabledDialogModel = new CommonDialogModel(() => IsCancelled = true);

                // サウンドトラックのエクスポート中ダイアログを開く
                SingletonMonoBehaviour<CommonDialogManager>.Instance.Open(CommonDialogType.Progress,
                    keepEnabledDialogModel);
                // Waits until the dialog manager reports the progress dialog as the open one, then
                // moves on.
                await WaitOpenedDialog(CommonDialogType.Progress);
                IsCancelled = false;

                // サウンドトラック一覧マスタから音源ファイル名を取得する
                var soundSourceNames = MasterData.TargetSoundInfoArray.Select(x => x.SoundSourceName).Distinct()
                    .ToArray();

                // 音源ファイルごとに読み込む→MP3形式で保存する
                foreach (var soundSourceName in soundSourceNames)
                {
                    // Cancel is checked only between sources, so a file already being written
                    // finishes before the loop stops.
                    if (IsCancelled)
                    {
                        CancelledExportSoundtrack();
                        break;
                    }

                    // Each source is read and written before the next one starts, so only one
                    // source's bytes are held at a time.
                    await ExportOneSoundtrack(soundSourceName);
                }
            }
            catch (Exception ex)
            {
                //エラー時、失敗のエラーダイアログを開く
                Debug.LogErrorFormat("エクスポート中のエラー：{0}", ex.Message);
                // An exception always gets the generic error dialog, replacing any type set
                // earlier in the run.
                FailedDialogType = CommonDialogType.ErrorMessage;
                FailedExportSoundtrack();
            }
            finally
            {
                //エクスポート後の処理
                PostExportSoundtrack();
            }

            // エラー・キャンセルチェック
            if (IsCancelled || IsFailed)
            {
                // This check runs after PostExportSoundtrack, so a failure raised during cleanup
                // also stops the completion dialog.
                return;
            }

            //完了のダイアログを開く
            CompletedExportSoundtrack();
        }

        /// <summary>
        /// 音源エクスポートのキャンセルを実行する
        /// </summary>
        protected virtual void CancelledExportSoundtrack()
        {
            Debug.Log("エクスポートキャンセル");
            var dialogModel = new CommonDialogModel(
                // キャンセル
                () => { }
            );
            SingletonMonoBehaviour<CommonDialogManager>.Instance.Open(CommonDialogType.SoundSource_ExportCancel,
                dialogModel);
        }

        /// <summary>
        /// サウンドトラックエクスポートの失敗を実行する
        /// </summary>
        protected virtual void FailedExportSoundtrack()
        {
            // Setting IsFailed here is what later makes ExportSoundtrack skip the completion
            // dialog, whoever calls this method.
            Debug.LogError("エクスポート失敗");
            // 失敗フラグ
            IsFailed = true;
            // 失敗時のエラーダイアログを開く
            var dialogModel = new CommonDialogModel(
                // キャンセル
                () => { }
            );
            SingletonMonoBehaviour<CommonDialogManager>.Instance.Open(FailedDialogType, dialogModel);
        }

        /// <summary>
        /// サウンドトラックエクスポートの完了を実行する
        /// </summary>
        protected virtual void CompletedExportSoundtrack()
        {
            Debug.Log("エクスポート完了");
            var dialogModel = new CommonDialogModel(
                // キャンセル
                () => { }
            );
            SingletonMonoBehaviour<CommonDialogManager>.Instance.Open(CommonDialogType.SoundSource_Completed,
                dialogModel);
        }

        /// <summary>
        /// サウンドトラックエクスポートの前に行う処理を実行する
        /// </summary>
        protected virtual async Task PreExportSoundtrack()
        {
            // Both flags are cleared at the start of every run so a previous cancel or failure
            // cannot end this run early.
            Debug.Log("エクスポート前");
            // 失敗フラグ
            IsFailed = false;
            // キャンセルフラグ
            IsCancelled = false;
        }

        /// <summary>
        /// サウンドトラックエクスポートの後に行う処理を実行する
        /// </summary>
        protected virtual void PostExportSoundtrack()
        {
            Debug.Log("エクスポート後");
        }

        /// <summary>
        /// エクスポートディレクトリパスの取得
        /// </summary>
        /// <param name="exportDirectoryPath"></param>
        /// <returns></returns>
        protected string GetExportDirectoryPath(string exportDirectoryPath)
        {
            // For a root path R, the result is "R/" followed by ExportDirectoryName, joined with a
            // forward slash.
            return string.Format("{0}/{1}", exportDirectoryPath, ExportDirectoryName);
        }

        /// <summary>
        /// 音源ファイルのバイナリを読み込んで取得する
        /// </summary>
        /// <param name="soundSourceName"></param>
        /// <returns></returns>
        protected async Task<byte[]> GetSoundSourceBytes(string soundSourceName)
        {
            // サウンドウェアのファイル参照場所取得
            var loadAssetPath = SingletonMonoBehaviour<DXAppAssetPathManager>.Instance.GetByteSoundSourcePath(soundSourceName);
            // 音源のバイナリTextをアセットから読み込む
            var data = await Singleton<AssetLoadManager>.Instance.LoadAsset<TextAsset>(loadAssetPath);
            // Logs whether the asset loaded, along with the path it was loaded from.
            Debug.LogFormat("TextAssetの読み込み：{0}\n{1}", (data != null).ToString(), loadAssetPath);
            var bytes = data.bytes;
            // The asset reference is released once its bytes have been read. The caller only uses
            // the returned array.
            Singleton<AssetLoadManager>.Instance.RemoveAssetReference(loadAssetPath);
            return bytes;
        }

        /// <summary>
        /// エクスポート先媒体の必要容量の空きがあるか確認する
        /// </summary>
        /// <param name="availableSpace">利用可能容量</param>
        protected bool IsCapacityEnough(ulong availableSpace)
        {
            // Free space exactly equal to the required amount counts as enough.
            return RequiredByteCapacity <= availableSpace;
        }

        /// <summary>
        /// サウンドトラックを1音源分エクスポートする
        /// </summary>
        /// <param name="soundSourceName"></param>
        private async Task ExportOneSoundtrack(string soundSourceName)
        {
            Debug.LogFormat("エクスポート開始：{0}", soundSourceName);
            // 音源のバイナリを取得する
            var bytes = await GetSoundSourceBytes(soundSourceName);
            // 音源ファイルの出力
            ExportSoundtrackFile(soundSourceName, bytes);
            Debug.LogFormat("音源を出力します：{0}", GetExportFilePath(soundSourceName));
        }

        /// <summary>
        /// 指定したダイアログが開かれるまで待つ
        /// </summary>
        /// <param name="waitDialogType"></param>
        private IEnumerator WaitOpenedDialog(CommonDialogType waitDialogType)
        {
            // WaitUntil checks the condition once per frame until the open dialog type matches.
            yield return new WaitUntil(() =>
                SingletonMonoBehaviour<CommonDialogManager>.Instance.OpeningDialogType == waitDialogType);
        }

        /// <summary>
        /// 音源エクスポート実行
        /// </summary>
        /// <param name="soundSourceName">音源名</param>
        /// <param name="bytes">音源データ</param>
        protected virtual void ExportSoundtrackFile(string soundSourceName, byte[] bytes)
        {
            // File.WriteAllBytes creates the file, or replaces an existing one at the same path.
            File.WriteAllBytes(GetExportFilePath(soundSourceName), bytes);
        }
    }
}
