/*
 * Routes one pointer per frame to puzzle shapes. A press raycasts the world point under the
 * pointer and calls OnPointerDown on any IPointerDownShape it hits. While the pointer is held,
 * input goes to the shape the solving area records as dragged, or else to an IDraggingShape under
 * the pointer. A release ends that drag. Device builds read the first touch by phase, while the
 * editor reads mouse button 0 through down, held and up checks. PreInit must run before Update,
 * because it caches the camera and picks the path.
 */
using PiecePuzzle.Base;

using UnityEngine;

namespace PiecePuzzle.Logic
{
    /// <summary>
    /// 터치를 관리하는 Input 컨트롤러 
    /// </summary>
    public class ShapeInputController : MonoBehaviour, IPreInit
    {
        //---------------------------------
        // 변수 
        //---------------------------------
        [SerializeField] private SolvingArea _solvingArea = null;

        /// <summary>
        /// Cached in PreInit; the editor path does nothing while this is still null.
        /// </summary>
        private Camera _cam = null;
        /// <summary>
        /// True on every platform except the macOS and Windows editors, so desktop players also
        /// take the touch path.
        /// </summary>
        private bool isMobile;

        //--------------------------------
        // 함수 
        //--------------------------------
        public void PreInit()
        {
            _cam = Camera.main;

            // 플랫폼 체크 
            isMobile = Application.platform != RuntimePlatform.OSXEditor &&
                       Application.platform != RuntimePlatform.WindowsEditor;
        }

        public void Update()
        {
            if (isMobile) TouchProcss_Mobile();
            else TouchProcess_Editor();
        }

        /// <summary>
        /// 모바일 인풋 프로세서 
        /// </summary>
        private void TouchProcss_Mobile()
        {
            if (Input.touchCount == 0)
                return;

            // Only the first touch is read; extra fingers are ignored.
            var t = Input.GetTouch(0);
            var p = _cam.ScreenToWorldPoint(t.position);
            // A zero direction turns the raycast into a point query: it returns the collider under
            // p, or a hit whose transform is null when there is none.
            var shapeHit = Physics2D.Raycast(p, Vector2.zero);

            switch (t.phase)
            {
                case TouchPhase.Began:
                {
                    if (shapeHit.transform == null)
                    {
                        return;
                    }

                    // The property pattern binds pShape only when the component lookup is
                    // non-null.
                    if (shapeHit.transform.GetComponent<IPointerDownShape>() is { } pShape)
                    {
                        pShape.OnPointerDown(shapeHit.point);
                    }
                }
                    break;
                case TouchPhase.Moved:
                case TouchPhase.Stationary:
                    {
                        // Once a shape is dragging, movement is forwarded to it even after the
                        // finger leaves its collider.
                        if (_solvingArea.DragingShape != null)
                        {
                            _solvingArea.DragingShape.OnDraggingShape();
                        }
                        else
                        {
                            if (shapeHit.transform == null)
                            {
                                return;
                            }

                            if (shapeHit.transform.GetComponent<IDraggingShape>() is { } dShape)
                            {
                                dShape.OnDragging(shapeHit.point);
                            }
                        }
                    }
                    break;

                case TouchPhase.Ended:
                case TouchPhase.Canceled:
                {
                    if (_solvingArea.DragingShape == null)
                    {
                        return;
                    }

                    _solvingArea.DragingShape.OnPointerUpShape();
                }
                    break;

                default:
                    // Only the five listed phases are handled; any other value throws.
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// 에디터 인풋 프로세서 
        /// </summary>
        private void TouchProcess_Editor()
        {
            if (_cam == null)
            {
                return;
            }
            
            var mousePos = _cam.ScreenToWorldPoint(Input.mousePosition);
            var shapeHit = Physics2D.Raycast(mousePos, Vector2.zero);
            // Down, held and up can all be true in one frame and run in that order. An empty hit
            // returns early and skips the later checks for that frame.
            if (Input.GetMouseButtonDown(0))
            {
                if (shapeHit.transform == null)
                {
                    return;
                }

                if (shapeHit.transform.GetComponent<IPointerDownShape>() is { } pShape)
                {
                    pShape.OnPointerDown(shapeHit.point);
                }
            }

            if (Input.GetMouseButton(0))
            {
                if (_solvingArea.DragingShape != null)
                {
                    _solvingArea.DragingShape.OnDraggingShape();
                }
                else
                {
                    if (shapeHit.transform == null)
                    {
                        return;
                    }

                    if (shapeHit.transform.GetComponent<IDraggingShape>() is { } dShape)
                    {
                        dShape.OnDragging(shapeHit.point);
                    }
                }
            }

            if (Input.GetMouseButtonUp(0))
            {
                // OnPointerUpShape clears the dragging record, so a later release with no drag
                // does nothing.
                if (_solvingArea.DragingShape == null)
                {
                    return;
                }

                _solvingArea.DragingShape.OnPointerUpShape();
            }
        }
    }
}
