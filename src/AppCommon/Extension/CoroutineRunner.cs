using UnityEngine;

namespace Seldalia.AppCommon.Extension
{
    /// <summary>
    /// await された IEnumerator を実行する非表示のコンポーネント
    /// </summary>
    internal class CoroutineRunner : MonoBehaviour
    {
    }
}
