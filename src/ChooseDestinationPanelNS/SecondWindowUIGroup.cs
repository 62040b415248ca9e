/*
 * Runs a three-stage travel window inside the destination-choosing panel: buy a ticket, watch a
 * travel animation, then see an arrival screen. OnOpen stores the ticket message in ticketData,
 * and every later stage reads it: which city it targets and whether it is a railway trip. The
 * set-out button checks the player's money and calls LifePlayer.ChangeRegion. It then starts a
 * three-second animation that switches to the arrival view without being awaited. The confirm
 * button there closes all UI, opens the main canvas and may offer a car-race dialog. BindParent
 * must run before the first open, because the buy-ticket and travelling stages read the parent's
 * icon atlas.
 */
using System;
using System.Collections.Generic;
using CatLib;
using Cysharp.Threading.Tasks;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeCarRace;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeRegion;
using SecondLife.Helper;
using SecondLife.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;

namespace HotFixUIForm.ChooseDestinationPanelNS
{
    /// <summary>
    /// Only one of its three root images (buy ticket, travelling, arrive) is shown at a time; each
    /// stage method turns its own root on and the previous one off.
    /// </summary>
    public class SecondWindowUIGroup : UIGroupBase
    {
        /// <summary>
        /// Owning panel. Its iconAtlas supplies the direction-tag sprites, so it must be set, by
        /// serialization or BindParent, before SetBuyTicketRoot runs.
        /// </summary>
        [SerializeField]
        private ChooseDestinationPanel m_Parent;
        [SerializeField]
        private Image m_BuyTicketRootImage;
        [SerializeField]
        private Image m_IconImage;
        [SerializeField]
        private TextMeshProUGUI m_BuyTicketLabelTextMeshProUGUI;
        [SerializeField]
        private Button m_SetOutButton;
        [SerializeField]
        private TextMeshProUGUI m_SetOutLabelTextMeshProUGUI;
        [SerializeField]
        private Button m_CancelButton;
        [SerializeField]
        private TextMeshProUGUI m_CancelLabelTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_TicketPriceLabelTextMeshProUGUI;
        [SerializeField]
        private Image m_BuyTicketDirectionIconImage;
        [SerializeField]
        private TextMeshProUGUI m_StartPlaceTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_DestinationPlaceTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_EnergyCostTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_PlaceInfoTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_PlaceSignTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_PlacePersonTitleTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_PlacePersonTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_PlaceSpotTitleTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_PlaceSpotTextMeshProUGUI;
        [SerializeField]
        private Image m_TraveLingRootImage;
        [SerializeField]
        private Transform m_BusFxTransform;
        [SerializeField]
        private Transform m_CarFXTransform;
        [SerializeField]
        private Transform m_GTrainFXTransform;
        [SerializeField]
        private Transform m_PlaneFXTransform;
        [SerializeField]
        private Image m_TravelDirectionIconImage;
        [SerializeField]
        private TextMeshProUGUI m_TraveLingStartPlaceTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_TraveLingDestinationPlaceTextMeshProUGUI;
        [SerializeField]
        private Image m_ArriveRootImage;
        [SerializeField]
        private Button m_ConfirmButton;
        [SerializeField]
        private TextMeshProUGUI m_ConfirmLabelTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_ArriveDescTextMeshProUGUI;

        /// <summary>
        /// Set from userData on every OnOpen. SetBuyTicketRoot, the set-out click,
        /// StartTravelingAnim and SetArriveRoot all read it for the destination city and the
        /// isRailWay flag.
        /// </summary>
        private ChooseDestinationPanel.TicketMsg ticketData;

        /// <summary>
        /// Rebinds every widget by its hierarchy path under this.Transform, replacing any
        /// serialized reference. If a child is renamed or moved in the prefab, Find returns null
        /// and the GetComponent call on it throws a NullReferenceException.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            this.m_BuyTicketRootImage = this.Transform.Find("BuyTicketRoot").GetComponent<Image>();
            this.m_IconImage = this.Transform.Find("BuyTicketRoot/Mask/Icon").GetComponent<Image>();
            this.m_BuyTicketLabelTextMeshProUGUI = this.Transform.Find("BuyTicketRoot/BuyTicketLabel").GetComponent<TextMeshProUGUI>();
            this.m_SetOutButton = this.Transform.Find("BuyTicketRoot/SetOut").GetComponent<Button>();
            this.m_SetOutLabelTextMeshProUGUI = this.Transform.Find("BuyTicketRoot/SetOut/SetOutLabel").GetComponent<TextMeshProUGUI>();
            this.m_CancelButton = this.Transform.Find("BuyTicketRoot/Cancel").GetComponent<Button>();
            this.m_CancelLabelTextMeshProUGUI = this.Transform.Find("BuyTicketRoot/Cancel/CancelLabel").GetComponent<TextMeshProUGUI>();
            this.m_TicketPriceLabelTextMeshProUGUI = this.Transform.Find("BuyTicketRoot/TicketPriceLabel").GetComponent<TextMeshProUGUI>();
            this.m_BuyTicketDirectionIconImage = this.Transform.Find("BuyTicketRoot/BuyTicketDirectionIcon").GetComponent<Image>();
            this.m_StartPlaceTextMeshProUGUI = this.Transform.Find("BuyTicketRoot/StartPlace").GetComponent<TextMeshProUGUI>();
            this.m_DestinationPlaceTextMeshProUGUI = this.Transform.Find("BuyTicketRoot/DestinationPlace").GetComponent<TextMeshProUGUI>();
            this.m_EnergyCostTextMeshProUGUI = this.Transform.Find("BuyTicketRoot/EnergyCost").GetComponent<TextMeshProUGUI>();
            this.m_PlaceInfoTextMeshProUGUI = this.Transform.Find("BuyTicketRoot/PlaceInfo").GetComponent<TextMeshProUGUI>();
            this.m_PlaceSignTextMeshProUGUI = this.Transform.Find("BuyTicketRoot/PlaceSign").GetComponent<TextMeshProUGUI>();
            this.m_PlacePersonTitleTextMeshProUGUI = this.Transform.Find("BuyTicketRoot/PlacePersonTitle").GetComponent<TextMeshProUGUI>();
            this.m_PlacePersonTextMeshProUGUI = this.Transform.Find("BuyTicketRoot/PlacePerson").GetComponent<TextMeshProUGUI>();
            this.m_PlaceSpotTitleTextMeshProUGUI = this.Transform.Find("BuyTicketRoot/PlaceSpotTitle").GetComponent<TextMeshProUGUI>();
            this.m_PlaceSpotTextMeshProUGUI = this.Transform.Find("BuyTicketRoot/PlaceSpot").GetComponent<TextMeshProUGUI>();
            this.m_TraveLingRootImage = this.Transform.Find("TraveLingRoot").GetComponent<Image>();
            // GetComponent<Transform> on a found Transform returns that same Transform.
            this.m_BusFxTransform = this.Transform.Find("TraveLingRoot/MidBg/BusFx").GetComponent<Transform>();
            this.m_CarFXTransform = this.Transform.Find("TraveLingRoot/MidBg/CarFX").GetComponent<Transform>();
            this.m_GTrainFXTransform = this.Transform.Find("TraveLingRoot/MidBg/GTrainFX").GetComponent<Transform>();
            this.m_PlaneFXTransform = this.Transform.Find("TraveLingRoot/MidBg/PlaneFX").GetComponent<Transform>();
            this.m_TravelDirectionIconImage = this.Transform.Find("TraveLingRoot/TravelDirectionIcon").GetComponent<Image>();
            this.m_TraveLingStartPlaceTextMeshProUGUI = this.Transform.Find("TraveLingRoot/TraveLingStartPlace").GetComponent<TextMeshProUGUI>();
            this.m_TraveLingDestinationPlaceTextMeshProUGUI = this.Transform.Find("TraveLingRoot/TraveLingDestinationPlace").GetComponent<TextMeshProUGUI>();
            this.m_ArriveRootImage = this.Transform.Find("ArriveRoot").GetComponent<Image>();
            this.m_ConfirmButton = this.Transform.Find("ArriveRoot/Confirm").GetComponent<Button>();
            this.m_ConfirmLabelTextMeshProUGUI = this.Transform.Find("ArriveRoot/Confirm/ConfirmLabel").GetComponent<TextMeshProUGUI>();
            this.m_ArriveDescTextMeshProUGUI = this.Transform.Find("ArriveRoot/ArriveDesc").GetComponent<TextMeshProUGUI>();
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
        
        /// <summary>
        /// Must be called before OnOpen, since SetBuyTicketRoot dereferences m_Parent.iconAtlas
        /// straight away.
        /// </summary>
        public virtual void BindParent(ChooseDestinationPanel parent)
        {
            m_Parent = parent;
        }
        
        /// <summary>
        /// Sets the fixed, localized labels that do not depend on the ticket, and wires the cancel
        /// button to close this group.
        /// </summary>
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            m_BuyTicketLabelTextMeshProUGUI.text = CoreMain.Loc.GS("[ChooseStationPanel.BuyTicket]");
            m_SetOutLabelTextMeshProUGUI.text = Constant.LocStr.SetOut;
            m_CancelLabelTextMeshProUGUI.text = Constant.LocStr.Cancel;
            m_ConfirmLabelTextMeshProUGUI.text = Constant.LocStr.OK;
            // Clearing onClick first means a repeated OnInit does not leave an earlier close
            // handler behind before the audio listener is added again.
            m_CancelButton.onClick.RemoveAllListeners();
            m_CancelButton.AddListenerWithAudio(() =>
            {
                this.Close(null, null);
            });
        }
        
        /// <summary>
        /// userData must be a ChooseDestinationPanel.TicketMsg; any other object makes the cast
        /// throw. Each open resets the window to the buy-ticket stage.
        /// </summary>
        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            ticketData = (ChooseDestinationPanel.TicketMsg)userData;
            SetBuyTicketRoot();
        }

        /// <summary>
        /// Fills the buy-ticket stage from ticketData and the player's current city, computes the
        /// fee, and rebinds set-out so its handler captures this ticket's fee.
        /// </summary>
        private void SetBuyTicketRoot()
        {
            m_BuyTicketRootImage.gameObject.SetActive(true);
            m_TraveLingRootImage.gameObject.SetActive(false);
            m_ArriveRootImage.gameObject.SetActive(false);
            // Railway tickets get the train direction tag and all others the bus tag.
            // SetNativeSize then resizes the image to the chosen sprite.
            m_BuyTicketDirectionIconImage.sprite =
                m_Parent.iconAtlas.GetSprite(ticketData.isRailWay
                    ? "Img_ChooseDestination_TrainDirectionTag"
                    : "Img_ChooseDestination_BusDirectionTag");
            m_BuyTicketDirectionIconImage.SetNativeSize();
            // Reads CurrentCityName before any travel, so this shows the departure city.
            m_StartPlaceTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[ChooseStationPanel.PlaceFormat]"), LifePlayer.SelfPlayer.CurrentCityName);
            m_DestinationPlaceTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[ChooseStationPanel.PlaceFormat]"), ticketData.city.Name);
            // Divides the GetDistance result by 1000 and truncates it to int. For example,
            // 1,234,567.9 becomes 1234, and any result below 1000 becomes 0, which makes the fee
            // 0.
            int distance = (int)(CustomHelper.GetDistance(
                LifePlayer.SelfPlayer.CurrentCityDefinition.LatitudeLongitudea.x,
                LifePlayer.SelfPlayer.CurrentCityDefinition.LatitudeLongitudea.y,
                ticketData.city.LatitudeLongitudea.x,
                ticketData.city.LatitudeLongitudea.y) / 1000);
            // Railway costs 3.7 per distance unit and bus 2.3, truncated toward zero. For distance
            // 1234: railway 4565.8 → 4565, bus 2838.2 → 2838.
            int ticketFee = (int)(distance * (ticketData.isRailWay ? 3.7 : 2.3));
            // The amount and currency suffix sit inside a TextMesh Pro color rich-text tag; the
            // localized caption before it is not colored.
            m_TicketPriceLabelTextMeshProUGUI.text = CoreMain.Loc.GS("[SecondWindowUIGroup.CarTiketFeeT]") + " <color=#FF851D>" + CustomHelper.MoneyFormat(ticketFee) + Constant.LocStr.Yuan + "</color>";
            m_PlaceInfoTextMeshProUGUI.text = ticketData.city.GetCityRegionName() + " " + ticketData.city.Name;
            m_PlaceSignTextMeshProUGUI.text = GetCitySignAbMe(ticketData.city); 
            m_PlacePersonTextMeshProUGUI.text = GetCityPerson(ticketData.city); 
            m_PlaceSpotTextMeshProUGUI.text = GetCitySpot(ticketData.city); 
            // The icon loads asynchronously and Forget discards the task, so the image can change
            // after this method has returned.
            CustomHelper.LoadSprite(ticketData.city.Icon, m_IconImage, new Vector2(326.7f, 326.7f)).Forget();
            // Rebinding on every open replaces the previous ticket's handler, whose closure held
            // an older ticketFee.
            m_SetOutButton.onClick.RemoveAllListeners();
            m_SetOutButton.AddListenerWithAudio(() =>
            {
                // The check is strict, so a player whose money exactly equals the fee can still
                // buy. A failing check only shows the not-enough-money dialog, and the window
                // stays on the buy-ticket stage.
                if (ticketFee > LifePlayer.SelfPlayer.Money.Value)
                {
                    DialogFactory.Dialog(EnumDialogType.DialogText01, EnumDialogStyle.StyleImg06, EnumActivitiesType.Background, EnumAnimType.WoodA)
                        .SetTitle(CoreMain.Loc.GS("[Constant.LocStr.Station]"))
                        .AddText(
                            CoreMain.Loc.GS("[SecondWindowUIGroup.NoMoneyPayTiket]")
                        ).Show(EnumDialogPriorityType.Medium, null, EnumSfxAudio.NotEnoughSFX);
                }
                else
                {
                    // Captured before ChangeRegion runs, so the travelling view shows the
                    // departure city even if ChangeRegion updates CurrentCityName.
                    var fromCity = LifePlayer.SelfPlayer.CurrentCityName;
                    LifePlayer.ChangeRegion(LifePlayer.SelfPlayer, ticketData.city.Region, ticketData.city.Name, ticketFee, false, ticketData.isRailWay);
                    CoreHotFix.UI.SendUIMessage("RefreshIdentityButton", null);
                    // The animation is not awaited, so RacingCareerPanel is released at once,
                    // while the travelling stage is still playing.
                    StartTravelingAnim(fromCity).Forget();
                    CoreHotFix.UI.Release<RacingCareerPanel>(null);
                }
            });
        }

        /// <summary>
        /// Hides the buy-ticket root and shows the travelling root with start and destination
        /// labels. It turns on one effect object and plays its sound, keeps it on for three
        /// seconds, hides it, then moves to the arrival stage.
        /// </summary>
        private async UniTaskVoid StartTravelingAnim(string fromCity)
        {
            m_BuyTicketRootImage.gameObject.SetActive(false);
            m_TraveLingRootImage.gameObject.SetActive(true);
            m_TravelDirectionIconImage.sprite =
                m_Parent.iconAtlas.GetSprite(ticketData.isRailWay
                    ? "Img_ChooseDestination_TrainDirectionTag"
                    : "Img_ChooseDestination_BusDirectionTag");
            m_TravelDirectionIconImage.SetNativeSize();
            m_TraveLingStartPlaceTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[ChooseStationPanel.PlaceFormat]"), fromCity);
            m_TraveLingDestinationPlaceTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[ChooseStationPanel.PlaceFormat]"), ticketData.city.Name);
            
            // Railway trips use the train effect and Train sound; every other trip uses the bus
            // effect and Bus sound.
            GameObject animRoot = null;
            if (ticketData.isRailWay)
            {
                animRoot = m_GTrainFXTransform.gameObject;
                App.Make<AudioManager>().Play(EnumTrafficAudio.Train);
            }
            else
            {
                animRoot = m_BusFxTransform.gameObject;                
                App.Make<AudioManager>().Play(EnumTrafficAudio.Bus);
            }
            
            animRoot.gameObject.SetActive(true);
            // UniTask.Delay counts scaled game time by default, so a zero Time.timeScale would
            // hold the travelling stage on screen.
            await UniTask.Delay(TimeSpan.FromSeconds(3));
            // Turning the effect off again means the next trip does not start with a leftover
            // effect visible.
            animRoot.gameObject.SetActive(false);
            SetArriveRoot();
        }

        /// <summary>
        /// Swaps the travelling root for the arrive root, shows the destination name and rebinds
        /// confirm.
        /// </summary>
        private void SetArriveRoot()
        {
            m_TraveLingRootImage.gameObject.SetActive(false);
            m_ArriveRootImage.gameObject.SetActive(true);
            m_ArriveDescTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[ChooseStationPanel.PlaceFormat]"), ticketData.city.Name);
            m_ConfirmButton.onClick.RemoveAllListeners();
            m_ConfirmButton.AddListenerWithAudio(() =>
            {
                // Order matters here: this group closes, then all UI closes, then the main canvas
                // opens. ShowArriveDestination runs last, so any race dialog appears after
                // CloseAll has already run.
                Close(null, null);
                CoreHotFix.UI.CloseAll(false);
                CoreHotFix.UI.Open<MainCanvasPanel>(OpenMode.TopSwitch);
                ShowArriveDestination();
            });
        }
        
        /// <summary>
        /// Builds a label by joining, with no separator, the localized tags for hukou city, birth
        /// city and current job place that match this city. The hukou tag is assigned and the
        /// others are appended. For example, a city that is both hukou and birth city gives both
        /// tags back to back, and a city matching none gives an empty string.
        /// </summary>
        private string GetCitySignAbMe(LifeCityDefinition city)
        {
            LifePlayer player = LifePlayer.SelfPlayer;
            string describe = string.Empty;
            if (city.Name == player.HukouArea.CityName)
            {
                describe = CoreMain.Loc.GS("[ChooseDestinationPanel.HuKoPlaceT]");
            }
            if (city.Name == player.BirthArea.CityName)
            {
                describe += CoreMain.Loc.GS("[ChooseDestinationPanel.BornPlaceT]");
            } 
            // Each link of the career chain is null-checked, so a player without a career or a
            // current job simply gets no company tag.
            if (player.CareerPathData != null && player.CareerPathData.CurrentJobData != null &&
                player.CareerPathData.CurrentJobData.JobPlace != null && player.CareerPathData.CurrentJobData.JobPlace.Contains(city.Name))
            {
                describe += CoreMain.Loc.GS("[ChooseDestinationPanel.CompanyPlaceT]");
            }

            return describe;
        }
        
        //城市家人 
        private string GetCityPerson(LifeCityDefinition city)
        {
            LifePlayer player = LifePlayer.SelfPlayer;
            string describe = string.Empty;
            List<LifePlayer> pipe01 = GetAvaliablePlayers(Constant.LocStr.Relative, city.Name);
            List<LifePlayer> pipe02 = GetAvaliablePlayers(Constant.LocStr.FamilyMember, city.Name);
            List<LifePlayer> pipe03 = GetAvaliablePlayers(Constant.LocStr.Friend, city.Name);
            List<LifePlayer> total = new List<LifePlayer>();
            total.AddRange(pipe01);
            total.AddRange(pipe02);
            total.AddRange(pipe03);
            // total is always a fresh list and never null, so only an empty result takes the else
            // branch. If every entry is dead, describe stays empty and the check below substitutes
            // the same "nothing" text.
            if (total != null && total.Count > 0)
            {
                for (int i = 0; i < total.Count; i++)
                {
                    if (total[i].IsDead == false)
                    {
                        describe += total[i].GetAppellationName() + " ";
                        if (i >= 1)
                        {
                            return describe;
                        }
                    }
                }
            }
            else
            {
                describe = CoreMain.Loc.GS("[SecondWindowUIGroup.Nothing]");
            }
            
            if (describe == string.Empty)
            {
                describe = CoreMain.Loc.GS("[SecondWindowUIGroup.Nothing]");
            }
            return describe;
        }
        
        //景区
        private string GetCitySpot(LifeCityDefinition city)
        {
            LifePlayer player = LifePlayer.SelfPlayer;
            string describe = string.Empty;

            List<ScenicArea> pipe01 = DatabaseSet.GetDatabase<CityDatabase>().ScenicAreass.FindAll(o=>o.CityName == city.Name);
            if (pipe01 != null && pipe01.Count > 0)
            {
                for (int i = 0; i < pipe01.Count; i++)
                {
                    describe += pipe01[i].Name + " ";
                }
            }
            else
            {
                return CoreMain.Loc.GS("[SecondWindowUIGroup.Nothing]");
            }
            return describe;
        }
        /// <summary>
        /// Turns a module name into its appellation group through FamilyDatabase, fetches the self
        /// player's people with those appellations, and keeps those whose current city equals
        /// cityName.
        /// </summary>
        private List<LifePlayer> GetAvaliablePlayers(string moduleName, string cityName)
        {
            List<EnumAppellation> pipe01 = DatabaseSet.GetDatabase<FamilyDatabase>().GetAppellationGroupByName(moduleName); 
            List<LifePlayer> players = LifePlayer.SelfPlayer.GetPlayers(pipe01);
            return players.FindAll(o => o.CurrentCityName == cityName);
        }
               
        /// <summary>
        /// Only for a car racer: if any of this year's matches is in the city the player now
        /// occupies and is in the Opening state, a dialog offers to open RacingVenuePanel. The
        /// second option has a null callback, so choosing it does nothing else.
        /// </summary>
        private void ShowArriveDestination()
        {
            LifePlayer player = LifePlayer.SelfPlayer;
            if (player.IsCarRacer())
            {
                if (player.carRaceCore.CarRaceMatchData.YearsMatch.FindAll(o =>
                        o.CityName == LifePlayer.SelfPlayer.CurrentCityName && o.MatchState ==
                        EnumCarRaceMatchState.Opening).Count > 0)
                {
                    DialogFactory.Dialog(EnumDialogType.DialogMultiple, EnumDialogStyle.StyleImg39, EnumActivitiesType.Background, EnumAnimType.WoodA)
                        .SetTitle(CoreMain.Loc.GS("[LifePlayerCarRace.CarMatchT]"))
                        .AddText(string.Format(CoreMain.Loc.GS("[SecondWindowUIGroup.HaveMatchIsGoto]"),
                            LifePlayer.SelfPlayer.CurrentCityName))
                        .AddOption(Constant.LocStr.OK, () =>
                        {
                            CoreHotFix.UI.Open<RacingVenuePanel>(OpenMode.TopSwitch);
                        })
                        .AddOption(Constant.LocStr.LetMeThink, null)
                        .Show(priorityType: EnumDialogPriorityType.Medium);
                }
            }
        }
    }
}
