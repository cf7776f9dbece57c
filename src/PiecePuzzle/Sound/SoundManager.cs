/*
 * Plays background music and sound effects and keeps their on/off switches in step with the cached
 * user data. PreInit must run before anything else: it loads the effect clips and the main music
 * clip from Resources, reads the saved switches and starts or stops the music to match. SetSound
 * changes a switch, writes it into the same user object, saves it and reapplies. Delayed effects
 * wait in a queue drained by Invoke callbacks, and app pause and resume pause and unpause both
 * sources.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RenneVio.Patterns;
using PiecePuzzle.Base;
using DG.Tweening;
using PiecePuzzle.Data;

namespace PiecePuzzle.Sound
{
    public class SoundManager : Singleton<SoundManager>, IPreInit
    {
        [SerializeField]
        private AudioSource _bgmSource;
        [SerializeField]
        private AudioSource _effSource;

        private Dictionary<EffectSound, AudioClip> _effectDic;

        private AudioClip[] _comboClips;
        /// <summary>
        /// Clips waiting for a delayed play; each delayed PlayEffect adds one clip and schedules
        /// one DelayPlayEffect call, which takes the oldest clip.
        /// </summary>
        private Queue<AudioClip> _delayEffQueue;

        private UserInfo _userInfo;

        public bool IsSfxOn { get; private set; }
        public bool IsBgmOn { get; private set; }

        public void PreInit()
        {
            _delayEffQueue = new Queue<AudioClip>();

            // Each clip is loaded under its enum name from Sounds/SFX/; a missing file stores
            // null, which PlayEffect then skips.
            _effectDic = new Dictionary<EffectSound, AudioClip>()
            {
                { EffectSound.BlockGrab , GetSFX(EffectSound.BlockGrab.ToString()) },
                { EffectSound.BlockPutOn , GetSFX(EffectSound.BlockPutOn.ToString()) },
                { EffectSound.BlockWrong , GetSFX(EffectSound.BlockWrong.ToString()) },
                { EffectSound.BoardComplete , GetSFX(EffectSound.BoardComplete.ToString()) },
                { EffectSound.GameResult , GetSFX(EffectSound.GameResult.ToString()) },
                { EffectSound.CoinCollect, GetSFX(EffectSound.CoinCollect.ToString()) },
                { EffectSound.ButtonClick, GetSFX(EffectSound.ButtonClick.ToString()) },
                { EffectSound.Hint, GetSFX(EffectSound.Hint.ToString()) },
                { EffectSound.CollectionGet, GetSFX(EffectSound.CollectionGet.ToString()) },
                { EffectSound.CollectionComplete, GetSFX(EffectSound.CollectionComplete.ToString()) },
                { EffectSound.StageClear, GetSFX(EffectSound.StageClear.ToString()) },
                { EffectSound.ScrollBlocks, GetSFX(EffectSound.ScrollBlocks.ToString()) },
                { EffectSound.SpecialNoti, GetSFX(EffectSound.SpecialNoti.ToString()) },
                { EffectSound.SpecialNoti2, GetSFX(EffectSound.SpecialNoti2.ToString()) },
            };

            InitSources();
            // Keeps the cached user object so SetSound can write the switches back into it before
            // saving.
            _userInfo = GameDataManager.userInfoCache;

            IsBgmOn = _userInfo.isBgmOn;
            IsSfxOn = _userInfo.isSfxOn;

            ApplySetting();
            _bgmSource.volume = 0.75f;
        }

        private void InitSources()
        {
            _bgmSource.clip = Resources.Load<AudioClip>("Sounds/BGM/Main");
        }

        /// <summary>
        /// A soundType outside the two cases changes nothing but still saves and reapplies.
        /// </summary>
        public void SetSound(SoundType soundType, bool isOn)
        {
            switch (soundType)
            {
                case SoundType.Bgm:
                    IsBgmOn = isOn;
                    _userInfo.isBgmOn = IsBgmOn;
                    break;

                case SoundType.SFX:
                    IsSfxOn = isOn;
                    _userInfo.isSfxOn = IsSfxOn;
                    break;
            }

            GameDataManager.Instance.SaveUserCache();

            ApplySetting();
        }

        public void ApplySetting()
        {
            if (IsBgmOn == true)
                PlayBGM();
            else
                StopBGM();
        }

        public void PlayBGM()
        {
            // The isPlaying check stops a repeated call, such as from ApplySetting, from
            // restarting the music from the start.
            if (IsBgmOn == true && _bgmSource.isPlaying == false)
            {
                _bgmSource.Play();
            }
        }

        public void PauseBGM()
        {
            if (IsBgmOn == true && _bgmSource.isPlaying == true)
            {
                _bgmSource.Pause();
            }
        }

        public void ResumeBGM()
        {
            if (IsBgmOn == true)
            {
                _bgmSource.UnPause();
            }
        }

        public void StopBGM()
        {
            _bgmSource.Stop();
        }

        public void SetPitch(float pitch)
        {
            // DOPitch tweens the pitch to the target over 0.2 seconds; music that is off or
            // stopped is left untouched.
            if (IsBgmOn == true && _bgmSource.isPlaying == true)
            {
                _bgmSource.DOPitch(pitch, 0.2f);
            }

        }

        private AudioClip GetSFX(string sfxName)
        {
            return Resources.Load<AudioClip>("Sounds/SFX/" + sfxName);
        }

        public void PlayEffect(EffectSound effSound, float delay = 0)
        {
            // With effects off, a delayed clip is not queued either.
            if (IsSfxOn == false)
                return;

            // The dictionary indexer throws for any value that has no entry from PreInit.
            var clip = _effectDic[effSound];

            if (clip == null)
                return;

            // PlayOneShot lets effects overlap on the single effect source.
            if (delay == 0)
            {
                _effSource.PlayOneShot(clip);
            }
            else
            {
                _delayEffQueue.Enqueue(clip);
                Invoke(nameof(DelayPlayEffect), delay);
            }
        }

        private void DelayPlayEffect()
        {
            // Guards against an empty queue so Dequeue cannot throw.
            if (_delayEffQueue.Count == 0)
                return;

            AudioClip clip = _delayEffQueue.Dequeue();
            _effSource.PlayOneShot(clip);
        }

        /// <summary>
        /// Unity calls this with true when the app goes to the background and false when it
        /// returns; on return, only sources whose switch is on are unpaused.
        /// </summary>
        private void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus == true)
            {
                if (_effSource.isPlaying == true && IsSfxOn == true)
                    _effSource.Pause();
                if (_bgmSource.isPlaying == true && IsBgmOn == true)
                    _bgmSource.Pause();
            }
            else
            {
                if (IsSfxOn == true)
                    _effSource.UnPause();
                if (IsBgmOn == true)
                    _bgmSource.UnPause();
            }
        }
    }


}
