/*
 * Shows one shared dialog. Open stores the model and type, fills the message from the loaded
 * master data, shows the cancel button only for a model with a cancel action, and activates the
 * dialog root. Both buttons go through Close, which resets the state and hides the root before
 * running the model's action.
 */
using System;
using System.Collections;
using System.Threading.Tasks;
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
        [SerializeField]
        private DialogMasterDataLoader dialogMasterDataLoader;

        /// <summary>
        /// 開いているダイアログの種類 (閉じている時は None)
        /// </summary>
        public CommonDialogType OpeningDialogType { get; private set; } = CommonDialogType.None;

        /// <summary>
        /// 開いているダイアログのモデル
        /// </summary>
        private CommonDialogModel OpeningModel { get; set; }

        /// <summary>
        /// The listeners read OpeningModel at click time, so they act on whichever model is open
        /// then.
        /// </summary>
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
            var masterData = dialogMasterDataLoader.MasterData;
            // Falls back to the type's enum name when no master data is loaded or its message is
            // empty.
            string message = masterData != null ? masterData.GetMessage(dialogType) : null;
            messageText.text = string.IsNullOrEmpty(message) ? dialogType.ToString() : message;
            // A null CancelAction hides the cancel button. OkAction is invoked directly on OK, so
            // it must be set.
            cancelButton.gameObject.SetActive(model.CancelAction != null);
            dialogRoot.SetActive(true);
        }

        /// <summary>
        /// 選択中の言語のダイアログ文言を読み込む (前に読み込んだ言語のものは解放される)
        /// </summary>
        public IEnumerator LoadDialogMasterData()
        {
            Task loadTask = dialogMasterDataLoader.LoadMasterData();
            // Checks once per frame until the task completes, so callers can yield on the load as
            // a coroutine step.
            yield return new WaitUntil(() => loadTask.IsCompleted);
            Debug.LogFormat("ダイアログマスターデータ読み込み：{0}", UserDataManager.Instance.SelectedLocalizeLanguage);
        }

        /// <summary>
        /// ダイアログを閉じてから、押されたボタンのアクションを実行する
        /// </summary>
        private void Close(Action buttonAction)
        {
            // State is cleared before the action runs, so an action that opens another dialog
            // leaves that dialog open.
            OpeningModel = null;
            OpeningDialogType = CommonDialogType.None;
            dialogRoot.SetActive(false);
            buttonAction.Invoke();
        }
    }
}
