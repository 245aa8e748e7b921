using DradariaSettings;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
namespace UI.Menu
{
    /// <summary>
    /// Volume sliders backed by the saved audio settings and mapped to exposed mixer parameters.
    /// </summary>
    public class AudioOptionsView : BaseView<AudioOptionsView>
    {
        /// <summary>
        /// These strings must match the exposed parameter names in the AudioMixer; SetFloat returns
        /// false on a mismatch and changes nothing.
        /// </summary>
        private const string MasterVolumeName = "MasterVolume";
        private const string SfxVolumeName = "SFXVolume";
        private const string MusicVolumeName = "MusicVolume";
        private const string EnvironmentVolumeName = "EnvironmentVolume";
        private const string DialogsVolumeName = "DialogsVolume";
        private const string UIVolumeName = "UIVolume";

        /// <summary>
        /// Refference to main mixer
        /// </summary>
        public AudioMixer masterMixer;
        /// <summary>
        /// Reference to master slider
        /// </summary>
        [SerializeField]
        private Slider masterSlider;
        /// <summary>
        /// Reference to sfx slider
        /// </summary>
        [SerializeField]
        private Slider sfxAudioSlider;
        /// <summary>
        /// Reference to music slider
        /// </summary>
        [SerializeField]
        private Slider musicAudioSlider;
        /// <summary>
        /// Reference to environment slider
        /// </summary>
        [SerializeField]
        private Slider environmentAudioSlider;
        /// <summary>
        /// Reference to dialogs slider
        /// </summary>
        [SerializeField]
        private Slider dialogsAudioSlider;
        /// <summary>
        /// Reference to UI volume slider
        /// </summary>
        [SerializeField]
        private Slider uiVolumeAudioSlider;

        private static DradariaAudioSettings DradariaAudioSettings { get { return SettingsManager.Settings.dradariaAudioSettings; } }

        /// <summary>
        /// Loads volume settings
        /// </summary>
        public void Load()
        {
            LoadValue(MasterVolumeName);
            LoadValue(SfxVolumeName);
            LoadValue(MusicVolumeName);
            LoadValue(EnvironmentVolumeName);
            LoadValue(DialogsVolumeName);
            LoadValue(UIVolumeName);
        }

        /// <summary>
        /// The values are loaded before the view is shown, so the sliders never show stale
        /// positions.
        /// </summary>
        public override void Open()
        {
            Load();
            base.Open();
        }

        /// <summary>
        /// Changes master audio
        /// </summary>
        /// <param name="value">Value of master audio</param>
        public void Master(float value)
        {
            SetValue(MasterVolumeName, value);
        }

        /// <summary>
        /// Changes sfx audio
        /// </summary>
        /// <param name="value">Value of sfx audio</param>
        public void Sfx(float value)
        {
            SetValue(SfxVolumeName, value);
        }

        /// <summary>
        /// Changes music audio
        /// </summary>
        /// <param name="value">Value of music audio</param>
        public void Music(float value)
        {
            SetValue(MusicVolumeName, value);
        }

        /// <summary>
        /// Changes environment audio
        /// </summary>
        /// <param name="value">Value of environment audio</param>
        public void Environment(float value)
        {
            SetValue(EnvironmentVolumeName, value);
        }

        /// <summary>
        /// Changes dialogs audio
        /// </summary>
        /// <param name="value">Value of dialogs audio</param>
        public void Dialogs(float value)
        {
            SetValue(DialogsVolumeName, value);
        }
        
        /// <summary>
        /// Changes UI sounds audio
        /// </summary>
        /// <param name="value">Value of UI sounds audio</param>
        public void UI(float value)
        {
            SetValue(UIVolumeName, value);
        }

        /// <summary>
        /// Load audio settings
        /// </summary>
        /// <param name="audioName">Name of audio type from MixerSettings</param>
        private void LoadValue(string audioName)
        {
            // 1 stays only for an unknown name, which maps to 0 dB.
            float value = 1f;
            switch (audioName)
            {
                case MasterVolumeName:
                    value = DradariaAudioSettings.masterAudio;
                    // SetValueWithoutNotify keeps the slider callback, and so SetValue, from
                    // firing while settings load.
                    masterSlider.SetValueWithoutNotify(value);
                    break;
                case SfxVolumeName:
                    value = DradariaAudioSettings.sfxAudio;
                    sfxAudioSlider.SetValueWithoutNotify(value);
                    break;
                case MusicVolumeName:
                    value = DradariaAudioSettings.musicAudio;
                    musicAudioSlider.SetValueWithoutNotify(value);
                    break;
                case EnvironmentVolumeName:
                    value = DradariaAudioSettings.environmentAudio;
                    environmentAudioSlider.SetValueWithoutNotify(value);
                    break;
                case DialogsVolumeName:
                    value = DradariaAudioSettings.dialogsAudio;
                    dialogsAudioSlider.SetValueWithoutNotify(value);
                    break;
                case UIVolumeName:
                    value = DradariaAudioSettings.uiAudio;
                    uiVolumeAudioSlider.SetValueWithoutNotify(value);
                    break;
                default:
                    break;
            }
            // Maps the 0..1 slider to decibels: 1 gives 0 dB, 0.1 gives -50 dB, 0.01 gives -100
            // dB. A value of 0 gives negative infinity.
            masterMixer.SetFloat(audioName, Mathf.Log10(value) * 50);            
        }

        /// <summary>
        /// Save audio settings
        /// </summary>
        /// <param name="audioName">Name of audio type from MixerSettings</param>
        /// <param name="value">Value of audoi type</param>
        private void SetValue(string audioName, float value)
        {
            switch (audioName)
            {
                case MasterVolumeName:
                    DradariaAudioSettings.masterAudio = value;
                    break;
                case SfxVolumeName:
                    DradariaAudioSettings.sfxAudio = value;
                    break;
                case MusicVolumeName:
                    DradariaAudioSettings.musicAudio = value;
                    break;
                case EnvironmentVolumeName:
                    DradariaAudioSettings.environmentAudio = value;
                    break;
                case DialogsVolumeName:
                    DradariaAudioSettings.dialogsAudio = value;
                    break;
                case UIVolumeName:
                    DradariaAudioSettings.uiAudio = value;
                    break;
                default:
                    break;
            }
            // Same curve as LoadValue, so a stored value gives the same level on reload as when it
            // was set.
            value = Mathf.Log10(value) * 50;
            masterMixer.SetFloat(audioName, value);
        }
    }
}
