/*
 * Base for the popups that PopupManager drives. PreInit leaves the popup active but hidden through
 * its canvas group. Show and hide are coroutines that play a tween chosen by the serialized show
 * and hide types and yield until it ends, so the manager can wait on them. IsShown turns true only
 * through ShowDone, which the manager calls after the show coroutine, and turns false at the start
 * of hiding. The manager uses it to decide whether a close may interrupt a transition. The back
 * key and the close button both ask the manager to hide the top popup.
 */
using System.Collections;
using DG.Tweening;
using PiecePuzzle.Base;
using PiecePuzzle.Structs;
using UnityEngine;
using RenneVio.Extensions.Unity;
using RenneVio.Patterns;
using RenneVio.Util;

namespace PiecePuzzle.UI.Popup
{
    public class PopupBase : CanvasRootObject
    {
        public PopupShowType popupShowType;
        public PopupHideType popupHideType;
        public bool isDimming = true;

        public bool IsShown { get; protected set; } = false;
        private float _canvasHeight;

        public override void PreInit()
        {
            base.PreInit();
            IsShown = false;
            // Canvas height for a 1080x1920 reference resolution. The Updown show and hide slide
            // the popup from and to one full canvas height below its centre.
            _canvasHeight = DeviceUtil.GetResolutionCanvasSize(new Vector2(1080, 1920), -1).y;
            // The object is activated here and then hidden through the canvas group, so showing
            // later only needs to toggle the canvas group.
            gameObject.SetActive(true);
            SetActiveCanvasGroup(false);
        }

        public virtual IEnumerator ShowPopup(bool isShowCoinArea)
        {
            // Putting the popup last among its siblings draws it over earlier popups and their
            // dimming. The coin area, when requested, is moved above it afterwards so coins stay
            // visible.
            transform.SetAsLastSibling();

            if (isShowCoinArea)
            {
                Singleton<CoinArea>.Instance.SetCoinLastSibling();
            }

            switch (popupShowType)
            {
                case PopupShowType.None:
                    SetActiveCanvasGroup();
                    break;
                case PopupShowType.Common:
                    SetActiveCanvasGroup();
                    transform.localScale = Vector3.one;
                    yield return transform.DOPunchScale(new Vector3(0.1f, 0.1f, 0.1f), 0.5f, 8, 0.5f).WaitForCompletion();

                    break;
                case PopupShowType.ScaleUp:
                    // Scale is zeroed before the group becomes visible, so the popup never flashes
                    // at full size before growing in.
                    transform.localScale = Vector3.zero;
                    SetActiveCanvasGroup();
                    yield return transform.DOScale(1, 0.3f).SetEase(Ease.OutBack).WaitForCompletion();
                    break;
                case PopupShowType.Updown:
                    SetActiveCanvasGroup();
                    transform.SetY(-_canvasHeight);
                    yield return transform.DOLocalMoveY(0, 0.5f).SetEase(Ease.OutExpo).WaitForCompletion();
                    break;
            }

            // Scale is reset after every show type so the popup always ends at exactly 1. For
            // example, the Common punch oscillates around 1 and the ScaleUp OutBack overshoots it.
            transform.localScale = Vector3.one;
        }

        public virtual void ShowDone()
        {
            IsShown = true;
        }

        public virtual IEnumerator HidePopup()
        {
            // Cleared before the hide animation, so during the hide PopupManager no longer treats
            // this popup as fully shown.
            IsShown = false;

            switch (popupHideType)
            {
                case PopupHideType.None:
                    break;
                case PopupHideType.Common:
                    break;
                case PopupHideType.ScaleDown:
                    yield return this.transform.DOScale(0, 0.2f).SetEase(Ease.Linear).WaitForCompletion();
                    break;
                case PopupHideType.Updown:
                    yield return transform.DOLocalMoveY(-_canvasHeight, 0.2f).WaitForCompletion();
                    break;
            }

            // For the None and Common hide types no tween runs, so the popup disappears at once
            // when its canvas group is turned off.
            SetActiveCanvasGroup(false);
        }

        public virtual void OnPressedBackKey()
        {
            Singleton<PopupManager>.Instance.PopHidePopup();
        }

        public virtual void OnPressedCloseButton()
        {
            Singleton<PopupManager>.Instance.PopHidePopup();
        }
    }
}
