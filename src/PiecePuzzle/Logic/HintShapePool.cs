/*
 * Keeps a pool of hint grid cells built from the given prefab under the given root; PreInit must
 * run before the pool is used.
 */
using PiecePuzzle.Grid;
using PiecePuzzle.Structs;
using UnityEngine;
using RenneVio.Extensions.Unity;
using RenneVio.Patterns;

namespace PiecePuzzle.Logic
{
    public class HintShapePool : MonoBehaviour
    {
        ObjectPool<RightTriGridCell> _hintCellObjectPool;
        
        public void PreInit(RightTriGridCell cellPrefab, Transform poolRoot)
        {
            _hintCellObjectPool = new ObjectPool<RightTriGridCell>(cellPrefab, "hintCell", poolRoot, 400, 40, false, false);
        }
        
        public void InitHintShapes(ITriGrid triGrid)
        {
            
        }
    }
}
