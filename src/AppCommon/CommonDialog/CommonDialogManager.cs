using System;
using System.Collections;
using System.Threading.Tasks;
using Seldalia.AppCommon.AssetLoader;
using Seldalia.AppCommon.System;
using Seldalia.AppCommon.UserData;
using UnityEngine;
using UnityEngine.UI;

namespace Seldalia.AppCommon.CommonDialog
{
    /// <summary>
    /// 共通ダイアログを開閉するクラス (同時に開くダイアログは1つ)
    /// </summary>
    public class CommonDialogManager : SingletonMonoBehaviour<CommonDialogManager>
    {
        private const string DialogMasterDataPathFormat = "CommonDialog/DialogMasterData_{0}";

        [SerializeField]
        private Canvas managerCanvas;
        [SerializeField]
        private GameObject dialogRoot;
        [SerializeField]
        private Text messageText;
        [SerializeField]
        private Button okButton;
        [SerializeField]
        private Button cancelButton;

        /// <summary>
        /// 開いているダイアログの種類 (閉じている時は None)
        /// </summary>
        public CommonDialogType OpeningDialogType { get; private set; } = CommonDialogType.None;

        /// <summary>
        /// 開いているダイアログのモデル
        /// </summary>
        private CommonDialogModel OpeningModel { get; set; }

        /// <summary>
        /// 読み込んだダイアログ文言
        /// </summary>
        private DialogMasterData MasterData { get; set; }

        /// <summary>
        /// 読み込んだダイアログ文言のパス
        /// </summary>
        private string LoadedMasterDataPath { get; set; }

        private void Start()
        {
            // ボタンは開いているモデルのアクションを実行する
            okButton.onClick.AddListener(() => Close(OpeningModel.OkAction));
            cancelButton.onClick.AddListener(() => Close(OpeningModel.CancelAction));
        }

        /// <summary>
        /// マネージャーの Canvas に現在のメインカメラを設定する
        /// </summary>
        public void UpdateManagerUICanvas()
        {
            managerCanvas.worldCamera = Camera.main;
        }

        /// <summary>
        /// ダイアログを開く (開いているダイアログはアクションを実行せずに置き換える)
        /// </summary>
        public void Open(CommonDialogType dialogType, CommonDialogModel model)
        {
            OpeningModel = model;
            OpeningDialogType = dialogType;
            string message = MasterData != null ? MasterData.GetMessage(dialogType) : null;
            messageText.text = string.IsNullOrEmpty(message) ? dialogType.ToString() : message;
            cancelButton.gameObject.SetActive(model.CancelAction != null);
            dialogRoot.SetActive(true);
        }

        /// <summary>
        /// 選択中の言語のダイアログ文言を読み込み、前に読み込んだ言語のものを解放する
        /// </summary>
        public IEnumerator LoadDialogMasterData()
        {
            string loadPath = string.Format(DialogMasterDataPathFormat, UserDataManager.Instance.SelectedLocalizeLanguage);
            Task<DialogMasterData> loadTask = Singleton<AssetLoadManager>.Instance.LoadAsset<DialogMasterData>(loadPath);
            yield return new WaitUntil(() => loadTask.IsCompleted);

            if (LoadedMasterDataPath != null)
            {
                Singleton<AssetLoadManager>.Instance.RemoveAssetReference(LoadedMasterDataPath);
            }
            LoadedMasterDataPath = loadPath;
            MasterData = loadTask.Result;
            Debug.LogFormat("ダイアログマスターデータ読み込み：{0}", loadPath);
        }

        /// <summary>
        /// ダイアログを閉じてから、押されたボタンのアクションを実行する
        /// </summary>
        private void Close(Action buttonAction)
        {
            OpeningModel = null;
            OpeningDialogType = CommonDialogType.None;
            dialogRoot.SetActive(false);
            buttonAction.Invoke();
        }
    }
}
