/*
 * Builds one page of the collection scroll, holding a fixed array of frames. PreInitCell sets the
 * page width and prepares every frame. InitCell places the page and fills frames in order from the
 * model's collections. It releases frames past the end and locks each filled frame whose name is
 * not among the user's collections.
 */
using System.Collections.Generic;
using PiecePuzzle.Sdb;
using UnityEngine;

namespace PiecePuzzle.UI.Popup
{
    /// <summary>
    /// 컬렉션 스크롤의 한 페이지(카테고리): 카테고리의 컬렉션을 액자마다 하나씩 보여줌
    /// </summary>
    public class CollectionCell : MonoBehaviour
    {
        [SerializeField] private CollectionFrame[] _collectionFrames = null;

        private RectTransform _rectTrs;

        public void PreInitCell(float width)
        {
            _rectTrs = GetComponent<RectTransform>();
            // Only the width changes; the height stays as authored.
            _rectTrs.sizeDelta = new Vector2(width, _rectTrs.sizeDelta.y);

            foreach (var frame in _collectionFrames)
            {
                frame.PreInit();
            }
        }

        public void InitCell(CollectionCellModel cellModel, List<CollectionStageData> haveCollections, Vector2 localPos)
        {
            _rectTrs.localPosition = localPos;

            for (int i = 0; i < _collectionFrames.Length; ++i)
            {
                var frame = _collectionFrames[i];
                // Example: with five frames and three collections, frames 0 to 2 are filled and
                // frames 3 and 4 are released; collections beyond the frame count are not shown.
                if (i >= cellModel.collections.Length)
                {
                    frame.Release();
                    continue;
                }

                var info = cellModel.collections[i];
                frame.Init(info);

                // 유저가 가지지 않은 컬렉션은 잠금
                var isHave = haveCollections != null && haveCollections.Exists(data => data.name == info.nameString);
                frame.SetLockFrame(!isHave);
            }
        }

        public void Release()
        {
            foreach (var frame in _collectionFrames)
            {
                frame.Release();
            }
        }
    }
}
