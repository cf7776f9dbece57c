/*
 * Runs a two-step placement tutorial as a coroutine. First only shape 0 is unlocked while hint 1
 * and a finger drag are shown. After one shape has landed, only shape 1 is unlocked, with hint 2
 * and a second drag. The finger stops once two shapes have landed. PreInit must run first to hide
 * the finger, and StopTutorial ends the routine early.
 */
using PiecePuzzle.Base;
using System.Collections;

using UnityEngine;
namespace PiecePuzzle.Logic
{
    public class TutorialController : MonoBehaviour, IPreInit
    {
        [SerializeField] TutorialFinger _finger = default;

        Coroutine _tutoRoutine;

        public void PreInit()
        {
            _finger.PreInit();
            _finger.SetActiveCanvasGroup(false, 0f);
        }

        public void StartTutorial(GameBoard gameBoard, SolvingArea solvingArea)
        {
            _tutoRoutine = StartCoroutine(TutorialRoutine(gameBoard, solvingArea));
        }

        public void StopTutorial()
        {
            StopAllCoroutines();
            _finger.StopTutoFinger();
        }

        IEnumerator TutorialRoutine(GameBoard gameBoard, SolvingArea solvingArea)
        {
            // Unlocking shape 0 and locking shape 1 makes shape 0 the only one the player can
            // move. Each wait loop below polls LandedShapeCount once per frame.
            solvingArea.LockShapeById(false, 0);
            solvingArea.LockShapeById(true, 1);

            gameBoard.ShowHint(1);
            gameBoard.SetLandedFirstCellForTutorial(true);
            _finger.StartFingerDrag(new Vector2(-270f, -650f), new Vector2(-75f, 150f), 1.2f);
            
            while (gameBoard.LandedShapeCount < 1) yield return null;

            gameBoard.SetLandedFirstCellForTutorial(false);
            solvingArea.LockShapeById(true, 0);
            solvingArea.LockShapeById(false, 1);
            gameBoard.ShowHint(2);
            _finger.StartFingerDrag(new Vector2(260f, -650f), new Vector2(150f, 190f), 1.4f);

            while (gameBoard.LandedShapeCount < 2) yield return null;
            _finger.StopTutoFinger();
        }
    }
}
