/*
 * Lets async code await a Unity coroutine. GetAwaiter runs the enumerator on one shared hidden
 * component and returns an awaiter for a task that completes when the enumerator ends.
 */
using System.Collections;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using UnityEngine;

namespace Seldalia.AppCommon.Extension
{
    /// <summary>
    /// IEnumerator を await できるようにする拡張
    /// </summary>
    public static class IEnumeratorExtension
    {
        /// <summary>
        /// Created on the first await; Unity's null check also treats a destroyed runner as null,
        /// so a new one is made in that case.
        /// </summary>
        private static CoroutineRunner runner;

        /// <summary>
        /// IEnumerator をコルーチンとして実行し、終了したら再開する
        /// </summary>
        /// <param name="enumerator">実行するコルーチン</param>
        /// <returns>コルーチン終了時に完了するタスクの Awaiter</returns>
        public static TaskAwaiter GetAwaiter(this IEnumerator enumerator)
        {
            if (runner == null)
            {
                var runnerObject = new GameObject("CoroutineRunner");
                // Keeps the runner alive through scene loads, so an awaited coroutine is not
                // stopped when the scene changes.
                Object.DontDestroyOnLoad(runnerObject);
                runner = runnerObject.AddComponent<CoroutineRunner>();
            }

            var completionSource = new TaskCompletionSource<bool>();
            runner.StartCoroutine(RunCoroutine(enumerator, completionSource));
            // The cast yields a plain TaskAwaiter, so the await produces no value.
            return ((Task)completionSource.Task).GetAwaiter();
        }

        /// <summary>
        /// コルーチンを実行し、終了時にタスクを完了する
        /// </summary>
        private static IEnumerator RunCoroutine(IEnumerator enumerator, TaskCompletionSource<bool> completionSource)
        {
            // Unity runs a yielded enumerator as a nested coroutine, so SetResult runs only after
            // it finishes; if it throws, this coroutine stops and the awaiting code never resumes.
            yield return enumerator;
            completionSource.SetResult(true);
        }
    }
}
