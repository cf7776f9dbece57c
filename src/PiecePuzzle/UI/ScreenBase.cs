/*
 * Base for the screens that GameScreenManager swaps. PreInit hides the canvas group at once. The
 * show and dismiss coroutines switch it on or off over fadingTime and wait that long. Subclasses
 * may fill the empty hooks around them and must handle the back key.
 */
using System.Collections;
using UnityEngine;

namespace PiecePuzzle.UI
{
    /// <summary>
    /// GameScreenManager 가 바꿔주는 화면의 베이스
    /// 보일 때: ShowWill -> ShowRoutine -> ShowDone, 사라질 때: DismissWill -> DissmissRoutine -> DismissDone
    /// </summary>
    public abstract class ScreenBase : CanvasRootObject
    {
        public override void PreInit()
        {
            base.PreInit();
            // A fade time of zero hides the screen before its first show.
            SetActiveCanvasGroup(false, 0f);
        }

        public virtual void ShowWill() { }

        public virtual IEnumerator ShowRoutine(float fadingTime = 0.1f)
        {
            SetActiveCanvasGroup(true, fadingTime);
            yield return new WaitForSeconds(fadingTime);
        }

        public virtual void ShowDone() { }

        public virtual void DismissWill() { }

        public virtual IEnumerator DissmissRoutine(float fadingTime = 0.1f)
        {
            SetActiveCanvasGroup(false, fadingTime);
            yield return new WaitForSeconds(fadingTime);
        }

        public virtual void DismissDone() { }

        public abstract void OnPressedBackKey();
    }
}
