/*
 * Holds the selected language, which starts as English; LoadUserData replaces it from
 * UserData.json in the persistent data folder when that file exists. DialogMasterDataLoader reads
 * this language to build its asset path, so user data must be loaded first for dialogs to use the
 * saved language.
 */
using System.IO;
using Seldalia.AppCommon.Localize;
using Seldalia.AppCommon.System;
using UnityEngine;

namespace Seldalia.AppCommon.UserData
{
    /// <summary>
    /// ユーザーデータを管理するクラス
    /// </summary>
    public class UserDataManager : Singleton<UserDataManager>
    {
        private const string UserDataFileName = "UserData.json";

        /// <summary>
        /// 選択している言語
        /// </summary>
        public LocalizeLanguage SelectedLocalizeLanguage { get; set; } = LocalizeLanguage.English;

        /// <summary>
        /// ユーザーデータを読み込む（ファイルがない場合は初期値のまま）
        /// </summary>
        public void LoadUserData()
        {
            string filePath = Path.Combine(Application.persistentDataPath, UserDataFileName);
            if (!File.Exists(filePath))
            {
                Debug.LogFormat("ユーザーデータがないため初期値を使用します：{0}", filePath);
                return;
            }

            // Unreadable or malformed JSON makes ReadAllText or FromJson throw out of this method,
            // so the previous language stays.
            var userData = JsonUtility.FromJson<UserData>(File.ReadAllText(filePath));
            SelectedLocalizeLanguage = userData.SelectedLocalizeLanguage;
        }
    }
}
