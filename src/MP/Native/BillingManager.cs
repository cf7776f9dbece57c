/*
 * Wraps Unity IAP as a single shared store listener. InitBillingManager starts store
 * initialization once, and the OnInitialized and OnInitializeFailed callbacks either store the
 * controller or clear the in-progress flag. Product queries, purchases and restores all depend on
 * that stored controller. Purchase results arrive later through ProcessPurchase, which passes the
 * product type and id to BillingListener.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;

namespace MP.Native
{
    public class BillingManager : IStoreListener
    {
        /// <summary>
        /// Created once when the type is first used; every caller shares this one store connection.
        /// </summary>
        private static readonly BillingManager _instance = new BillingManager();
        static public BillingManager Instance => _instance;

        public BillingListener BillingListener { get; } = new BillingListener();

        private IStoreController _storeController;
        /// <summary>
        /// Blocks a second Initialize call while the store has not yet answered; both callbacks
        /// clear it.
        /// </summary>
        private bool _isInitializing;

        private bool IsInitialized => _storeController != null;

        // 상점이 응답하기 전이나 응답 중에는 다시 초기화하지 않음 (실패했을 때만 다시 시도)
        public void InitBillingManager()
        {
            if (IsInitialized || _isInitializing)
                return;

            _isInitializing = true;
            UnityPurchasing.Initialize(this);
        }

        public string[] GetProductIdsByKeywords(ProductType productType, string keyword)
        {
            // Before initialization this yields an empty array, because GetProducts returns no
            // products then.
            return GetProducts(productType, keyword).Select(p => p.id).ToArray();
        }

        // 상점 응답 전에는 null
        public string[] GetPriceByKeyword(ProductType productType, string keyword)
        {
            if (!IsInitialized)
                return null;

            // Same filter as the id query, so for the same arguments the prices come in the same
            // order as the ids.
            return GetProducts(productType, keyword).Select(p => p.localizedPriceString).ToArray();
        }

        public void BuyItem(string productId, ProductType productType)
        {
            if (!IsInitialized)
            {
                // A purchase asked for too early is dropped after starting initialization; the
                // caller must ask again.
                Debug.Log("[Billing] Not initialized, id: " + productId);
                InitBillingManager();
                return;
            }

            var product = _storeController.products.WithID(productId);
            // An id that exists under another product type is rejected as well.
            if (product == null || product.type != productType)
            {
                Debug.Log("[Billing] Unknown product: " + productId);
                return;
            }

            // The outcome comes back later through ProcessPurchase or OnPurchaseFailed, not from
            // this call.
            _storeController.InitiatePurchase(productId);
        }

        public void RestorePurchase()
        {
            if (!IsInitialized)
                return;

            _storeController.RestoreTransactions(result =>
            {
                Debug.Log("[Billing] Restore : " + result);
                // RestoreAction runs only when the store reports success.
                if (result && BillingListener.RestoreAction != null)
                    BillingListener.RestoreAction();
            });
        }

        private Product[] GetProducts(ProductType productType, string keyword)
        {
            if (!IsInitialized)
                return new Product[0];

            // The match is an ordinal, case-sensitive substring test: keyword "coin" matches both
            // "coin_100" and "bigcoin".
            return _storeController.products.all.Where(p => p.type == productType && p.id.Contains(keyword)).ToArray();
        }

        #region IStoreListener
        public void OnInitialized(IStoreController controller)
        {
            _isInitializing = false;
            _storeController = controller;
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            // The controller stays null, so the next InitBillingManager call tries again.
            _isInitializing = false;
            Debug.Log("[Billing] Initialize Failed : " + error);
        }

        public void ProcessPurchase(PurchaseEventArgs e)
        {
            Debug.Log("[Billing] Purchased : " + e.purchasedProduct.id);
            BillingListener.OnBuyed(e.purchasedProduct.type, e.purchasedProduct.id);
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            // 실패하면 아무것도 주지 않음
            Debug.Log("[Billing] Purchase Failed : " + (product != null ? product.id : "null") + ", " + reason);
        }
        #endregion
    }
}
