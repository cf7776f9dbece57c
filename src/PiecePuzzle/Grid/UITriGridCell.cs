/*
 * Canvas cell that shows the shared triangle mesh in a single color. Its visibility is just the
 * CanvasMesh's enabled flag, so both PreInit and Release leave the cell hidden until a caller sets
 * CellEnabled.
 */
using UnityEngine;
using RenneVio.Patterns;

namespace PiecePuzzle.Grid
{
    public class UITriGridCell : MonoBehaviour, IManagedObject
    {
        public bool CellEnabled
        {
            get => _canvasMesh.enabled;
            set => _canvasMesh.enabled = value;
        }

        Color _defaultColor = Color.white;

        [SerializeField] CanvasMesh _canvasMesh;

        public void SetCellColor(Color newColor, bool isSetToDefaultColor = false)
        {
            _canvasMesh.color = newColor;
            if (isSetToDefaultColor)
            {
                _defaultColor = newColor;
            }
        }
        
        public void PreInit()
        {
            // Every cell is assigned the same mesh from GlobalValue rather than building its own.
            _canvasMesh.Mesh = Structs.GlobalValue.sharedTriangleMesh;
            CellEnabled = false;
        }

        public void Release()
        {
            // Only visibility is reset; the color and mesh stay as they were.
            CellEnabled = false; 
        }
    }
}
