/*
 * Builds and runs the in-app shop popup. ShopPopup.PreInit creates one ShopCell per coin product,
 * plus a remove-ad cell unless ads are already removed. It stacks the cells downward from a start
 * Y and grows the panel height per cell. Each showing refreshes billing, fills in prices and
 * updates the free-coin button. ShopCell starts a BillingManager purchase for its product, and
 * ShopFreeCoinButton enables the rewarded-video button from ad availability and capping.
 * Billing-listener callbacks grant coins, or remove the ad cell and lay the cells out again,
 * saving the user cache each time.
 */
using System;
using System.Collections;
using DG.Tweening;
using MP.Native;
using PiecePuzzle.Base;
using PiecePuzzle.Data;
using PiecePuzzle.Native;
using PiecePuzzle.Sdb;
using PiecePuzzle.Structs;
using PiecePuzzle.Util;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using RenneVio.Patterns;
using RenneVio.Sdb;

namespace PiecePuzzle.UI.Popup
{
    /// <summary>
    /// Plain data handed to ShopCell.PreInit to set up one product row. ShopPopup always passes an
    /// empty buttonText, which SetPrice later replaces with the price.
    /// </summary>
    public class ShopCellInfo
    {
        public ShopCellType cellType;
        public Sprite iconSprite;
        public string productName;
        public string buttonText;
        public string productId;
    }

    public class ShopCell : MonoBehaviour
    {
        [SerializeField] private Image _cellIcon;
        [SerializeField] private Text _productText;
        [SerializeField] private Text _buttonText;
        /// <summary>
        /// PreInit overwrites this with the info's type, which selects the billing product type in
        /// OnPressedCellButton.
        /// </summary>
        [SerializeField] private ShopCellType _cellType;
        private string _productId;

        public void PreInit(ShopCellInfo shopCellInfo)
        {
            _cellIcon.sprite = shopCellInfo.iconSprite;
            _productText.text = shopCellInfo.productName;
            _buttonText.text = shopCellInfo.buttonText;
            _productId = shopCellInfo.productId;

            _cellType = shopCellInfo.cellType;
        }

        public void SetPrice(string price)
        {
            // Null or empty prices, which LoadProducts passes to every cell when a price list is
            // missing, show the placeholder "unknown".
            _buttonText.text = string.IsNullOrEmpty(price) ? "unknown" : price;
        }

        public virtual void OnPressedCellButton()
        {
            Debug.Log("ON PRESSED CELL BUTTON");
            // The remove-ad item is bought as non-consumable and coin packs as consumable. Any
            // other cell type throws.
            switch (_cellType)
            {
                case ShopCellType.AdRemove:
                    BillingManager.Instance.BuyItem(_productId, ProductType.NonConsumable);
                    break;
                case ShopCellType.Coin:
                    BillingManager.Instance.BuyItem(_productId, ProductType.Consumable);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    /// <summary>
    /// Free-coin button that plays a rewarded video. It is enabled only while a video is available
    /// and the CoinReward placement is not capped, and it pulses while enabled.
    /// </summary>
    public class ShopFreeCoinButton : MonoBehaviour, IPreInit
    {
        [SerializeField] private Text _freeAdText;
        [SerializeField] private Button _button;
        [SerializeField] private Image _buttonBg;
        [SerializeField] private Color _enableColor;
        [SerializeField] private Color _disableColor;

        [SerializeField] private RectTransform _rectTrs;
        [SerializeField] private CanvasGroup _contents;

        /// <summary>
        /// Localized free-coin label captured at PreInit with the reward amount already filled in.
        /// EnableButton writes it back, replacing any countdown text set by UpdateCoolDown.
        /// </summary>
        private string oriString;
        private CommonSetting _commonSetting;

        /// <summary>
        /// Last availability reported by the ad listener. It is false until the first report, so
        /// the button starts disabled.
        /// </summary>
        private bool _isAvailableVideo;

        public bool IsEnabled { get; set; }

        public void PreInit()
        {
            _commonSetting = SdbManager.GetSdbOrNull<CommonSetting>();
            _freeAdText.text = GameUtil.ReplaceXX(I2.Loc.ScriptLocalization.freeCoin, _commonSetting.adReward);
            oriString = _freeAdText.text;

            // Subscribing here lets every availability change re-evaluate the button, whether or
            // not the shop is currently showing.
            Singleton<AdManager>.Instance.adListener.OnChangedRewardAvailablity += OnChangedRewardAvailablity;
        }

        public void InitFreeCoinButton()
        {
            SetEnableByAvailable(_isAvailableVideo);
        }

        public void OnPressedCoinButton()
        {
            // Both callbacks re-evaluate the button with the cached availability, so after the
            // video ends the cap check can turn the button off.
            Singleton<AdManager>.Instance.ShowRewardVideo(RewardPlacement.CoinReward, () => { SetEnableByAvailable(_isAvailableVideo); }, () => { SetEnableByAvailable(_isAvailableVideo); });
        }

        public void UpdateCoolDown(TimeSpan leftTime)
        {
            // Shows the remaining time as two-digit hours, minutes and seconds. For example, 1 h 5
            // min 9 s prints 01:05:09.
            _freeAdText.text = $"{leftTime.Hours:D2}:{leftTime.Minutes:D2}:{leftTime.Seconds:D2}";
        }

        private void OnChangedRewardAvailablity(bool isAvailable)
        {
            _isAvailableVideo = isAvailable;
            SetEnableByAvailable(_isAvailableVideo);
        }

        private void SetEnableByAvailable(bool isAvailable)
        {
            if (isAvailable && Singleton<AdManager>.Instance.IsCapped(RewardPlacement.CoinReward) == false)
            {
                EnableButton(true);
            }
            else
            {
                EnableButton(false);
            }
        }

        public void EnableButton(bool isEnable)
        {
            Debug.Log("[MELMEMEX] ENABLE BUTTON: " + isEnable);
            // Any running pulse tween is killed and the scale reset first, so repeated calls never
            // stack loops and a disabled button rests at scale 1.
            _rectTrs.DOKill();
            _rectTrs.localScale = Vector3.one;
            if (isEnable)
                _rectTrs.DOScale(0.95f, 0.4f).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo);

            _contents.alpha = (isEnable) ? 1f : 0.4f;
            IsEnabled = isEnable;

            _button.interactable = isEnable;
            _buttonBg.color = (isEnable) ? _enableColor : _disableColor;

            _freeAdText.text = oriString.Replace("XX", _commonSetting.adReward.ToString());
        }
    }

    public class ShopPopup : PopupBase, ITitleEditablePopup
    {
        [SerializeField] private ShopCell _shopCellPrefab;
        [SerializeField] private ShopFreeCoinButton _shopFreeCoin;
        [SerializeField] private Text _titleText;

        /// <summary>
        /// Height of one cell. Each created or repositioned cell moves the next spawn Y down by
        /// this amount and adds it to the panel height.
        /// </summary>
        [SerializeField] private float _eachSizeY;
        [SerializeField] private float _spawnStartY;

        [SerializeField] private RectTransform _iosRestoreButton;

        [SerializeField] private Sprite _removeAdSprite;
        [SerializeField] private Sprite[] _coinSprites;

        private RectTransform _rectTrs;

        private bool _isRestoreButtonVisible;
        private bool _isLoadAllProduct;
        private bool _isPreInitDone;

        private string[] _coinProducts;
        private string[] _removeAdProduct;
        private ShopCell _removeAdCell;
        private ShopCell[] _coinCells;

        private float _spawnPosY;
        /// <summary>
        /// Panel height is a 520 base plus _eachSizeY per cell, minus half a cell when the restore
        /// button is hidden. Example: with _eachSizeY 150, a remove-ad cell and three coin cells
        /// off iOS give 520 + 600 − 75 = 1045.
        /// </summary>
        private float _totalSize;

        private Coroutine _delayChangeRoutine;

        public override void PreInit()
        {
            base.PreInit();
            _rectTrs = GetComponent<RectTransform>();

            // The restore-purchase button is shown only on iPhone players.
            _isRestoreButtonVisible = Application.platform == RuntimePlatform.IPhonePlayer;

            // The order of the ids found by keyword sets the cell order and indexes _coinSprites
            // and the CommonSetting coin amounts, so both need at least as many entries as there
            // are coin products.
            _coinProducts = BillingManager.Instance.GetProductIdsByKeywords(ProductType.Consumable, "coin");
            _removeAdProduct = BillingManager.Instance.GetProductIdsByKeywords(ProductType.NonConsumable, "remove");

            _isLoadAllProduct = false;

            _spawnPosY = _spawnStartY;
            _totalSize = 520f;

            _shopFreeCoin.PreInit();

            // The remove-ad cell takes the first "remove" product id, so that lookup must return
            // at least one id whenever ads are not yet removed.
            if (GameDataManager.userInfoCache.isRemovedAd == false)
            {
                _removeAdCell = CreateShopCell(new ShopCellInfo()
                {
                    cellType = ShopCellType.AdRemove,
                    iconSprite = _removeAdSprite,
                    productName = I2.Loc.ScriptLocalization.removeAdTitle,
                    buttonText = string.Empty,
                    productId = _removeAdProduct[0],
                });
            }

            var coinValues = SdbManager.GetSdbOrNull<CommonSetting>().coins;
            _coinCells = new ShopCell[_coinProducts.Length];
            for (int i = 0; i < _coinProducts.Length; i++)
            {
                _coinCells[i] = CreateShopCell(new ShopCellInfo()
                {
                    cellType = ShopCellType.Coin,
                    iconSprite = _coinSprites[i],
                    productName = GameUtil.ReplaceXX(I2.Loc.ScriptLocalization.coin, coinValues[i]),
                    buttonText = string.Empty,
                    productId = _coinProducts[i],
                });
            }

            _iosRestoreButton.gameObject.SetActive(_isRestoreButtonVisible);
            // Without the restore button, half a cell of height is dropped from the bottom of the
            // panel.
            if (!_isRestoreButtonVisible)
                _totalSize -= _eachSizeY / 2;

            _rectTrs.sizeDelta = new Vector2(_rectTrs.sizeDelta.x, _totalSize);
            _isPreInitDone = true;

            // Purchase events are subscribed only after the layout is built and _isPreInitDone is
            // set, so a purchase callback always finds the popup ready for UpdateProducts.
            BillingManager.Instance.BillingListener.OnBuyedCoin += OnBuyedCoin;
            BillingManager.Instance.BillingListener.OnBuyedRemoveAd += OnBuyedRemoveAd;
        }

        public void SetTitle(PopupType popupType)
        {
            // PopupManager calls this with the key the popup was opened under. The lack-coin title
            // uses a smaller font, and any other key throws.
            switch (popupType)
            {
                case PopupType.ShopPopup:
                    _titleText.text = I2.Loc.ScriptLocalization.storeTitle;
                    _titleText.fontSize = 70;
                    break;
                case PopupType.ShopLackPopup:
                    _titleText.text = I2.Loc.ScriptLocalization.lackCoinTitle;
                    _titleText.fontSize = 60;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(popupType), popupType, null);
            }
        }

        private ShopCell CreateShopCell(ShopCellInfo shopCellInfo)
        {
            // The cell is parented to the popup without keeping its world position, then placed at
            // the current spawn Y. Each call advances the layout by one cell.
            ShopCell cell = Instantiate(_shopCellPrefab, transform, false);
            cell.PreInit(shopCellInfo);

            cell.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, _spawnPosY);

            _spawnPosY -= _eachSizeY;
            _totalSize += _eachSizeY;

            return cell;
        }

        public override IEnumerator ShowPopup(bool isShowCoinArea)
        {
            // Billing and prices are refreshed on every show, before the animation starts.
            InitProducts();

            yield return base.ShowPopup(isShowCoinArea);
        }

        public void InitProducts()
        {
            BillingManager.Instance.InitBillingManager();
            // Prices are fetched again on each show until one load has succeeded. After that,
            // _isLoadAllProduct keeps the cells' prices as they are.
            if (!_isLoadAllProduct)
                LoadProducts();

            _shopFreeCoin.InitFreeCoinButton();
        }

        private void LoadProducts()
        {
            var removeAdProductPrice = BillingManager.Instance.GetPriceByKeyword(ProductType.NonConsumable, "remove_ad");
            var coinProductPrice = BillingManager.Instance.GetPriceByKeyword(ProductType.Consumable, "coin");

            // If either price list is missing, every cell shows "unknown" and the flag stays
            // false, so the next show tries again.
            if (removeAdProductPrice == null || coinProductPrice == null)
            {
                if (_removeAdCell != null)
                {
                    _removeAdCell.SetPrice(null);
                }
                for (int i = 0; i < _coinProducts.Length; i++)
                {
                    _coinCells[i].SetPrice(null);
                }

                _isLoadAllProduct = false;
                return;
            }

            // The remove-ad price is applied only when its list has an entry. Coin prices are
            // matched by position, so coinProductPrice needs at least as many entries as
            // _coinProducts.
            if (_removeAdCell != null && removeAdProductPrice.Length > 0)
            {
                _removeAdCell.SetPrice(removeAdProductPrice[0]);
            }

            for (int i = 0; i < _coinProducts.Length; i++)
            {
                _coinCells[i].SetPrice(coinProductPrice[i]);
            }

            _isLoadAllProduct = true;
        }

        /// <summary>
        /// Lays the cells out again with the same arithmetic as PreInit. It resets the size and
        /// spawn Y, destroys the remove-ad cell once ads are removed, and repositions the rest.
        /// Example: dropping the ad cell from four cells moves each coin cell up by one _eachSizeY
        /// and shrinks the panel by the same amount.
        /// </summary>
        private void UpdateProducts()
        {
            if (_isPreInitDone == false)
                return;

            var isRemovedAd = GameDataManager.userInfoCache.isRemovedAd;
            Debug.Log("isRemovedAd: " + isRemovedAd);
            _totalSize = 520f;
            _spawnPosY = _spawnStartY;
            if (_removeAdCell != null)
            {
                if (isRemovedAd == false)
                {
                    SetPositionCell(_removeAdCell);
                }
                else
                {
                    DestroyObject(_removeAdCell.gameObject);
                    // Nulling the field makes later layouts and LoadProducts skip the destroyed
                    // cell.
                    _removeAdCell = null;
                }
            }

            if (_coinCells != null)
            {
                for (int i = 0; i < _coinProducts.Length; i++)
                {
                    SetPositionCell(_coinCells[i]);
                }
            }

            if (!_isRestoreButtonVisible)
                _totalSize -= _eachSizeY / 2;

            _rectTrs.sizeDelta = new Vector2(_rectTrs.sizeDelta.x, _totalSize);
        }

        private void SetPositionCell(ShopCell cell)
        {
            cell.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, _spawnPosY);

            _spawnPosY -= _eachSizeY;
            _totalSize += _eachSizeY;
        }

        public void OnPressedRestroeButton()
        {
            BillingManager.Instance.RestorePurchase();
        }

        public void OnBuyedRemoveAd()
        {
            Debug.Log("[MELMEMEX] On Buyed RemoveAD!!, " + GameDataManager.userInfoCache.isRemovedAd);

            // Returns early when the flag is already set, so a repeated event neither saves nor
            // lays the cells out again.
            if (GameDataManager.userInfoCache.isRemovedAd == true)
                return;

            GameDataManager.userInfoCache.isRemovedAd = true;
            GameDataManager.Instance.SaveUserCache();

            UpdateProducts();
        }

        /// <summary>
        /// The index selects the amount from CommonSetting.coins, in the order of the coin
        /// products. The coin area animates to the new total before the cache is updated and saved.
        /// For example, 100 coins plus a 500 pack animates to 600 and stores 600.
        /// </summary>
        private void OnBuyedCoin(int idx)
        {
            int curCoin = GameDataManager.userInfoCache.coin;
            var addCoin = SdbManager.GetSdbOrNull<CommonSetting>().coins[idx];

            Debug.Log("CUR gems : " + curCoin + ", ADD gem : " + addCoin);
            Singleton<CoinArea>.Instance.ChangeCoinValueWithParticle(curCoin + addCoin, transform.position, GoodsChangeType.OncePunchScale, 0.4f);

            GameDataManager.userInfoCache.coin += addCoin;
            GameDataManager.Instance.SaveUserCache();
        }

        /// <summary>
        /// Waits delay seconds by adding up frame times, then animates the coin display from the
        /// popup's position to coinVal.
        /// </summary>
        IEnumerator DelayChangeValue(int coinVal, float delay)
        {
            float curTime = 0f;
            while (curTime < delay)
            {
                curTime += Time.deltaTime;
                yield return null;
            }

            Singleton<CoinArea>.Instance.ChangeCoinValueWithParticle(coinVal, transform.position, GoodsChangeType.OncePunchScale, 0.4f);
        }

        /// <summary>
        /// Stops the given coroutine, if any, and starts the new one. It returns the new handle, or
        /// null when startCo is null, for the caller to keep for the next restart.
        /// </summary>
        protected Coroutine RestartCo(Coroutine stopCo, IEnumerator startCo)
        {
            if (stopCo != null)
            {
                StopCoroutine(stopCo);
                stopCo = null;
            }

            return startCo != null ? StartCoroutine(startCo) : null;
        }
    }
}
