/*
 * Runs the in-game screen: it picks the game state when the screen is about to show, resets the
 * board, status bar, buttons and shape tray to their hidden start poses, then animates them in.
 * PreInit must run first; it caches the controller, sizes the canvas scaler and the reference
 * canvas size, and pre-initialises the child groups and coin button. ShowWill kills running tweens
 * before resetting poses, so a re-show never races a half-finished animation. ShowDone hands over
 * to the controller and shows the banner ad. The back key returns to level select only when no
 * clear routine or screen transition is running.
 */
using DG.Tweening;
using PiecePuzzle.Data;
using PiecePuzzle.Logic;
using PiecePuzzle.Native;
using PiecePuzzle.Sdb;
using PiecePuzzle.Structs;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using RenneVio.Extensions.Unity;
using RenneVio.Patterns;
using RenneVio.Sdb;
using RenneVio.Util;

namespace PiecePuzzle.UI
{
	public class IngameScreen : ScreenBase
	{
		private IngameController _ingameController;
		[SerializeField] private GameObject _gameBoardParent = null;
		[SerializeField] private CanvasRootObject _topStatusGruop = null;
		[SerializeField] private CanvasRootObject _gameBoardGroup = null;
		[SerializeField] private Transform _gameBoardShadow = null;
		[SerializeField] private CanvasRootObject _topButtonsGroup = null;
		[SerializeField] private Transform _shapeTrs = null;
		[SerializeField] private CoinRewardAndTag _coinRewardAndTag = null;
		private Vector2 _canvasSize;
		public override void PreInit()
		{
			base.PreInit();
			_ingameController = Singleton<IngameController>.Instance;
			_gameBoardParent.GetComponent<CanvasScaler>().matchWidthOrHeight = DeviceUtil.GetScaleMatch();
			// Canvas size based on a 1080x1920 reference; its height places the shape tray
			// off-screen.
			_canvasSize = DeviceUtil.GetResolutionCanvasSize(new Vector2(1080, 1920));
			_topStatusGruop.PreInit();
			_gameBoardGroup.PreInit();
			_topButtonsGroup.PreInit();
			_coinRewardAndTag.PreInit();

			_topStatusGruop.SetActiveCanvasGroup(false, 0);
		}

		public override void ShowWill()
		{
			base.ShowWill();
			UserInfo userInfo = GameDataManager.userInfoCache;
			// Tutorial runs only for a player who has not finished it and has selected the first
			// stage (0, 0); every other case goes straight to Playing.
			if (!userInfo.isPlayedTutorial && GlobalValue.selectSL == new StageLevel(0, 0))
			{
				_ingameController.GameFsm.ChangeState(GameState.Tutorial);
			}
			else
			{
				_ingameController.GameFsm.ChangeState(GameState.Playing);
			}

			_gameBoardGroup.DOKill();
			_gameBoardGroup.transform.DOKill();
			_gameBoardShadow.DOKill();
			_shapeTrs.DOKill();

			// Puts the tray 300 units below the bottom edge: for a canvas height of 1920, y = -960
			// - 300 = -1260.
			_shapeTrs.localPosition = new Vector3(0, -(_canvasSize.y / 2) - 300);

			_gameBoardGroup.SetActiveCanvasGroup(false, 0);
			// Board and shadow start at 40% scale so ShowRoutine can grow them to full size.
			_gameBoardGroup.transform.SetScaleXYZ(0.4f);

			_topStatusGruop.SetActiveCanvasGroup(false, 0);
			_topButtonsGroup.SetActiveCanvasGroup(false, 0);

			_gameBoardShadow.SetScaleXYZ(0.4f);

			_coinRewardAndTag.InitFreeCoinButton();
		}

		public override IEnumerator ShowRoutine(float fadingTime = 0.1F)
		{
			_topStatusGruop.SetActiveCanvasGroup(true, 0f);
			_topButtonsGroup.SetActiveCanvasGroup(true, 0.2f);
			// Fade time 0 is passed because the groups handle their own fades.
			yield return base.ShowRoutine(0f);
			_gameBoardGroup.SetActiveCanvasGroup(true, 0.2f);
			_gameBoardShadow.DOScale(1f, 0.4f).SetEase(Ease.OutBack);
			// Shadow and board grow together over 0.4s; only the board's tween is awaited.
			yield return _gameBoardGroup.transform.DOScale(1f, 0.4f).SetEase(Ease.OutBack).WaitForCompletion();
			// The tray slides up to the origin only after the board has finished, with an
			// overshoot of 1.3.
			yield return _shapeTrs.DOLocalMove(new Vector3(0, 0f), 0.4f).SetEase(Ease.OutBack, 1.3f).WaitForCompletion();
		}

		public override void ShowDone()
		{
			base.ShowDone();
			_ingameController.OnShowDoneGameScreen();
			Singleton<AdManager>.Instance.ShowBanner(true);
		}

		public override void DismissWill()
		{
			base.DismissWill();
			_topStatusGruop.SetActiveCanvasGroup(false, 0f);
		}

		public void OnPressedResetButton()
		{
			Singleton<IngameController>.Instance.ResetAllBlocks();
		}

		public void OnPressedHintButton()
		{
			Singleton<IngameController>.Instance.UseHint();
		}

		public override void OnPressedBackKey()
		{
			// Ignored while the clear routine is running, so the player cannot leave mid-clear.
			if (_ingameController.gameClearRoutine != null)
			{
				return;
			}

			if (Singleton<GameScreenManager>.Instance.IsTransition)
			{
				return;
			}
			// The game state is set to None before the screen changes.
			_ingameController.GameFsm.ChangeState(GameState.None);
			Singleton<GameScreenManager>.Instance.ChangeScreen(ScreenType.SelectLevel);
		}
	}
}
