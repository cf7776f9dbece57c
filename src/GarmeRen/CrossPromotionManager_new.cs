/*
 * Downloads cross-promotion content (an interstitial, a banner and a set of icon banners) from an
 * S3 bucket chosen by the device's system language, and binds it to CrossIntersitial and
 * CrossBanner views. InitCrossPromotionMgr runs the sequence. For each ad type, GetDownloadLink
 * first fetches a list of app folders into a per-type list. A matching *Res coroutine then fetches
 * the files of one or more of those folders into a model. DownloadString and DownloadImage return
 * results through the shared fields curDownloadString and curDownloadSprite, so each caller yields
 * on the download and reads the field before starting another. When nothing was downloaded, the
 * Set* methods fall back to default assets bundled under Resources.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using RenneVio.Patterns;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace GarmeRen
{
    public class CrossPromotionManager_new : Singleton<CrossPromotionManager_new>
    {
        /// <summary>
        /// Set true by DownloadIntersitial after its files were fetched, and by
        /// InitCrossPromotionMgr once the interstitial phase is over whether or not content
        /// arrived; WaitforShowIntersitial polls it.
        /// </summary>
        public bool interDownloadDone { get; private set; }

        /// <summary>
        /// Set true only after the banner phase of InitCrossPromotionMgr; while both flags are
        /// true, a new InitCrossPromotionMgr call returns at once.
        /// </summary>
        public bool bannerDownloadDone { get; private set; }

        /// <summary>
        /// Number of icon banners to fetch, read from app_count.txt by DownloadBannerIcon; it is 3
        /// when that text is missing or not an integer.
        /// </summary>
        public int iconBannerDownCount;

        public CrossBanner crossBanner;
        public CrossIntersitial crossIntersitial;

        /// <summary>
        /// Result of the latest DownloadImage, or null when it fetched nothing; each download
        /// overwrites it.
        /// </summary>
        private Sprite curDownloadSprite;
        private string curDownloadString;

        /// <summary>
        /// Holds a banner model only when every file of it arrived; while it is null, SetNewBanner
        /// uses the bundled default.
        /// </summary>
        private BannerModel downDoneBannerModel;
        public IntersitialModel downDoneIntersitialModel;

        /// <summary>
        /// Each name must contain a '.', because the part before the first '.' selects how the file
        /// is handled; GetDefaultBanner also reads these by index 0 to 2.
        /// </summary>
        private string[] bannerResources = new[]
        {
            "app_icon.png", "banner_bg.png", "app_link.txt"
        };

        /// <summary>
        /// The downloaders split these names the same way; GetDefaultInter reads indexes 1 to 3 and
        /// takes btn_close from the local close sprite instead.
        /// </summary>
        private string[] intersitialRes = new[]
        {
            "btn_close.png", "btn_play.png", "content.png", "app_link.txt"
        };

        private string[] bannerIconRes = new[]
        {
            "app_icon.png", "app_link.txt", "app_name.txt"
        };

        public string bucketBaseName = "ralvabex";

        /// <summary>
        /// Category folder inside each language's bucket, one per supported language.
        /// </summary>
        public string categoryKR = "general";
        public string categoryJP = "general";
        public string categoryUS = "general";
        public string categoryZH = "general";

        /// <summary>
        /// Builds the folder URL for an ad type from the regional host suffix, the
        /// bucket-and-category path and the enum name of adType; for example, a Japanese device
        /// with default fields gets the path "{bucketBaseName}-jp-v3/general/interstitial/".
        /// </summary>
        string GetCurRegionBaseURL(MpAdType adType) =>
            $"https://s3{GetRegionEndPoint()}.amazonaws.com/{S3BucketNameAndCategory}{adType.ToString()}/";

        /// <summary>
        /// Host suffix for the S3 endpoint, chosen by system language; any language without its own
        /// case uses the same suffix as English.
        /// </summary>
        private string GetRegionEndPoint()
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Korean:
                    return ".ap-northeast-2";
                case SystemLanguage.Japanese:
                    return "-ap-northeast-1";
                case SystemLanguage.English:
                    return "-us-west-1";
                case SystemLanguage.ChineseSimplified:
                    return "-ap-southeast-1";
                default: // US and other country
                    return "-us-west-1";
            }
        }

        /// <summary>
        /// Bucket and category path, chosen by system language; it ends in '/' so the ad type name
        /// can be appended directly.
        /// </summary>
        private string S3BucketNameAndCategory
        {
            get
            {
                switch (Application.systemLanguage)
                {
                    case SystemLanguage.Korean:
                        return $"{bucketBaseName}-kr-v3/{categoryKR}/";
                    case SystemLanguage.Japanese:
                        return $"{bucketBaseName}-jp-v3/{categoryJP}/";
                    case SystemLanguage.English:
                        return $"{bucketBaseName}-us-v2/{categoryUS}/";
                    case SystemLanguage.ChineseSimplified:
                        return $"{bucketBaseName}-zh/{categoryZH}/";
                    default: // US and other country
                        return $"{bucketBaseName}-us-v2/{categoryUS}/";
                }
            }
        }

        /// <summary>
        /// Folder names (each ending in '/') listed for the current region, one list per ad type;
        /// GetDownloadLink clears and refills them.
        /// </summary>
        private List<string> curCountryBannerList = new List<string>();
        private List<string> curCountryInterList = new List<string>();
        private List<string> curCountryBannerIconList = new List<string>();

        /// <summary>
        /// Collects every icon banner model built by DownalodBannerIconRes; this class adds entries
        /// and never removes them.
        /// </summary>
        private List<BannerIconModel> _bannerIconModelList = new List<BannerIconModel>();

        /// <summary>
        /// Keeps only the first instance alive across scene loads; any later copy destroys its own
        /// GameObject.
        /// </summary>
        private void Awake()
        {
            if (Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// Runs the downloads in order. Icon banners are started in parallel and not awaited. The
        /// interstitial is awaited, for English devices at most about 2 seconds, after which it
        /// keeps downloading in the background. The interstitial view is then bound if asked, and
        /// the banner is awaited last. The down* parameters choose which ad types are downloaded.
        /// </summary>
        public IEnumerator InitCrossPromotionMgr(bool attachNow, bool isShowInterNow = false,
            CrossBanner banner = null,
            CrossIntersitial inter = null, bool downInter = true, bool downBanner = true, bool downBannerIcon = true)
        {
            // Both flags are true only after a full earlier run, so a repeated call skips the
            // downloads.
            if (interDownloadDone && bannerDownloadDone)
                yield break;

            interDownloadDone = false;
            bannerDownloadDone = false;
            
            if (downBannerIcon)
                StartCoroutine(DownloadBannerIcon());

            if (downInter)
            {
                if(Application.systemLanguage == SystemLanguage.English)
                {
                    // English devices wait on a stopwatch instead of the coroutine itself, so
                    // startup is held for at most 2 seconds; a later finish still sets
                    // downDoneIntersitialModel, but this call does not bind it.
                    Stopwatch timer = new Stopwatch();
                    timer.Start();
                    StartCoroutine(DownloadIntersitial());
                    
                    while(!interDownloadDone && timer.Elapsed.TotalSeconds<2)
                    {
                        Debug.Log($"Mili: {timer.Elapsed.Milliseconds}");
                        yield return null;
                    }
                    timer.Stop();
                }
                else
                {
                    yield return DownloadIntersitial();
                
                }
            }
            
            // Marks the interstitial phase done even when the download failed or timed out, which
            // releases any WaitforShowIntersitial waiting on it.
            interDownloadDone = true;
            Debug.Log("DOWN DONNE:");
            if (attachNow && downInter)
            {
                // An explicitly passed view takes precedence over the one already stored in
                // crossIntersitial.
                if (inter != null)
                {
                    SetNewIntersitial(inter, isShowInterNow);
                }
                else
                {
                    if (crossIntersitial != null)
                        SetNewIntersitial(crossIntersitial, isShowInterNow);
                }
            }
            if (downBanner)
                yield return DownloadBanner();
            bannerDownloadDone = true;
            
        }
        
        /// <summary>
        /// Drops the references to the views and downloaded models, then asks Unity to unload
        /// assets nothing references any more; the download flags stay as they are, so a later
        /// InitCrossPromotionMgr after a full run does not download again.
        /// </summary>
        public void Release()
        {
            crossIntersitial = null;
            crossBanner = null;
            downDoneIntersitialModel = null;
            downDoneBannerModel = null;

            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Stores the view and binds the downloaded model; with none, Japanese, Chinese and Korean
        /// devices get no binding at all, while every other language binds the bundled English
        /// default.
        /// </summary>
        public void SetNewIntersitial(CrossIntersitial newCrossInter, bool isShowNow = false)
        {
            crossIntersitial = newCrossInter;
            if (downDoneIntersitialModel != null)
            {
                crossIntersitial.BindResources(downDoneIntersitialModel, isShowNow);
            }
            else
            {
                switch (Application.systemLanguage)
                {
                    case SystemLanguage.Japanese:
                    case SystemLanguage.ChineseTraditional:
                    case SystemLanguage.ChineseSimplified:
                    case SystemLanguage.Korean:
                        break;
                    default:
                        crossIntersitial.BindResources(GetDefaultInter("English/"), isShowNow);
                        break;
                }
            }
        }

        /// <summary>
        /// Stores the view and binds the downloaded banner, or otherwise the bundled default in the
        /// folder chosen by GetCountryByCurr.
        /// </summary>
        public void SetNewBanner(CrossBanner newCrossBanner)
        {
            crossBanner = newCrossBanner;
            if (downDoneBannerModel != null)
                crossBanner.BindResources(downDoneBannerModel);
            else
            {
                crossBanner.BindResources(GetDefaultBanner(GetCountryByCurr()));
            }
        }

        // a cancel stops the waits already running
        private int intersitialCancelCount;

        /// <summary>
        /// Takes a snapshot of intersitialCancelCount, so a CancelIntersitial call after that point
        /// makes the snapshot differ, which ends the wait and skips ShowIntersitial. Otherwise it
        /// waits frame by frame for interDownloadDone and then shows whatever view is stored at
        /// that moment.
        /// </summary>
        public IEnumerator WaitforShowIntersitial()
        {
            int cancelCount = intersitialCancelCount;
            while (!interDownloadDone && cancelCount == intersitialCancelCount)
            {
                yield return null;
            }

            if (crossIntersitial != null && cancelCount == intersitialCancelCount)
                crossIntersitial.ShowIntersitial();
        }

        /// <summary>
        /// Also closes a view that is already showing, through its close-button handler.
        /// </summary>
        public void CancelIntersitial()
        {
            intersitialCancelCount++;
            if (crossIntersitial != null) crossIntersitial.OnPressedCloseButton();
        }

        /// <summary>
        /// Fetches the folder list and then the files of one random folder; with an empty list it
        /// ends without setting interDownloadDone and leaves that to InitCrossPromotionMgr.
        /// </summary>
        private IEnumerator DownloadIntersitial()
        {
            yield return GetDownloadLink(GetAppNameTxtPath(MpAdType.interstitial), MpAdType.interstitial);
            if (curCountryInterList.Count == 0)
                yield break;
            yield return DownloadIntersitialRes();
            interDownloadDone = true;
        }

        /// <summary>
        /// Follows the same steps for the banner; the result lands in downDoneBannerModel only when
        /// complete.
        /// </summary>
        private IEnumerator DownloadBanner()
        {
            yield return GetDownloadLink(GetAppNameTxtPath(MpAdType.banner), MpAdType.banner);
            if (curCountryBannerList.Count == 0)
                yield break;
            yield return DownloadBannerRes();
            yield return null;
        }

        /// <summary>
        /// Fetches the icon folder list and the count file, downloads up to that many icon banners,
        /// then hands the whole accumulated model list to OnDownalodDoneBannerIconAction; with no
        /// folders listed, the callback is not invoked.
        /// </summary>
        private IEnumerator DownloadBannerIcon()
        {
            yield return GetDownloadLink(GetAppNameTxtPath(MpAdType.bannericon), MpAdType.bannericon);
            yield return DownloadString(GetAppCountTxtPath(MpAdType.bannericon));
            // A failed download leaves curDownloadString null, which TryParse rejects, so both a
            // failure and unparsable text give 3.
            if (!int.TryParse(curDownloadString, out iconBannerDownCount))
            {
                Debug.Log("FAIL>>>>.");
                iconBannerDownCount = 3;
            }

            Debug.Log($"dddd: {iconBannerDownCount}, : {curDownloadString}");
            if (curCountryBannerIconList.Count == 0)
                yield break;
            yield return DownalodBannerIconRes(iconBannerDownCount);

            if (OnDownalodDoneBannerIconAction != null)
            {
                OnDownalodDoneBannerIconAction.Invoke(_bannerIconModelList);
            }
        }

        /// <summary>
        /// Invoked with _bannerIconModelList after icon banners were downloaded; when null, nobody
        /// is notified.
        /// </summary>
        public System.Action<List<BannerIconModel>> OnDownalodDoneBannerIconAction;

        /// <summary>
        /// Clears the list for the ad type first, so a failed download leaves it empty, then fills
        /// it from the downloaded text with one folder per non-empty line. '\r' also counts as a
        /// separator, so CRLF files work. A line equal to this app's productName is skipped so an
        /// app never lists itself. Example: "AppA\r\nAppB\n" on the app named AppB gives ["AppA/"].
        /// </summary>
        private IEnumerator GetDownloadLink(string downloadLink, MpAdType mpAdType)
        {
            switch (mpAdType)
            {
                case MpAdType.banner:
                    curCountryBannerList.Clear();
                    break;
                case MpAdType.interstitial:
                    curCountryInterList.Clear();
                    break;
                case MpAdType.bannericon:
                    curCountryBannerIconList.Clear();
                    break;
                default:
                    // Only banner, interstitial and bannericon have lists; any other value throws
                    // before anything is downloaded.
                    throw new System.ArgumentOutOfRangeException(nameof(mpAdType), mpAdType, null);
            }

            yield return DownloadString(downloadLink);
            if (curDownloadString != null)
            {
                string[] splitStr = curDownloadString.Split(new[] {'\n', '\r'}, System.StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < splitStr.Length; i++)
                {
                    if (splitStr[i] == Application.productName)
                        continue;

                    switch (mpAdType)
                    {
                        case MpAdType.banner:
                            curCountryBannerList.Add(splitStr[i] + "/");
                            break;
                        case MpAdType.interstitial:
                            curCountryInterList.Add(splitStr[i] + "/");
                            break;
                        case MpAdType.bannericon:
                            curCountryBannerIconList.Add(splitStr[i] + "/");
                            break;
                        default:
                            throw new System.ArgumentOutOfRangeException(nameof(mpAdType), mpAdType, null);
                    }
                }
            }
        }

        /// <summary>Interstitial Download</summary>
        private IEnumerator DownloadIntersitialRes()
        {
            // Random.Range with int arguments excludes the upper bound, so any index from 0 to
            // Count-1 can be drawn; the caller has already returned on an empty list.
            string randAppPath = curCountryInterList[Random.Range(0, curCountryInterList.Count)];
            string curAppUrl = $"{GetCurRegionBaseURL(MpAdType.interstitial)}{randAppPath}";
            IntersitialModel newInterModel = new IntersitialModel();
            for (int i = 0; i < intersitialRes.Length; i++)
            {
                string downloadLink = curAppUrl + intersitialRes[i];
                string[] interSplit = intersitialRes[i].Split('.');
                Debug.Log($"[YC] DownloadLink: {downloadLink}");
                // Guards the switch below, which keys on the name before the extension.
                if (interSplit.Length < 2)
                    throw new UnityException("Add '.' and png or txt...");

                switch (interSplit[0])
                {
                    case "btn_close":
                        // The close button comes from local Resources, so its remote file is never
                        // fetched.
                        newInterModel.btn_close = GetBtnCloseSprite();
                        break;
                    case "btn_play":
                        // Each download is awaited before curDownloadSprite is read, because the
                        // next download overwrites it.
                        yield return DownloadImage(downloadLink);
                        newInterModel.btn_play = curDownloadSprite;
                        break;
                    case "content":
                        yield return DownloadImage(downloadLink);
                        newInterModel.content = curDownloadSprite;
                        break;
                    case "app_link":
                        yield return DownloadString(downloadLink);
                        if (curDownloadString == null)
                            break;
                        // The link file holds the Android link on its first line and the iOS link
                        // on its second; with fewer than two lines, both stay unset.
                        string[] split = curDownloadString.Split('\n');
                        if (split.Length >= 2)
                        {
                            newInterModel.andLink = split[0];
                            newInterModel.iosLink = split[1];
                        }

                        break;
                }
            }

            // Only a complete model replaces the stored one; otherwise the previous
            // downDoneIntersitialModel, possibly null, is kept.
            if (newInterModel.IsAllDownloadDone())
            {
                downDoneIntersitialModel = newInterModel;
            }
        }

        /// <summary>Banner Download</summary>
        private IEnumerator DownloadBannerRes()
        {
            // As with the interstitial, picks one random folder from a list the caller has already
            // checked is non-empty.
            string randAppPath = curCountryBannerList[Random.Range(0, curCountryBannerList.Count)];
            string curAppUrl = $"{GetCurRegionBaseURL(MpAdType.banner)}{randAppPath}";
            BannerModel newBannerModel = new BannerModel();
            for (int i = 0; i < bannerResources.Length; i++)
            {
                string downloadLink = curAppUrl + bannerResources[i];
                string[] bannerSplit = bannerResources[i].Split('.');
                if (bannerSplit.Length < 2)
                    throw new UnityException("Add '.' and png or txt...");


                switch (bannerSplit[0])
                {
                    case "app_icon":
                        yield return DownloadImage(downloadLink);
                        newBannerModel.appIcon = curDownloadSprite;
                        break;
                    case "banner_bg":
                        yield return DownloadImage(downloadLink);
                        newBannerModel.bannerBG = curDownloadSprite;
                        break;
                    case "app_link":
                        yield return DownloadString(downloadLink);
                        if (curDownloadString == null)
                            break;
                        string[] split = curDownloadString.Split('\n');
                        if (split.Length >= 2)
                        {
                            newBannerModel.andLink = split[0];
                            newBannerModel.iosLink = split[1];
                        }

                        break;
                }
            }

            if (newBannerModel.IsAllDownloadDone())
            {
                downDoneBannerModel = newBannerModel;
            }
        }

        /// <summary>
        /// Builds models for the first count folders in list order, not at random. count is clamped
        /// to the list size, so a count file saying 5 with 2 folders listed gives 2, and a negative
        /// count gives 0.
        /// </summary>
        private IEnumerator DownalodBannerIconRes(int count)
        {
            int maxCount = curCountryBannerIconList.Count;
            count = Mathf.Clamp(count, 0, maxCount);
            Debug.Log($"Count: {count}");
            for (var i = 0; i < count; i++)
            {
                BannerIconModel newBannerIconModel = new BannerIconModel();
                string curAppUrl = $"{GetCurRegionBaseURL(MpAdType.bannericon)}{curCountryBannerIconList[i]}";
                // Uses the folder name without its trailing '/' as a provisional name, for example
                // "AppA/" gives "AppA".
                newBannerIconModel.appName = curCountryBannerIconList[i].Split('/')[0];
                for (int j = 0; j < bannerIconRes.Length; j++)
                {
                    string downloadLink = curAppUrl + bannerIconRes[j];
                    Debug.Log("DOWN LINK : " + downloadLink);
                    string[] bannerIconSplit = bannerIconRes[j].Split('.');
                    if (bannerIconSplit.Length < 2)
                        throw new UnityException("Add '.' and png or txt...");

                    switch (bannerIconSplit[0])
                    {
                        case "app_icon":
                            yield return DownloadImage(downloadLink);
                            newBannerIconModel.appIcon = curDownloadSprite;
                            break;
                        case "app_name":
                            yield return DownloadString(downloadLink);
                            // Replaces the provisional name with the downloaded text, which is
                            // null when that download failed.
                            newBannerIconModel.appName = curDownloadString;
                            break;
                        case "app_link":
                            yield return DownloadString(downloadLink);
                            if (curDownloadString == null)
                                break;
                            string[] split = curDownloadString.Split('\n');
                            if (split.Length >= 2)
                            {
                                newBannerIconModel.andLink = split[0];
                                newBannerIconModel.iosLink = split[1];
                            }

                            break;
                    }
                }

                // Added even when some of its files failed to download.
                _bannerIconModelList.Add(newBannerIconModel);
            }
        }

        /// <summary>
        /// Fetches text into curDownloadString, or sets null when no bytes arrived; GetTimeStamp's
        /// query makes requests in different seconds use different URLs, so cached copies are
        /// bypassed.
        /// </summary>
        private IEnumerator DownloadString(string downloadLink)
        {
            using WWW www = new WWW(downloadLink + GetTimeStamp());
            yield return www;

            // set when this download ends, so the caller reads its own result, not another coroutine's
            curDownloadString = null;

            if (www.bytesDownloaded == 0)
            {
                Debug.Log("Download Failed...");
                yield break;
            }

            curDownloadString = www.text;
        }

        /// <summary>
        /// Fetches an image and wraps it as a Sprite in curDownloadSprite, or leaves it null when
        /// no bytes arrived.
        /// </summary>
        private IEnumerator DownloadImage(string downloadLink)
        {
            using WWW www = new WWW(downloadLink + GetTimeStamp());
            yield return www;

            curDownloadSprite = null;

            if (www.bytesDownloaded == 0)
            {
                Debug.Log("Download Failed..., link: " + downloadLink);
                yield break;
            }

            // Sized from the downloaded image, using ARGB32 with no mipmaps and linear color;
            // LoadImageIntoTexture then fills it with the decoded image.
            Texture2D createdTexture =
                new Texture2D(www.texture.width, www.texture.height, TextureFormat.ARGB32, false, true);
            createdTexture.anisoLevel = 0;
            createdTexture.filterMode = FilterMode.Bilinear;
            www.LoadImageIntoTexture(createdTexture);

            Rect spriteRect = new Rect(0, 0, createdTexture.width, createdTexture.height);
            // Pivot at the centre, 100 pixels per world unit.
            curDownloadSprite = Sprite.Create(createdTexture, spriteRect, new Vector2(0.5f, 0.5f), 100f);
            yield break;
        }


        /// <summary>
        /// Loads the close button sprite shared by downloaded and default interstitials.
        /// </summary>
        private Sprite GetBtnCloseSprite() => Resources.Load<Sprite>("GarmeRen/Modules/CrossPromotion/btn_close");

        /// <summary>
        /// Builds a banner from bundled Resources under the given language folder, which must end
        /// in '/'; Resources paths take no extension, so each name is cut at its first '.'.
        /// </summary>
        private BannerModel GetDefaultBanner(string country)
        {
            var bannerModel = new BannerModel();
            string basePath = $"GarmeRen/Modules/CrossPromotion/DefaultBanner/{country}";
            if (bannerResources.Length > 2)
            {
                bannerModel.appIcon = Resources.Load<Sprite>($"{basePath}{bannerResources[0].Split('.')[0]}");
                bannerModel.bannerBG = Resources.Load<Sprite>($"{basePath}{bannerResources[1].Split('.')[0]}");

                string[] splitStr = Resources.Load<TextAsset>($"{basePath}{bannerResources[2].Split('.')[0]}").text
                    .Split('\n');
                if (splitStr.Length >= 2)
                {
                    bannerModel.andLink = splitStr[0];
                    bannerModel.iosLink = splitStr[1];
                }
            }
            return bannerModel;
        }

        /// <summary>
        /// Builds the interstitial the same way; unlike a downloaded one, it is not checked for
        /// completeness.
        /// </summary>
        private IntersitialModel GetDefaultInter(string country)
        {
            var interModel = new IntersitialModel();
            string basePath = $"GarmeRen/Modules/CrossPromotion/DefaultInter/{country}";
            
            interModel.btn_close = GetBtnCloseSprite();
            interModel.btn_play = Resources.Load<Sprite>($"{basePath}{intersitialRes[1].Split('.')[0]}");
            interModel.content = Resources.Load<Sprite>($"{basePath}{intersitialRes[2].Split('.')[0]}");
            
            string[] splitStr = Resources.Load<TextAsset>($"{basePath}{intersitialRes[3].Split('.')[0]}").text
                .Split('\n');
            if (splitStr.Length >= 2)
            {
                interModel.andLink = splitStr[0];
                interModel.iosLink = splitStr[1];
            }
            return interModel;
        }

        /// <summary>
        /// Chooses the bundled default folder; Traditional Chinese and every other unlisted
        /// language use English.
        /// </summary>
        private string GetCountryByCurr()
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Korean:
                    return "Korean/";
                case SystemLanguage.Japanese:
                    return "Japanese/";
                case SystemLanguage.ChineseSimplified:
                    return "Chinese/";
                default:
                    return "English/";
            }
        }

        /// <summary>
        /// Android and every platform except iPhone read the Android list.
        /// </summary>
        private string GetAppNameTxtPath(MpAdType adType)
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    return GetCurRegionBaseURL(adType) + $"app_name_and.txt";
                case RuntimePlatform.IPhonePlayer:
                    return GetCurRegionBaseURL(adType) + $"app_name_ios.txt";
                default:
                    return GetCurRegionBaseURL(adType) + $"app_name_and.txt";
            }
        }

        /// <summary>
        /// Every platform reads the same count file.
        /// </summary>
        private string GetAppCountTxtPath(MpAdType adType)
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    return GetCurRegionBaseURL(adType) + $"app_count.txt";
                case RuntimePlatform.IPhonePlayer:
                    return GetCurRegionBaseURL(adType) + $"app_count.txt";
                default:
                    return GetCurRegionBaseURL(adType) + $"app_count.txt";
            }
        }

        /// <summary>
        /// Whole seconds since the Unix epoch in UTC, for example 90 seconds after it gives
        /// "?t=90".
        /// </summary>
        private string GetTimeStamp()
        {
            return "?t=" + (int) (System.DateTime.UtcNow.Subtract(new System.DateTime(1970, 1, 1))).TotalSeconds;
        }
    }
}
