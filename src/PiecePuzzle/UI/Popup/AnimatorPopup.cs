/*
 * Animates a popup with its Animator's In and Out clips. PreInit records the controller's clip
 * names and disables the Animator. Each show or hide turns the Animator on only when the matching
 * clip exists, and otherwise uses just the base popup behavior.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PiecePuzzle.UI.Popup
{
    /// <summary>
    /// Animator 의 In / Out 클립으로 보이고 사라지는 팝업 (AnimatorScreen 과 같은 방식)
    /// </summary>
    [RequireComponent(typeof(Animator))]
    public class AnimatorPopup : PopupBase
    {
        private Animator _animator = null;
        private const string AnimationIn = "In";
        private const string AnimationOut = "Out";
        private readonly List<string> _clipNames = new List<string>();

        public override void PreInit()
        {
            base.PreInit();
            _animator = GetComponent<Animator>();
            _clipNames.Clear();
            foreach (var item in _animator.runtimeAnimatorController.animationClips)
            {
                _clipNames.Add(item.name);
            }
            // Kept off, so the Animator drives nothing until a show or hide plays a clip.
            _animator.enabled = false;
        }

        public override IEnumerator ShowPopup(bool isShowCoinArea)
        {
            if (_clipNames.Contains(AnimationIn))
            {
                _animator.enabled = true;
                _animator.Play(AnimationIn, -1, 0);
                // Waits one frame so the current state info reports the newly played clip's
                // length.
                yield return null;

                yield return base.ShowPopup(isShowCoinArea);
                // The clip length is waited after the base show ends, so the show takes the base
                // time plus the clip length.
                yield return new WaitForSeconds(_animator.GetCurrentAnimatorStateInfo(0).length);
            }
            else
            {
                yield return base.ShowPopup(isShowCoinArea);
            }
        }

        public override IEnumerator HidePopup()
        {
            IsShown = false;
            if (_clipNames.Contains(AnimationOut))
            {
                _animator.enabled = true;
                _animator.Play(AnimationOut, -1, 0);
                yield return null;
                yield return new WaitForSeconds(_animator.GetCurrentAnimatorStateInfo(0).length);
            }
            yield return base.HidePopup();
            // Turned off again after the base hide, ready for the next show.
            _animator.enabled = false;
        }
    }
}
