/*
 * Animates a pointer that repeatedly demonstrates a drag. It appears 50 units below the start,
 * rises to the start in 0.4 seconds, then eases to the end over the given time. The loop restarts
 * after that time plus 0.5 seconds. Starting kills any running tween and coroutine first, so drags
 * never stack, and stopping does the same and hides the canvas group.
 */
using DG.Tweening;
using PiecePuzzle.UI;
using System.Collections;
using UnityEngine;

namespace PiecePuzzle.Logic
{
    public class TutorialFinger : CanvasRootObject
    {
        public void StartFingerDrag(Vector2 startPos, Vector2 endPos, float time)
        {
            ResetTweens();
            SetActiveCanvasGroup(true, 0f);
            // With raycast blocking off, touches pass through the finger overlay.
            canvasGroup.blocksRaycasts = false;
            StartCoroutine(FingerDragRoutine(startPos, endPos, time));
        }

        IEnumerator FingerDragRoutine(Vector2 startPos, Vector2 endPos, float time)
        {
            var fingerStartPos = new Vector2(startPos.x, startPos.y - 50f);
            transform.localPosition = fingerStartPos;
            while (true)
            {
                transform.localPosition = fingerStartPos;

                yield return transform.DOLocalMove(startPos, 0.4f).WaitForCompletion();
                // This move is not awaited. The fixed wait below covers it: for example, 1.2
                // seconds of travel plus a 0.5 second pause.
                transform.DOLocalMove(endPos, time).SetEase(Ease.InOutCubic);

                yield return new WaitForSeconds(time + 0.5f);
            }
        }

        public void StopTutoFinger()
        {
            ResetTweens();
            StopAllCoroutines();
            SetActiveCanvasGroup(false, 0f);
        }

        void ResetTweens()
        {
            transform.DOKill();
            StopAllCoroutines();
        }
    }
}
