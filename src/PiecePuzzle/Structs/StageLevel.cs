/*
 * Identifies a level by stage index and level index, with equality and an ordering that compares
 * the stage first and looks at the level only on a tie.
 */
using System;

namespace PiecePuzzle.Structs
{
    [Serializable]
    public struct StageLevel
    {
        public int stageIdx;
        public int levelIdx;

        public StageLevel(int stageIdx, int levelIdx)
        {
            this.stageIdx = stageIdx;
            this.levelIdx = levelIdx;
        }

        public static bool operator ==(StageLevel a, StageLevel b)
        {
            return a.stageIdx == b.stageIdx && a.levelIdx == b.levelIdx;
        }

        public static bool operator !=(StageLevel a, StageLevel b)
        {
            return !(a == b);
        }

        // 스테이지 먼저, 같으면 레벨 비교
        public static bool operator <=(StageLevel a, StageLevel b)
        {
            // Example: (1,9) <= (2,0) holds from the stage alone, and (2,3) <= (2,3) holds because
            // levels compare with <=.
            return a.stageIdx < b.stageIdx || (a.stageIdx == b.stageIdx && a.levelIdx <= b.levelIdx);
        }

        public static bool operator >=(StageLevel a, StageLevel b)
        {
            // Reuses <= with the operands swapped, so >= keeps the same stage-first order.
            return b <= a;
        }

        public override bool Equals(object obj)
        {
            return obj is StageLevel other && this == other;
        }

        public override int GetHashCode()
        {
            // Keys stay distinct while level indexes stay within 0 to 999, for example (2,5)
            // hashes to 2005, and equal values always hash equally.
            return stageIdx * 1000 + levelIdx;
        }
    }
}
