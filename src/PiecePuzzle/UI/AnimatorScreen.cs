/*
 * Drives a screen's show and dismiss through its Animator when the controller has clips named "In"
 * or "Out", and falls back to the base fade otherwise. PreInit must run first, because it caches
 * the animator and the controller's clip names that both routines check. During showing, the
 * screen manager's transition flag is cleared right after the base fade, so input is accepted
 * while the "In" clip may still be playing. The animator is switched off whenever a routine or
 * DismissDone finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RenneVio.Patterns;

namespace PiecePuzzle.UI
{
	[RequireComponent(typeof(Animator))]
	public class AnimatorScreen : ScreenBase
	{
		private Animator _animator = null;
		private const string AnimationIn = "In";
		private const string AnimationOut = "Out";
		/// <summary>
		/// Filled once in PreInit; a clip is only played if its exact name appears here.
		/// </summary>
		private readonly List<string> _clipNames = new List<string>();

		public override void PreInit()
		{
			base.PreInit();
			_animator = GetComponent<Animator>();
			foreach (var item in _animator.runtimeAnimatorController.animationClips)
			{
				_clipNames.Add(item.name);
			}
		}

		public override IEnumerator ShowRoutine(float fadingTime = 0.1f)
		{
			if (_clipNames.Contains(AnimationIn))
			{
				_animator.enabled = true;
				_animator.Play(AnimationIn, -1, 0);

				// Two frames pass so the animator has moved onto the "In" state before the fade
				// runs and before its state length is read.
				yield return null;
				yield return null;

				yield return base.ShowRoutine(fadingTime);

				Singleton<GameScreenManager>.Instance.IsTransition = false;

				yield return new WaitForSeconds(_animator.GetCurrentAnimatorStateInfo(0).length);
				yield return null;
			}
			else
			{
				yield return base.ShowRoutine(fadingTime);
			}
			// Runs on both branches.
			_animator.enabled = false;
		}

		public override IEnumerator DissmissRoutine(float fadingTime = 0.1f)
		{
			if (_clipNames.Contains(AnimationOut))
			{
				_animator.enabled = true;
				_animator.Play(AnimationOut, -1, 0);
				yield return null;
				// The length is read after one frame, so it is the "Out" state's length; the base
				// dismiss then starts only once that clip has finished.
				yield return new WaitForSeconds(_animator.GetCurrentAnimatorStateInfo(0).length);
			}
			yield return base.DissmissRoutine(fadingTime);
			_animator.enabled = false;
		}

		public override void DismissDone()
		{
			base.DismissDone();
			_animator.enabled = false;
		}

		/// <summary>
		/// Left empty, so the back key does nothing on these screens.
		/// </summary>
		public override void OnPressedBackKey() { }
	}
}
