/*
 * Settings popup that copies SoundManager's music and effect flags into two toggles at PreInit and
 * writes toggle changes back through SetSound. It also shows the application version.
 */
using PiecePuzzle.Sound;
using UnityEngine;
using UnityEngine.UI;
using RenneVio.Patterns;

namespace PiecePuzzle.UI.Popup
{
    public class SettingPopup : PopupBase
    {
        [SerializeField] private Toggle _bgmToggle;
        [SerializeField] private Toggle _sfxToggle;
        [SerializeField] private Text _versionText;

        public override void PreInit()
        {
            base.PreInit();
            // The toggles are read once, at PreInit, so they show the flags as they were then.
            // Setting isOn may fire the toggle callbacks, which would write the same value back.
            _bgmToggle.isOn = Singleton<SoundManager>.Instance.IsBgmOn;
            _sfxToggle.isOn = Singleton<SoundManager>.Instance.IsSfxOn;

            _versionText.text = "Version " + Application.version;
        }

        public void OnChangedBgmToggle(bool isOn)
        {
            Singleton<SoundManager>.Instance.SetSound(SoundType.Bgm, isOn);
        }

        public void OnChangedSoundToggle(bool isOn)
        {
            Singleton<SoundManager>.Instance.SetSound(SoundType.SFX, isOn);
        }
    }
}
