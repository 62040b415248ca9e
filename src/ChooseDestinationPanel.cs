/*
 * Lists the destination cities reachable from the player's current city by rail or by road, one
 * cloned button per city. Each button shows the city's icon, its name and a fare worked out from
 * distance. It can also show a tag when the city is the player's birth place, hukou place or
 * workplace, and a race marker for open matches. The bool passed to OnOpen picks the mode. Tapping
 * a city opens the second window group with a TicketMsg, and the form's sub-group lifecycle calls
 * are forwarded to that group.
 */
using System;
using SecondLife.Data;
using SecondLife.Game.LifeCarRace;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeRegion;
using SecondLife.Helper;
using Cysharp.Threading.Tasks;
using HotFixUIForm.ChooseDestinationPanelNS;
using TMPro;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime.UI;
using UIFormBase = Wingjoy.Framework.Runtime.HotFix.UI.UIFormBase;
namespace HotFixUIForm
{
    /// <summary>
    /// 选择目的地-铁路/公路
    /// </summary>
    [UIPrefabName(Name = "ChooseDestinationPanel")]
    public class ChooseDestinationPanel : UIFormBase
    {
        public SpriteAtlas iconAtlas;
        public GameObject genericButton;
		#region 字段
        [SerializeField]
		private SecondWindowUIGroup m_SecondWindowUIGroup;
        [SerializeField]
		private TextMeshProUGUI m_TitleLabelTextMeshProUGUI;
        [SerializeField]
		private ScrollRect m_ScrollScrollRect;
        [SerializeField]
		private TextMeshProUGUI m_ChooseDestinationLabelTextMeshProUGUI;
        [SerializeField]
		private Button m_ReturnButton;
        #endregion

		#region 生命周期函数
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            // Loaded once at init; genericButton is the prefab cloned for every city row in
            // LoadDestinations.
            iconAtlas = DatabaseSet.GetAsset<SpriteAtlas>("IconAtlas");
            genericButton = DatabaseSet.GetAsset<GameObject>("CarStationButton");
            #region  添加点击监听
            // Existing listeners are cleared first so the return handler is registered only once
            // even if init runs again.
            m_ReturnButton.onClick.RemoveAllListeners();
            m_ReturnButton.AddReturnListenerWithAudio(() =>
            {
                CoreHotFix.UI.Close(this);
            },GameObject);

            #endregion
        }

        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // Rows from an earlier opening are removed so reopening the panel does not duplicate
            // buttons.
            m_ScrollScrollRect.content.ClearChilds();
            m_TitleLabelTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[ChooseStationPanel.PlaceFormat]"), LifePlayer.SelfPlayer.CurrentCityName);
            // userData must be a boxed bool (true for railway, false for road); anything else
            // fails the cast.
            LoadDestinations((bool)userData);
            // The list is built synchronously before the fade-in is awaited, so it is already
            // filled when it becomes visible.
            await UIAnim.ShowFade(GameObject);
        }

        public override void OnClose(object userData, Action closeComplete)
        {
            base.OnClose(userData, closeComplete);
            this.ClearAssetsInPlace();
        }

        private void LoadDestinations(bool isRailWay)
        {
            var cities = DatabaseSet.GetDatabase<CityDatabase>().GetAvailableCitiesToGo(LifePlayer.SelfPlayer.CurrentCityDefinition, isRailWay);
            foreach (var city in cities)
            {
                // The distance is divided by 1000 and truncated to an int, then scaled by 3.7 for
                // rail or 2.3 for road and truncated again; e.g. 123456 gives 123, so 455 by rail
                // and 282 by road.
                var dis = (int)((int)(CustomHelper.GetDistance(LifePlayer.SelfPlayer.CurrentCityDefinition.LatitudeLongitudea.x, LifePlayer.SelfPlayer.CurrentCityDefinition.LatitudeLongitudea.y,
                    city.LatitudeLongitudea.x, city.LatitudeLongitudea.y) / 1000d) * (isRailWay ? 3.7 : 2.3));
                var go = Instantiate(genericButton, m_ScrollScrollRect.content);

                var btn = go.GetComponent<Button>();
                // Child lookups are by path, so the prefab must contain MaskBg/Icon, Tag,
                // Tag/TagLabel, Lable, PriceBg/PriceLable and RaceSign.
                var iconTran = (go.transform as RectTransform).Find("MaskBg/Icon");
                var imgTran = iconTran.GetComponent<Image>();
                // The sprite load is not awaited; the row is built right away and the 187x187 icon
                // is filled in when loading finishes.
                city.Icon.LoadSprite(imgTran, new Vector2(187, 187), null, default, this).Forget();
                var tag = GetAreaCompareDesc(city, LifePlayer.SelfPlayer);
                // An empty tag means no area match, and the Tag child is hidden.
                var isShow = !string.IsNullOrEmpty(tag);
                (go.transform as RectTransform).Find("Tag").gameObject.SetActive(isShow);
                if (isShow)
                {
                    (go.transform as RectTransform).Find("Tag/TagLabel").GetComponent<TextMeshProUGUI>().text = tag;
                }
                (go.transform as RectTransform).Find("Lable").GetComponent<TextMeshProUGUI>().text = city.Name;
                btn.onClick.RemoveAllListeners();
                (go.transform as RectTransform).Find("PriceBg/PriceLable").GetComponent<TextMeshProUGUI>().text = string.Format(CoreMain.Loc.GS("[SelectPaywayUIGroupLogic.feeFormat]"),CustomHelper.MoneyFormat(dis));
                //选择目的地
                btn.AddListenerWithAudio(() =>
                {
                    // The foreach variable is scoped per iteration, so each button's closure opens
                    // the ticket window for its own city.
                    OpenBuyTicketWindow(isRailWay, city);
                });
                
                // The race sign is only switched on for car racers whose yearly match list has an
                // Open match in this city; otherwise it keeps the prefab's state.
                if (LifePlayer.SelfPlayer.IsCarRacer() &&
                    LifePlayer.SelfPlayer.carRaceCore.CarRaceMatchData.YearsMatch.Find(o => o.CityName == city.Name && o.MatchState == EnumCarRaceMatchState.Open) != null)
                {
                    (go.transform as RectTransform).Find("RaceSign").gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Checks run in a fixed priority order: birth place, then hukou, then current job place.
        /// The first match wins, and an empty string means no tag.
        /// </summary>
        private string GetAreaCompareDesc(LifeCityDefinition city, LifePlayer player)
        {
            var birth = player.BirthArea;
            var hukou = player.HukouArea;
            if (CompareArea(city, birth))
            {
                return CoreMain.Loc.GS("[ChooseDestinationPanel.BornPlaceT]");
            }
            if (CompareArea(city, hukou))
            {
                return CoreMain.Loc.GS("[ChooseDestinationPanel.HuKoPlaceT]");
            }
            var job = player.CareerPathData.CurrentJobData;
            // The workplace match looks for the city's name among the job's places.
            if (job != null && job.JobPlace.Contains(city.Name))
            {
                return CoreMain.Loc.GS("[ChooseDestinationPanel.CompanyPlaceT]");
            }
            return string.Empty;
        }

        private bool CompareArea(LifeCityDefinition city, AreaData area)
        {
            // Region and city name must both match, so a same-named city in another region does
            // not count.
            return area.Region == city.Region && area.CityName == city.Name;
        }

        private void OpenBuyTicketWindow(bool isRailWay, LifeCityDefinition city)
        {
            // When the player cannot go out, the click does nothing and no ticket window opens.
            if (!LifePlayer.SelfPlayer.CheckCanGoOut())
            {
                return;
            }
            m_SecondWindowUIGroup.Open(new TicketMsg(isRailWay,city));
        }

        /// <summary>
        /// Carries the chosen travel mode and city to the second window group through its Open
        /// call.
        /// </summary>
        public struct TicketMsg
        {
            public bool isRailWay;
            public LifeCityDefinition city;

            public TicketMsg(bool rail, LifeCityDefinition cityData)
            {
                isRailWay = rail;
                city = cityData;
            }
        }

        #endregion
        /* X4UI表单组件安装 开始 */
        /// <summary>
		/// 安装自动化字段
		/// </summary>
		public override void InstallField()
		{
			base.InstallField();
			// A new group is created on each install, bound to the SecondWindow child with this
			// form as its parent.
			m_SecondWindowUIGroup =  new SecondWindowUIGroup();
			m_SecondWindowUIGroup.BindGameObject(Transform.Find("SecondWindow").gameObject);
			m_SecondWindowUIGroup.BindParent(this);
			m_TitleLabelTextMeshProUGUI = (Transform.Find("Root/Title/TitleLabel") as RectTransform).GetComponent<TextMeshProUGUI>();
			m_ScrollScrollRect = (Transform.Find("Root/Scroll") as RectTransform).GetComponent<ScrollRect>();
			m_ChooseDestinationLabelTextMeshProUGUI = (Transform.Find("Root/Scroll/ChoosePlaceTip/ChooseDestinationLabel") as RectTransform).GetComponent<TextMeshProUGUI>();
			m_ReturnButton = (Transform.Find("Return") as RectTransform).GetComponent<Button>();
		}

		public override void InitSubUIGroup(object userData)
		{
			base.InitSubUIGroup(userData);
			// Each sub-group hook below passes the form's lifecycle step on to the second window
			// group.
			m_SecondWindowUIGroup.OnInit(userData);
		}

		public override void UpdateSubUIGroup()
		{
			base.UpdateSubUIGroup();
			m_SecondWindowUIGroup.OnUpdate();
		}
		
		public override void OpenSubUIGroup(object userData)
		{
			base.OpenSubUIGroup(userData);
			m_SecondWindowUIGroup.OnFormOpen(userData);
		}
		
		public override void DisposeSubUIGroup()
		{
			base.DisposeSubUIGroup();
			// Releases the second window group when the form's sub-groups are disposed.
			m_SecondWindowUIGroup.Release();
		}
		/* X4UI表单调度器 结束 */
	}
}
