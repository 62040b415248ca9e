/*
 * Builds a scrolling list of place buttons, each opening its own panel, plus a button that ends
 * the player's life, then decides on every open which buttons are shown, usable and in what order.
 * OnInit creates all buttons once through LoadItems, and OnOpen clears the two ordering lists and
 * runs CheckItems. For most places a Check method hands CheckActivityInCity a key, a title and a
 * list of activity types, passing CheckResult so each outcome lands in ActiveActivities or
 * InActiveActivities; the rest use age or certificate tests. The string key given to
 * LoadGenericButton must equal the key the Check methods later look up in CacheItems.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using CatLib;
using DG.Tweening;
using SecondLife;
using SecondLife.API;
using SecondLife.Commands;
using SecondLife.Data;
using static SecondLife.Data.LifePlayer;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeEvent;
using SecondLife.Helper;
using SecondLife.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityExtension;
using WingjoyEventSource.Runtime;
using WingjoyEventSource.Runtime.API;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.UI;

namespace HotFixUIForm
{
    [UIPrefabName("GeneralActivityUIForm")]
    public class ActivityPanel : GeneralActivityUIForm
    {
        /// <summary>
        /// Keys of buttons reported as shown and interactive during the current opening, in the
        /// order their Check methods ran.
        /// </summary>
        private List<string> ActiveActivities = new List<string>();
        /// <summary>
        /// Keys of buttons reported as shown but not interactive; CheckItems moves these after the
        /// interactive ones.
        /// </summary>
        private List<string> InActiveActivities = new List<string>();
        public override void OnInit(object userData)
        {
            base.OnInit(userData);            
            // The title is set once at init, so a language change while this form instance exists
            // does not update it.
            m_TitleLabelTextMeshProUGUI.text = CoreMain.Loc.GS("[ActivityPanelLogic.Activity]");
            // Buttons are created only once per form instance; everything that depends on the
            // player's current state is applied in OnOpen through CheckItems.
            LoadItems();
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);            
            // Raycast blocking is switched back on at every open, so the buttons receive input
            // whatever value the CanvasGroup held before.
            GameObject.GetOrAddComponent<CanvasGroup>().blocksRaycasts = true;
            // Both lists are cleared before CheckItems refills them; without this, keys from
            // earlier openings would pile up and be reordered again.
            ActiveActivities.Clear();
            InActiveActivities.Clear();
            CheckItems();
        }

        private void LoadItems()
        {
            // Existing children of the scroll content are removed first so that a rebuild never
            // leaves duplicate buttons.
            SecondLife.Helper.CustomHelper.ClearChilds(m_ScrollScrollRect.content);
            // Creation order is the starting sibling order; buttons that no Check method records
            // keep this relative order ahead of the recorded ones.
            LoadVillageOffice();
            LoadHospital();
            LoadPharmacy();
            LoadServiceCenter();
            LoadBank();
            LoadMarket();
            LoadVillageMarket();
            LoadBookstore();
            LoadGym();
            LoadExhibitionCenter();
            LoadPets();
            LoadRecreation();
            LoadPark();
            LoadDriveTestCenter();
            LoadStation();
            LoadEndLife();
        }

        private void LoadPets()
        {
            Action action = delegate
            {
                CoreHotFix.UI.Open<PetsPanelLogic>();
            };
            // "Pets" is the key CheckPets uses to find this button.
            LoadGenericButton(iconAtlas.GetSprite("Img_PetBeautyIcon"), "Pets", action);
        }
        
        private void LoadRecreation()
        {
            Action action = delegate
            {
                CoreHotFix.UI.Open<RecreationPanelLogic>();
            };
            LoadGenericButton(iconAtlas.GetSprite("Img_market_entertainment"), "Recreation", action);
        }

        private void LoadHospital()
        {
            Action action = delegate
            {
                CoreHotFix.UI.Open<HospitalPanel>();
            };
            LoadGenericButton(iconAtlas.GetSprite("Img_hospitalIcon"), "Hospital", action);
        }
        private void LoadBank()
        {
            Action action = delegate
            {
                CoreHotFix.UI.Open<BankChooseServicesPanel>();
            };
            // Spells out the optional arguments so the bank button plays its own click sound;
            // market, park and village office do the same with their own sounds.
            LoadGenericButton(iconAtlas.GetSprite("Img_BankIcon"), "Bank", action, EnumGenericButtonBg.Blue, true, 470f, 60, TextAlignmentOptions.Midline
                , true, true, EnumSfxAudio.Bank_UIClicked);
        }

        private void LoadGym()
        {
            Action action = delegate
            {
                CoreHotFix.UI.Open<GymPanel>();
            };
            LoadGenericButton(iconAtlas.GetSprite("Img_Gym"), "GYM", action);
        }

        private void LoadBookstore()
        {
            Action action = delegate
            {
                CoreHotFix.UI.Open<BookStorePanel>();
            };
            LoadGenericButton(iconAtlas.GetSprite("Img_BookStore"), "BookStore", action);
        }

        private void LoadMarket()
        {
            Action action = delegate
            {
                CoreHotFix.UI.Open<MaketPanel>();
            };
            LoadGenericButton(iconAtlas.GetSprite("Img_MarketIcon"), "Market", action, EnumGenericButtonBg.Blue, true,
                470f, 60, TextAlignmentOptions.Midline, true, true, EnumSfxAudio.Shop_Enter);
        }

        private void LoadVillageMarket()
        {
            Action action = delegate
            {
                CoreHotFix.UI.Open<VillageMarketPanel>();
            };
            LoadGenericButton(iconAtlas.GetSprite("Img_VillageMaket_Maket"), "VillageMarket", action);
        }

        private void LoadPharmacy()
        {
            Action action = delegate
            {
                CoreHotFix.UI.Open<PharmacyPanel>();
            };
            LoadGenericButton(iconAtlas.GetSprite("Img_PharmacyIcon"), "Pharmacy", action);
        }

        private void LoadPark()
        {
            Action action = delegate
            {
                CoreHotFix.UI.Open<ParkPanel>();
            };
            LoadGenericButton(iconAtlas.GetSprite("Img_ParkIcon"), "Park", action, EnumGenericButtonBg.Blue, true, 470f,
                60, TextAlignmentOptions.Midline, true, true, EnumSfxAudio.Bank_UIClicked);
        }

        private void LoadDriveTestCenter()
        {
            // The delegate is async so it can wait for the fade before opening the next panel, but
            // it is stored as a plain Action, so nothing awaits it.
            Action action = async delegate
            {
                // The certificate is checked again at click time; a holder gets a hint dialog and
                // the test panel is not opened.
                if (LifePlayer.SelfPlayer.CheckHadCertificate(EnumCertificate.Car))
                {
                    DialogFactory
                        .Dialog(EnumDialogType.Hint, EnumDialogStyle.Single).SetTitle(Constant.LocStr
                            .DriveTestCenter)
                        .AddText(CoreMain.Loc
                            .GS("[DrivingTest.NoNeedTest]"))
                        .Show(priorityType:EnumDialogPriorityType.Normal,sfxAudio:EnumSfxAudio.Dialog_StandardDialog);
                    return;
                }
                // This panel fades out completely before DriveTestCenterPanel is opened.
                await UIAnim.HideFade(GameObject);
                CoreHotFix.UI.Open<DriveTestCenterPanel>();
            };
            // "DriveTestCenter" is also the key CheckDriveTestCenter uses to hide this button.
            LoadGenericButton(iconAtlas.GetSprite("Img_CarShopsIcon"), "DriveTestCenter", action, EnumGenericButtonBg.Blue, true, 470f,
                60, TextAlignmentOptions.Midline, true, false);
        }

        private void LoadExhibitionCenter()
        {
            Action action = delegate
            {
                CoreHotFix.UI.Open<ExhibitionCenterPanel>();
            };
            LoadGenericButton(iconAtlas.GetSprite("Img_RealEstateCompanyIcon"), "Exhibition", action);
        }

        private void LoadVillageOffice()
        {
            Action action = delegate
            {
                CoreHotFix.UI.Open<VillageOfficePanel>();
            };
            LoadGenericButton(iconAtlas.GetSprite("Img_VillageOfficeIcon"), "VillageOffice", action, EnumGenericButtonBg.Blue, true, 470f, 60, TextAlignmentOptions.Midline
                , true, true, EnumSfxAudio.Bank_UIClicked);
        }

        private void LoadServiceCenter()
        {
            Action action = delegate
            {
                CoreHotFix.UI.Open<ServiceCenterPanel>();
            };
            LoadGenericButton(iconAtlas.GetSprite("Img_ServiceCenter"), "ServiceCenter", action, EnumGenericButtonBg.Blue, true, 470f, 60, TextAlignmentOptions.Midline
                , true, true);
        }

        private void LoadStation()
        {
            Action action = delegate
            {
                CoreHotFix.UI.Open<ChooseStationPanel>();
            };
            LoadGenericButton(iconAtlas.GetSprite("Img_CarStationIcon"), "Station", action, EnumGenericButtonBg.Blue, true, 470f, 60, TextAlignmentOptions.Midline
                , true, true);
        }

        private void LoadAirport()
        {
            Action action = delegate
            {
                
            };
            LoadGenericButton(iconAtlas.GetSprite("Img_AirportIcon"), "Airport", action, EnumGenericButtonBg.Blue, true, 470f, 60, TextAlignmentOptions.Midline
                , true, false);
        }
        

        private void LoadEndLife()
        {
            Action action = delegate
            {
                // A two-option choice dialog; only the OK option carries a callback, and "let me
                // think" just dismisses it.
                DialogFactory
                    .Dialog(EnumDialogType.Choice, EnumDialogStyle.Single).SetTitle(Constant.LocStr.Tip)
                    .AddText(
                        CoreMain.Loc.GS(
                            "[ActivityPanelLogic.SureEndLife]"))
                    .AddOption(Constant.LocStr.OK, delegate
                    {
                        // This panel is closed before the death command is built and sent.
                        CoreHotFix.UI.Close(this);
                        var mCommandPlayerDeath = new CommandPlayerDeath();
                        mCommandPlayerDeath.TargetID = LifePlayer.SelfPlayer.ID;
                        mCommandPlayerDeath.Title =
                            CoreMain.Loc.GS(
                                "[ActivityPanelLogic.EndLifeTitle]");
                        // The player's current age fills the localized template, so at age 45 its
                        // placeholder becomes 45.
                        mCommandPlayerDeath.Content = string.Format(
                            CoreMain.Loc.GS(
                                "[ActivityPanelLogic.EndLifeContent]"),LifePlayer.SelfPlayer.Age.Value);
                        mCommandPlayerDeath.DeathReason =
                            CoreMain.Loc.GS(
                                "[ActivityPanelLogic.EndLifeReason]");
                        // The death is requested as a command resolved through the container's
                        // IMessageBus rather than applied here.
                        App.Make<IMessageBus>().SendCommand(mCommandPlayerDeath);
                    })
                    .AddOption(Constant.LocStr.LetMeThink)
                    .Show(priorityType:EnumDialogPriorityType.Normal,sfxAudio:EnumSfxAudio.Dialog_StandardDialog);
            };
            // This button's key is the localized label itself, which is why CheckEndLife looks it
            // up with the same GS call.
            LoadGenericButton(iconAtlas.GetSprite("Img_EndLife"), CoreMain.Loc.GS("[ActivityPanelLogic.EndLifeButton]"), action, EnumGenericButtonBg.Blue, true, 470f, 60, TextAlignmentOptions.Midline
                , true, false);
        }
       

        /// <summary>
        /// Runs every Check method, then reorders buttons, so interactive entries follow in Check
        /// order, not creation order, with non-interactive ones after them.
        /// </summary>
        private void CheckItems()
        {
            CheckVillageOffice();
            CheckHospital();
            CheckPharmacy();
            CheckBank();
            CheckBookstore();
            CheckGym();
            CheckVillageMarket();
            CheckMarket();
            CheckExhibitionCenter();
            CheckRecreation();
            CheckPets();
            CheckServiceCenter();
            CheckPark();
            CheckDriveTestCenter();
            CheckStation();
            CheckEndLife();
            // Moving each active key, then each inactive key, to the end gives that order: if
            // Hospital and Gym are active and Bank inactive, the tail becomes Hospital, Gym, Bank.
            foreach (var VARIABLE in ActiveActivities)
            {
                // The indexer throws if a recorded key has no cached button, so every key passed
                // to CheckResult must match one given to LoadGenericButton.
                CacheItems[VARIABLE].transform.SetAsLastSibling();
            }
            foreach (var VARIABLE in InActiveActivities)
            {
                CacheItems[VARIABLE].transform.SetAsLastSibling();
            }
        }

        /// <summary>
        /// Sorts a Check outcome into the two lists; a hidden result is not recorded, so that
        /// button is not moved during reordering.
        /// </summary>
        private void CheckResult(bool isShow,bool isInteractive,string acName)
        {
            if (isShow)
            {
                if (isInteractive)
                {
                    ActiveActivities.Add(acName);
                }
                else
                {
                    InActiveActivities.Add(acName);
                }
            }
        }

        private void CheckRecreation()
        {
            string key = "Recreation";
            string title = CoreMain.Loc.GS(
                "[ActivityPanel.EntertainmentCenterT]");
            // One button covers four activity types; the city check receives all of them together.
            List<EnumActivitiesType> activitiesTypes = new List<EnumActivitiesType>();
            activitiesTypes.Add(EnumActivitiesType.Bar);
            activitiesTypes.Add(EnumActivitiesType.Cinema);
            activitiesTypes.Add(EnumActivitiesType.Internet);
            activitiesTypes.Add(EnumActivitiesType.KTV);
            // The outcome comes back through the CheckResult callback passed as the last argument.
            CheckActivityInCity(key, title, activitiesTypes,false,CheckResult);
        }
        private void CheckPets()
        {
            string key = "Pets";
            // The title comes from the current life's pet market name instead of a localization
            // key.
            string title = Life.CurrentLife.PetMarketName;
            List<EnumActivitiesType> activitiesTypes = new List<EnumActivitiesType>();
            activitiesTypes.Add(EnumActivitiesType.PetBeauty);
            activitiesTypes.Add(EnumActivitiesType.PetShopping);
            activitiesTypes.Add(EnumActivitiesType.PetShop);
            CheckActivityInCity(key, title, activitiesTypes,false,CheckResult);
        }

        private void CheckHospital()
        {
            string key = "Hospital";
            string title = Constant.LocStr.Hospital;
            List<EnumActivitiesType> activitiesTypes = new List<EnumActivitiesType>();
            activitiesTypes.Add(EnumActivitiesType.Hospital);
            activitiesTypes.Add(EnumActivitiesType.BeautyHospital);
            activitiesTypes.Add(EnumActivitiesType.AnimalHospital);
            // Hospital, beauty hospital and animal hospital share this single button.
            CheckActivityInCity(key, title, activitiesTypes,false,CheckResult);
        }

        private void CheckGym()
        {
            string key = "GYM";
            string title = Constant.LocStr.Gym;
            List<EnumActivitiesType> activitiesTypes = new List<EnumActivitiesType>();
            activitiesTypes.Add(EnumActivitiesType.GYM);
            CheckActivityInCity(key, title, activitiesTypes,false,CheckResult);
        }

        private void CheckBookstore()
        {
            string key = "BookStore";
            string title = Life.CurrentLife.BookStoreName;
            List<EnumActivitiesType> activitiesTypes = new List<EnumActivitiesType>();
            activitiesTypes.Add(EnumActivitiesType.BookShop);
            CheckActivityInCity(key, title, activitiesTypes,false,CheckResult);
        }

        private void CheckMarket()
        {
            // The market button's label is replaced with the current life's market name at each
            // open.
            CacheItems["Market"]
                .transform.Find("Label").GetComponent<TextMeshProUGUI>().text = Life.CurrentLife.MarketName;
            
            // The button is usable only from age 6; at age 5 it is shown but disabled.
            SecondLife.Helper.CustomHelper.SetButtonState(CacheItems["Market"],true,LifePlayer.SelfPlayer.Age.Value>=6);
            // Always reported as shown, with the same age test for interactivity, so it is placed
            // among the active or inactive entries.
            CheckResult(true, LifePlayer.SelfPlayer.Age.Value>=6, "Market");
            
            // In a village the market button is deactivated after it has been recorded, so it
            // stays in the ordering lists while hidden.
            if (LifePlayer.SelfPlayer.CurrentCityLevel == EnumCityLevel.Village)
            {
                CacheItems["Market"].gameObject.SetActive(false);
            }
        }

        private void CheckPharmacy()
        {
            string key = "Pharmacy";
            string title = Life.CurrentLife.PharmacyName;
            List<EnumActivitiesType> activitiesTypes = new List<EnumActivitiesType>();
            activitiesTypes.Add(EnumActivitiesType.Pharmacy);
            CheckActivityInCity(key, title, activitiesTypes,false,CheckResult);
        }
        private void CheckPark()
        {
            string key = "Park";
            string title = Life.CurrentLife.ParkName;
            List<EnumActivitiesType> activitiesTypes = new List<EnumActivitiesType>();
            activitiesTypes.Add(EnumActivitiesType.VillagePark);
            CheckActivityInCity(key, title, activitiesTypes,false,CheckResult);
        }

        private void CheckDriveTestCenter()
        {
            // A player who already holds a car certificate gets no test-center button; returning
            // early skips CheckResult, so the hidden button is not reordered.
            if (LifePlayer.SelfPlayer.CheckHadCertificate(EnumCertificate.Car))
            {
                CacheItems["DriveTestCenter"].gameObject.SetActive(false);
                return;
            }
            string key = "DriveTestCenter";
            string title = Constant.LocStr.DriveTestCenter;
            List<EnumActivitiesType> activitiesTypes = new List<EnumActivitiesType>();
            activitiesTypes.Add(EnumActivitiesType.DrivingTest);
            CheckActivityInCity(key, title, activitiesTypes,false,CheckResult);
        }

       
        private void CheckVillageOffice()
        {
            string key = "VillageOffice";
            string title = Constant.LocStr.VillageOffice;
            List<EnumActivitiesType> activitiesTypes = new List<EnumActivitiesType>();
            activitiesTypes.Add(EnumActivitiesType.VillageOffice);
            CheckActivityInCity(key, title, activitiesTypes,false,CheckResult);
        }

        private void CheckServiceCenter()
        {
            string key = "ServiceCenter";
            string title = Constant.LocStr.ServiceCenter;
            List<EnumActivitiesType> activitiesTypes = new List<EnumActivitiesType>();
            activitiesTypes.Add(EnumActivitiesType.ServiceCenter);
            CheckActivityInCity(key, title, activitiesTypes,false,CheckResult);
        }

        private void CheckBank()
        {
            string key = "Bank";
            string title = Constant.LocStr.Bank;
            List<EnumActivitiesType> activitiesTypes = new List<EnumActivitiesType>();
            activitiesTypes.Add(EnumActivitiesType.ATM);
            activitiesTypes.Add(EnumActivitiesType.Bank);
            // ATM and bank activities are both checked for the one bank button.
            CheckActivityInCity(key, title, activitiesTypes,false,CheckResult);
        }
        
        private void CheckExhibitionCenter()
        {
            string key = "Exhibition";
            // The title joins the current city's short name with a localized suffix.
            string title = LifePlayer.SelfPlayer.CurrentCityDefinition
                .ShortName + CoreMain.Loc.GS(
                "[ExhibitionCenter.Title]");
            List<EnumActivitiesType> activitiesTypes = new List<EnumActivitiesType>();
            activitiesTypes.Add(EnumActivitiesType.AutomotiveExhibition);
            CheckActivityInCity(key, title, activitiesTypes,false,CheckResult);
        }

        private void CheckStation()
        {
            string key = "Station";
            string title = Constant.LocStr.Station;
            List<EnumActivitiesType> activitiesTypes = new List<EnumActivitiesType>();
            activitiesTypes.Add(EnumActivitiesType.TrainRide);
            // The station button is checked against the train ride activity type.
            CheckActivityInCity(key, title, activitiesTypes,false,CheckResult);
        }

        private void CheckAirport()
        {
            
        }

        private void CheckVillageMarket()
        {
            string key = "VillageMarket";
            string title = CoreMain.Loc.GS("[FarmMainPanel.StallTitle]");
            List<EnumActivitiesType> activitiesTypes = new List<EnumActivitiesType>();
            activitiesTypes.Add(EnumActivitiesType.VillageMarket);
            CheckActivityInCity(key, title, activitiesTypes,false,CheckResult);
            // Outside a village the village market button is hidden whatever the city check
            // reported; ContainsKey guards the lookup, unlike the market check.
            if (LifePlayer.SelfPlayer.CurrentCityLevel!=EnumCityLevel.Village)
            {
                if (CacheItems.ContainsKey("VillageMarket"))
                {
                    CacheItems["VillageMarket"].gameObject.SetActive(false);
                }
                
            }
        }
        private void CheckEndLife()
        {
            // Ending life is always listed but becomes usable only from age 30; at age 29 it is
            // shown disabled and sorted among the inactive entries.
            CheckResult(true, LifePlayer.SelfPlayer.Age.Value >= 30,
                CoreMain.Loc.GS("[ActivityPanelLogic.EndLifeButton]"));
            SecondLife.Helper.CustomHelper.SetButtonState(CacheItems[CoreMain.Loc.GS("[ActivityPanelLogic.EndLifeButton]")],true, LifePlayer.SelfPlayer.Age.Value >= 30);
        }
        
    }
}
