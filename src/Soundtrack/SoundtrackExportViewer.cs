/*
 * Picks a platform-specific exporter for soundtrack files based on the device model, gives it the
 * sound master data and the required capacity, and connects the export button to its confirm step.
 * On any model other than PC, PS4 or the editor, the component deactivates its GameObject and
 * leaves the exporter null.
 */
namespace Seldalia.DXApp.Soundtrack
{
    using global::System;
    using AppCommon.RuntimeDevice;
    using DXApp.Sample;
    using DXApp.SoundtrackExport;
    using UnityEngine;
    using UnityEngine.UI;
    using AppCommon.System;

    /// <summary>
    /// サウンドトラックコンテンツ書き出しViewer
    /// </summary>
    public class SoundtrackExportViewer : MonoBehaviour
    {
        [SerializeField] private Button exportButton;
        [SerializeField] private uint requiredMegaByteCapacity; // 音楽を保存できる容量[MB]

        private ABaseSoundtrackExport SoundtrackExport { get; set; } // 音楽ファイルを書き出すInstance

        // 実行する書き出し処理定義
        public Action ConfirmExportAction => () => { this.SoundtrackExport?.ConfirmExport(); };

        // 実行するインスタンス作成
        public void Init(SoundInfoMasterData masterData)
        {
            // Only PC, PS4 and the editor get an exporter; on any other model the whole export
            // object is hidden and no click listener is added.
            switch (Singleton<RuntimeDeviceManager>.Instance.DeviceModel)
            {
                case DeviceModelType.PC:
                    this.SoundtrackExport = new WindowsSoundtrackExport();
                    break;
                case DeviceModelType.PS4:
                    this.SoundtrackExport = new PS4SoundtrackExport();
                    break;
                case DeviceModelType.Editor:
                    this.SoundtrackExport = new SampleSoundtrackExport();
                    break;
                default:
                    this.gameObject.SetActive(false); // 書き出しボタン非表示
                    return;
            }

            // The exporter is configured before the listener exists, so every click reaches a
            // configured instance.
            this.SoundtrackExport.SetSoundExportData(masterData, this.requiredMegaByteCapacity);
            // Each Init call adds another listener to the button.
            this.exportButton.onClick.AddListener(() => { this.SoundtrackExport.ConfirmExport(); });
        }
    }
}
