/*
 * Draws a pooled triangle cell with a CanvasMesh, whose enabled flag serves as the cell's
 * visibility. The cell keeps a grid position whose z holds its index, a landed flag, a shape id
 * and a remembered default color. A coroutine can make the cell blink by driving its alpha from
 * that default. StartRepeatingFade, Release, OnDisable and a SetCellColor call with isStopFade all
 * end the blink, and the handle is cleared, so stopping twice does nothing.
 */
using System.Collections;
using RenneVio.Patterns;
using UnityEngine;

namespace PiecePuzzle.Grid
{
    /// <summary>
    /// 보드, 테두리, 힌트에 쓰이는 삼각형 셀 (CanvasMesh: 빗변 100, 높이 50)
    /// </summary>
    public class RightTriGridCellBase : MonoBehaviour, IManagedObject
    {
        [SerializeField] protected CanvasMesh _canvasMesh;

        // 힌트 깜빡임 반주기
        const float FadeDuration = 0.6f;

        Color _defaultColor = Color.white;
        Coroutine _fadeRoutine;

        public Vector3Int CellPos { get; set; }

        /// <summary>
        /// CellPos.z doubles as the cell index.
        /// </summary>
        public int CellIdx => CellPos.z;

        public bool IsLanded { get; set; }

        public int ShapeId { get; set; }

        public bool CellEnabled
        {
            get => _canvasMesh.enabled;
            set => _canvasMesh.enabled = value;
        }

        // 풀에서 만들어지거나 돌아올 때는 숨긴다
        public virtual void PreInit()
        {
            CellEnabled = false;
        }

        public void Release()
        {
            StopRepeatingFade();
            CellEnabled = false;
        }

        /// <summary>
        /// Without isSetToDefaultColor the color is temporary and SetDefaultColor undoes it;
        /// without isStopFade a running blink overwrites it on the next frame.
        /// </summary>
        public void SetCellColor(Color newColor, bool isSetToDefaultColor = false, bool isStopFade = false)
        {
            if (isStopFade)
                StopRepeatingFade();

            _canvasMesh.color = newColor;
            if (isSetToDefaultColor)
            {
                _defaultColor = newColor;
            }
        }

        public void SetDefaultColor()
        {
            _canvasMesh.color = _defaultColor;
        }

        public Color GetDefaultColor()
        {
            return _defaultColor;
        }

        // 기본색의 알파와 0 사이를 반복
        public void StartRepeatingFade()
        {
            // Stopping first keeps only one blink coroutine alive.
            StopRepeatingFade();
            _fadeRoutine = StartCoroutine(RepeatingFadeRoutine());
        }

        void StopRepeatingFade()
        {
            if (_fadeRoutine == null)
                return;

            StopCoroutine(_fadeRoutine);
            _fadeRoutine = null;
        }

        IEnumerator RepeatingFadeRoutine()
        {
            // The rgb is copied once at start, while the alpha reads the live default each frame,
            // so a later default color only changes the blink's peak alpha.
            var color = _defaultColor;
            var time = 0f;
            while (true)
            {
                time += Time.deltaTime;
                // The cosine term goes from 1 at 0 s to 0 at 0.6 s and back to 1 at 1.2 s, so a
                // default alpha of 0.8 runs 0.8, 0, 0.8 every 1.2 seconds.
                color.a = _defaultColor.a * (0.5f + 0.5f * Mathf.Cos(time * Mathf.PI / FadeDuration));
                _canvasMesh.color = color;
                yield return null;
            }
        }

        void OnDisable()
        {
            // Ends the blink and drops its handle whenever the component is disabled.
            StopRepeatingFade();
        }
    }
}
