/*
 * Shows a full-screen cross-promotion built from an IntersitialModel. BindResources stores the
 * model and sets the close, play and content sprites, and can show the object at once. The play
 * button opens the platform store link and then hides the object the same way the close button
 * does.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GarmeRen
{
    public class CrossIntersitial : MonoBehaviour
    {
        [SerializeField] private Image _closeButton;
        [SerializeField] private Image _playButton;
        [SerializeField] private Image _content;

        private IntersitialModel _interModel;

        public void BindResources(IntersitialModel interModel, bool isShowNow)
        {
            _interModel = interModel;
            _closeButton.sprite = interModel.btn_close;
            _playButton.sprite = interModel.btn_play;
            _content.sprite = interModel.content;

            // Passing false lets a caller bind early and call ShowIntersitial later.
            if (isShowNow)
                ShowIntersitial();
        }

        public void ShowIntersitial()
        {
            // Before any binding this returns without activating, so nothing appears half-filled.
            if (_interModel == null)
                return;

            gameObject.SetActive(true);
        }

        public void OnPressedPlayButton()
        {
            Application.OpenURL(Application.platform == RuntimePlatform.IPhonePlayer ? _interModel.iosLink : _interModel.andLink);
            // The object is hidden right after the link is opened.
            OnPressedCloseButton();
        }

        public void OnPressedCloseButton()
        {
            gameObject.SetActive(false);
        }
    }
}
