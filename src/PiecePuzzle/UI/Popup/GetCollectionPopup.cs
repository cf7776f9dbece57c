/*
 * Shows the popup announcing a newly obtained collection frame. On show it hides the close button,
 * plays the collection sound, and fills the frame and name from the frame info held in
 * GlobalValue. It then runs the base animation and re-enables closing. Closing goes through the
 * PopupManager stack, and the share button captures the whole screen.
 */
using System.Collections;
using PiecePuzzle.Base;
using PiecePuzzle.Native;
using PiecePuzzle.Sound;
using PiecePuzzle.Structs;
using UnityEngine;
using UnityEngine.UI;
using RenneVio.Patterns;
using RenneVio.Util;

namespace PiecePuzzle.UI.Popup
{
    public class GetCollectionPopup : AnimatorPopup
    {
        [SerializeField] private CollectionFrame _collectionFrame;
        [SerializeField] private Text _collectionName;
        [SerializeField] private ParticleSystem _frameParticle;
        [SerializeField] private GameObject _closeButton;

        public override void PreInit()
        {
            base.PreInit();
            _collectionFrame.PreInit();
        }

        public override IEnumerator ShowPopup(bool isShowCoinArea)
        {
            // The close button stays hidden while the show animation runs, so the popup cannot be
            // dismissed mid-show. It returns only after the base coroutine has finished.
            _closeButton.SetActive(false);
            Singleton<SoundManager>.Instance.PlayEffect(EffectSound.CollectionGet);
            _collectionFrame.Init(GlobalValue.getNewCollectionFrameInfo);
            _collectionName.text = GlobalValue.getNewCollectionFrameInfo.nameString;

            yield return base.ShowPopup(isShowCoinArea);

            _closeButton.SetActive(true);
        }

        public override IEnumerator HidePopup()
        {
            yield return base.HidePopup();
        }

        /// <summary>
        /// Starts the frame particle on request. Nothing in this class calls it, so it is triggered
        /// from outside.
        /// </summary>
        public void OnStartedFrameParticle()
        {
            _frameParticle.Play();
        }

        public override void OnPressedCloseButton()
        {
            Debug.Log(Singleton<PopupManager>.Instance.IsTransition);
            // A close press is ignored while PopupManager is in a transition, so pressing during
            // the show, or during another popup's hide, does not start a second hide.
            if (Singleton<PopupManager>.Instance.IsTransition)
            {
                return;
            }

            Singleton<PopupManager>.Instance.PopHidePopup();
        }

        public void OnPressedShareButton()
        {
            Singleton<ShareManager>.Instance.TakeScreenShotAndShare(new Rect(0,0,Screen.width,Screen.height));
        }
    }
}
