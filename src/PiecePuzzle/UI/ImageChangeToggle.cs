/*
 * Mirrors the sibling Toggle's state with two images: the on image is shown only while the toggle
 * is on, and the off image only while it is off.
 */
using PiecePuzzle.Util;
using UnityEngine;
using UnityEngine.UI;

namespace PiecePuzzle.UI
{
    [RequireComponent(typeof(Toggle))]
    public class ImageChangeToggle : MonoBehaviour
    {
        [SerializeField] private Image _onImage;
        [SerializeField] private Image _offImage;
        private Toggle _toggle;

        private void Awake()
        {
            _toggle = GetComponent<Toggle>();
            // The images update only when the value changes, so their state before the first
            // change comes from the scene.
            _toggle.onValueChanged.AddListener(OnPressedToggle);
        }

        public void OnPressedToggle(bool isOn)
        {
            _onImage.enabled = isOn;
            _offImage.enabled = !isOn;
        }
    }
}
