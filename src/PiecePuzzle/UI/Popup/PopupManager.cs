/*
 * Runs every popup as a stack of PopupType keys. ShowPopup pushes a type, adds a pooled dimming
 * layer when the popup wants one, and runs its show coroutine. PopHidePopup runs the top popup's
 * hide coroutine and then pops it. IsTransition is true while either coroutine runs, and it blocks
 * most new shows and back-key presses. Queued requests wait until the stack is empty and are then
 * started one at a time from HidePopupRoutine. PreInit must run first, because every public entry
 * returns early until it has.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PiecePuzzle.Base;
using PiecePuzzle.Structs;
using PiecePuzzle.Util;
using UnityEngine;
using UnityEngine.UI;
using RenneVio.Patterns;

namespace PiecePuzzle.UI.Popup
{
    public class PopupManager : Singleton<PopupManager>, IPreInit
    {
        public bool IsTransition { get; private set; }
        /// <summary>
        /// Types of the open popups, with the frontmost on top. ShowPopupAndWaitUntilHide skips the
        /// duplicate and transition checks, so it can push a type that is already present.
        /// </summary>
        public Stack<PopupType> PopupStack { get; private set; }
        public Queue<PopupType> PopupQueue { get; private set; }

        [SerializeField] private PopupDictionary _popupDic;
        [SerializeField] private Dimming _dimmingPrefab;
        [SerializeField] private CanvasScaler _scaler;

        private ObjectPool<Dimming> _dimmingPool;
        /// <summary>
        /// Shown dimming layers, at most one per stack level. PushDimming compares this count with
        /// PopupStack's count to reuse a dimming that is still open.
        /// </summary>
        private Stack<Dimming> _dimmingStack;

        private bool _isInit = false;

        public void PreInit()
        {
            _scaler.matchWidthOrHeight = GameUtil.GetScaleMatch();

            PopupStack = new Stack<PopupType>();
            PopupQueue = new Queue<PopupType>();

            // Dimming objects come from a pool parented under the scaler's transform, sized from
            // the number of registered popups.
            _dimmingPool = new ObjectPool<Dimming>(_dimmingPrefab, "Dimming", _scaler.transform, _popupDic.Count, 4);
            _dimmingStack = new Stack<Dimming>();

            foreach (var popup in _popupDic)
            {
                popup.Value.PreInit();
            }

            // The alias is added after the PreInit loop, so the shared shop instance is
            // pre-initialized only once. ShopLackPopup then shows the same object, and SetTitle
            // tells the two keys apart.
            _popupDic.Add(PopupType.ShopLackPopup, _popupDic[PopupType.ShopPopup]);

            IsTransition = false;
            _isInit = true;
        }

        public void ShowPopup(PopupType showingPopup, bool isQueued = false, bool isShowCoinArea = false)
        {
            if (!_isInit)
            {
                return;
            }

            if (IsInPopupDic(showingPopup) == false)
            {
                Debug.LogError("This PopupType is Not Impl!!");
                return;
            }

            // Queued shows are deferred only while a popup is open. With an empty stack they start
            // at once, even during a transition, and skip the overlap check.
            if (isQueued)
            {
                if (PopupStack.Count > 0)
                {
                    PopupQueue.Enqueue(showingPopup);
                    return;
                }
            }
            else
            {
                if (IsOverlapPopup(showingPopup)) //현재 쌓여있는 Popup에 같은 이름의 팝업이 있을 때 무시
                    return;

                if (IsTransition)
                    return;
            }

            StartCoroutine(ShowPopupRoutine(showingPopup, isShowCoinArea));
        }

        public IEnumerator ShowPopupAndWaitUntilHide(PopupType showingPopup, bool isShowCoinArea = false)
        {
            if (!_isInit)
            {
                yield break;
            }

            yield return ShowPopupRoutine(showingPopup, isShowCoinArea);
            // Waits until this type leaves the stack, that is, until its hide finished and it was
            // popped. If the same type is also deeper in the stack, the wait continues.
            yield return new WaitWhile(() => PopupStack.Contains(showingPopup));
        }

        private IEnumerator ShowPopupRoutine(PopupType showingPopup, bool isShowCoinArea = false)
        {
            IsTransition = true;
            PopupStack.Push(showingPopup);

            if (_popupDic[showingPopup].isDimming == true)
            {
                PushDimming();
            }

            var popup = _popupDic[showingPopup];

            // Popups registered under several keys, such as the shop under ShopPopup and
            // ShopLackPopup, get their title from the key they were opened with.
            if (_popupDic[showingPopup] is ITitleEditablePopup)
            {
                (_popupDic[showingPopup] as ITitleEditablePopup).SetTitle(showingPopup);
            }

            yield return _popupDic[showingPopup].ShowPopup(isShowCoinArea);
            // ShowDone marks the popup as fully shown only after its animation. From then on a
            // normal close is accepted even during another transition.
            _popupDic[showingPopup].ShowDone();

            IsTransition = false;
        }

        public void OnPressedBackKey()
        {
            if (!_isInit)
            {
                return;
            }

            if (PopupStack.Count == 0)
            {
                return;
            }

            if (IsTransition) //팝업의 전환 도중 BackKey 입력 무시 
                return;

            _popupDic[PopupStack.Peek()].OnPressedBackKey();
        }

        public void PopHidePopup(bool isForce = false)
        {
            if (!_isInit)
            {
                return;
            }

            if (PopupStack.Count == 0)
            {
                return;
            }

            var hidingPopup = PopupStack.Peek();
            // For example, while a newly pushed popup is still animating in, it is the top and its
            // IsShown is false, so a non-forced close is ignored until ShowDone.
            if (IsTransition && !isForce && !_popupDic[hidingPopup].IsShown) //팝업의 전환 도중이며, 강제(Force)가 아닌 경우에는 꺼지는 팝업이 아직 다 켜지지 않았을 때 무시
                return;

            StartCoroutine(HidePopupRoutine(hidingPopup));
        }

        private IEnumerator HidePopupRoutine(PopupType hidingPopup)
        {
            IsTransition = true;

            yield return _popupDic[hidingPopup].HidePopup();

            // The type is popped only after the hide animation, so ShowPopupAndWaitUntilHide keeps
            // waiting until the popup is fully hidden.
            PopupStack.Pop();
            IsTransition = false;

            //팝업이 다 닫혔고 Queue에 팝업을 보여줘야할 것이 있을 경우
            if (PopupStack.Count == 0 && PopupQueue.Count > 0)
            {
                var queuedPopup = PopupQueue.Dequeue();
                if (_popupDic[hidingPopup].isDimming && !_popupDic[queuedPopup].isDimming) //큐의 팝업이 딤을 쓰지 않으면 남은 딤을 닫아준다
                    PopDimming();
                // When both popups use dimming, the leftover dimming stays open. ShowPopup pushes
                // the queued type, the stack count becomes 1, and this equals the dimming count of
                // 1, so PushDimming reuses it instead of adding a second layer.
                ShowPopup(queuedPopup);
            }
            else //딤이 열린 상황에 팝업이 더 열리면 딤은 다시 쌓아준다. 따라서 맨 위의 팝업의 딤을 닫아준다.
            {
                if (_popupDic[hidingPopup].isDimming == true)
                {
                    PopDimming();
                }
            }
        }

        //Dimming
        void PushDimming()
        {
            if (_dimmingStack.Count == PopupStack.Count) //이전에 이미 푸시를 했으므로 또 푸시할 필요 없음
                return;

            var dimming = _dimmingPool.Pop();
            dimming.ShowDimming();

            _dimmingStack.Push(dimming);
        }

        void PopDimming()
        {
            // Stack.Pop throws on an empty stack, so each call must match an earlier PushDimming
            // for a dimmed popup.
            var dimming = _dimmingStack.Pop();
            dimming.HideDimming();
            _dimmingPool.Push(dimming);
        }

        bool IsInPopupDic(PopupType checkType)
        {
            // Reports whether a popup is registered for the type. ShopLackPopup is found only
            // after PreInit has added it.
            foreach (var popup in _popupDic)
            {
                if (checkType == popup.Key)
                    return true;
            }

            return false;
        }

        bool IsOverlapPopup(PopupType checkType)
        {
            foreach (var popupType in PopupStack)
            {
                if (popupType == checkType)
                {
                    return true;
                }

                // Opening ShopPopup while ShopLackPopup is open counts as a duplicate, because
                // both keys point to the same popup instance.
                if (popupType == PopupType.ShopLackPopup && checkType == PopupType.ShopPopup)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
