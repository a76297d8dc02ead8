using UnityEngine;

namespace App
{
    /// <summary>
    /// Mutes the music and the sound effects as the settings say, at start and on each change.
    /// </summary>
    public class AudioManager : MonoBehaviour
    {
        /// <summary>
        /// Played when a popup opens or closes.
        /// </summary>
        public AudioSource Popup;
        public AudioSource Music;

        private static AudioManager _myInstance;

        public static AudioManager Instance
        {
            get
            {
                if (_myInstance == null)
                {
                    _myInstance = FindObjectOfType(typeof(AudioManager)) as AudioManager;
                }
                return _myInstance;
            }
        }

        private void OnEnable()
        {
            EventManager.ChangeMusicVol += UpdateMusic;
            EventManager.ChangeSFXVol += UpdateSound;
        }

        private void OnDisable()
        {
            EventManager.ChangeMusicVol -= UpdateMusic;
            EventManager.ChangeSFXVol -= UpdateSound;
        }

        private void Start()
        {
            UpdateMusic();
            UpdateSound();
        }

        private void UpdateMusic()
        {
            Music.mute = !(bool)Settings.Local.IsMusicOn.Value;
        }

        private void UpdateSound()
        {
            Popup.mute = !(bool)Settings.Local.IsSoundOn.Value;
        }
    }
}
