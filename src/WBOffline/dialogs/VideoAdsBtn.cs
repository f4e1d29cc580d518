using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

namespace WBOffline.dialogs
{
    /// <summary>
    /// A button that offers a rewarded video. It is interactable only while the ad service has a
    /// video ready.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class VideoAdsBtn : MonoBehaviour
    {
        /// <summary>
        /// True while the button offers a video.
        /// </summary>
        public bool State { get; private set; }

        public void Init()
        {
            TrySetState(true);
        }

        public void TrySetState(bool state)
        {
            State = state && Advertisement.IsReady();
            GetComponent<Button>().interactable = State;
        }
    }
}
