/*
 * Shows and hides the opaque and translucent frames around the soundtrack list, and makes the
 * frame button take clicks only while the frames are being hidden or are hidden. Opening stops any
 * pending timed close and shows both frames. The plain close hides both at once. The timed close
 * hides the opaque frame, waits for its fade plus WaitTime, then hides the translucent frame.
 * CloseImageCoroutine is non-null while a timed close is running.
 */
using System.Collections;

namespace Seldalia.DXApp.Soundtrack
{
    using global::System;
    using UnityEngine;
    using UnityEngine.UI;
    using AppCommon.AutoVisibility;

    /// <summary>
    /// サウンドトラックリストの周りの枠画像を定義したクラス
    /// </summary>
    public class SoundtrackListFrameViewer : MonoBehaviour
    {
        [SerializeField] private Button frameButton;
        [SerializeField] private UIAutoVisibility listFullFrameVisibility; // 全画面不透明の枠装飾
        [SerializeField] private UIAutoVisibility listHalfFrameVisibility; // 半透明の枠装飾

        private Coroutine CloseImageCoroutine { get; set; }

        private const float WaitTime = 2.0f; // Half And Fullに移行するまでの時間

        private void Start()
        {
            // With raycasts off, the button cannot be clicked until a close turns them on.
            this.frameButton.image.raycastTarget = false;
        }

        public void SetFrameButtonAction(Action buttonAction)
        {
            this.frameButton.onClick.AddListener(() => { buttonAction.Invoke(); });
        }

        // 枠画像表示
        public void OpenFrameImage()
        {
            if (this.CloseImageCoroutine != null)
            {
                // Stopping the pending close here keeps it from hiding the translucent frame after
                // the list was reopened.
                this.StopCoroutine(this.CloseImageCoroutine);
                this.CloseImageCoroutine = null;
            }

            this.frameButton.image.raycastTarget = false;
            this.listFullFrameVisibility.Show();
            this.listHalfFrameVisibility.Show();
        }

        // 枠画像非表示
        public void CloseFrameImage()
        {
            this.frameButton.image.raycastTarget = true;
            this.listFullFrameVisibility.Hide();
            this.listHalfFrameVisibility.Hide();
        }

        // 枠画像を非表示
        public void CloseFrameImage(float listFadeTime)
        {
            if (this.CloseImageCoroutine != null)
            {
                // Repeated calls during a timed close are ignored, so its timing is not restarted.
                return;
            }

            this.CloseImageCoroutine = this.StartCoroutine(this.CloseFrameImageCoroutine(listFadeTime));
        }

        private IEnumerator CloseFrameImageCoroutine(float listFadeTime)
        {
            this.frameButton.image.raycastTarget = true;
            this.listFullFrameVisibility.SetFadeInTime(listFadeTime);
            this.listFullFrameVisibility.SetFadeOutTime(listFadeTime);
            this.listFullFrameVisibility.Hide();
            // e.g. listFadeTime 0.5: the opaque frame fades over 0.5 s, and the translucent frame
            // starts to fade 2.5 s after the call.
            yield return new WaitForSeconds(listFadeTime);

            yield return new WaitForSeconds(WaitTime);

            this.listHalfFrameVisibility.SetFadeInTime(listFadeTime);
            this.listHalfFrameVisibility.SetFadeOutTime(listFadeTime);
            this.listHalfFrameVisibility.Hide();

            // Cleared at the end so that a later timed close can start.
            this.CloseImageCoroutine = null;
        }
    }
}
