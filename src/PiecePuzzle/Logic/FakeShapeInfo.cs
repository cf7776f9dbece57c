using System;

namespace PiecePuzzle.Logic
{
    /// <summary>
    /// 정답에 쓰이지 않는 가짜 쉐입 (자기만의 그리드로 저장)
    /// </summary>
    [Serializable]
    public class FakeShapeInfo
    {
        public string points;   // GridPointWrapper Json
        public string gridType; // GridType 이름
        public int width;
        public int height;
    }
}
