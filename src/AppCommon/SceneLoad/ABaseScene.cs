using System.Threading.Tasks;
using UnityEngine;

namespace Seldalia.AppCommon.SceneLoad
{
    /// <summary>
    /// シーンの基底クラス（SceneLoadManager がシーン遷移の前後に呼び出す）
    /// </summary>
    public abstract class ABaseScene : MonoBehaviour
    {
        [SerializeField]
        private Canvas sceneCanvas;

        /// <summary>
        /// 入力キーガイドで使用するシーン名を取得する
        /// </summary>
        /// <returns>シーン名</returns>
        public abstract string GetInputKeySceneName();

        /// <summary>
        /// シーン破棄の事前処理
        /// </summary>
        public virtual void PreUnloadScene()
        {
        }

        /// <summary>
        /// シーン破棄の直前処理
        /// </summary>
        public virtual void PreImmediatelyUnloadScene()
        {
        }

        /// <summary>
        /// シーン読み込み直後の処理
        /// </summary>
        public virtual Task PostImmediatelyLoadScene()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// シーンの Canvas に現在のメインカメラを設定する
        /// </summary>
        protected void UpdateSceneCanvas()
        {
            if (sceneCanvas != null)
            {
                sceneCanvas.worldCamera = Camera.main;
            }
        }
    }
}
