/*
 * Serves as a base for UI roots shown and hidden through a required CanvasGroup. Input switches on
 * or off at once, while the alpha fades over the given time, or is set instantly when the time is
 * zero or less.
 */
using DG.Tweening;
using UnityEngine;

namespace PiecePuzzle.UI
{
    /// <summary>
    /// CanvasGroup 으로 보이기/숨기기를 하는 UI 오브젝트의 베이스
    /// </summary>
    [RequireComponent(typeof(CanvasGroup))]
    public class CanvasRootObject : MonoBehaviour
    {
        protected CanvasGroup canvasGroup;

        public virtual void PreInit()
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }

        public void SetActiveCanvasGroup(bool isActive = true, float time = 0.1f)
        {
            // PreInit 전에 불려도 동작하도록
            if (canvasGroup == null) canvasGroup = GetComponent<CanvasGroup>();

            // Kills any running fade first, so an earlier show or hide cannot finish after this
            // call and overwrite the alpha.
            canvasGroup.DOKill();
            canvasGroup.interactable = isActive;
            canvasGroup.blocksRaycasts = isActive;

            if (time <= 0f)
            {
                canvasGroup.alpha = isActive ? 1f : 0f;
                return;
            }
            canvasGroup.DOFade(isActive ? 1f : 0f, time);
        }
    }
}
