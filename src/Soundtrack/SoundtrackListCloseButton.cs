/*
 * Wraps the list's close Button so the owner can attach a close callback to it. Reset fills in the
 * reference from the Button that RequireComponent guarantees on the same GameObject.
 */
namespace Seldalia.DXApp.Soundtrack
{
    using global::System;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// サウンドトラックリストを閉じるボタン
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class SoundtrackListCloseButton : MonoBehaviour
    {
        [SerializeField] private Button listCloseButton;

        private void Reset()
        {
            this.listCloseButton = this.GetComponent<Button>();
        }

        public void SetCloseButtonAction(Action closeAction)
        {
            this.listCloseButton.onClick.AddListener(() => { closeAction.Invoke(); });
        }
    }
}
