/*
 * Result banner that offers the remove-ads purchase and is hidden once ads are removed. PreInit
 * subscribes to the billing listener's purchase event, which hides the banner and records and
 * saves the flag only if it was not already set.
 */
using MP.Native;
using PiecePuzzle.Data;
using UnityEngine.Purchasing;

namespace PiecePuzzle.UI
{
	public class RemoveAdsBanner : ResultBannerBase
	{
		public override void PreInit()
		{
			base.PreInit();
			BillingManager.Instance.BillingListener.OnBuyedRemoveAd += OnBuyedRemoveAd;
		}

		public override bool IsCanShow()
		{
			if (GameDataManager.userInfoCache.isRemovedAd)
			{
				return false;
			}
			return true;
		}

		public override void OnPressedBanner()
		{
			// Buys the first non-consumable product that matches the keyword "remove".
			var productIds = BillingManager.Instance.GetProductIdsByKeywords(ProductType.NonConsumable, "remove");
			BillingManager.Instance.BuyItem(productIds[0], ProductType.NonConsumable);
		}

		public void OnBuyedRemoveAd()
		{
			// The banner is hidden even when the flag was already set.
			SetActiveCanvasGroup(false, 0f);
			if (GameDataManager.userInfoCache.isRemovedAd)
			{
				return;
			}
			GameDataManager.userInfoCache.isRemovedAd = true;
			GameDataManager.Instance.SaveUserCache();
		}

	}
}
