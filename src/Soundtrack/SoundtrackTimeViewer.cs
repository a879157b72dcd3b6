using UnityEngine;

namespace Seldalia.DXApp.Soundtrack
{
    /// <summary>
    /// サウンドトラック再生曲の時間を表示する処理を管理するクラス
    /// </summary>
    public class SoundtrackTimeViewer : MonoBehaviour
    {
        /// <summary>
        /// 分の10の位を入力するセルの内容を管理するクラス
        /// </summary>
        [SerializeField] protected SoundtrackTimeCellViewer doubleDigitMinute;
        /// <summary>
        /// 分の1の位を入力するセルの内容を管理するクラス
        /// </summary>
        [SerializeField] protected SoundtrackTimeCellViewer singleDigitMinute;
        /// <summary>
        /// 秒の10の位を入力するセルの内容を管理するクラス
        /// </summary>
        [SerializeField] protected SoundtrackTimeCellViewer doubleDigitSecond;
        /// <summary>
        /// 秒の1の位を入力するセルの内容を管理するクラス
        /// </summary>
        [SerializeField] protected SoundtrackTimeCellViewer singleDigitSecond;

        /// <summary>
        /// 音源の再生時間の表示更新処理
        /// </summary>
        /// <param name="playTime">再生時間[秒単位]</param>
        public void UpdatePlayTime(float playTime)
        {
            // Time is truncated to whole seconds. For example, 754.9 shows as 12:34. From 6000 s
            // the minute tens value reaches 10.
            doubleDigitMinute.UpdateTimeCount((int)playTime / 60 / 10);
            singleDigitMinute.UpdateTimeCount((int)playTime / 60 % 10);
            doubleDigitSecond.UpdateTimeCount((int)playTime % 60 / 10);
            singleDigitSecond.UpdateTimeCount((int)playTime % 10);
        }
    }
}
