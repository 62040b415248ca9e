/*
 * Shows a station picker with train and coach buttons, each opening ChooseDestinationPanel with a
 * flag that tells it which kind of station was chosen.
 */
using SecondLife.Data;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAudio;
using SecondLife.Helper;
using UnityEngine;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.UI;

namespace HotFixUIForm
{
    [UIPrefabName("GeneralActivityUIForm")]
    public class ChooseStationPanel : GeneralActivityUIForm
    {
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            LoadStations();
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // Set on each open rather than in OnInit so the title names the city the player is in
            // at that moment.
            m_TitleLabelTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[ChooseStationPanel.PlaceFormat]"), LifePlayer.SelfPlayer.CurrentCityName);
        }

        private void LoadStations()
        {
            LoadGenericButton(iconAtlas.GetSprite("Img_CarStation_Train"), CoreMain.Loc.GS("[ChooseStationPanel.TrainStation]"), () => { ShowAvailableCity(true); }, sfxAudio:EnumSfxAudio.Open_LeavingCity);
            LoadGenericButton(iconAtlas.GetSprite("Img_CarStation_CoachCar"), CoreMain.Loc.GS("[ChooseStationPanel.CoachStation]"), () => { ShowAvailableCity(false); }, sfxAudio:EnumSfxAudio.Open_LeavingCity);
        }

        private void ShowAvailableCity(bool isRailway)
        {
            // The bool reaches ChooseDestinationPanel as its open data: true from the train
            // button, false from the coach button.
            Wingjoy.Framework.Runtime.HotFix.CoreHotFix.UI.Open<ChooseDestinationPanel>(Wingjoy.Framework.Runtime.HotFix.UI.OpenMode.TopSwitch, isRailway);
        }
    }
}
