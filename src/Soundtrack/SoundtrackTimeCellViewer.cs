using UnityEngine;
using UnityEngine.UI;

namespace Seldalia.DXApp.Soundtrack
{
    /// <summary>
    /// サウンドトラック再生曲の時間を表示するセルの内容処理を管理するクラス
    /// </summary>
    public class SoundtrackTimeCellViewer : MonoBehaviour
    {
        /// <summary>
        /// 表示に使われるImage
        /// </summary>
        [SerializeField] private Image timeImage;
        /// <summary>
        /// 表示に使われるスプライトの配列
        /// </summary>
        [SerializeField] private Sprite[] timeCountSprites;

        /// <summary>
        /// セルに入力されている値をスプライトで更新する処理
        /// </summary>
        /// <param name="timeCount">セルで入力される値</param>
        public void UpdateTimeCount(int timeCount)
        {
            // The value indexes the sprite array directly, so it needs one sprite per digit value.
            // Values outside the array throw.
            timeImage.sprite = timeCountSprites[timeCount];
        }
    }
}
