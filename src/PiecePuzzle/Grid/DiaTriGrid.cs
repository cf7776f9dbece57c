using PiecePuzzle.GSFU;
using PiecePuzzle.Structs;
using UnityEngine;

namespace PiecePuzzle.Grid
{
    /// <summary>
    /// 마름모 한 칸(대각선 길이 2)을 두 대각선과 변의 중점으로 자른 직각삼각형 8개의 그리드.
    /// 빗변이 놓인 반대각선 순서: 위(z 0 오른쪽, 1 왼쪽), 왼쪽(2 위, 3 아래), 오른쪽(4 위, 5 아래), 아래(6 오른쪽, 7 왼쪽).
    /// (0,6) (1,7) (2,4) (3,5)는 같은 회전. 칸 중심은 x가 오른쪽 위, y가 오른쪽 아래로 증가.
    /// </summary>
    public class DiaTriGrid : RightTriGrid
    {
        static readonly Vector2[] DiaOffsets =
        {
            new Vector2(0.25f, 0.5f), new Vector2(-0.25f, 0.5f),
            new Vector2(-0.5f, 0.25f), new Vector2(-0.5f, -0.25f),
            new Vector2(0.5f, 0.25f), new Vector2(0.5f, -0.25f),
            new Vector2(0.25f, -0.5f), new Vector2(-0.25f, -0.5f)
        };
        static readonly float[] DiaRotations = { 270f, 90f, 0f, 180f, 0f, 180f, 270f, 90f };
        // 면별 명암: 왼쪽 위 0, 오른쪽 위 1, 왼쪽 아래 2, 오른쪽 아래 3
        static readonly int[] DiaColorIndexs = { 1, 0, 0, 2, 1, 3, 3, 2 };

        public DiaTriGrid(StageGridData data) : base(data, GridType.Diamond)
        {
        }

        protected override int CellCount => 8;
        protected override Vector2[] Offsets => DiaOffsets;
        protected override float[] Rotations => DiaRotations;
        protected override int[] DefaultColorIndexs => DiaColorIndexs;

        protected override Vector2 CellCenter(int x, int y) => new Vector2(x + y, x - y);
    }
}
