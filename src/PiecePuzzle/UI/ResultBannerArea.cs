/*
 * Chooses and lays out the banner shown under the result screen. PreInit creates the working list
 * and pre-initialises every banner in the serialized dictionary. InitResultBannerArea collects the
 * banners whose IsCanShow is true, then keeps one of them, taking turns between calls, and returns
 * its height, or 0 when none can show. ShowResultBannerArea slides the kept banner in and HideAll
 * hides it, so the expected order is Init, Show, then HideAll.
 */
using PiecePuzzle.Base;
using PiecePuzzle.Data;
using PiecePuzzle.Native;
using PiecePuzzle.Sdb;
using System;
using System.Collections.Generic;
using UnityEngine;
using RenneVio.Patterns;
using RenneVio.Sdb;

namespace PiecePuzzle.UI
{
	[Serializable]
	public class ResultBannerDictionary : SerializableDictionary<ResultBannerType, ResultBannerBase>
	{

	}

	public class ResultBannerArea : MonoBehaviour, IPreInit
	{
		[SerializeField] private ResultBannerDictionary _resultbannerDic = null;
		[SerializeField] private float _bannerMargin = 20f;
		private List<ResultBannerType> _currShowBannerTypes;
		private int _currTypeIdx;

		public void PreInit()
		{
			_currShowBannerTypes = new List<ResultBannerType>();
			foreach (var banner in _resultbannerDic)
			{
				banner.Value.PreInit();
			}
		}

		public float InitResultBannerArea()
		{
			_currShowBannerTypes.Clear();
			foreach (var banner in _resultbannerDic)
			{
				if (banner.Value.IsCanShow())
				{
					Debug.Log("KEY: " + banner.Key);
					_currShowBannerTypes.Add(banner.Key);
				}
			}

			if (_currShowBannerTypes.Count == 0)
			{
				return 0;
			}

			// The index carries over between calls: with A, B and C showable and the index at 1, B
			// is kept and the index becomes 2; if only two are showable next time, 2 wraps back to
			// 0.
			if (_currTypeIdx >= _currShowBannerTypes.Count)
			{
				_currTypeIdx = 0;
			}
			var currType = _currShowBannerTypes[_currTypeIdx];
			Debug.Log("CUR TYPE IDX: " + _currTypeIdx + ", CURTYPE: " + currType);
			// The list is reduced to the single kept type, so the loops below handle one banner.
			_currShowBannerTypes.Clear();
			_currShowBannerTypes.Add(currType);
			_currTypeIdx++;

			var bannerHeight = 0f;
			foreach (var bannerType in _currShowBannerTypes)
			{
				_resultbannerDic[bannerType].InitReusltBanner();
				bannerHeight += _resultbannerDic[bannerType].GetHeight();
			}
			return bannerHeight;
		}

		public void ShowResultBannerArea(Action<bool> EndShowResultBanner = null)
		{
			// Every banner starts one screen width to the left and slides to x = 0.
			Vector2 showLocalPosition = new Vector2(-Screen.width, 0);


			for (int i = 0; i < _currShowBannerTypes.Count; i++)
			{
				var currBanner = _resultbannerDic[_currShowBannerTypes[i]];
				if (i > 0)
				{
					// Later banners are moved down by half their own height, and after each banner
					// y drops by half its height plus the margin, so banners stack with a margin
					// gap; each one starts 0.3s after the previous.
					showLocalPosition.y -= currBanner.GetHeight() * 0.5f;
				}
				currBanner.ShowResultBanner(showLocalPosition, i * 0.3f);
				showLocalPosition.y -= currBanner.GetHeight() * 0.5f + _bannerMargin;
			}

			if (EndShowResultBanner != null)
			{
				// Called with false straight away, without waiting for the slide-in tweens.
				EndShowResultBanner(false);
			}
		}

		public void HideAll()
		{
			foreach (var bannerType in _currShowBannerTypes)
			{
				_resultbannerDic[bannerType].HideResultBanner();
			}
		}
	}
}
