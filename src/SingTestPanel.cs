using CatLib;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using WingjoyEventSource.Runtime;
using WingjoyEventSource.Runtime.Abstract;
using SecondLife.Data;
using SecondLife.Definition;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeEvent;
using SecondLife.Helper;
using SecondLife.UI;
using TMPro;
using UnityExtension;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.UI;
using AudioManager = SecondLife.Game.LifeAudio.AudioManager;

namespace HotFixUIForm
{
    /// <summary>
    /// Song panel: binds progress, times, title and the scroll area; once open, the song runs to its
    /// end, then the art exam is scored and the player goes back to the main screen.
    /// </summary>
    [UIPrefabName(Name = "SingTestPanel")]
    public class SingTestPanel : Wingjoy.Framework.Runtime.HotFix.UI.UIFormBase
    {
        [SerializeField] private RectTransform m_RootRectTransform = null;

        [SerializeField] private RectTransform m_ScrollRootRectTransform = null;

        [SerializeField] private ScrollRect m_ScrollRootScrollRect = null;

        [SerializeField] private RectTransform m_ContentRectTransform = null;

        [SerializeField] private Image m_ProgressValueImage = null;

        [SerializeField] private TextMeshProUGUI m_StartTimeTextMeshProUGUI = null;

        [SerializeField] private TextMeshProUGUI m_EndTimeTextMeshProUGUI = null;

        [SerializeField] private TextMeshProUGUI m_SongNameTextMeshProUGUI = null;

        public override void InstallField()
        {
            base.InstallField();

            m_RootRectTransform = Transform.Find("Root").GetComponent<RectTransform>();
            // ScrollRoot must hold both a RectTransform and a ScrollRect, as both are fetched from
            // the same node.
            m_ScrollRootRectTransform = Transform.Find("Root/GameBg/ScrollRoot").GetComponent<RectTransform>();
            m_ScrollRootScrollRect = Transform.Find("Root/GameBg/ScrollRoot").GetComponent<ScrollRect>();
            m_ContentRectTransform = Transform.Find("Root/GameBg/ScrollRoot/Viewport/Content")
                .GetComponent<RectTransform>();
            // The progress value is an Image, driven by its fill amount.
            m_ProgressValueImage = Transform.Find("Root/TopBg/ProgressBg/ProgressValue").GetComponent<Image>();
            m_StartTimeTextMeshProUGUI = Transform.Find("Root/TopBg/StartTime").GetComponent<TextMeshProUGUI>();
            m_EndTimeTextMeshProUGUI = Transform.Find("Root/TopBg/EndTime").GetComponent<TextMeshProUGUI>();
            m_SongNameTextMeshProUGUI = Transform.Find("Root/TopBg/SongName").GetComponent<TextMeshProUGUI>();
        }

        public override void InitSubUIGroup(object userData)
        {
            base.InitSubUIGroup(userData);
        }

        /// <summary>
        /// The song runs on to its end, the time sung and the progress shown against its length; at the end the art
        /// exam is scored and the player goes back to the main screen.
        /// </summary>
        public override void UpdateSubUIGroup()
        {
            base.UpdateSubUIGroup();
            if (m_SungSeconds >= SongSeconds)
            {
                return;
            }
            m_SungSeconds = Mathf.Min(m_SungSeconds + Time.deltaTime, SongSeconds);
            ShowProgress();
            if (m_SungSeconds >= SongSeconds)
            {
                LifePlayer.SelfPlayer.SitArtExam();
                Life.SingTestBackToMain.LifeEventDispatcherRaiseEvent();
            }
        }

        private void ShowProgress()
        {
            m_StartTimeTextMeshProUGUI.text = TimeText(m_SungSeconds);
            m_ProgressValueImage.fillAmount = m_SungSeconds / SongSeconds;
        }

        private static string TimeText(float seconds)
        {
            return string.Format("{0:00}:{1:00}", (int)seconds / 60, (int)seconds % 60);
        }

        public override void OpenSubUIGroup(object userData)
        {
            base.OpenSubUIGroup(userData);
        }

        public override void DisposeSubUIGroup()
        {
            base.DisposeSubUIGroup();
        }

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
        }

        /// <summary>The exam's song and its length in seconds.</summary>
        private const string SongName = "《茉莉花》";

        private const float SongSeconds = 30;

        /// <summary>The seconds of the song sung so far.</summary>
        private float m_SungSeconds;

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            m_SungSeconds = 0;
            m_SongNameTextMeshProUGUI.text = SongName;
            m_EndTimeTextMeshProUGUI.text = TimeText(SongSeconds);
            ShowProgress();
        }

        public override void OnClose(object userData, System.Action closeComplete)
        {
            base.OnClose(userData, closeComplete);
        }
    }
}
