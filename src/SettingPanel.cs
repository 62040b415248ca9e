/*
 * Presents a settings form for music volume, sound-effect volume, mute toggles and vibration, with
 * values loaded from PlayerPrefs when it opens. OnInit resolves the AudioManager and wires the
 * vibration button, and InstallField binds the serialized fields by child path. OnOpen fills the
 * controls from stored values, refreshes the labels, then re-registers the slider, toggle and OK
 * handlers. Slider and toggle changes go straight to every running audio player, with looping
 * players treated as music and non-looping ones as sound effects. Only the OK button writes the
 * control values back to PlayerPrefs before closing the form.
 */
using System;
using TMPro;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime.UI;
using UnityEngine;
using UnityEngine.UI;
using SecondLife.Game.LifeAudio;
using SecondLife.Helper;

namespace HotFixUIForm
{
    [UIPrefabName(Name = "SettingPanel")]
	public class SettingPanel : UIFormBase
    {
        /// <summary>
        /// Resolved from the CatLib container in OnInit. SetSource and SetSourceMute need it to be
        /// set before any slider or toggle handler fires.
        /// </summary>
        private AudioManager audioManager;
        [SerializeField]
        private Slider m_MusicVolumeSliderSlider;
        [SerializeField]
        private TextMeshProUGUI m_MusicVolumeLableTextMeshProUGUI;
        [SerializeField]
        private Toggle m_MusicVolumeToggleToggle;
        [SerializeField]
        private Slider m_SoundEffectVolumeSliderSlider;
        [SerializeField]
        private TextMeshProUGUI m_SoundEffectVolumeLableTextMeshProUGUI;
        [SerializeField]
        private Toggle m_SoundEffectVolumeToggleToggle;
        [SerializeField]
        private Slider m_VibrationSettingSlider;
        [SerializeField]
        private TextMeshProUGUI m_VibrationLableTextMeshProUGUI;
        [SerializeField]
        private Button m_VibrationButtonButton;
        [SerializeField]
        private Button m_ButtonOkButton;

        #region InstallField
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            audioManager = CatLib.App.Make<AudioManager>();

            // Clearing first keeps a repeated OnInit from stacking a second click handler. The
            // click flips the vibration slider between 0 and 1, and that value change then runs
            // the slider handler from OnSliderValueChange, which updates the label and the
            // vibration state.
            m_VibrationButtonButton.onClick.RemoveAllListeners();
            m_VibrationButtonButton.onClick.AddListener(() =>
            {
                if (m_VibrationSettingSlider.value > 0)
                {
                    m_VibrationSettingSlider.value = 0;
                }
                else
                {
                    m_VibrationSettingSlider.value = 1;
                }
            });
        }

        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // Missing keys fall back to 100 for both volumes and to 1 (on) for vibration and both
            // toggles, so a first launch shows full volume with everything enabled.
            var music = PlayerPrefs.GetFloat("music", 100);
            var sfx = PlayerPrefs.GetFloat("soundeffect", 100);
            var vibration = PlayerPrefs.GetInt("vibration", 1);

            // Values are assigned before the handlers are re-registered below, so the labels are
            // refreshed with explicit calls rather than through onValueChanged.
            m_MusicVolumeSliderSlider.value = music;
            m_SoundEffectVolumeSliderSlider.value = sfx;
            m_VibrationSettingSlider.value = vibration;

            m_MusicVolumeToggleToggle.isOn = PlayerPrefs.GetInt("musicon", 1) == 1;
            m_SoundEffectVolumeToggleToggle.isOn = PlayerPrefs.GetInt("effecton", 1) == 1;

            UpdateMusicLabel(music);
            UpdateSfxLabel(sfx);
            UpdateVibrationLabel(vibration);

            // Each of these clears its controls' listeners before adding new ones, so reopening
            // the form does not duplicate handlers.
            OnSliderValueChange();
            OnDefine();
            OnTogValueChange();

            // The fade-in of the form's GameObject is awaited only after all controls have been
            // filled and wired.
            await SecondLife.Helper.UIAnim.ShowFade(GameObject);
        }



        private void UpdateMusicLabel(float newValue)
        {
            // The localized format string gets the raw slider value, for example 75 for a slider
            // at 75, not the 0.75 sent to the players.
            m_MusicVolumeLableTextMeshProUGUI.text = string.Format(Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[Setting.Music]"), newValue);
        }

        private void UpdateSfxLabel(float newValue)
        {
            m_SoundEffectVolumeLableTextMeshProUGUI.text = string.Format(Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[Setting.Sfx]"), newValue);
        }



        private void UpdateVibrationLabel(float newValue)
        {
            // Only an exact 0 selects the first word. Any positive value, including a fractional
            // one from dragging, selects the second.
            m_VibrationLableTextMeshProUGUI.text = $"震动 {(newValue == 0 ? "关" : "开")}";
        }

        private void OnSliderValueChange()
        {
            m_MusicVolumeSliderSlider.onValueChanged.RemoveAllListeners();
            m_SoundEffectVolumeSliderSlider.onValueChanged.RemoveAllListeners();
            m_VibrationSettingSlider.onValueChanged.RemoveAllListeners();
            #region const

            m_MusicVolumeSliderSlider.onValueChanged.AddListener((a) =>
            {
                UpdateMusicLabel(a);
                // Dividing by 100 maps the stored scale to a player volume, so 100 becomes 1 and
                // 40 becomes 0.4.
                SetSource(true, a / 100);
            });
            m_SoundEffectVolumeSliderSlider.onValueChanged.AddListener((a) =>
            {
                UpdateSfxLabel(a);
                SetSource(false, a / 100);
            });
            m_VibrationSettingSlider.onValueChanged.AddListener((a) =>
            {
                UpdateVibrationLabel(a);
                // Any value above zero enables vibration. This applies at once, while storing the
                // value waits for OK.
                VibrationHelper.SetEnable(a > 0);
            });
            #endregion
        }

        /// <summary>
        /// Applies a volume to each currently running player of one category: looping players when
        /// music is true, non-looping ones otherwise. Players started after this call are not
        /// changed by it.
        /// </summary>
        private void SetSource(bool music, float val)
        {
            bool isLoop;
            foreach (var player in audioManager.GetAllRuningPlayer())
            {
                isLoop = player.IsLooping();
                if (music)
                {
                    if (isLoop)
                    {
                        player.ChangeVolume(val);
                    }
                }
                else
                {
                    if (!isLoop)
                    {
                        player.ChangeVolume(val);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same looping and non-looping split as SetSource, but sets the mute flag instead
        /// of the volume.
        /// </summary>
        private void SetSourceMute(bool music, bool b)
        {
            bool isLoop;
            foreach (var player in audioManager.GetAllRuningPlayer())
            {
                isLoop = player.IsLooping();
                if (music)
                {
                    if (isLoop)
                    {
                        player.SetMute(b);
                    }
                }
                else
                {
                    if (!isLoop)
                    {
                        player.SetMute(b);
                    }
                }
            }
        }
        private void OnTogValueChange()
        {
            m_MusicVolumeToggleToggle.onValueChanged.RemoveAllListeners();
            m_SoundEffectVolumeToggleToggle.onValueChanged.RemoveAllListeners();
            #region const

            m_MusicVolumeToggleToggle.onValueChanged.AddListener((a) =>
            {
                // The toggle's on state means audible, so its value is inverted into the mute
                // flag: on gives a mute of false.
                SetSourceMute(true, !a);
            });
            m_SoundEffectVolumeToggleToggle.onValueChanged.AddListener((a) =>
            {
                SetSourceMute(false, !a);
            });
            #endregion
        }
        private void OnDefine()
        {
            m_ButtonOkButton.onClick.RemoveAllListeners();
            // Settings are written to PlayerPrefs only in this handler. Changes made with the
            // controls act on running players at once but are stored only when OK is pressed. The
            // false argument is passed to AddListenerWithAudio unchanged.
            m_ButtonOkButton.AddListenerWithAudio(() =>
            {
                PlayerPrefs.SetFloat("music", m_MusicVolumeSliderSlider.value);
                PlayerPrefs.SetFloat("soundeffect", m_SoundEffectVolumeSliderSlider.value);
                PlayerPrefs.SetInt("musicon", m_MusicVolumeToggleToggle.isOn ? 1 : 0);
                PlayerPrefs.SetInt("effecton", m_SoundEffectVolumeToggleToggle.isOn ? 1 : 0);
                // The cast truncates toward zero, so the button's values of 0 and 1 are stored as
                // they are.
                PlayerPrefs.SetInt("vibration", (int)m_VibrationSettingSlider.value);
                Wingjoy.Framework.Runtime.HotFix.CoreHotFix.UI.Close(this);
            }, false);
        }
        public override void InstallField()
        {
            base.InstallField();
            // The paths are relative to the form's Transform. If a child is renamed or moved, Find
            // returns null and the GetComponent call on it throws.
            m_MusicVolumeSliderSlider = Transform.Find("Root/MusicVolumeSlider").GetComponent<Slider>();
            m_MusicVolumeLableTextMeshProUGUI = Transform.Find("Root/MusicVolumeSlider/MusicVolumeLable").GetComponent<TextMeshProUGUI>();
            m_MusicVolumeToggleToggle = Transform.Find("Root/MusicVolumeSlider/MusicVolumeToggle").GetComponent<Toggle>();
            m_SoundEffectVolumeSliderSlider = Transform.Find("Root/SoundEffectVolumeSlider").GetComponent<Slider>();
            m_SoundEffectVolumeLableTextMeshProUGUI = Transform.Find("Root/SoundEffectVolumeSlider/SoundEffectVolumeLable").GetComponent<TextMeshProUGUI>();
            m_SoundEffectVolumeToggleToggle = Transform.Find("Root/SoundEffectVolumeSlider/SoundEffectVolumeToggle").GetComponent<Toggle>();
            m_VibrationSettingSlider = Transform.Find("Root/VibrationSetting").GetComponent<Slider>();
            m_VibrationLableTextMeshProUGUI = Transform.Find("Root/VibrationSetting/VibrationLable").GetComponent<TextMeshProUGUI>();
            m_VibrationButtonButton = Transform.Find("Root/VibrationSetting/VibrationButton").GetComponent<Button>();
            m_ButtonOkButton = Transform.Find("Root/ButtonOk").GetComponent<Button>();
        }
        #endregion

        #region InstallSubUIGroup

        /// <summary>
        /// These overrides only forward to the base class and add no behavior of their own.
        /// </summary>
        public override void InitSubUIGroup(object userData)
        {
            base.InitSubUIGroup(userData);
        }

        public override void UpdateSubUIGroup()
        {
            base.UpdateSubUIGroup();
        }

        public override void OpenSubUIGroup(object userData)
        {
            base.OpenSubUIGroup(userData);
        }

        public override void DisposeSubUIGroup()
        {
            base.DisposeSubUIGroup();
        }
        #endregion
    }
}
