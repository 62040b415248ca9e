/*
 * Builds a menu of the player's property sections (real estate, cars, farm, card collection and
 * testament), each a generic button that opens its own panel. The buttons are created once in
 * OnInit and then looked up in CacheItems by string key. OnOpen only refreshes their enabled
 * state, so the keys in the Check methods must match the entries the Load methods create. A
 * life-event listener registered at init turns the card-collection red dot on or off, and clicking
 * that button hides it. The farm button checks the player's farm data, current city and hukou city
 * before it opens FarmMainPanel.
 */
using Cysharp.Threading.Tasks;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeFarm;
using SecondLife.Helper;
using SecondLife.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime.UI;
using CatLib;
using SecondLife.API;
using SecondLife.Data;
using static SecondLife.Data.Life;
using static SecondLife.Data.LifePlayer;
using SecondLife.Game.LifeCareer;
using TMPro;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using WingjoyEventSource.Runtime.API;
using DialogObject = SecondLife.Game.LifeDialog.DialogObject;
using Loc = Wingjoy.Framework.Runtime.CoreMain.Loc;
using Farm = SecondLife.Game.LifeDatabase.FarmingSeriesDatabase.Farm;

namespace HotFixUIForm
{
    [UIPrefabName("GeneralActivityUIForm")]
    public class PropertyPanel : GeneralActivityUIForm
    {
        private FarmingSeriesDatabase farmingSeriesDatabase;
        private Farm farmInfo;

        /// <summary>
        /// This property is resolved from the container on every access rather than cached.
        /// </summary>
        private IRepository Repository => App.Make<IRepository>();

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            farmingSeriesDatabase = DatabaseSet.GetDatabase<FarmingSeriesDatabase>();
            // This takes the first farm of the first series and assumes both collections have at
            // least one element.
            farmInfo = farmingSeriesDatabase.FarmDatabase[0].Farms[0];
            m_TitleLabelTextMeshProUGUI.text = Loc.GS("[PropertyPanel.PropertyPanelTitle]");
            // The buttons must exist before the listener below can look up the card-collection
            // entry in CacheItems.
            LoadItems();
            CustomHelper.LifeEventDispatcherRegiter("ShowAssetRedPoint", (o, _) =>
            {
                // Any payload that is not a bool, null included, shows the dot, and a bool sets it
                // directly: false hides it and true shows it.
                CacheItems["卡册"].transform.Find("Red").gameObject.SetActive(o is not bool b || b);
            }, true);
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            CheckItems();
        }

        private void LoadItems()
        {
            // The content is cleared before building so a rebuild does not duplicate the buttons.
            // The call order below sets the order in which the buttons are created.
            m_ScrollScrollRect.content.ClearChilds(null);
            LoadRealEstates();
            LoadCars();
            LoadFarms();
            LoadGameCardCollect();
            LoadTestament();
        }

        private void LoadCars()
        {
            LoadGenericButton(iconAtlas.GetSprite("Img_CarShopsIcon"), Loc.GS("[OwnCarPanel.CarTitle]"), () =>
            {
              
                CoreHotFix.UI.Open<OwnCarPanel>(OpenMode.TopSwitch);
            }, EnumGenericButtonBg.BgType1, sfxAudio: EnumSfxAudio.Insert);
        }


        private void LoadRealEstates()
        {
            LoadGenericButton(iconAtlas.GetSprite("Img_RealEstateCompanyIcon"),
                Loc.GS("[OwnRealEstatePanel.EstateTitle]"), () =>
                {
                   
                    CoreHotFix.UI.Open<OwnRealEstatePanel>(OpenMode.TopSwitch);
                }, EnumGenericButtonBg.BgType1, sfxAudio: EnumSfxAudio.Insert);
        }

        private void LoadFarms()
        {
            LoadGenericButton(iconAtlas.GetSprite("Img_Farm_Farm"),
                Loc.GS("[FarmMainPanel.Farm]"), () =>
                {
                    var player = LifePlayer.SelfPlayer;
                    // With no farm data, or a farm that is still locked, only an instruction
                    // dialog appears and no panel opens.
                    if(player.HoldFarmData == null || player.HoldFarmData.IsUnlockFarm == false)
                    {
                        DialogFactory.Dialog(EnumDialogType.TxtAndOptions,EnumDialogStyle.FarmPop,EnumActivitiesType.All).SetTitle(Loc.GS("[FarmMainPanel.BuildFarm]"))
                            .AddText("需持有村镇户口，并前往对应村镇的村办公室建设农场！").Show();
                        return;
                    }
                    //当前城市是农场所在城市  户口在当前城市   可以进入农场面板进行操作
                    if (player.CurrentCityName == player.HoldFarmData.FarmArea.CityName &&  
                        player.HukouArea.CityName == player.HoldFarmData.FarmArea.CityName)
                    {
                        CoreHotFix.UI.Open<FarmMainPanel>(OpenMode.TopSwitch);
                    }
                    else
                    {
                        // If the current city differs, that message is shown even when the hukou
                        // also differs. Otherwise the hukou city is the mismatch.
                        if (player.CurrentCityName != player.HoldFarmData.FarmArea.CityName)
                        {
                            DialogFactory.Dialog(EnumDialogType.TxtAndOptions,EnumDialogStyle.FarmPop,EnumActivitiesType.All).SetTitle(Loc.GS("[FarmMainPanel.Farm]"))
                                .AddText("不在农场所在区域无法操作农场!").Show();
                        }
                        else
                        {
                            DialogFactory.Dialog(EnumDialogType.TxtAndOptions,EnumDialogStyle.FarmPop,EnumActivitiesType.All).SetTitle(Loc.GS("[FarmMainPanel.Farm]"))
                                .AddText("户口已经不在农场所在地,无法操作农场!").Show();
                        }
                    }
                }, EnumGenericButtonBg.BgType1, true, 470f, 60, TextAlignmentOptions.Left, true, false, sfxAudio: EnumSfxAudio.Insert);
        }

        private void LoadGameCardCollect()
        {
            LoadGenericButton(iconAtlas.GetSprite("Img_GameCardCollectIcon"), "卡册", () =>
            {
                // The red dot is hidden on click, before the panel opens, whatever the listener
                // last set.
                CacheItems["卡册"].transform.Find("Red").gameObject.SetActive(false);
                CoreHotFix.UI.Open<GameCardCollectPanel>(OpenMode.TopSwitch);
            }, EnumGenericButtonBg.BgType1,sfxAudio: EnumSfxAudio.Insert);
        }
        
        private void LoadTestament()
        {
            LoadGenericButton(iconAtlas.GetSprite("Img_TestamentIcon"),
                Loc.GS("[Property.TestamentTitle]"), () =>
                {
                    
                    CoreHotFix.UI.Open<TestamentPanel>(OpenMode.TopSwitch);
                }, EnumGenericButtonBg.BgType1, sfxAudio: EnumSfxAudio.Insert);
        }

        /// <summary>
        /// These checks run on every open because age and activity availability can change while
        /// the panel is closed.
        /// </summary>
        private void CheckItems()
        {
            CheckRealEstate();
            CheckCars();
            CheckTestament();
            CheckFarm();
            CheckGameCardCollect();
        }

        private void CheckTestament()
        {
            // The testament button is enabled from age 18 and the card collection from age 16 (see
            // CheckGameCardCollect).
            var unlock = SelfPlayer.Age.Value >= 18;
            CacheItems["遗嘱"].SetButtonState(true, unlock);
        }
        
        private void CheckRealEstate()
        {
            var get = CacheItems["房产"];
            // The enabled state follows whether the RealEstateTrade activity is available, and
            // CheckCars does the same for CarTrade.
            get.SetActivityButtonState(new List<EnumActivitiesType>
            {
                EnumActivitiesType.RealEstateTrade
            });
        }

        private void CheckCars()
        {
            var get = CacheItems["车辆"];
            get.SetActivityButtonState(new List<EnumActivitiesType>
            {
                EnumActivitiesType.CarTrade
            });
        }

        private void CheckLand()
        {
            var get = CacheItems["土地"];
            get.SetButtonState(true,false);
        }

        private void CheckFarm()
        {
            var get = CacheItems[Loc.GS("[FarmMainPanel.Farm]")];
            // The farm button is enabled from age 18, the same threshold as the testament.
            get.SetButtonState(true,SelfPlayer.Age.Value>=18);
            var title = string.Empty;
            //持有农场并且农场不在当前城市
            if (LifePlayer.SelfPlayer.HoldFarmData != null && LifePlayer.SelfPlayer.HoldFarmData.IsUnlockFarm && LifePlayer.SelfPlayer.HoldFarmData.FarmArea.CityName!= LifePlayer.SelfPlayer.CurrentCityName)
            {
                // A null city name leaves the title empty, so the tag block below is skipped.
                title = LifePlayer.SelfPlayer.HoldFarmData.FarmArea.CityName??"";
            }
            if (CacheItems.ContainsKey(Loc.GS("[FarmMainPanel.Farm]"))&&title!=string.Empty)
            {
                CacheItems[Loc.GS("[FarmMainPanel.Farm]")].transform.Find("Tag").gameObject.SetActive(true);
                CacheItems[Loc.GS("[FarmMainPanel.Farm]")].transform.Find("Tag/TagLabel").GetComponent<TextMeshProUGUI>().text = title;
            }
        }

        private void CheckGameCardCollect()
        {
            var unlock = SelfPlayer.Age.Value >= 16;
            CacheItems["卡册"].SetButtonState(true, unlock);
        }
    }
}
