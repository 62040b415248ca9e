/*
 * Builds the talent market form with up to two buttons, created once in OnInit rather than on each
 * opening. The study button appears only when the player has no university name at that moment,
 * and the panel stays shown when it is clicked. The find-job button is always added and opens the
 * company choice panel.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using SecondLife.Game.LifeAudio;
using SecondLife.UI;
using SecondLife.Game.LifeDatabase;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System;
using SecondLife.API;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.UI;
using SecondLife.Game.LifeEvent;
using SecondLife.Data;
using SecondLife.Helper;
using UI = Wingjoy.Framework.Runtime.HotFix.UI;

namespace HotFixUIForm
{
    [UIPrefabName("GeneralActivityUIForm")]
    public class TalentMarketPanel : GeneralActivityUIForm
    {
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            m_TitleLabelTextMeshProUGUI.text = Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[TalentMarketPanel.Title]");

            // The buttons are loaded here, so a university name set later does not remove the
            // study button until OnInit runs again.
            LoadItems();
        }

        private void LoadItems()
        {
            CheckStudy();
            CheckFindJob();
        }

        private void CheckStudy()
        {
            // Any non-empty university name skips the study button.
            if (!String.IsNullOrEmpty(SecondLife.Data.LifePlayer.SelfPlayer.UniversityName))
                return;

            LoadGenericButton(iconAtlas.GetSprite("Img_TalentMarket_Study"),
                Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[TalentMarketPanel.Study]"),
                () => { CoreHotFix.UI.Open<StudentVoluntaryPanel>(UI.OpenMode.TopSwitch); },
                isHidePanel: false);
        }

        private void CheckFindJob()
        {
            // Uses LoadGenericButton's default isHidePanel, unlike the study button, which passes
            // false.
            LoadGenericButton(iconAtlas.GetSprite("Img_TalentMarket_FindJob"),
                Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[TalentMarketPanel.FindJob]"),
                () => { CoreHotFix.UI.Open<TalentMarketChooseCompanyPanel>(UI.OpenMode.TopSwitch); });
        }
    }
}
