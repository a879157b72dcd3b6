/*
 * Identifies each common dialog. DialogText keys its text by this value and DialogMasterData looks
 * text up by it. Unity stores serialized enum fields as integers, so inserting or reordering
 * members would change which text existing assets give each dialog.
 */
namespace Seldalia.AppCommon.CommonDialog
{
    /// <summary>
    /// 共通ダイアログの種類 (None: 開いていない)
    /// </summary>
    public enum CommonDialogType
    {
        None,
        ConfirmationMessageWithCancel,
        BackToTopDialog,
        ErrorMessage,
        Confirm,
        Progress,
        SoundSource_ExportCancel,
        SoundSource_Completed,
        SoundSource_ExportConfirm,
        SoundSource_ExportConfirm_PS5,
        InitializingUsbStorage_PS5,
        Connecting,
        UsbStorageAccessing_PS5,
        Accessing,
        StorageNotFound,
        StorageNotFound_PS5,
        StorageDetached,
        StorageIsBusy,
        StorageIsBusy_PS5,
        StorageByteCapacityShortage,
        StorageByteCapacityShortageMutiMedia,
        StorageErrorOccurred,
        SaveDialog,
        UnacceptableCapacityDialog,
        FailedOutputDialog,
        UnknownErrorDialog,
    }
}
