/*
 * Lets the player plan a trip to a scenic area by picking one of three accommodation options, one
 * of three transport options and a stay of 1 to 7 days, then hands those choices to the parent
 * panel's invite group. InstallField finds the widgets by hierarchy path, OnInit wires the cancel
 * button, and OnOpen loads the cost tables from the parent's city database and rewires every
 * listener. OnOpen then resets the defaults through Rest and applies ownership limits through
 * CheckPlayerAsset. The toggle and day handlers only write the fields that hold the selected costs
 * and day count, and the Go button reads those fields when it is clicked.
 */
using System;
using System.Collections.Generic;
using CatLib;
using DG.Tweening;
using SecondLife.API;
using static SecondLife.Data.LifePlayer;
using SecondLife.Game.LifeAssets;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeRegion;
using SecondLife.Helper;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix.UI;

namespace HotFixUIForm.TravelPanelNS
{
    public class TravelPlanRootUIGroup : UIGroupBase
    {
        /// <summary>
        /// Owning panel, set in the inspector or by BindParent; it supplies the city database and
        /// the sibling groups that are opened and released.
        /// </summary>
        [SerializeField] private TravelPanel m_Parent;

        [SerializeField] private TextMeshProUGUI m_TitleLableTextMeshProUGUI;

        [SerializeField] private ToggleGroup m_TogPlaceGroupToggleGroup;

        [SerializeField] private Toggle m_TogPlace1Toggle;

        [SerializeField] private Toggle m_TogPlace2Toggle;

        [SerializeField] private Toggle m_TogPlace3Toggle;

        [SerializeField] private Button m_GoBtnButton;

        [SerializeField] private Button m_CancleBtnButton;

        [SerializeField] private ToggleGroup m_TogRestGroupToggleGroup;

        [SerializeField] private Toggle m_TogRest1Toggle;

        [SerializeField] private Toggle m_TogRest2Toggle;

        [SerializeField] private Toggle m_TogRest3Toggle;

        [SerializeField] private RectTransform m_CarRectTransform;

        [SerializeField] private Button m_BtnSubtractButton;

        [SerializeField] private Button m_BtnAddButton;

        [SerializeField] private TextMeshProUGUI m_DaysValuesTextMeshProUGUI;
        /// <summary>
        /// Not serialized, so it is assigned only in InstallField, and OnOpen needs InstallField to
        /// have run first.
        /// </summary>
        private Slider m_slider;
        /// <summary>
        /// Scenic area passed to OnOpen; its CityName drives the ownership checks in
        /// CheckPlayerAsset.
        /// </summary>
        private ScenicArea scenicAreaData;
        private TraveAccommodationCost traveAccommodationCost;
        /// <summary>
        /// Stay length, kept between 1 and 7 by the add and subtract buttons and mirrored by the
        /// slider and the days label.
        /// </summary>
        private int days;
        private TraveTrafficlCost traveTrafficlCost;
        /// <summary>
        /// Cost tables indexed 0 to 2 by the three place toggles and the three rest toggles, so
        /// each list needs at least three entries.
        /// </summary>
        private List<TraveAccommodationCost> accommodationDatas;
        private List<TraveTrafficlCost> trafficlDatas;

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            // Clearing the listeners first keeps repeated initialisation from stacking extra
            // cancel handlers.
            m_CancleBtnButton.onClick.RemoveAllListeners();
            CustomHelper.AddListenerWithAudio(m_CancleBtnButton, () =>
            {
                Close();
                // Besides closing, the cancel button asks the parent to release this group.
                m_Parent.m_TravelPlanRootUIGroup.Release();
            }, false);
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // With no userData the group opens with no scenic area, no cost tables and no
            // listeners wired.
            if (userData == null)
            {
                return;
            }

            scenicAreaData = (ScenicArea)userData;

            m_TogPlace1Toggle.onValueChanged.Invoke(true);
            m_TogRest1Toggle.onValueChanged.Invoke(true);
            // Both tables are taken again on every open, so the toggle handlers always index the
            // current city's data.
            accommodationDatas = m_Parent.cityDatabase.TraveAccommodationCosts;
            trafficlDatas = m_Parent.cityDatabase.TraveTrafficlCosts;
            days = 1;
            m_DaysValuesTextMeshProUGUI.text = $"{days}{CoreMain.Loc.GS("[Travel.UnitDay]")}";
            m_TitleLableTextMeshProUGUI.text = scenicAreaData.Name + CoreMain.Loc.GS("[Travel.Plan]");
            // Handlers are rewired before Rest so the default selections in Rest go through the
            // new listeners and read the tables loaded above.
            TogAddListener();
            AddMuisBtnListeners();
            GotoNext();
            Rest();

            // Runs after Rest, which re-enables every toggle, so the ownership limits here
            // override those defaults.
            CheckPlayerAsset();

            // The days value is pushed to the slider before its handler is added, so this initial
            // value is not routed through that handler.
            m_slider.value = days;
            m_slider.onValueChanged.AddListener((a) =>
            {
                // The slider value is truncated to an int, so a value of 3.9 gives 3 days.
                days = (int)a;
                m_DaysValuesTextMeshProUGUI.text = $"{days}{CoreMain.Loc.GS("[Travel.UnitDay]")}";
            });
        }

        public override void OnClose(object userData)
        {
            base.OnClose(userData);
            m_Parent.m_TravelPlanRootUIGroup.Release();
        }

        private void CheckPlayerAsset()
        {
            // The third transport option is available only when the player holds at least one car
            // and also has a driver license.
            if (SelfPlayer.HoldCars.Count > 0 && SelfPlayer.CheckHadCertificate(EnumCertificate.DriverLicense))
            {
                m_TogRest3Toggle.interactable = true;
            }
            else
            {
                m_TogRest3Toggle.interactable = false;
            }

            // The third accommodation option needs a real estate the player owns in the same city
            // as the scenic area.
            if (SelfPlayer.RealEstates.Find(o => o.CityName == scenicAreaData.CityName) != null)
            {
                m_TogPlace3Toggle.interactable = true;
            }
            else
            {
                m_TogPlace3Toggle.interactable = false;
            }

            // When the player is already in the destination city, only the third accommodation
            // option stays selectable and it is forced on, and the first transport option is
            // disabled with the second selected instead.
            if (SelfPlayer.CurrentCityName == scenicAreaData.CityName)
            {
                m_TogPlace2Toggle.interactable = false;
                m_TogPlace1Toggle.interactable = false;
                m_TogPlace3Toggle.interactable = true;
                // Invoke runs the handler directly, because setting isOn on a toggle that is
                // already on raises no event, and the cost must be written in either case.
                m_TogPlace3Toggle.onValueChanged.Invoke(true);
                m_TogPlace3Toggle.isOn = true;
                
                m_TogRest1Toggle.interactable = false;
                m_TogRest2Toggle.onValueChanged.Invoke(true);
                m_TogRest2Toggle.isOn = true;
            }
        }

        /// <summary>
        /// Each handler maps a toggle to a fixed list index: place toggles 1, 2 and 3 pick
        /// accommodation entries 0, 1 and 2, and rest toggles 1, 2 and 3 pick transport entries 0,
        /// 1 and 2.
        /// </summary>
        private void TogAddListener()
        {
            m_TogPlace1Toggle.onValueChanged.RemoveAllListeners();
            m_TogPlace2Toggle.onValueChanged.RemoveAllListeners();
            m_TogPlace3Toggle.onValueChanged.RemoveAllListeners();
            m_TogPlace1Toggle.onValueChanged.AddListener((isOn) =>
            {
                // A toggle group also sends false to the toggle that was switched off, and that
                // event must not overwrite the new choice.
                if (!isOn)
                {
                    return;
                }

                traveAccommodationCost = accommodationDatas[0];
                App.Make<AudioManager>().Play(EnumSfxAudio.Sfx_rb_switch_AnimalHusbandry);
            });
            m_TogPlace2Toggle.onValueChanged.AddListener((isOn) =>
            {
                if (!isOn)
                {
                    return;
                }

                traveAccommodationCost = accommodationDatas[1];
                App.Make<AudioManager>().Play(EnumSfxAudio.Sfx_rb_switch_AnimalHusbandry);
            });
            m_TogPlace3Toggle.onValueChanged.AddListener((isOn) =>
            {
                if (!isOn)
                {
                    return;
                }

                traveAccommodationCost = accommodationDatas[2];
                App.Make<AudioManager>().Play(EnumSfxAudio.Sfx_rb_switch_AnimalHusbandry);
            });
            m_TogRest1Toggle.onValueChanged.RemoveAllListeners();
            m_TogRest2Toggle.onValueChanged.RemoveAllListeners();
            m_TogRest3Toggle.onValueChanged.RemoveAllListeners();
            m_TogRest1Toggle.onValueChanged.AddListener((isOn) =>
            {
                if (!isOn)
                {
                    return;
                }

                traveTrafficlCost = trafficlDatas[0];
                App.Make<AudioManager>().Play(EnumSfxAudio.Sfx_rb_switch_AnimalHusbandry);
            });
            m_TogRest2Toggle.onValueChanged.AddListener((isOn) =>
            {
                if (!isOn)
                {
                    return;
                }

                traveTrafficlCost = trafficlDatas[1];
                App.Make<AudioManager>().Play(EnumSfxAudio.Sfx_rb_switch_AnimalHusbandry);
            });
            m_TogRest3Toggle.onValueChanged.AddListener((isOn) =>
            {
                if (!isOn)
                {
                    return;
                }

                traveTrafficlCost = trafficlDatas[2];
                App.Make<AudioManager>().Play(EnumSfxAudio.Sfx_rb_switch_AnimalHusbandry);
            });
        }

        private void GotoNext()
        {
            m_GoBtnButton.onClick.RemoveAllListeners();
            CustomHelper.AddListenerWithAudio(m_GoBtnButton, () =>
            {
                // The list order is scenic area, accommodation cost, transport cost and days, and
                // the receiving group has to read it in that order. The values are read when Go is
                // clicked, not when the listener is wired.
                m_Parent.m_TravelPlanInviteRootUIGroup.Open(new List<object>()
                {
                    scenicAreaData, traveAccommodationCost, traveTrafficlCost, days
                });
                Close();
            }, false);
        }

        private void AddMuisBtnListeners()
        {
            m_BtnAddButton.onClick.RemoveAllListeners();
            m_BtnSubtractButton.onClick.RemoveAllListeners();

            CustomHelper.AddBtnListenerWithAudio(m_BtnAddButton, () =>
            {
                days++;
                // Upper bound: pressing add at 7 days raises the count to 8, which is then clamped
                // back to 7.
                if (days > 7)
                {
                    days = 7;
                }

                m_DaysValuesTextMeshProUGUI.text = $"{days}{CoreMain.Loc.GS("[Travel.UnitDay]")}";
                // Setting the slider keeps it in step with the buttons.
                m_slider.value = days;
                UnityEngine.Debug.Log($"AddMuisBtnListeners");
            }, EnumSfxAudio.Sfx_rb_adBtn);
            CustomHelper.AddBtnListenerWithAudio(m_BtnSubtractButton, () =>
            {
                days--;
                // Lower bound: pressing subtract at 1 day gives 0, which is clamped back to 1.
                if (days < 1)
                {
                    days = 1;
                }

                m_slider.value = days;
                m_DaysValuesTextMeshProUGUI.text = $"{days}{CoreMain.Loc.GS("[Travel.UnitDay]")}";
                UnityEngine.Debug.Log($"AddMuisBtnListeners");
            }, EnumSfxAudio.Sfx_rb_subtractBtn);
        }

        /// <summary>
        /// Restores the defaults: every toggle becomes interactable, and the first accommodation
        /// and first transport options are selected, with their costs written through Invoke as
        /// well as isOn.
        /// </summary>
        private void Rest()
        {
            m_TogPlace3Toggle.interactable = true;
            m_TogPlace2Toggle.interactable = true;
            m_TogPlace1Toggle.interactable = true;

            m_TogRest1Toggle.interactable = true;
            m_TogRest2Toggle.interactable = true;
            m_TogRest3Toggle.interactable = true;
            m_TogPlace1Toggle.onValueChanged.Invoke(true);
            m_TogPlace1Toggle.isOn = true;
            m_TogRest1Toggle.onValueChanged.Invoke(true);
            m_TogRest1Toggle.isOn = true;
        }

        /// <summary>
        /// Returns true as soon as any owned estate, looked up in the real estate database by GUID
        /// and developer name, lists signName among its scenic areas. It returns false when nothing
        /// matches, including when the player owns no estates.
        /// </summary>
        private bool ExistenceRealEInSign(string signName)
        {
            for (int i = 0; i < SelfPlayer.RealEstates.Count; i++)
            {
                // Item1 of the lookup result is the estate record and may be null, so the null
                // check on the next line is needed before ScenicAreas is read.
                RealEstate realEstate = DatabaseSet.GetDatabase<RealEstateDatabase>().FindRealEstate(SelfPlayer.RealEstates[i].GUID,SelfPlayer.RealEstates[i].DeveloperName).Item1;
                if (realEstate != null&&realEstate.ScenicAreas.Contains(signName))
                {
                    return true;
                }
            }

            return false;
        }

        public override void InstallField()
        {
            base.InstallField();
            // These paths must match the prefab hierarchy: if Find returns null, the GetComponent
            // call on it throws. Assigning here overwrites any values set on the serialized
            // fields.
            m_TitleLableTextMeshProUGUI = Transform.Find("TravelPlan/TitleLable").GetComponent<TextMeshProUGUI>();
            m_TogPlaceGroupToggleGroup = Transform.Find("TravelPlan/TogPlaceGroup").GetComponent<ToggleGroup>();
            m_TogPlace1Toggle = Transform.Find("TravelPlan/TogPlaceGroup/TogPlace1").GetComponent<Toggle>();
            m_TogPlace2Toggle = Transform.Find("TravelPlan/TogPlaceGroup/TogPlace2").GetComponent<Toggle>();
            m_TogPlace3Toggle = Transform.Find("TravelPlan/TogPlaceGroup/TogPlace3").GetComponent<Toggle>();
            m_GoBtnButton = Transform.Find("TravelPlan/GoBtn").GetComponent<Button>();
            m_CancleBtnButton = Transform.Find("TravelPlan/CancleBtn").GetComponent<Button>();
            m_TogRestGroupToggleGroup = Transform.Find("TravelPlan/TogRestGroup").GetComponent<ToggleGroup>();
            m_TogRest1Toggle = Transform.Find("TravelPlan/TogRestGroup/TogRest1").GetComponent<Toggle>();
            m_TogRest2Toggle = Transform.Find("TravelPlan/TogRestGroup/TogRest2").GetComponent<Toggle>();
            m_TogRest3Toggle = Transform.Find("TravelPlan/TogRestGroup/TogRest3").GetComponent<Toggle>();
            m_CarRectTransform = Transform.Find("TravelPlan/RestDayBg/Car").GetComponent<RectTransform>();
            m_BtnSubtractButton = Transform.Find("TravelPlan/RestDayBg/BtnSubtract").GetComponent<Button>();
            m_BtnAddButton = Transform.Find("TravelPlan/RestDayBg/BtnAdd").GetComponent<Button>();
            m_DaysValuesTextMeshProUGUI = Transform.Find("TravelPlan/RestDayBg/DaysValueBg/DaysValues")
                .GetComponent<TextMeshProUGUI>();
            m_slider = Transform.Find("TravelPlan/RestDayBg/Slider").GetComponent<Slider>();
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
        /// Virtual, so a subclass can change how the parent is attached.
        /// </summary>
        public virtual void BindParent(TravelPanel parent)
        {
            m_Parent = parent;
        }
    }
}
