/*
 * Returns the component of type T found in the loaded scenes, searching on first use and caching
 * the result; it never creates one.
 */
using UnityEngine;

namespace Seldalia.AppCommon.System
{
    /// <summary>
    /// 起動時またはシーンに配置された唯一のコンポーネントを返すシングルトンの基底クラス
    /// </summary>
    /// <typeparam name="T">シングルトンにするコンポーネント</typeparam>
    public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        /// <summary>
        /// 配置されているコンポーネント（破棄されていた場合は探し直す）
        /// </summary>
        public static T Instance
        {
            get
            {
                // Unity's null check also treats a destroyed component as null, so a later read
                // searches again; if none is found, Instance returns null.
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                }
                return instance;
            }
        }
    }
}
