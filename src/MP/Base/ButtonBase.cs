/*
 * Gives an object that carries a Button a write-only switch for its interactable flag.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MP.Base
{
    [RequireComponent(typeof(Button))]
    public class ButtonBase : MonoBehaviour
    {
        private Button _button;

        public bool IsButtonInteractable
        {
            set
            {
                // The Button is found on first set and cached for later sets.
                if (_button == null)
                {
                    _button = GetComponent<Button>();
                }
                _button.interactable = value;
            }
        }
    }
}
