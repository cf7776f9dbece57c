/*
 * Shows or hides the play button's lock icon.
 */
using UnityEngine;

namespace PiecePuzzle.UI
{
    public class PlayButton : MonoBehaviour
    {
        [SerializeField] private GameObject _lockIcon = null;

        public void SetLock(bool isLock)
        {
            _lockIcon.SetActive(isLock);
        }
    }
}
