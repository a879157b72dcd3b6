/*
 * Holds one language's dialog texts as a Unity asset and returns the message stored for a given
 * dialog type.
 */
using System.Linq;
using UnityEngine;

namespace Seldalia.AppCommon.CommonDialog
{
    /// <summary>
    /// 1言語分のダイアログ文言
    /// </summary>
    [CreateAssetMenu(menuName = "ScriptableObject/DialogMasterData")]
    public class DialogMasterData : ScriptableObject
    {
        [SerializeField]
        private DialogText[] dialogTextArray;

        /// <summary>
        /// 指定の種類の文言を取得する (無い時は null)
        /// </summary>
        public string GetMessage(CommonDialogType dialogType)
        {
            // Returns null when the array is unset or has no matching entry; if two entries share
            // a type, the first one wins.
            return dialogTextArray?.FirstOrDefault(x => x.DialogType == dialogType)?.Message;
        }
    }
}
