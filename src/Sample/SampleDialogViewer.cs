/*
 * Test helper for the common dialog. Space opens the configured dialog type in the current
 * language, and A runs a coroutine that opens it once in each language. Both use models with empty
 * callbacks, so the dialog's buttons trigger nothing here.
 */
using Seldalia.AppCommon.CommonDialog;
using Seldalia.AppCommon.Localize;
using Seldalia.AppCommon.System;
using Seldalia.AppCommon.UserData;
using System;
using System.Collections;
using UnityEngine;

namespace Seldalia.DXApp.Sample
{
    public class SampleDialogViewer : MonoBehaviour
    {
        [SerializeField]
        private CommonDialogType sampleDialogType;

        private Coroutine openAllDialogCoroutine = null;

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Space))
            {
                //ダイアログを開く
                var model = new CommonDialogModel(
                    () => { },
                    () => { });
                CommonDialogManager.Instance.Open(sampleDialogType, model);
                Debug.LogFormat("ダイアログ表示：{0} 言語：{1}", sampleDialogType.ToString(), UserDataManager.Instance.SelectedLocalizeLanguage.ToString());
            }
            else if (Input.GetKeyDown(KeyCode.A))
            {
                //全言語のダイアログ開く
                if (openAllDialogCoroutine == null)
                {
                    openAllDialogCoroutine = StartCoroutine(OpenAllLanguageType());
                }
            }
        }

        /// <summary>
        /// 全言語でダイアログを開く
        /// </summary>
        /// <returns></returns>
        private IEnumerator OpenAllLanguageType()
        {
            foreach (LocalizeLanguage localizeLanguage in Enum.GetValues(typeof(LocalizeLanguage)))
            {
                //原文の場合はスキップ
                if(localizeLanguage == LocalizeLanguage.None)
                {
                    continue;
                }

                // The language is written to user data before the master data reload. After the
                // loop, the last language stays selected.
                UserDataManager.Instance.SelectedLocalizeLanguage = localizeLanguage;

                //ダイアログマスターデータ更新
                yield return CommonDialogManager.Instance.LoadDialogMasterData();

                //ダイアログを開く
                var model = new CommonDialogModel(
                    () => { },
                    () => { });

                CommonDialogManager.Instance.Open(sampleDialogType, model);
                Debug.LogFormat("ダイアログ表示：{0} 言語：{1}", localizeLanguage.ToString(), UserDataManager.Instance.SelectedLocalizeLanguage.ToString());

                yield return new WaitForSeconds(0.5f);
            
                //ダイアログが開き終わるまで待機
                yield return new WaitUntil(() => CommonDialogManager.Instance.OpeningDialogType == CommonDialogType.None);

                yield return new WaitForSeconds(0.5f);

            }

            openAllDialogCoroutine = null;
        }
    }
}
