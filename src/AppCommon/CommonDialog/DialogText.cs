/*
 * Pairs one dialog type with its message; both are set in the Unity inspector and are read-only
 * from code.
 */
using System;
using UnityEngine;

namespace Seldalia.AppCommon.CommonDialog
{
    /// <summary>
    /// ダイアログの種類とその文言
    /// </summary>
    [Serializable]
    public class DialogText
    {
        /// <summary>
        /// DialogMasterData.GetMessage matches array entries on this field.
        /// </summary>
        [SerializeField]
        private CommonDialogType dialogType;
        [SerializeField]
        private string message;

        /// <summary>
        /// ダイアログの種類
        /// </summary>
        public CommonDialogType DialogType => dialogType;

        /// <summary>
        /// 表示する文言
        /// </summary>
        public string Message => message;
    }
}
