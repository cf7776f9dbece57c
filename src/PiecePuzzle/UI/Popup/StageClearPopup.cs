/*
 * Shows the stage-clear popup, previewing the next stage's portrait, colours and 1-based number,
 * and dismisses it on its own after five seconds. PreInit must run to load the stage, colour and
 * collection settings and to prepare the preview cell. When the cleared stage was the last one,
 * the popup is popped straight away and nothing is built. HidePopup cancels the pending
 * auto-dismiss, then asks for an app rating once the hide has finished.
 */
using PiecePuzzle.Sdb;
using PiecePuzzle.Sound;
using PiecePuzzle.Structs;
using PiecePuzzle.Util;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using RenneVio.Patterns;
using RenneVio.Sdb;
using MP.BoomThrow.Native;

namespace PiecePuzzle.UI.Popup
{
	public class StageClearPopup : AnimatorPopup
	{
		[SerializeField] private StageCell _nextStageCell = null;
		[SerializeField] private Text _stageNumText = null;
		[SerializeField] private ParticleSystem _ps = null;

		private CollectionSetting _collectionSetting;
		private StageSetting _stageSetting;
		private ColorSetting _colorSetting;

		public override void PreInit()
		{
			base.PreInit();
			_stageSetting = SdbManager.GetSdbOrNull<StageSetting>();
			_colorSetting = SdbManager.GetSdbOrNull<ColorSetting>();
			_collectionSetting = SdbManager.GetSdbOrNull<CollectionSetting>();
			_nextStageCell.PreInit(null);
		}

		public override IEnumerator ShowPopup(bool isShowCoinArea)
		{
			int nextStageIdx = GlobalValue.selectSL.stageIdx + 1;
			// Equal to the stage count means the last stage was just cleared, so there is no next
			// stage to show.
			if (nextStageIdx == _stageSetting.allStageList.Count)
			{
				Singleton<PopupManager>.Instance.PopHidePopup(true);
				yield break;
			}
			StageColorInfos curColorInfo = _colorSetting.stageColorDic[GameUtil.GetStageColor(nextStageIdx)];
			// Portrait and collection data are both looked up by the name in lastSpecialLevelList
			// at the next stage's index.
			CollectionData collectionData = _collectionSetting.GetCollectionData(_stageSetting.lastSpecialLevelList[nextStageIdx].name);

			StageCellModel curStageModel = new StageCellModel
			{
				portraitSprite = _collectionSetting.GetPortrait(_stageSetting.lastSpecialLevelList[nextStageIdx].name),
				themeColor = curColorInfo.textColor,
				isLocked = false,
				bubbleFillAmount = 1f,
				imageScale = collectionData.stageScale,
				imageOffset = collectionData.stageOffset,
				mainMaterial = curColorInfo._particleMaterial,
				isComingSoon = false,
			};

			_nextStageCell.InitStageCell(curStageModel, new Vector2(0, 90));

			// Displayed as a 1-based number: after clearing stage index 4 the next index is 5,
			// shown as 6.
			_stageNumText.text = GameUtil.ReplaceXX(I2.Loc.ScriptLocalization.stageTitle, nextStageIdx + 1);
			_stageNumText.color = curColorInfo.textColor;
			yield return base.ShowPopup(isShowCoinArea);
			// Scheduled only after the show animation completes.
			Invoke(nameof(AutoDestroy), 5);
		}

		public void OnStartedFrameParticle()
		{
			_ps.Play();
			Singleton<SoundManager>.Instance.PlayEffect(EffectSound.StageClear);
		}

		private void AutoDestroy()
		{
			Singleton<PopupManager>.Instance.PopHidePopup();
		}

		public override IEnumerator HidePopup()
		{
			// Cancelled so a manual hide does not trigger a second pop five seconds later.
			CancelInvoke(nameof(AutoDestroy));
			yield return base.HidePopup();
			Singleton<NotificationManager>.Instance.ShowRateApp();
		}
	}
}
