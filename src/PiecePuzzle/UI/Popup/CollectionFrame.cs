/*
 * Shows one collection tile, made of frame images, the portrait, an optional lock overlay and an
 * optional stage-colored particle. PreInit scales the frame parent when present, caches the
 * default canvas material and starts hidden through Release. Init shows the tile and fills it from
 * a CollectionInfo, and SetLockFrame swaps between lock and normal sprites. Pressing the tile
 * packs a CollectionDetailFrameInfo into GlobalValue and opens the detail popup. Init must run
 * before SetLockFrame or the press handler, since both read the stored info.
 */
using PiecePuzzle.Data;
using PiecePuzzle.GSFU;
using PiecePuzzle.Native;
using PiecePuzzle.Sdb;
using PiecePuzzle.Sound;
using PiecePuzzle.Structs;
using PiecePuzzle.Util;

using UnityEngine;
using UnityEngine.UI;

using RenneVio.Extensions.Unity;
using RenneVio.Patterns;
using RenneVio.Sdb;

using Object = UnityEngine.Object;

namespace PiecePuzzle.UI.Popup
{
    public class CollectionFrame : CanvasRootObject
    {
        [SerializeField]
        private Image[] _frames = null;
        [SerializeField]
        private Image _mainImage = null;
        [SerializeField]
        private Transform _framesParent = null;
        [SerializeField]
        private float _frameScale = 0f;
        [SerializeField]
        private Button _button = null;
        [SerializeField]
        private Image _lockImage = null;
        [SerializeField]
        private UiParticles.UiParticles _mainParticle = null;

        private Material _defaultUiMat = null;

        /// <summary>
        /// Set by Init, then read by SetLockFrame and OnPressedCollectionFrame.
        /// </summary>
        private CollectionInfo _frameInfo = null;

        public override void PreInit()
        {
            base.PreInit();
            if (_framesParent != null) _framesParent.SetScaleXYZ(_frameScale);

            _defaultUiMat = Canvas.GetDefaultCanvasMaterial();
            Release();
        }

        public void Init(CollectionInfo info)
        {
            SetActiveCanvasGroup(true, 0f);
            _frameInfo = info;

            var sprites = info.frameSprites;
            for(int i = 0; i < _frames.Length; ++i)
            {
                var frame = _frames[i];
                var size = sprites[i].rect.size;
                var pivot = sprites[i].pivot;
                // Converts the pixel pivot to the normalized pivot the RectTransform expects. For
                // example, (60, 30) on a 120x60 sprite gives (0.5, 0.5). sprites needs at least
                // _frames.Length entries.
                var newPivot = new Vector2(pivot.x / size.x, pivot.y / size.y);
                frame.rectTransform.pivot = newPivot;
                frame.sprite = sprites[i];
                frame.SetNativeSize();
            }

            _mainImage.enabled = true;
            _mainImage.sprite = info.mainSprite;
            // info.scale is applied uniformly. The press handler later reads this x scale back as
            // the detail scale.
            _mainImage.transform.SetScaleXYZ(info.scale);
            _mainImage.transform.localPosition = info.offset;
            _mainImage.SetNativeSize();

            if(_mainParticle != null)
            {
                var stageColorDic = SdbManager.GetSdbOrNull<ColorSetting>().stageColorDic;
                // The particle material follows the stage color derived from the collection's
                // stageIdx.
                var particleMat = stageColorDic[GameUtil.GetStageColor(_frameInfo.stageIdx)]._particleMaterial;
                _mainParticle.material = particleMat;
            }
        }

        public void Release()
        {
            SetActiveCanvasGroup(false, 0f);

            // The lock image is optional here, so it is hidden only when assigned.
            if (_lockImage != null) _lockImage.enabled = false;
        }

        public void SetLockFrame(bool isLock)
        {
            // Locking a tile that has no lock sprites leaves it unchanged, while unlocking always
            // restores the normal frame sprites.
            if (isLock && _frameInfo.lockSprites == null) return;

            for(int i = 0; i < _frames.Length; ++i)
            {
                _frames[i].sprite = isLock ? _frameInfo.lockSprites[i] : _frameInfo.frameSprites[i];
            }

            _mainImage.enabled = !isLock;
            _lockImage.enabled = isLock;

            if(_button != null) _button.interactable = !isLock;

            // Locked tiles are dimmed to 80% alpha, and unlocked tiles are fully opaque.
            canvasGroup.alpha = isLock ? 0.8f : 1f;
        }

        public void OnPressedCollectionFrame()
        {
            var stageColorType = GameUtil.GetStageColor(_frameInfo.stageIdx);
            Singleton<SoundManager>.Instance.PlayEffect(EffectSound.ButtonClick);

            StageGridData stageGridData = SdbManager.GetSdbOrNull<StageSetting>().GetStageGridDataByCollectionName(_frameInfo.nameString);

            var frameDic = SdbManager.GetSdbOrNull<FrameSetting>().frameDictionary;
            var stageColorDic = SdbManager.GetSdbOrNull<ColorSetting>().stageColorDic;

            var particleMat = stageColorDic[stageColorType]._particleMaterial;

            // The detail popup reads this from GlobalValue, so it is assigned before ShowPopup is
            // requested. The scale is taken from the portrait's current x scale, which Init set to
            // info.scale.
            GlobalValue.collectionDetailFrameInfo = new CollectionDetailFrameInfo
            {
                collectionName = _frameInfo.nameString,
                frameSprites = _frameInfo.frameSprites,
                gridData = stageGridData,
                hanger = frameDic[stageColorType].hanger,
                scale = _mainImage.transform.localScale.x,
                offset = _frameInfo.detailOffset,
                mainParticleMat = particleMat
            };

            Singleton<PopupManager>.Instance.ShowPopup(PopupType.CollectionDetailPopup);
        }
    }
}
