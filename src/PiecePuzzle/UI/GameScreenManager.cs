/*
 * Switches between screens registered in a serialized ScreenType-to-ScreenBase dictionary. A
 * switch waits the delay, then runs the current screen's DismissWill, dismiss routine and
 * DismissDone. After that it makes the new type current and runs ShowWill and the show routine
 * before ShowDone. IsTransition stays true from the ChangeScreen call until just before ShowDone,
 * and ResultScreen reads it to ignore presses mid-switch. The back key reaches a screen only once
 * one is current.
 */
using System;
using System.Collections;
using PiecePuzzle.Base;
using PiecePuzzle.Structs;
using UnityEngine;
using RenneVio.Patterns;

namespace PiecePuzzle.UI
{
    [Serializable]
    public class ScreenDictionary : SerializableDictionary<ScreenType, ScreenBase>
    {
    }

    /// <summary>
    /// 화면 전환 관리 (이전 화면 Dismiss -> 다음 화면 Show)
    /// </summary>
    public class GameScreenManager : Singleton<GameScreenManager>, IPreInit
    {
        [SerializeField] private ScreenDictionary _screenDic = null;

        private Coroutine _changeRoutine;

        public ScreenType CurrScreenType { get; private set; } = ScreenType.None;
        public bool IsTransition { get; set; }

        public void PreInit()
        {
            foreach (var screen in _screenDic)
            {
                screen.Value.PreInit();
            }

            CurrScreenType = ScreenType.None;
            IsTransition = false;
        }

        public void ChangeScreen(ScreenType type, float delay = 0f)
        {
            // An unregistered type is logged and ignored, leaving any running switch and
            // IsTransition as they were.
            if (!_screenDic.ContainsKey(type))
            {
                Debug.LogError("This ScreenType is Not Impl!! : " + type);
                return;
            }

            // 끝나지 않은 전환은 새 전환으로 대체
            if (_changeRoutine != null)
            {
                // A cancelled switch may stop mid-dismiss or mid-show; CurrScreenType changes only
                // after the dismiss, so the replacement dismisses whichever screen was still
                // current.
                StopCoroutine(_changeRoutine);
            }

            IsTransition = true;
            _changeRoutine = StartCoroutine(ChangeScreenRoutine(type, delay));
        }

        public void OnPressedBackKey()
        {
            if (CurrScreenType == ScreenType.None)
            {
                return;
            }

            _screenDic[CurrScreenType].OnPressedBackKey();
        }

        private IEnumerator ChangeScreenRoutine(ScreenType type, float delay)
        {
            if (delay > 0f)
            {
                yield return new WaitForSeconds(delay);
            }

            if (CurrScreenType != ScreenType.None)
            {
                var prevScreen = _screenDic[CurrScreenType];
                prevScreen.DismissWill();
                yield return prevScreen.DissmissRoutine();
                prevScreen.DismissDone();
            }

            // Set before ShowWill, so the back key already reaches the incoming screen while it is
            // showing.
            CurrScreenType = type;
            var nextScreen = _screenDic[type];
            nextScreen.ShowWill();
            yield return nextScreen.ShowRoutine();

            // ShowDone 에서 다시 화면을 바꿀 수 있으므로 먼저 정리
            IsTransition = false;
            _changeRoutine = null;
            nextScreen.ShowDone();
        }
    }
}
