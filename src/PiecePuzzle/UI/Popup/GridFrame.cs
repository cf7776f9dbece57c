using UnityEngine;
using UnityEngine.UI;

namespace PiecePuzzle.UI.Popup
{
    /// <summary>
    /// 액자 테두리 이미지들을 가진 프레임의 베이스
    /// </summary>
    public class GridFrame : CanvasRootObject
    {
        [SerializeField] protected Image[] frames = null;
    }
}
