/*
 * Shows an animated interstitial before a level. It reveals the top status group, shows the
 * one-based level number and plays two effect sounds. When the show animation completes, it
 * switches straight to the ingame screen. The back key returns to level selection unless a screen
 * transition is in progress.
 */
using DG.Tweening;
using PiecePuzzle.Base;
using PiecePuzzle.Sound;
using PiecePuzzle.Structs;
using PiecePuzzle.UI.Popup;
using PiecePuzzle.Util;
using UnityEngine;
using UnityEngine.UI;
using RenneVio.Patterns;

namespace PiecePuzzle.UI.SpecialNoti
{
    public class SpecialNotiScreen : AnimatorScreen
    {
        [SerializeField] private CanvasRootObject _topStatusGruop;
        [SerializeField] private Text _levelText;

        public override void ShowWill()
        {
            base.ShowWill();
            _topStatusGruop.SetActiveCanvasGroup(true, 0);
            // levelIdx is zero-based, so one is added for display.
            _levelText.text = GameUtil.ReplaceXX(I2.Loc.ScriptLocalization.level, GlobalValue.selectSL.levelIdx + 1);
            
            Singleton<SoundManager>.Instance.PlayEffect(EffectSound.SpecialNoti, 0.3f);
            Singleton<SoundManager>.Instance.PlayEffect(EffectSound.SpecialNoti2, 0.7f);
        }

        public override void DismissWill()
        {
            // Only the status group is hidden here; the base DismissWill is not called.
            _topStatusGruop.SetActiveCanvasGroup(false, 0);
        }

        public override void ShowDone()
        {
            base.ShowDone();
            Singleton<GameScreenManager>.Instance.ChangeScreen(ScreenType.Ingame, 0f);
        }

        public override void OnPressedBackKey()
        {
            // The back key is ignored during a transition, so a second screen change cannot
            // overlap the first.
            if(Singleton<GameScreenManager>.Instance.IsTransition) return;
            _topStatusGruop.SetActiveCanvasGroup(false, 0);
            Singleton<GameScreenManager>.Instance.ChangeScreen(ScreenType.SelectLevel, 0.1f);
        }
    }
}
