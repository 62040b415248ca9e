/*
 * Runs the travel screen, which offers a yearly selection of scenic areas grouped by region and
 * city. OnInit loads the city database and the two item prefabs and wires the return button and
 * the three region toggles. OnOpen then builds the data in a fixed order. LoadTravelData gets the
 * cached or freshly drawn area names, LoadScenicAreaData turns them into records ordered by city,
 * and LoadTravelButton fills the scroll view for one region. Turning a toggle on rebuilds the list
 * for its region, clicking an area hands its record to the plan group, and the three sub UI groups
 * receive every form lifecycle call.
 */
using CatLib;
using HotFixUIForm.TravelPanelNS;
using SecondLife.API;
using SecondLife.Data;
using static SecondLife.Data.Life;
using SecondLife.Data.LifeCity;
using static SecondLife.Data.LifePlayer;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeRegion;
using SecondLife.Helper;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace HotFixUIForm
{
    /// <summary>
    /// 旅游UI
    /// </summary>
    public class TravelPanel : UIFormBase
    {
        //今年的景点数据
        public List<string> yearTravelDatas = new List<string>();

        //所有旅游地数据
        public List<ScenicArea> travelDatas = new List<ScenicArea>();

        #region 字段
        /// <summary>
        /// 计划旅行界面
        /// </summary>
        [SerializeField] public TravelPlanRootUIGroup m_TravelPlanRootUIGroup;
        /// <summary>
        /// 计划旅行邀请界面
        /// </summary>
        [SerializeField] public TravelPlanInviteRootUIGroup m_TravelPlanInviteRootUIGroup;
        /// <summary>
        /// 选择旅行同行人
        /// </summary>
        [SerializeField] public ChoosePeopleUIGroup m_ChoosePeopleUIGroup;
        [SerializeField] private TextMeshProUGUI m_TitleLabelTextMeshProUGUI;
        [SerializeField] private ToggleGroup m_TogGroupToggleGroup;
        [SerializeField] private Toggle m_TogEastCoastToggle;
        [SerializeField] private Toggle m_TogCentralSectionToggle;
        [SerializeField] private Toggle m_TogNorthWestToggle;
        [SerializeField] private ScrollRect m_ScrollScrollRect;
        [SerializeField] private RectTransform m_ContentRectTransform;
        [SerializeField] private Button m_ReturnButton;
        /// <summary>
        /// Not serialized; InstallField looks it up, and LoadTravelButton resizes it to the height
        /// of the generated rows.
        /// </summary>
        private RectTransform m_ViewBgRectTransform;
        /// <summary>
        /// Prefab for one destination button, loaded in OnInit and cloned once per area by
        /// LoadTravelButton; the heading prefab below is cloned once per city.
        /// </summary>
        public GameObject travelButton;
        public GameObject travelTitleButton;
        public CityDatabase cityDatabase;

        /// <summary>
        /// Region that last produced at least one button; LoadTravelButton falls back to it when a
        /// chosen region has nothing to show.
        /// </summary>
        public EnumRegion lastTogIdx;
        #endregion

        #region 生成代码
        public override void InstallField()
        {
            base.InstallField();
            // Each sub group is created, bound to its child object and given this form as parent;
            // the lifecycle overrides below call into these three objects.
            m_TravelPlanRootUIGroup = new TravelPlanRootUIGroup();
            m_TravelPlanRootUIGroup.BindGameObject(Transform.Find("TravelPlanRoot").gameObject);
            m_TravelPlanRootUIGroup.BindParent(this);
            m_TravelPlanInviteRootUIGroup = new TravelPlanInviteRootUIGroup();
            m_TravelPlanInviteRootUIGroup.BindGameObject(Transform.Find("TravelPlanInviteRoot").gameObject);
            m_TravelPlanInviteRootUIGroup.BindParent(this);
            m_ChoosePeopleUIGroup = new ChoosePeopleUIGroup();
            m_ChoosePeopleUIGroup.BindGameObject(Transform.Find("ChoosePeople").gameObject);
            m_ChoosePeopleUIGroup.BindParent(this);
            m_TitleLabelTextMeshProUGUI = Transform.Find("Root/Title/TitleLabel").GetComponent<TextMeshProUGUI>();
            m_TogGroupToggleGroup = Transform.Find("Root/TogGroup").GetComponent<ToggleGroup>();
            m_TogEastCoastToggle = Transform.Find("Root/TogGroup/TogEastCoast").GetComponent<Toggle>();
            m_TogCentralSectionToggle = Transform.Find("Root/TogGroup/TogCentralSection").GetComponent<Toggle>();
            m_TogNorthWestToggle = Transform.Find("Root/TogGroup/TogNorthWest").GetComponent<Toggle>();
            m_ScrollScrollRect = Transform.Find("Root/Scroll").GetComponent<ScrollRect>();
            m_ContentRectTransform = Transform.Find("Root/Scroll/Viewport/Content").GetComponent<RectTransform>();
            m_ReturnButton = Transform.Find("Return").GetComponent<Button>();
            // ViewBg sits beside Content in the viewport and is the element resized to fit the
            // generated rows.
            m_ViewBgRectTransform = Transform.Find("Root/Scroll/Viewport/ViewBg").GetComponent<RectTransform>();
        }

        /// <summary>
        /// Forwards initialisation to the three sub groups in a fixed order; the update, open and
        /// dispose overrides below do the same for their own calls.
        /// </summary>
        public override void InitSubUIGroup(object userData)
        {
            base.InitSubUIGroup(userData);
            m_TravelPlanRootUIGroup.OnInit(userData);
            m_TravelPlanInviteRootUIGroup.OnInit(userData);
            m_ChoosePeopleUIGroup.OnInit(userData);

        }

        public override void UpdateSubUIGroup()
        {
            base.UpdateSubUIGroup();
            m_TravelPlanRootUIGroup.OnUpdate();
            m_TravelPlanInviteRootUIGroup.OnUpdate();
            m_ChoosePeopleUIGroup.OnUpdate();

        }

        public override void OpenSubUIGroup(object userData)
        {
            base.OpenSubUIGroup(userData);
            m_TravelPlanRootUIGroup.OnFormOpen(userData);
            m_TravelPlanInviteRootUIGroup.OnFormOpen(userData);
            m_ChoosePeopleUIGroup.OnFormOpen(userData);
        }

        public override void DisposeSubUIGroup()
        {
            base.DisposeSubUIGroup();
            m_TravelPlanRootUIGroup.Release();
            m_TravelPlanInviteRootUIGroup.Release();
            m_ChoosePeopleUIGroup.Release();
        }
        #endregion

        #region 生命周期方法
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            cityDatabase = DatabaseSet.GetDatabase<CityDatabase>();
            // Both prefabs are fetched once here and reused by every LoadTravelButton call.
            travelButton = DatabaseSet.GetAsset<GameObject>("TravelButton");
            travelTitleButton = DatabaseSet.GetAsset<GameObject>("TravelTitleItem");
            #region 绑定按钮事件
            // Clears old listeners first so that running OnInit again does not stack a second
            // close handler; TogAddListener does the same for the toggles.
            m_ReturnButton.onClick.RemoveAllListeners();
            CustomHelper.AddReturnListenerWithAudio(m_ReturnButton, () =>
            {
                CoreHotFix.UI.Close(this);
            }, GameObject);

            #endregion
            TogAddListener();
        }
        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // Both loads must finish before the toggle is set, because the toggle listener and the
            // explicit call below read travelDatas.
            LoadTravelData();
            LoadScenicAreaData();

            // Setting isOn fires the listener only when the value changes. The explicit load below
            // builds the list even when EastCoast was already on from an earlier opening, and when
            // it was off the list is built twice.
            m_TogEastCoastToggle.isOn = true;
            LoadTravelButton(EnumRegion.EastCoast);
            // The fade is awaited inside an async void override, so the caller of OnOpen does not
            // wait for it to finish.
            await UIAnim.ShowFade(GameObject);
        }

        public override void OnClose(object userData, System.Action closeComplete)
        {
            base.OnClose(userData, closeComplete);
            this.ClearAssetsInPlace();
        }
        

        #endregion

        #region 加载数据

        private void LoadTravelData()
        {
            // The drawn selection is kept as user data of the YearTravelData behaviour on the
            // current life. It is drawn once and reused on later openings for as long as the
            // behaviour reports as triggered.
            if (!SecondLife.Data.Life.CurrentLife.IsBehaviorTriggered("YearTravelData"))
            {
                //当年无该行为数据时
                yearTravelDatas.Clear();
                var temp = GetYearScenicAreaData();
                for (int i = 0; i < temp.Count; i++)
                {
                    yearTravelDatas.Add(temp[i].Name);
                }
                SecondLife.Data.Life.CurrentLife.TriggerBehavior("YearTravelData", yearTravelDatas);
            }
            else
            {
                // The cast requires the stored user data to be a List<string>, which is the type
                // written in the branch above.
                yearTravelDatas = (List<string>)SecondLife.Data.Life.CurrentLife.GetTriggerBehaviorUserData("YearTravelData");
            }

        }
        /// <summary>
        /// 提取每年的随机5个旅游景点
        /// </summary>
        /// <returns></returns>
        private IList<ScenicArea> GetYearScenicAreaData()
        {
            // Records which of the three regions the random draw covered.
            var regionbools = new Dictionary<EnumRegion, bool>
            {
                { EnumRegion.EastCoast, false }, 
                { EnumRegion.NorthWestern, false }, 
                { EnumRegion.CentralSection, false } 
            };

            // Draws five areas at random from the whole database.
            var returnList = cityDatabase.ScenicAreass.GetRandomSpecificNumElement(5, null, false);
            for (int i = 0; i < returnList.Count; i++)
            {
                switch (returnList[i].Region)
                {
                    case EnumRegion.EastCoast:
                        regionbools[EnumRegion.EastCoast] = true;
                        break;
                    case EnumRegion.CentralSection:
                        regionbools[EnumRegion.CentralSection] = true;
                        break;
                    case EnumRegion.NorthWestern:
                        regionbools[EnumRegion.NorthWestern] = true;
                        break;
                }
            }

            // Tops up each region the draw missed with one random area of that region, so every
            // region gets at least one entry; the added area cannot repeat one of the five because
            // its region was absent from them. Example: five draws all on EastCoast gain one
            // NorthWestern and one CentralSection area, giving seven.
            foreach (var item in regionbools)
            {
                if (item.Value == false)
                {
                    //如果该区域没有随机到旅游地点
                    var tempList = cityDatabase.ScenicAreass.FindAll((o) =>
                    {
                        return o.Region == item.Key;
                    });
                    returnList.Add(tempList.GetRandomElement());
                }
            }
            return returnList;
        }

        public ScenicArea GetScenicAreaDataByName(string name)
        {
            // Returns the first area whose name matches, or null when none does.
            return cityDatabase.ScenicAreass.Find((o) => o.Name == name);
        }

        private void LoadScenicAreaData()
        {
            travelDatas.Clear();
            //根据今年旅游景点随机加载的结果加载该景点，然后按同一城市归类
            List<ScenicArea> dataBaseTravelDatas = new List<ScenicArea>();

            // Each stored name is expected to match an area, since the resolved records are read
            // for CityName below.
            for (int i = 0; i < yearTravelDatas.Count; i++)
            {
                var temp = GetScenicAreaDataByName(yearTravelDatas[i]);
                dataBaseTravelDatas.Add(temp);
            }

            // Copies the resolved areas into travelDatas, adding each only when it is not already
            // contained, so repeats are dropped and first-seen order is kept.
            for (int i = 0; i < dataBaseTravelDatas.Count; i++)
            {
                var target = dataBaseTravelDatas.Find((o) => o.CityName == dataBaseTravelDatas[i].CityName);

                for (int j = 0; j < dataBaseTravelDatas.Count; j++)
                {
                    if (!travelDatas.Contains(dataBaseTravelDatas[j]))
                    {
                        travelDatas.Add(dataBaseTravelDatas[j]);
                        Debug.Log(dataBaseTravelDatas[j].CityName);
                    }
                }
            }

            // Reorders travelDatas into groups by city, following the database order: villages,
            // cities, big cities, then metropolises. Areas whose city is in none of these lists
            // are dropped. Example: [A in X, B in Y, C in X] with X listed before Y becomes [A, C,
            // B], so every area of a city sits directly under that city's single heading.
            for (int i = 0; i < travelDatas.Count; i++)
            {
                List<ScenicArea> returnDatas = new List<ScenicArea>();
                List<string> allCityName = new List<string>();
                for (int j = 0; j < cityDatabase.Villages.Count; j++)
                {
                    allCityName.Add(cityDatabase.Villages[j].Name);
                }
                for (int j = 0; j < cityDatabase.Cities.Count; j++)
                {
                    allCityName.Add(cityDatabase.Cities[j].Name);
                }
                for (int j = 0; j < cityDatabase.BigCities.Count; j++)
                {
                    allCityName.Add(cityDatabase.BigCities[j].Name);
                }
                for (int j = 0; j < cityDatabase.Metropolis.Count; j++)
                {
                    allCityName.Add(cityDatabase.Metropolis[j].Name);
                }
                for (int j = 0; j < allCityName.Count; j++)
                {
                    // FindAll returns an empty list, not null, when no area matches, so AddRange
                    // then adds nothing.
                    var target = travelDatas.FindAll((o) => o.CityName == allCityName[j]);
                    if (target != null)
                    {
                        returnDatas.AddRange(target);
                    }
                }
                travelDatas = returnDatas;
            }
        }
        #endregion

        #region 读取按钮
        /// <summary>
        /// 加载旅行按钮
        /// </summary>
        private void LoadTravelButton(EnumRegion region)
        {
            // anyTravel records whether the region had any area; count totals headings plus
            // buttons and sets the background height.
            var anyTravel = false;
            var count = 0;
            if (m_ContentRectTransform.childCount > 0)
            {
                // Removes the rows of the previously shown region before the new ones are built.
                CustomHelper.ClearChilds(m_ContentRectTransform);
            }

            List<string> cityNameLookUp = new List<string>();
            for (int i = 0; i < travelDatas.Count; i++)
            {
                if (travelDatas[i].Region == region)
                {
                    // A city heading is added only before that city's first area; because
                    // LoadScenicAreaData grouped areas by city, the city's later areas follow
                    // directly under it.
                    if (!cityNameLookUp.Contains(travelDatas[i].CityName))
                    {
                        cityNameLookUp.Add(travelDatas[i].CityName);
                        var title = Object.Instantiate(travelTitleButton, m_ContentRectTransform);
                        title.transform.Find("Lable").GetComponent<TextMeshProUGUI>().text = travelDatas[i].CityName;
                        ++count;
                    }

                    var travelButtonObj = Object.Instantiate(travelButton, m_ContentRectTransform);
                    ++count;
                    travelButtonObj.transform.Find("Lable").GetComponent<TextMeshProUGUI>().text = travelDatas[i].Name;
                    var maskIcon = travelButtonObj.transform.Find("MaskBg/Icon").GetComponent<Image>();
                    // Starts loading the icon at a fixed size without awaiting it, so buttons
                    // appear before their icons do.
                    CustomHelper.LoadSprite(travelDatas[i].Icon, maskIcon, new Vector2(258.5f, 161.5f), null, ScopeObject: this).Forget();
                    // Copies the loop index so each click handler keeps its own value; capturing
                    // the for variable itself would give every handler its final value.
                    var idx = i;
                    travelButtonObj.GetComponent<Button>().AddListenerWithAudio(() =>
                    {
                        m_TravelPlanRootUIGroup.Open(travelDatas[idx]);
                    });
                    // Tag1 marks an area in the player's current city, and Tag2 marks one in a
                    // city where the player owns real estate.
                    travelButtonObj.transform.Find("Tag1").gameObject.SetActive(travelDatas[i].CityName == SelfPlayer.CurrentCityName);
                    travelButtonObj.transform.Find("Tag2").gameObject.SetActive(SelfPlayer.RealEstates.Find((o) => o.CityName == travelDatas[i].CityName) != null);
                    anyTravel = true;
                }
            }

            if (!anyTravel)
            {
                // The content is already cleared here, so the listener of the last region that had
                // entries is invoked with true to rebuild its list. Invoke runs the listeners
                // without changing any toggle's isOn, so the newly chosen toggle stays visually
                // on.
                switch (lastTogIdx)
                {
                    case EnumRegion.NorthWestern:
                        m_TogNorthWestToggle.onValueChanged.Invoke(true);
                        break;
                    case EnumRegion.CentralSection:
                        m_TogCentralSectionToggle.onValueChanged.Invoke(true);
                        break;
                    case EnumRegion.EastCoast:
                        m_TogEastCoastToggle.onValueChanged.Invoke(true);
                        break;
                }

                Debug.Log("该区域今年没有可以旅行的地点");
            }
            else
            {
                lastTogIdx = region;
                // The background grows 170 units per generated row; for example, 2 headings and 3
                // buttons give count 5 and a height of 850.
                m_ViewBgRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 170 * count);
            }
        }

        #endregion
        #region 按钮监听
        /// <summary>
        /// toggle按钮添加事件监听
        /// </summary>
        private void TogAddListener()
        {
            // Removing old listeners first keeps repeated OnInit calls from adding duplicates.
            m_TogCentralSectionToggle.onValueChanged.RemoveAllListeners();
            m_TogEastCoastToggle.onValueChanged.RemoveAllListeners();
            m_TogNorthWestToggle.onValueChanged.RemoveAllListeners();
            m_TogCentralSectionToggle.onValueChanged.AddListener((isOn) =>
            {

                // Only the toggle turning on plays the click and reloads; the group also reports
                // false for the toggle turning off, which must not rebuild the list.
                if (isOn)
                {
                    App.Make<AudioManager>().Play(EnumSfxAudio.ButtonClickHigh);
                    LoadTravelButton(EnumRegion.CentralSection);
                }
            });
            m_TogEastCoastToggle.onValueChanged.AddListener((isOn) =>
            {
                if (isOn)
                {
                    App.Make<AudioManager>().Play(EnumSfxAudio.ButtonClickHigh);
                    LoadTravelButton(EnumRegion.EastCoast);
                }
            });
            m_TogNorthWestToggle.onValueChanged.AddListener((isOn) =>
            {
                if (isOn)
                {
                    App.Make<AudioManager>().Play(EnumSfxAudio.ButtonClickHigh);
                    LoadTravelButton(EnumRegion.NorthWestern);
                }
            });
        }
        #endregion
    }
}
