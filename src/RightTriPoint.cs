using System;
using PiecePuzzle.Logic;
using UnityEngine;

[Serializable]
public class RightTriPoint : ICloneable
{
    //삼각형간의 픽셀을 연결하기 위한 point(이걸 점메뉴에서 저장한다.)
    [SerializeField]
    public int idx = 0;   //현재 몇 번째 픽셀인지
    [SerializeField]
    public int group = 0;    //해당 그룹의 인덱스(-1은 csv에 들어갈 수 없으니 주의, group 0 = black)
    //csv를 수정하면 이 파일도 수정해줘야 함.

    [SerializeField]
    public int colorIdx;    //하늘, 분홍, 초록, 보라, 주황, and 노랑

    [SerializeField]
    public PiecePuzzle.Structs.GridColorType gridColorType;

    /// <summary>
    /// Copies all four serialized fields; a new field needs adding here too, or clones will keep
    /// its default.
    /// </summary>
    public object Clone()
    {
        return new RightTriPoint
        {
            idx = this.idx,
            group = this.group,
            colorIdx = this.colorIdx,
            gridColorType = this.gridColorType
        };
    }
}
