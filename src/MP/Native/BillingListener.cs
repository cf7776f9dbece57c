/*
 * Routes a completed store purchase to one of two callbacks by product type and product id.
 * Consumables whose id contains "coin" raise OnBuyedCoin with a zero-based index. Non-consumables
 * whose id contains "remove_ad" raise OnBuyedRemoveAd.
 */
using System;
using PiecePuzzle.Sdb;
using PiecePuzzle.Sound;
using PiecePuzzle.Structs;
using PiecePuzzle.UI;
using UnityEngine;
using RenneVio.Patterns;
using RenneVio.Sdb;
using UnityEngine.Purchasing;

namespace MP.Native
{
    public class BillingListener
    {
        public Action<int> OnBuyedCoin = null;
        public Action OnBuyedRemoveAd = null;
        public Action RestoreAction = null;


        public void OnBuyed(ProductType pt, string pID)
        {
            switch (pt)
            {
                case ProductType.Consumable:
                    // The index comes from the id's last character read as a digit, minus one, so
                    // an id ending in '3' gives 2. The id must end in a digit for int.Parse to
                    // succeed.
                    if(pID.IndexOf("coin",0) >=0)
                    {
                        if (OnBuyedCoin != null)
                            OnBuyedCoin((int.Parse(pID[pID.Length - 1].ToString()) - 1));
                    }
                    break;
                case ProductType.NonConsumable:
                    if(pID.IndexOf("remove_ad")>=0)
                    {
                        if (OnBuyedRemoveAd != null)
                            OnBuyedRemoveAd();

                    }
                    break;
            }
        }
    }
}
