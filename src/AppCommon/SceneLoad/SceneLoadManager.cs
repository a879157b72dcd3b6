/*
 * Runs scene changes one at a time; a request made while one is in progress is logged and dropped.
 * The coroutine calls the current ABaseScene's two unload hooks in order, loads the target by
 * build index, waits until it is the active scene, then waits for the new scene's
 * PostImmediatelyLoadScene before clearing the busy flag.
 */
using System.Collections;
using System.Threading.Tasks;
using Seldalia.AppCommon.System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Seldalia.AppCommon.SceneLoad
{
    /// <summary>
    /// シーン遷移を管理するクラス
    /// </summary>
    public class SceneLoadManager : SingletonMonoBehaviour<SceneLoadManager>
    {
        [SerializeField]
        private Canvas managerCanvas;

        /// <summary>
        /// シーン読み込み中かどうか
        /// </summary>
        private bool IsLoading { get; set; }

        /// <summary>
        /// マネージャーの Canvas に現在のメインカメラを設定する
        /// </summary>
        public void UpdateManagerUICanvas()
        {
            if (managerCanvas != null)
            {
                managerCanvas.worldCamera = Camera.main;
            }
        }

        /// <summary>
        /// シーンを読み込む（読み込み中は無視する）
        /// </summary>
        /// <param name="buildIndex">読み込むシーンのビルド番号</param>
        public void LoadScene(int buildIndex)
        {
            if (IsLoading)
            {
                Debug.LogFormat("シーン読み込み中のため無視します：{0}", buildIndex);
                return;
            }

            // The flag is set before the coroutine starts, so a second call in the same frame is
            // already rejected.
            IsLoading = true;
            StartCoroutine(LoadSceneCoroutine(buildIndex));
        }

        /// <summary>
        /// 現在のシーンの終了処理、シーン読み込み、新しいシーンの開始処理を順に行う
        /// </summary>
        private IEnumerator LoadSceneCoroutine(int buildIndex)
        {
            // FindObjectOfType returns a single component, so if a scene holds more than one
            // ABaseScene, only one of them gets the hooks.
            var currentScene = FindObjectOfType<ABaseScene>();
            if (currentScene != null)
            {
                Debug.LogFormat("シーン破棄の事前処理：{0}", currentScene.name);
                currentScene.PreUnloadScene();
                Debug.LogFormat("シーン破棄の直前処理：{0}", currentScene.name);
                currentScene.PreImmediatelyUnloadScene();
            }

            Debug.LogFormat("シーン読み込み：{0}", buildIndex);
            // A single-mode load replaces the current scene, and Unity completes it in a later
            // frame, which is why the next line waits.
            SceneManager.LoadScene(buildIndex);

            // The check compares build indexes, so it relies on the target differing from the
            // scene that was active before the load.
            yield return new WaitUntil(() => SceneManager.GetActiveScene().buildIndex == buildIndex);

            // シーンを持たない（空の）シーンでは読み込み直後の処理はない
            var nextScene = FindObjectOfType<ABaseScene>();
            if (nextScene != null)
            {
                Debug.LogFormat("シーン読み込み直後の処理：{0}", nextScene.name);
                Task postLoadTask = nextScene.PostImmediatelyLoadScene();
                // Polling IsCompleted each frame lets the coroutine wait on the task. A faulted
                // task is only logged, not rethrown, so IsLoading is still reset below.
                yield return new WaitUntil(() => postLoadTask.IsCompleted);
                if (postLoadTask.IsFaulted)
                {
                    Debug.LogError(postLoadTask.Exception);
                }
            }

            Debug.LogFormat("シーン読み込み完了：{0}", buildIndex);
            IsLoading = false;
        }
    }
}
