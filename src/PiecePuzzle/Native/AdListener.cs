/*
 * Applies rewards after a rewarded video completes. For the two coin placements it adds the
 * configured ad reward, once or doubled, to the cached user coins. It then saves the cache and
 * animates the coin counter from coinUpTrs. Other placements change nothing. coinUpTrs must be set
 * before a coin reward arrives, and AdManager assigns it at init.
 */
using System;
using PiecePuzzle.Data;
using PiecePuzzle.Sdb;
using PiecePuzzle.Sound;
using PiecePuzzle.Structs;
using PiecePuzzle.UI;
using UnityEngine;
using RenneVio.Patterns;
using RenneVio.Sdb;

namespace PiecePuzzle.Native
{
    public class AdListener
    {
        public Action<bool> OnChangedRewardAvailablity = null;

        public Transform coinUpTrs = null;

        CommonSetting _commonSetting = null;
        int _curCoin = 0;
        int _newCoin = 0;

        public void OnShowDoneRewardVideo(RewardPlacement rewardPlacement)
        {
            // The setting is fetched on first use and kept in the field afterwards.
            if (_commonSetting == null) _commonSetting = SdbManager.GetSdbOrNull<CommonSetting>();

            Debug.Log($" ON SHOW DONE REWARD!!, {rewardPlacement}");
            switch (rewardPlacement)
            {
                case RewardPlacement.CoinReward:
                    _curCoin = GameDataManager.userInfoCache.coin;
                    // With 120 stored coins and an adReward of 30, CoinReward yields 150 and
                    // CoinRewardx2 yields 180.
                    _newCoin = _curCoin + _commonSetting.adReward;
                    GameDataManager.userInfoCache.coin = _newCoin;
                    GameDataManager.Instance.SaveUserCache();
                    CoinArea.Instance.ChangeCoinValueWithParticle(_newCoin, coinUpTrs.position, GoodsChangeType.CountUp, 0.5f);
                    break;
                case RewardPlacement.CoinRewardx2:
                    _curCoin = GameDataManager.userInfoCache.coin;
                    _newCoin = _curCoin + _commonSetting.adReward * 2;
                    GameDataManager.userInfoCache.coin = _newCoin;
                    GameDataManager.Instance.SaveUserCache();
                    CoinArea.Instance.ChangeCoinValueWithParticle(_newCoin, coinUpTrs.position, GoodsChangeType.CountUp, 0.5f);
                    break;
            }
        }
    }
}
