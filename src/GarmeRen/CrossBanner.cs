/*
 * Shows a cross-promotion banner built from a BannerModel and, when pressed, opens that model's
 * store link for the current platform.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GarmeRen
{
    public class CrossBanner : MonoBehaviour
    {
        [SerializeField] private Image _appIcon;
        [SerializeField] private Image _bannerBg;

        private BannerModel _bannerModel;

        // 받은 리소스로 배너를 채우고 보여줌
        public void BindResources(BannerModel bannerModel)
        {
            _bannerModel = bannerModel;
            _appIcon.sprite = bannerModel.appIcon;
            _bannerBg.sprite = bannerModel.bannerBG;
            gameObject.SetActive(true);
        }

        public void OnPressedBanner()
        {
            // Until BindResources has run there is no model, so presses do nothing.
            if (_bannerModel == null)
                return;

            // The iOS link is used only on an iPhone player; every other platform, the editor
            // included, gets the Android link.
            Application.OpenURL(Application.platform == RuntimePlatform.IPhonePlayer ? _bannerModel.iosLink : _bannerModel.andLink);
        }
    }
}
