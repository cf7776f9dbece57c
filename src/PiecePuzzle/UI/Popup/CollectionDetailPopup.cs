/*
 * Shows one collection in detail, using the CollectionDetailFrameInfo that the caller leaves in
 * GlobalValue before opening the popup. Showing fills the name and builds the frame. It then
 * restarts the frame animator at "Idle" from time 0 and makes the top bar opaque only after the
 * base show finishes. Hiding makes the top bar transparent first, then after the base hide
 * disables the animator and returns the grid cells.
 */
using System.Collections;

using PiecePuzzle.Native;
using PiecePuzzle.Structs;

using UnityEngine;
using UnityEngine.UI;

using RenneVio.Patterns;

namespace PiecePuzzle.UI.Popup
{
    public class CollectionDetailPopup : PopupBase
    {
        [SerializeField]
        private CollectionDetailFrame _gridFrame = null;
        [SerializeField]
        private Text _collectionNameText = null;
        [SerializeField]
        private CanvasGroup _topbar = null;
        [SerializeField]
        private Animator _frameAnimator = null;

        public override void PreInit()
        {
            base.PreInit();

            _gridFrame.PreInit();
            _gridFrame.transform.rotation = new Quaternion(0f, 0f, 0f, 0f);
            // The animator stays disabled while the popup is hidden and is re-enabled and
            // restarted on each show.
            _frameAnimator.enabled = false;
        }

        public override IEnumerator ShowPopup(bool isShowCoinArea)
        {
            _collectionNameText.text = GlobalValue.collectionDetailFrameInfo.collectionName;

            _gridFrame.transform.rotation = new Quaternion(0f, 0f, 0f, 0f);

            _gridFrame.InitCollectionFrame(GlobalValue.collectionDetailFrameInfo);
            _frameAnimator.enabled = true;
            _frameAnimator.Play("Idle", -1, 0f);

            yield return base.ShowPopup(isShowCoinArea);

            // Set after the base show completes, and cleared before the base hide starts.
            _topbar.alpha = 1f;
        }

        public override IEnumerator HidePopup()
        {
            _topbar.alpha = 0f;
            yield return base.HidePopup();

            _gridFrame.transform.rotation = new Quaternion(0f, 0f, 0f, 0f);
 
            _frameAnimator.enabled = false;
            // Cells are cleared only after the base hide, so the grid stays visible throughout the
            // hide animation.
            _gridFrame.AllClear();
        }

        public void OnPressedShareButton()
        {
            // The capture rect covers the whole screen in pixels.
            Singleton<ShareManager>.Instance.TakeScreenShotAndShare(new Rect(0f, 0f, Screen.width, Screen.height));
        }
    }
}
