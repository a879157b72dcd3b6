/*
 * Creates one instance per type argument with its parameterless constructor the first time
 * Instance is read, and returns that same object on every later read.
 */
namespace Seldalia.AppCommon.System
{
    /// <summary>
    /// 初回アクセス時に生成されるシングルトンの基底クラス
    /// </summary>
    /// <typeparam name="T">シングルトンにするクラス</typeparam>
    public class Singleton<T> where T : class, new()
    {
        private static T instance;

        /// <summary>
        /// 唯一のインスタンス（初回アクセス時に生成する）
        /// </summary>
        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new T();
                }
                return instance;
            }
        }
    }
}
