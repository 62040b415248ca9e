/*
 * Lists farmland plots offered for yearly rent, one instantiated item per entry from the parent's
 * city database, and lets the player rent one through a confirmation dialog. RefreshPanel computes
 * the acreage still available, writes it into the header and rebuilds the list. Plots larger than
 * that remainder get a warning handler, and the others open the rent dialog. A successful rent
 * stores the plot in the city database and the history log, and the panel then refreshes. OnOpen
 * also rebinds the parent's return button, and OnInit must have run first because it loads the
 * item prefab and creates the list.
 */
using Cysharp.Threading.Tasks;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeFarm;
using SecondLife.Game.LifeDatabase;
using SecondLife.Helper;
using SecondLife.UI;
using UnityEngine;
using UnityEngine.UI;
using Unity.Mathematics;
using SecondLife.Game.LifeAudio;
using TMPro;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix.UI;
using System.Collections.Generic;
using SecondLife.Definition.ConstantVariable;

namespace HotFixUIForm.FarmMainPanelNS
{
    /// <summary>
    /// 租赁农场土地窗体UI逻辑。
    /// </summary>
    public class RentFarmLandRootUIGroup : UIGroupBase
    {
        /// <summary>
        /// Provides the city and farming databases, the shared title label, the return button and
        /// the sibling farmland group.
        /// </summary>
        [SerializeField]
        private FarmMainPanel m_Parent = null;
        [SerializeField]
        private TextMeshProUGUI m_RentFarmLandTitleLableTextMeshProUGUI = null;
        [SerializeField]
        private RectTransform m_RentFarmLandContentRectTransform = null;

        /// <summary>
        /// Item prefab loaded in OnInit and cloned once per plot.
        /// </summary>
        private GameObject farmLandItem;
        /// <summary>
        /// Live item instances, destroyed and emptied by ClearAll before each rebuild.
        /// </summary>
        public List<GameObject> farmItems;
        /// <summary>
        /// Acres still rentable, written by RefreshPanel and read by LoadYearsFarmLandItem, so the
        /// refresh must come first. If held land exceeds the limit it goes negative, and every plot
        /// then shows as over the limit.
        /// </summary>
        private int surplusCap;

        /// <summary>
        /// 安装组件。
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            // These paths must match the prefab. A renamed node makes Find return null and
            // GetComponent throw.
            m_RentFarmLandTitleLableTextMeshProUGUI = Transform.Find("RentFarmLandTitleBg/RentFarmLandTitleLable").GetComponent<TextMeshProUGUI>();
            m_RentFarmLandContentRectTransform = Transform.Find("Viewport/RentFarmLandContent").GetComponent<RectTransform>();
        }

        /// <summary>
        /// 初始化子窗体界面组件。
        /// </summary>
        /// <param name="userData">用户自定义数据。</param>
        public override void InitSubUIGroup(object userData)
        {
            base.InitSubUIGroup(userData);
        }

        /// <summary>
        /// 更新子窗体界面组件。
        /// </summary>
        public override void UpdateSubUIGroup()
        {
            base.UpdateSubUIGroup();
        }

        /// <summary>
        /// 打开子窗体界面组件。
        /// </summary>
        /// <param name="userData">用户自定义数据。</param>
        public override void OpenSubUIGroup(object userData)
        {
            base.OpenSubUIGroup(userData);
        }

        /// <summary>
        /// 销毁子窗体界面组件。
        /// </summary>
        public override void DisposeSubUIGroup()
        {
            base.DisposeSubUIGroup();
        }

        public virtual void BindParent(FarmMainPanel parent)
        {
            m_Parent = parent;
        }

        #region LifeFunction

        /// <summary>
        /// 面板标题。
        /// </summary>
        private string PanelDialogTitle => CoreMain.Loc.GS("[Constant.LocStr.ClothStore]");

        /// <summary>
        /// 初始化界面组件。
        /// </summary>
        /// <param name="userData">用户自定义数据。</param>
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            farmLandItem = DatabaseSet.GetAsset<GameObject>("FarmLandItem");
            farmItems = new List<GameObject>();
        }

        /// <summary>
        /// 打开界面组件。
        /// </summary>
        /// <param name="userData">用户自定义数据。</param>
        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // The list is rebuilt on every open, so rents made elsewhere are reflected.
            RefreshPanel();
            // With non-null userData, return goes back to the farmland group. With null,
            // OnReturnBtn routes return to the parent's own handler instead.
            if (userData != null)
            {
                m_Parent.m_TitleLabelTextMeshProUGUI.text = "租赁土地";
                // Clearing first leaves only this group's return action on the shared button.
                m_Parent.m_ReturnButton.onClick.RemoveAllListeners();
                m_Parent.m_ReturnButton.AddReturnListenerWithAudio(() =>
                {
                    Close();
                    m_Parent.m_FarmLandRootUIGroup.Open();
                });
            }
            else
            {
                OnReturnBtn();
            }
        }

        /// <summary>
        /// 关闭界面组件。
        /// </summary>
        /// <param name="userData">用户自定义数据。</param>
        public override void OnClose(object userData)
        {
            base.OnClose(userData);
        }

        private void LoadYearsFarmLandItem()
        {
            // Clearing first stops repeated refreshes from accumulating duplicate items.
            ClearAll();
            List<FarmLandYearsData> yearsFarmLandDatas = m_Parent.cityDatabase.GetYearsRentFarmLandData();
            for (int i = 0; i < yearsFarmLandDatas.Count; i++)
            {
                GameObject item = GameObject.Instantiate(farmLandItem, m_RentFarmLandContentRectTransform);
                farmItems.Add(item);
                FarmLandYearsData yearsdata = yearsFarmLandDatas[i];
                item.transform.Find("TitleLable").GetComponent<TextMeshProUGUI>().text = yearsdata.ModuleName;
                item.transform.Find("FarmLandNameLable").GetComponent<TextMeshProUGUI>().text = yearsdata.Name;
                item.transform.Find("FarmLandRentLable").GetComponent<TextMeshProUGUI>().text = string.Format("年租{0}元", yearsdata.ThisYearRent.MoneyFormat());
                Image icon = item.transform.Find("IconBg/Icon").GetComponent<Image>();
                // The template found by the plot GUID supplies the icon, the type name, and the
                // price and fertility ranges used when renting.
                FarmlandTemplate farmLand = m_Parent.cityDatabase.GetFarmLandDataByFarmLandData(yearsdata.GUID);
                // The sprite loads asynchronously and is not awaited, so the item can appear
                // before its icon.
                CustomHelper.LoadSprite(farmLand.Icon, icon, new Vector2(172, 172), null, default, m_Parent).Forget();

                item.transform.Find("FarmLandDesLable").GetComponent<TextMeshProUGUI>().text = string.Format("类型:{0}", m_Parent.farmingSeriesDatabase.GetFarmLandTypeName(farmLand.FarmlandType)) + string.Format("\n{0}亩", yearsdata.Acres);
                item.transform.Find("TitleLable/ReNameButton").gameObject.SetActive(false);
                Button button = item.transform.Find("LandButton").GetComponent<Button>();
                // The comparison is strict. With 20 acres left, a 20-acre plot is rentable and a
                // 21-acre plot is over the limit.
                if (yearsdata.Acres > surplusCap)
                {
                    item.transform.Find("Lable").GetComponent<TextMeshProUGUI>().text = "<color=#E24A4E>超出上限</color>";
                    // Over-limit items stay clickable but only show a failure dialog.
                    button.AddListenerWithAudio(() =>
                    {
                        DialogFactory.Dialog(EnumDialogType.Fail, EnumDialogStyle.RentFarmLand, EnumActivitiesType.None, EnumAnimType.NormalActions)
                       .SetTitle("租赁土地")
                       .AddText("超出农场上限无法租赁!")
                       .Show();
                    });
                }
                else
                {
                    item.transform.Find("Lable").GetComponent<TextMeshProUGUI>().text = "<color=#23A079>可租赁</color>";
                    button.AddListenerWithAudio(() =>
                    {
                        // yearsdata and farmLand are declared inside the loop body, so each
                        // closure captures its own plot rather than the last one.
                        ShowRentLandDia(yearsdata, farmLand);
                    });
                }
            }
        }

        /// <summary>
        /// Builds a dialog showing the plot icon, the player's hukou area and a detail item, with
        /// OK to rent and a second option that has no action.
        /// </summary>
        private void ShowRentLandDia(FarmLandYearsData data, FarmlandTemplate farmLandData)
        {

            var dia = DialogFactory.Dialog(EnumDialogType.Normal, EnumDialogStyle.RentFarmLand, EnumActivitiesType.None, EnumAnimType.NormalActions)
               .SetTitle(data.ModuleName)
               .AddImageReferenceWithStyle(farmLandData.Icon, EnumDialogStyle.RentFarmLand)
               .AddText(string.Format("农场位于: {0}", LifePlayer.SelfPlayer.HukouArea.FullAreaName));
            // The out parameter returns the created detail object, whose child labels are then
            // filled by path.
            dia.AddDiaFarmItem(out var go, EnumFarmItemType.Lease);
            go.transform.Find("TitleLable").GetComponent<TextMeshProUGUI>().text = data.Name;
            go.transform.Find("DesLable").GetComponent<TextMeshProUGUI>().text = string.Format("类型:{0}亩{1}", data.Acres, m_Parent.farmingSeriesDatabase.GetFarmLandTypeName(data.FarmlandType)) + "\n"
                                                                + string.Format("土地肥力:{0}", data.Fertile) + "\n" + string.Format("土地年租{0}", data.ThisYearRent.MoneyFormat());

            dia.AddOption(ConstantVariable.Constant.LocStr.OK, () =>
            {
                // The event's boolean result gates the database update and the history entry.
                if (LifeEventHelper.RentFarmLandModifyEvent(LifePlayer.SelfPlayer, data.GUID, data.FarmlandType, data.Name, data.ModuleName, farmLandData.PriceRange, data.Acres, data.Fertile, farmLandData.FertilePowerChangeRange, data.ThisYearRent, 0, true))
                {
                    // Records the plot as rented only after the event succeeds.
                    m_Parent.cityDatabase.SetYearsRentFarmLandData(data);
                    Life.CurrentLife.HistoryRecordAdd(string.Format("我租赁了{0}，租金{1}元", data.ModuleName, data.ThisYearRent.MoneyFormat()), EnumDecsribeStyle.Soft);
                }

                // Runs whether or not the rent succeeded, recomputing the remaining acreage and
                // rebuilding the list.
                RefreshPanel();
            }).AddOption(ConstantVariable.Constant.LocStr.LetMeThink, null)
            .Show();
        }

        private void RefreshPanel()
        {
            int playerCapcity = LifePlayer.SelfPlayer.HoldFarmData.UnitMuLimit;//玩家农场土地上限
            int farmLandAllCapcity = LifePlayer.SelfPlayer.GetAllLandCapcity();//玩家已有的土地
            // For example, a limit of 50 with 30 already held leaves 20.
            surplusCap = playerCapcity - farmLandAllCapcity;//剩余可租赁土地
            m_RentFarmLandTitleLableTextMeshProUGUI.text = string.Format("当前已租赁{0}亩土地,还可租赁{1}亩土地", farmLandAllCapcity, surplusCap);
            LoadYearsFarmLandItem();
        }

        /// <summary>
        /// 返回按鈕方法
        /// </summary>
        public void OnReturnBtn()
        {
            // Sets the shared title and makes return close this group and hand control to the
            // parent's OnReturnBtnForGroup.
            m_Parent.m_TitleLabelTextMeshProUGUI.text = "租赁土地";
            m_Parent.m_ReturnButton.onClick.RemoveAllListeners();
            m_Parent.m_ReturnButton.AddReturnListenerWithAudio(() =>
            {
                Close();
                m_Parent.OnReturnBtnForGroup();
            });
        }

        /// <summary>
        /// Unity's Destroy removes the objects at the end of the frame, while the list is emptied
        /// immediately.
        /// </summary>
        private void ClearAll()
        {
            for (int i = 0; i < farmItems.Count; i++)
            {
                GameObject.Destroy(farmItems[i]);
            }
            farmItems.Clear();
        }
        #endregion LifeFunction
    }
}
