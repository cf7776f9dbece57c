/*
 * Editor cell for one grid triangle. It draws a triangle mesh, tints it through a
 * MaterialPropertyBlock, shows a debug label and switches between a polygon and a circle collider
 * for picking. InitforSpawn must run before any color call, because it creates the property block
 * and the mesh. The mesh and the original collider points are set up only the first time, so later
 * InitforSpawn calls leave them as they are.
 */
using TMPro;
using UnityEngine;

namespace PiecePuzzle.Grid
{
    public class RightTriGridCellForEditor : MonoBehaviour
    {
        public MeshRenderer MeshRenderer => _meshRenderer;

        public PolygonCollider2D PolygonCollider2D => _polygonCollider2D;

        public TextMeshPro Text => _groupDebugText;

        public Vector3Int CellPos { get; set; }

        /// <summary>
        /// The z component of CellPos carries the cell's index rather than a depth.
        /// </summary>
        public int CellIdx => CellPos.z;

        public void InitforSpawn()
        {
            if (_propBlock == null)
            {
                _propBlock = new MaterialPropertyBlock();
            }

            // 1. Mesh가 없으면 오직 최초 1번만 mesh를 생성해준다.
            if (_meshFilter.sharedMesh == null)
            {
                // The mesh is built once per MeshFilter, and later calls reuse it.
                _meshFilter.sharedMesh = CreateTriangleMesh();
            }

            // 2. PolygonCollider2D의 원본 값을 최초 1번만 초기화해준다.
            if (_oriCellScalePoits == null)
            {
                _oriCellScalePoits = _polygonCollider2D.points;
            }

            _meshFilter.mesh = _meshFilter.sharedMesh;
        }

        Mesh CreateTriangleMesh()
        {
            Mesh newMesh = new Mesh();

            // 정점 정의 (삼각형을 위한 3개의 꼭짓점)
            Vector3[] vertices = new Vector3[3]
            {
                new Vector3(-0.5f, -0.25f, 0f) * 0.95f,  // 왼쪽 아래
                new Vector3( 0f,  0.25f, 0f) * 0.95f,    // 위쪽 중앙
                new Vector3( 0.5f, -0.25f, 0f) * 0.95f    // 오른쪽 아래
            };

            // UV 좌표 정의
            Vector2[] uv = new Vector2[3]
            {
                new Vector2(0f, 0f), // 왼쪽 아래
                new Vector2(0.5f, 1f), // 위쪽 중앙
                new Vector2(1f, 0f)  // 오른쪽 아래
            };

            // 메시의 삼각형 인덱스 정의 (3개의 정점으로 삼각형을 구성)
            int[] triangles = new int[3]
            {
                0, 1, 2
            };

            // Index order 0, 1, 2 runs left, top, right. Seen looking along +z this is clockwise,
            // which is the winding Unity renders as the front face.
            newMesh.vertices = vertices;
            newMesh.uv = uv;
            newMesh.triangles = triangles;

            return newMesh;
        }


        //셀의 색을 바꾼다.
        public void ChangeColorForEditor(Color newColor)
        {

            //GetMaterial을 하면 leak이 발생하니, 'MaterialPropertyBlock'으로 대체한다
            _meshRenderer.enabled = false;
            // Reading the block first keeps any other properties already on the renderer, so only
            // _Color is replaced. _propBlock must already exist, so InitforSpawn has to have run.
            _meshRenderer.GetPropertyBlock(_propBlock);
            _propBlock.SetColor("_Color", newColor);
            _meshRenderer.SetPropertyBlock(_propBlock);
            _meshRenderer.enabled = true;
        }

        public void SetAlphaForEditor(float alpha)
        {
            _meshRenderer.GetPropertyBlock(_propBlock);
            // This keeps the RGB from the last ChangeColorForEditor and replaces only alpha.
            var color = _propBlock.GetColor("_Color");
            color.a = alpha;
            _propBlock.SetColor("_Color", color);
            _meshRenderer.SetPropertyBlock(_propBlock);
        }
        public void SetTextForEditor(string newText, bool isEnable = true)
        {
            _groupDebugText.enabled = false;
            _groupDebugText.text = newText;
            // The text is replaced while the label is disabled; isEnable then decides whether it
            // shows.
            _groupDebugText.enabled = isEnable;
        }

        //셀의 콜라이더 크기를 조절한다.
        public void SetPolygonScale(float scale)
        {
            // 플레이하지 않을 때(에디터모드)는 원으로 키워서 보여주고
            // 플레이할 때는 원본 폴리곤으로 보이게 한다.
            if (scale < 1.1f)
            {
                // Below 1.1 the polygon collider is used unchanged, whatever the scale. From 1.1
                // up, a circle of radius 0.3 × scale replaces it; for example, scale 2 gives
                // radius 0.6.
                _polygonCollider2D.enabled = true;
                _circleCollider2D.enabled = false;
            }
            else
            {
                _polygonCollider2D.enabled = false;
                _circleCollider2D.enabled = true;
                _circleCollider2D.radius = 0.3f * scale;
            }
        }

        [SerializeField] TextMeshPro _groupDebugText;

        //그리드 에디터
        [SerializeField] MeshRenderer _meshRenderer;
        [SerializeField] MeshFilter _meshFilter;
        [SerializeField] PolygonCollider2D _polygonCollider2D;
        [SerializeField] CircleCollider2D _circleCollider2D;

        MaterialPropertyBlock _propBlock;
        Vector2[] _oriCellScalePoits;
    }
}
