/*
 * Shape of the saved user-data JSON that UserDataManager reads with JsonUtility.
 */
using System;
using Seldalia.AppCommon.Localize;
using UnityEngine;

namespace Seldalia.AppCommon.UserData
{
    /// <summary>
    /// 保存されるユーザーデータ
    /// </summary>
    [Serializable]
    internal class UserData
    {
        /// <summary>
        /// JsonUtility matches by field name, so renaming this field would stop existing files from
        /// setting the language.
        /// </summary>
        [SerializeField]
        private LocalizeLanguage selectedLocalizeLanguage = LocalizeLanguage.English;
        /// <summary>
        /// 選択している言語
        /// </summary>
        public LocalizeLanguage SelectedLocalizeLanguage { get { return selectedLocalizeLanguage; } }
    }
}
