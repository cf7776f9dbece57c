/*
 * Plain data holders for cross-promotion content: sprites plus separate Android and iOS store
 * links. BannerModel and IntersitialModel each report whether every piece has arrived.
 */
using UnityEngine;

namespace GarmeRen
{
    public class BannerModel
    {
        public Sprite appIcon;
        public Sprite bannerBG;
        public string andLink;
        public string iosLink;

        /// <summary>
        /// True only when both sprites are set and both links are non-empty; a missing link on
        /// either platform counts as not done.
        /// </summary>
        public bool IsAllDownloadDone()
        {
            return appIcon != null && bannerBG != null && !string.IsNullOrEmpty(andLink) && !string.IsNullOrEmpty(iosLink);
        }
    }

    public class IntersitialModel
    {
        public Sprite btn_close;
        public Sprite btn_play;
        public Sprite content;
        public string andLink;
        public string iosLink;

        public bool IsAllDownloadDone()
        {
            return btn_close != null && btn_play != null && content != null &&
                   !string.IsNullOrEmpty(andLink) && !string.IsNullOrEmpty(iosLink);
        }
    }

    /// <summary>
    /// Unlike the other two models, this one has no completeness check.
    /// </summary>
    public class BannerIconModel
    {
        public string appName;
        public Sprite appIcon;
        public string andLink;
        public string iosLink;
    }
}
