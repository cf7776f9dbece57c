/*
 * Shows one level in the level-select list. It is labelled with the one-based level number, shows
 * the clear or lock icon from its state, and can be clicked only when open. A press on an open
 * button plays a click and passes the zero-based index to the SelectLevelScreen given in PreInit,
 * so PreInit must run before any press.
 */
using PiecePuzzle.Sound;
using PiecePuzzle.Structs;
using UnityEngine;
using UnityEngine.UI;
using RenneVio.Patterns;

namespace PiecePuzzle.UI
{
    /// <summary>
    /// 레벨 선택 화면의 레벨 하나
    /// </summary>
    public class LevelButton : MonoBehaviour
    {
        [SerializeField] private Text _levelText = null;
        [SerializeField] private Button _button = null;
        [SerializeField] private GameObject _clearIcon = null;
        [SerializeField] private GameObject _lockIcon = null;

        private SelectLevelScreen _selectLevelScreen;
        private int _levelIdx;
        private LevelButtonState _state;

        public void PreInit(SelectLevelScreen selectLevelScreen)
        {
            _selectLevelScreen = selectLevelScreen;
        }

        public void InitLevelButton(int levelIdx, LevelButtonState state)
        {
            _levelIdx = levelIdx;
            _state = state;
            // Example: level index 0 gets the object name Level1 and the label 1.
            gameObject.name = "Level" + (levelIdx + 1);

            _levelText.text = (levelIdx + 1).ToString();
            _clearIcon.SetActive(state == LevelButtonState.Cleared);
            _lockIcon.SetActive(state == LevelButtonState.Locked);
            _button.interactable = IsOpen;
        }

        // 테스트 모드에서는 모두 열림
        private bool IsOpen => _state != LevelButtonState.Locked || GlobalValue.isTestMode;

        public void OnPressedLevelButton()
        {
            // Checked again here, so a locked level cannot be selected even if this method is
            // called directly.
            if (!IsOpen)
            {
                return;
            }

            Singleton<SoundManager>.Instance.PlayEffect(EffectSound.ButtonClick);
            _selectLevelScreen.SelectLevel(_levelIdx);
        }
    }
}
