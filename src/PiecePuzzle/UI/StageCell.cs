using PiecePuzzle.Sound;
using PiecePuzzle.Structs;
using PiecePuzzle.UI.Popup;
using PiecePuzzle.Util;
using UnityEngine;
using UnityEngine.UI;
using RenneVio.Extensions.Unity;
using RenneVio.Patterns;

namespace PiecePuzzle.UI
{
    /// <summary>
    /// 실제 만들어진 Cell의 프리팹에 들어갈 데이터 
    /// </summary>
    public class StageCell : CanvasRootObject
    {
        [SerializeField] private Image _bubbleOutline;
        [SerializeField] private Image _cellImage;
        [SerializeField]
        private ParticleSystem[] _pss;
        [SerializeField]
        private UiParticles.UiParticles _mainParticle;
        [SerializeField] private CanvasGroup _lockImageGroup;
        [SerializeField] private Sprite _lockSprite;
        [SerializeField] private Sprite _comingSoonSprite;
        
        private RectTransform _rectTrs;
        private StageScrollView _stageScrollView;

        public void PreInit(StageScrollView scrollView)
        {
            base.PreInit();
            // A null scroll view keeps the one set before.
            if (scrollView != null)
            {
                _stageScrollView = scrollView;
            }
            _rectTrs = GetComponent<RectTransform>();
            SetActiveCanvasGroup(false, 0);
        }

        public void InitStageCell(StageCellModel stageCellModel, Vector2 spawnLocalPos)
        {
            if (stageCellModel.portraitSprite != null)
            {
                _cellImage.enabled = true;
                _cellImage.transform.localPosition = stageCellModel.imageOffset;
                _cellImage.transform.SetScaleXYZ(stageCellModel.imageScale);
                _cellImage.sprite = stageCellModel.portraitSprite;
                _cellImage.SetNativeSize();
            }
            else _cellImage.enabled = false;
            
            // Locked and coming-soon cells clear and hide their particles. Clear drops particles
            // already alive, which Stop alone would let fade out.
            if (stageCellModel.isLocked || stageCellModel.isComingSoon)
            {
                foreach (var ps in _pss)
                {
                    ps.Clear();
                    ps.Stop();
                    ps.gameObject.SetActive(false);
                }
            }
            else
            {
                // The material is set only for playable cells; the coming-soon model carries none.
                _mainParticle.material = stageCellModel.mainMaterial;
                foreach (var ps in _pss)
                {
                    ps.gameObject.SetActive(true);
                    ps.Play();   
                }
            }

            // The lock overlay is optional on the prefab.
            if (_lockImageGroup != null)
            {
                var lockImage = _lockImageGroup.GetComponent<Image>();
                lockImage.sprite = stageCellModel.isComingSoon ? _comingSoonSprite :_lockSprite;
                lockImage.SetNativeSize();
            }

            _bubbleOutline.fillAmount = stageCellModel.bubbleFillAmount;
            _bubbleOutline.color = stageCellModel.themeColor;
            if (_lockImageGroup != null)
            {
                // Coming-soon models are also locked, so they show this overlay too.
                _lockImageGroup.alpha = stageCellModel.isLocked ? 0.6f : 0;
            }

            // Locked cells are dimmed and not interactable, yet they still block raycasts.
            canvasGroup.alpha = (stageCellModel.isLocked || stageCellModel.isComingSoon) ? 0.5f : 1;
            canvasGroup.interactable = !(stageCellModel.isLocked || stageCellModel.isComingSoon);
            canvasGroup.blocksRaycasts = true;

            // Test mode lets locked cells be pressed, but never coming-soon ones.
            if (GlobalValue.isTestMode)
            {
                canvasGroup.interactable = !stageCellModel.isComingSoon;
            }

            _rectTrs.localPosition = spawnLocalPos;
        }

        /// <summary>
        /// Only hides the cell; the scroll view pools it for reuse.
        /// </summary>
        public void Release()
        {
            SetActiveCanvasGroup(false, 0);
        }

       
        public void OnPressedStageCell()
        {
            Singleton<SoundManager>.Instance.PlayEffect(EffectSound.ButtonClick);
            // Opens the scroll view's CurrStageIdx; the cell itself keeps no stage index.
            GlobalValue.selectSL.stageIdx = _stageScrollView.CurrStageIdx;
            Singleton<GameScreenManager>.Instance.ChangeScreen(ScreenType.SelectLevel, 0.1f);
        }
    }

    /// <summary>
    /// Display data for one page, built by StageScrollView.RefreshData.
    /// </summary>
    public class StageCellModel
    {
        public Sprite portraitSprite;
        public bool isLocked;
        public int stageCount;
        public Color themeColor;
        public float bubbleFillAmount;
        public float imageScale;
        public Vector2 imageOffset;
        public Material mainMaterial;
        public bool isComingSoon;
    }

    /// <summary>
    /// Pairs a pooled cell with the page index it currently shows.
    /// </summary>
    public class StageCellInfo
    {
        public StageCell stageCell;
        public int cellIdx;
    }
}
