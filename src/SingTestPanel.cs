using CatLib;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using WingjoyEventSource.Runtime;
using WingjoyEventSource.Runtime.Abstract;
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
    /// Song panel: only binds progress, times, title and the scroll area; every lifecycle override
    /// just calls its base, so nothing here writes to those fields.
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
            // The progress value is an Image, likely driven by fill amount, though nothing here
            // sets it.
            m_ProgressValueImage = Transform.Find("Root/TopBg/ProgressBg/ProgressValue").GetComponent<Image>();
            m_StartTimeTextMeshProUGUI = Transform.Find("Root/TopBg/StartTime").GetComponent<TextMeshProUGUI>();
            m_EndTimeTextMeshProUGUI = Transform.Find("Root/TopBg/EndTime").GetComponent<TextMeshProUGUI>();
            m_SongNameTextMeshProUGUI = Transform.Find("Root/TopBg/SongName").GetComponent<TextMeshProUGUI>();
        }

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

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
        }

        public override void OnClose(object userData, System.Action closeComplete)
        {
            base.OnClose(userData, closeComplete);
        }
    }
}
