/*
 * Builds a debug panel whose scroll list holds one button per cheat or test action. Every button
 * is cloned from one shared prefab and changes player money, satiety, skin colour, farm
 * statistics, friends or save data, or opens test panels and dialogs. A model preview overlay
 * renders five randomly generated avatar models, each with a different body weight, through a
 * model camera into a temporary render texture. Sliders move and rescale those models, and the
 * close button releases the texture again. The event debug path first replaces the list with event
 * libraries, then with the trees in one library, and a tree button starts that event. The
 * serialized UI references are looked up by path in InstallField.
 */
using System.Collections.Generic;
using System.IO;
using CatLib;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Data.AchievementTask;
using SecondLife.Data.DailySign;
using SecondLife.Definition;
using SecondLife.Game.LifeCareer;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeEvent;
using SecondLife.Game.LifeFacial;
using SecondLife.Game.LifeFarm;
using SecondLife.Helper;
using SecondLife.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.Ads;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using WingjoyBuild.Runtime;
using WingjoyEventSource.Runtime;
using WingjoyEventSource.Runtime.API;
using WingjoyEventSource.Runtime.Implement;
using UnityExtension;
using Constant = SecondLife.Definition.ConstantVariable.Constant;

namespace HotFixUIForm
{
    /// <summary>
    /// Debug主面板。
    /// </summary>
    public class DebugPanel : UIFormBase
    {
        /// <summary>
        /// Button prefab loaded once in OnInit and cloned for every list entry by LoadDebugItems,
        /// ShowEventForests and ShowForest.
        /// </summary>
        private GameObject debugItem;
        private UnityEngine.U2D.SpriteAtlas activityAtlas;
        /// <summary>
        /// Vertical offset set by the Y slider. It is shared with GenerateOneModel so that newly
        /// generated models are placed at the current slider height.
        /// </summary>
        private float yDelta;
        /// <summary>
        /// Gender used to pick the model asset, random avatar and cloth map. The random-model
        /// dialog's buttons set it, and Regenerate reuses the last value.
        /// </summary>
        private EnumGender CurSelectedGender = EnumGender.Girl;
        /// <summary>
        /// Holds the enum's default value until the stage dropdown in the random-model dialog is
        /// changed. It feeds the model asset name and the cloth map lookup.
        /// </summary>
        private EnumLifeStage CurSelectedStage;
        /// <summary>
        /// Last value from the scale slider, applied equally on all three axes to each model under
        /// the camera root.
        /// </summary>
        private Vector3 curScale = new Vector3(4, 4, 4);

        /// <summary>
        /// Each of these properties resolves its service from the App container on every access, so
        /// the panel keeps no service reference of its own.
        /// </summary>
        private IRepository Repository
        {
            get { return App.Make<IRepository>(); }
        }

        private ILifeDashboard Dashboard
        {
            get { return App.Make<ILifeDashboard>(); }
        }

        private IFixedRandom FixedRandom
        {
            get { return App.Make<IFixedRandom>(); }
        }

        private IMessageBus MessageBus
        {
            get { return App.Make<IMessageBus>(); }
        }

        /// <summary>
        /// Loads the shared button prefab and atlas, then wires the fixed buttons and both sliders
        /// of the model overlay. Each button's listeners are cleared before its handler is added,
        /// so only one handler is left per button.
        /// </summary>
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            debugItem = DatabaseSet.GetAsset<GameObject>("GenericDebugButton");
            activityAtlas = DatabaseSet.GetAsset<UnityEngine.U2D.SpriteAtlas>("ActivityAtlas");
            m_ReturnButton.onClick.RemoveAllListeners();
            m_ReturnButton.AddReturnListenerWithAudio(() =>
            {
                CoreHotFix.UI.Close(this);
            }, this.GameObject);
            m_CloseModelUIButton.onClick.RemoveAllListeners();
            m_CloseModelUIButton.AddListenerWithAudio(() =>
            {
                // Closing the overlay hides it first, then finds the ModelCamera object under the
                // 3D root to undo what ShowModels set up.
                m_ModelRootRectTransform.gameObject.SetActive(false);
                var root = App.Make<MonoBridge>().Root3D.Find("ModelCamera");
                var modelCamera = root.GetComponent<Camera>();
                // The camera is detached from its target texture before that texture goes back to
                // the temporary pool, so the camera never keeps a reference to a released texture.
                var temp = modelCamera.targetTexture;
                modelCamera.targetTexture = null;
                RenderTexture.ReleaseTemporary(temp);
                // Destroys the generated models under the camera root, and the camera object is
                // then deactivated until ShowModels turns it on again.
                CustomHelper.ClearChilds(root);
                root.gameObject.SetActive(false);
            });

            m_RegenerateButton.onClick.RemoveAllListeners();
            m_RegenerateButton.AddListenerWithAudio(() =>
            {
                // Calls ShowModels with its defaults: no career, star or car race clothing. Only
                // base models of the last chosen gender and stage are regenerated.
                ShowModels();
            });

            m_YSliderSlider.onValueChanged.AddListener((value) =>
            {
                yDelta = value;
                var root = App.Make<MonoBridge>().Root3D.Find("ModelCamera");
                // Lays the children out in a grid three columns wide. The x value -5 + (i % 3) * 5
                // gives -5, 0 and 5, and the integer division in i / 3 puts children 0 to 2 at
                // yDelta - 9 and children 3 to 4 at yDelta. For example, i = 4 with yDelta = 2
                // gives x = 0, y = 2. The same formula is used in GenerateOneModel and the two
                // must match.
                for (var i = 0; i < root.childCount; i++)
                {
                    var child = root.GetChild(i);
                    child.localPosition = new Vector3(-5 + i % 3 * 5, yDelta - 9 + i / 3 * 9, 3);
                }
            });

            m_ScaleSliderSlider.onValueChanged.AddListener((value) =>
            {
                var root = App.Make<MonoBridge>().Root3D.Find("ModelCamera");
                curScale = new Vector3(value, value, value);
                foreach (var item in root.GetChildren())
                {
                    item.localScale = curScale;
                }
            });
        }

        /// <summary>
        /// Hides the model overlay and rebuilds the list before the fade-in starts, so the panel
        /// appears with its content already in place. Being async void, it returns to its caller
        /// before the fade ends.
        /// </summary>
        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);
            m_ModelRootRectTransform.gameObject.SetActive(false);
            LoadDebugItems();
            await UIAnim.ShowFade(GameObject);
        }

        /// <summary>
        /// Sets the dashboard's debug flag. It is called before adding a random friend and before
        /// starting an event from the tree list.
        /// </summary>
        private void DebugStart()
        {
            Dashboard.IsDebug = true;
        }


        private void LoadDebugItems()
        {
            // The list is cleared first, so reopening the panel or coming back from the event tree
            // view does not add duplicate buttons.
            CustomHelper.ClearChilds(m_ScrollScrollRect.content);

            #region 一键存档/关闭
            // Each section below follows the same steps: clone the prefab under the scroll
            // content, get its Button, set the label, clear listeners, then attach a click handler
            // through AddListenerWithAudio.
            var savedObj = GameObject.Instantiate(debugItem, m_ScrollScrollRect.content);
            var SavedButton = savedObj.GetComponent<Button>();
            // The label reflects the current state: when DebugClose is true it shows the "off"
            // character, otherwise the "on" one.
            SavedButton.GetComponentInChildren<TextMeshProUGUI>().text = "当前调试：" + ((bool)CustomHelper.DebugClose ? "关" : "开");
            SavedButton.onClick.RemoveAllListeners();
            SavedButton.AddListenerWithAudio(() =>
            {
                // Toggles the state, then closes the panel. The label is rebuilt with the new
                // state on the next open.
                CustomHelper.ToggleDebugState();
                CoreHotFix.UI.Close(this);
            }, false);
            #endregion

            #region 改变金钱
            var moneyObj = GameObject.Instantiate(debugItem, m_ScrollScrollRect.content);
            var moneyButton = moneyObj.GetComponent<Button>();
            moneyButton.GetComponentInChildren<TextMeshProUGUI>().text = "改变金钱";
            moneyButton.onClick.RemoveAllListeners();
            moneyButton.AddListenerWithAudio(() =>
            {
                // Assigned through the out parameter inside the builder chain. The OK callback
                // reads its text only when clicked, so it gets whatever value the control shows at
                // that moment.
                CountControl countControl;
                // The count control starts at 100, has a lower bound of 100 and moves in steps of
                // 100.
                DialogFactory.Dialog()
                    .SetTitle("金钱")
                    .AddText("将钱变为：")
                    .AddCountControl(100, 100, 8057889812842336300L, (long value) =>
                    {
                    }, out countControl, 100)
                    .AddOption(Constant.LocStr.OK,
                        () =>//Confirm
                        {
                            // Assigns the balance directly instead of going through
                            // MoneyModifyEvent as the add and subtract buttons do. long.Parse
                            // throws FormatException if the field text is not a plain integer.
                            LifePlayer.SelfPlayer.Money.Value = long.Parse(countControl.Value.text);
                        })
                    .AddOption(Constant.LocStr.LetMeThink)
                    .Show();
            }, false);
            #endregion

            #region 加两百W
            var addGoldObj = GameObject.Instantiate(debugItem, m_ScrollScrollRect.content);
            var addGoldButton = addGoldObj.GetComponent<Button>();
            addGoldButton.GetComponentInChildren<TextMeshProUGUI>().text = "加200W";
            addGoldButton.onClick.RemoveAllListeners();
            addGoldButton.AddListenerWithAudio(() =>
            {
                // Adds 2,000,000 through the player's money modify event.
                LifePlayer.SelfPlayer.MoneyModifyEvent(2000000);
            }, false);
            #endregion

            #region 扣掉五十W
            var subMoneyObj = GameObject.Instantiate(debugItem, m_ScrollScrollRect.content);
            var subMoneyButton = subMoneyObj.GetComponent<Button>();
            subMoneyButton.GetComponentInChildren<TextMeshProUGUI>().text = "扣50W";
            subMoneyButton.onClick.RemoveAllListeners();
            subMoneyButton.AddListenerWithAudio(() =>
            {
                // Subtracts 500,000 through the same modify event. The resulting balance is
                // whatever that event allows, which may be below zero.
                LifePlayer.SelfPlayer.MoneyModifyEvent(-500000);
            }, false);
            #endregion

            #region 0钱
            var zeroMoneyObj = GameObject.Instantiate(debugItem, m_ScrollScrollRect.content);
            var zeroMoneyButton = zeroMoneyObj.GetComponent<Button>();
            zeroMoneyButton.GetComponentInChildren<TextMeshProUGUI>().text = "钱变为0";
            zeroMoneyButton.onClick.RemoveAllListeners();
            zeroMoneyButton.AddListenerWithAudio(() =>
            {
                // Passes the negative of the current balance, so a balance of 1234 is modified by
                // -1234 and ends at zero.
                LifePlayer.SelfPlayer.MoneyModifyEvent(-LifePlayer.SelfPlayer.Money.Value);
            }, false);
            #endregion

            #region 创建新一年的订单
            var ReOrderObj = GameObject.Instantiate(debugItem, m_ScrollScrollRect.content);
            var ReOrderButton = ReOrderObj.GetComponent<Button>();
            ReOrderButton.GetComponentInChildren<TextMeshProUGUI>().text = "创建订单";
            ReOrderButton.onClick.RemoveAllListeners();
            ReOrderButton.AddListenerWithAudio(() =>
            {
                // Runs the yearly refresh steps in a fixed sequence: crop prices, season and
                // weather, weather influence, village stalls and crop orders. The player's farm
                // data is updated after the order data is rebuilt, and statistics are refreshed
                // last.
                Life.CurrentLife.ChangeCropPrice();
                Life.CurrentLife.RefreshFarmSeasonAndWeather();
                Life.CurrentLife.RefreshWeatherInfluence();
                Life.CurrentLife.RefreshYearVillageStall();
                Life.CurrentLife.RefreshYearsCropsOrderData();
                LifePlayer.SelfPlayer.FarmDataUpdate();
                Life.CurrentLife.RefreshStatisticsData();
            });
            #endregion

            #region 增加签到天数
            var signObj = GameObject.Instantiate(debugItem, m_ScrollScrollRect.content);
            var signButton = signObj.GetComponent<Button>();
            signButton.GetComponentInChildren<TextMeshProUGUI>().text = "签到加一天";
            signButton.onClick.RemoveAllListeners();
            signButton.AddListenerWithAudio(() =>
            {
                App.Make<DailySignCenter>().DebugSetSignDay();
            });
            #endregion

            #region 增加咖力点
            var addKaLiDianObj = GameObject.Instantiate(debugItem, m_ScrollScrollRect.content);
            var addKaLiDianButton = addKaLiDianObj.GetComponent<Button>();
            addKaLiDianButton.GetComponentInChildren<TextMeshProUGUI>().text = "加100咖力";
            addKaLiDianButton.onClick.RemoveAllListeners();
            addKaLiDianButton.AddListenerWithAudio(() =>
            {
                // Adds 100 to the self player's StarWeight field through the static modify event.
                LifePlayer.ModifyStarCoreFieldEvent(LifePlayer.SelfPlayer, "StarWeight", 100);
            });
            #endregion

            #region 农场
            // Read once when the list is built. The farm options capture this reference, so they
            // change the statistics of the life that was current at that time.
            var lifeData = Life.CurrentLife.CropsStatistics;
            var farmObj = GameObject.Instantiate(debugItem, m_ScrollScrollRect.content);
            var farmButton = farmObj.GetComponent<Button>();
            farmButton.GetComponentInChildren<TextMeshProUGUI>().text = "农场";
            farmButton.onClick.RemoveAllListeners();
            farmButton.AddListenerWithAudio(() =>
            {
                // The fame options close the dialog after use. The statistic options pass isClose:
                // false, so they can be clicked repeatedly while the dialog stays open.
                DialogFactory.Dialog()
                    .SetTitle("农场")
                    .AddOption("名气值+30", () =>//农场名气值增加30
                    {
                        // Passes +30 to FarmFameExpUp, and the next option passes -30 through the
                        // same call.
                        LifePlayer.SelfPlayer.FarmFameExpUp(30);
                    })
                    .AddOption("名气值-30", () =>//农场名气值减少30
                    {
                        LifePlayer.SelfPlayer.FarmFameExpUp(-30);
                    })
                    .AddOption("出售农产品斤数+500", () =>//农场小麦出售500斤
                    {
                        // Create-or-increment on the wheat key. With no FarmCropsOutFruits entry,
                        // a new inner dictionary holding 500 is added. A second click finds the
                        // key and raises the count to 1000.
                        if (lifeData.ContainsKey(EnumFarmUpLevelConditionMehod.FarmCropsOutFruits))
                        {
                            if (lifeData[EnumFarmUpLevelConditionMehod.FarmCropsOutFruits].ContainsKey("小麦"))
                                lifeData[EnumFarmUpLevelConditionMehod.FarmCropsOutFruits]["小麦"] += 500;
                            else lifeData[EnumFarmUpLevelConditionMehod.FarmCropsOutFruits].Add("小麦", 500);
                        }
                        else
                        {
                            lifeData.Add(EnumFarmUpLevelConditionMehod.FarmCropsOutFruits, new Dictionary<string, int>());
                            lifeData[EnumFarmUpLevelConditionMehod.FarmCropsOutFruits].Add("小麦", 500);
                        }
                    }, isClose: false)
                    .AddOption("播种次数+5", () =>//农场小麦播种5次
                    {
                        // Same create-or-increment pattern with a step of 5, under the sowing key.
                        if (lifeData.ContainsKey(EnumFarmUpLevelConditionMehod.FarmCropsSow))
                        {
                            if (lifeData[EnumFarmUpLevelConditionMehod.FarmCropsSow].ContainsKey("小麦"))
                                lifeData[EnumFarmUpLevelConditionMehod.FarmCropsSow]["小麦"] += 5;
                            else lifeData[EnumFarmUpLevelConditionMehod.FarmCropsSow].Add("小麦", 5);
                        }
                        else
                        {
                            lifeData.Add(EnumFarmUpLevelConditionMehod.FarmCropsSow, new Dictionary<string, int>());
                            lifeData[EnumFarmUpLevelConditionMehod.FarmCropsSow].Add("小麦", 5);
                        }
                    }, isClose: false)
                    .AddOption("供货订单+3", () =>//农场小麦供货订单+3
                    {
                        // Same pattern with a step of 3, under the XiaoMaiOrder key.
                        if (lifeData.ContainsKey(EnumFarmUpLevelConditionMehod.XiaoMaiOrder))
                        {
                            if (lifeData[EnumFarmUpLevelConditionMehod.XiaoMaiOrder].ContainsKey("小麦"))
                                lifeData[EnumFarmUpLevelConditionMehod.XiaoMaiOrder]["小麦"] += 3;
                            else lifeData[EnumFarmUpLevelConditionMehod.XiaoMaiOrder].Add("小麦", 3);
                        }
                        else
                        {
                            lifeData.Add(EnumFarmUpLevelConditionMehod.XiaoMaiOrder, new Dictionary<string, int>());
                            lifeData[EnumFarmUpLevelConditionMehod.XiaoMaiOrder].Add("小麦", 3);
                        }
                    }, isClose: false)
                    .AddOption("养护次数+3", () =>//农场小麦3次养护
                    {
                        // Same pattern with a step of 3, under the crop care key.
                        if (lifeData.ContainsKey(EnumFarmUpLevelConditionMehod.FarmCropsHeal))
                        {
                            if (lifeData[EnumFarmUpLevelConditionMehod.FarmCropsHeal].ContainsKey("小麦"))
                                lifeData[EnumFarmUpLevelConditionMehod.FarmCropsHeal]["小麦"] += 3;
                            else lifeData[EnumFarmUpLevelConditionMehod.FarmCropsHeal].Add("小麦", 3);
                        }
                        else
                        {
                            lifeData.Add(EnumFarmUpLevelConditionMehod.FarmCropsHeal, new Dictionary<string, int>());
                            lifeData[EnumFarmUpLevelConditionMehod.FarmCropsHeal].Add("小麦", 3);
                        }
                    }, isClose: false)
                    .AddOption("购买特殊作物次数+3", () =>//农场小麦3次购买特殊作物
                    {
                        // Same pattern with a step of 3, under the special crop purchase key.
                        if (lifeData.ContainsKey(EnumFarmUpLevelConditionMehod.FarmBuySpecialCrops))
                        {
                            if (lifeData[EnumFarmUpLevelConditionMehod.FarmBuySpecialCrops].ContainsKey("小麦"))
                                lifeData[EnumFarmUpLevelConditionMehod.FarmBuySpecialCrops]["小麦"] += 3;
                            else lifeData[EnumFarmUpLevelConditionMehod.FarmBuySpecialCrops].Add("小麦", 3);
                        }
                        else
                        {
                            lifeData.Add(EnumFarmUpLevelConditionMehod.FarmBuySpecialCrops, new Dictionary<string, int>());
                            lifeData[EnumFarmUpLevelConditionMehod.FarmBuySpecialCrops].Add("小麦", 3);
                        }
                    }, isClose: false)
                    .AddOption("购买地块+3", () =>//农场小麦3块土地
                    {
                        // Same pattern with a step of 3, under the land purchase key.
                        if (lifeData.ContainsKey(EnumFarmUpLevelConditionMehod.FarmBuyLand))
                        {
                            if (lifeData[EnumFarmUpLevelConditionMehod.FarmBuyLand].ContainsKey("小麦"))
                                lifeData[EnumFarmUpLevelConditionMehod.FarmBuyLand]["小麦"] += 3;
                            else lifeData[EnumFarmUpLevelConditionMehod.FarmBuyLand].Add("小麦", 3);
                        }
                        else
                        {
                            lifeData.Add(EnumFarmUpLevelConditionMehod.FarmBuyLand, new Dictionary<string, int>());
                            lifeData[EnumFarmUpLevelConditionMehod.FarmBuyLand].Add("小麦", 3);
                        }
                    }, isClose: false)
                    .AddOption("取消")//取消
                    .Show();
            });
            #endregion

            #region 刷新所有的服装数据
            var allClothObj = GameObject.Instantiate(debugItem, m_ScrollScrollRect.content);
            var allClothButton = allClothObj.GetComponent<Button>();
            allClothButton.GetComponentInChildren<TextMeshProUGUI>().text = "刷新所有服装";
            allClothButton.onClick.RemoveAllListeners();
            allClothButton.AddListenerWithAudio(() =>
            {
                Life.CurrentLife.InitAllCloth();
            });
            #endregion

            #region 给点钻石
            var sDiamondObj = GameObject.Instantiate(debugItem, m_ScrollScrollRect.content);
            var sDiamondButton = sDiamondObj.GetComponent<Button>();
            sDiamondButton.GetComponentInChildren<TextMeshProUGUI>().text = "给我1000钻石";
            sDiamondButton.onClick.RemoveAllListeners();
            sDiamondButton.AddListenerWithAudio(() =>
            {
                // Adds 1000 diamonds through the achievement task center.
                App.Make<AchivementTaskCenter>().ChangeDiamondNum(1000);
            });
            #endregion

            #region 清空加密文件
            var cleanObj = GameObject.Instantiate(debugItem, m_ScrollScrollRect.content);
            var cleanButton = cleanObj.GetComponent<Button>();
            // The label and the dialog texts below are localized keys resolved through
            // CoreMain.Loc.
            cleanButton.GetComponentInChildren<TextMeshProUGUI>().text = CoreMain.Loc.GS("[DebugPanelLogic.ClearLocData]");
            cleanButton.onClick.RemoveAllListeners();
            cleanButton.AddListenerWithAudio(() =>
            {
                DialogFactory.Dialog()
                    .SetTitle(CoreMain.Loc.GS("[DebugPanelLogic.ClearLocData]"))
                    .AddText(CoreMain.Loc.GS("[DebugPanelLogic.WillYouClearLocData]"))
                    .AddOption(Constant.LocStr.Yes, () =>
                    {
                        // The event store is released from the container before its database file
                        // is deleted, and the debug flag is set before the application quits.
                        App.Release<IEventStore>();
                        Dashboard.IsDebug = true;
                        string SaveDBPath = SQLLiteEventStore.SaveDBPath;
                        // The photo folder is deleted only when the database file existed; without
                        // that file, photos are kept. Quit is called in both cases.
                        if (File.Exists(SaveDBPath))
                        {
                            File.Delete(SaveDBPath);
                            string PhotoGraphPath = Application.persistentDataPath + "/PhotoGraph";
                            if (Directory.Exists(PhotoGraphPath))
                            {
                                Directory.Delete(PhotoGraphPath, true);
                            }
                        }
                        // Application.Quit is ignored inside the Unity editor, so there the panel
                        // stays running after the files are deleted.
                        Application.Quit();
                    })
                    .AddOption(Constant.LocStr.No)
                    .Show();
            });
            #endregion

            #region 生成随机模型
            var randomModelObj = GameObject.Instantiate(debugItem, m_ScrollScrollRect.content);
            var randomModelButton = randomModelObj.GetComponent<Button>();
            randomModelButton.GetComponentInChildren<TextMeshProUGUI>().text = "随机模型";
            randomModelButton.onClick.RemoveAllListeners();
            randomModelButton.AddListenerWithAudio(() =>
            {
                // Builds a dialog with two dropdowns cloned from the same prefab. objGender and
                // timeChange list life stages, while objAge and timeChange1 list career cloth
                // types.
                var dialog = DialogFactory.Dialog()
                    .SetTitle("模型随机")
                    .AddText("请选择年龄段");

                var CareerDatabase = DatabaseSet.GetDatabase<CareerDatabase>();
                var ModelFatWeightDatabase = DatabaseSet.GetDatabase<ModelFatWeightDatabase>();
                var objGender = GameObject.Instantiate(WingjoyUtility.Runtime.Singleton<SecondLife.Game.LifeDialog.DialogPrefabs>.Instance.TimeChangeDropDown, dialog.Content);
                Career lastCareer = null;
                var content = dialog.Content.GetComponent<VerticalLayoutGroup>();
                // Widens the spacing between the dialog's content children so the two dropdowns do
                // not crowd each other.
                content.spacing = 40;
                var timeChange = objGender.GetComponent<TMP_Dropdown>();
                var objAge = GameObject.Instantiate(WingjoyUtility.Runtime.Singleton<SecondLife.Game.LifeDialog.DialogPrefabs>.Instance.TimeChangeDropDown, dialog.Content);
                var timeChange1 = objAge.GetComponent<TMP_Dropdown>();
                timeChange1.options.Clear();
                // Dropdown index i maps back to the enum value through GetValue(i). This relies on
                // the options being added in the same order as the enum values.
                var lifeStageLength = System.Enum.GetValues(typeof(EnumCareerCloth));
                var lastIndex = 0;
                foreach (var item in lifeStageLength)
                {
                    timeChange1.options.Add(new TMP_Dropdown.OptionData(ModelFatWeightDatabase.GetEnumCareerClothName((EnumCareerCloth)item)));
                }
                timeChange1.onValueChanged.RemoveAllListeners();
                bool isStar = false;
                bool isCarRance = false;
                // lastCareer is looked up by the option's display text, so that text must match a
                // career name for clothing to load. lastCareer, isStar and isCarRance stay null
                // and false until the selection changes, so the first option never takes effect
                // without a change.
                timeChange1.onValueChanged.AddListener((int index) =>
                {
                    lastIndex = index;
                    lastCareer = CareerDatabase.FindCareerByName(timeChange1.options[lastIndex].text);
                    // Star and car race come from the enum value rather than from the career
                    // lookup. GenerateOneModel gives these two flags priority over the career.
                    if ((EnumCareerCloth)lifeStageLength.GetValue(lastIndex) == EnumCareerCloth.Star)
                    {
                        isStar = true;
                    }
                    else
                    {
                        isStar = false;
                    }
                    if ((EnumCareerCloth)lifeStageLength.GetValue(lastIndex) == EnumCareerCloth.CarRace)
                    {
                        isCarRance = true;
                    }
                    else
                    {
                        isCarRance = false;
                    }
                });

                timeChange.options.Clear();
                // Stage options are added in enum order and labelled through ToChinanese.
                // CurSelectedStage is written only on a change, so it keeps its earlier value when
                // the user leaves this dropdown untouched.
                var lifeStageLength2 = System.Enum.GetValues(typeof(EnumLifeStage));
                for (var i = 0; i < lifeStageLength2.Length; i++)
                {
                    timeChange.options.Add(new TMP_Dropdown.OptionData(ToChinanese((EnumLifeStage)lifeStageLength2.GetValue(i))));
                }
                timeChange.onValueChanged.RemoveAllListeners();
                timeChange.onValueChanged.AddListener((index) =>
                {
                    CurSelectedStage = (EnumLifeStage)lifeStageLength2.GetValue(index);
                });

                // Each gender button sets CurSelectedGender before ShowModels runs, because model
                // generation reads that field.
                dialog.AddOption("男性",//男性
                    () =>
                    {
                        CurSelectedGender = EnumGender.Boy;
                        ShowModels(lastCareer, isStar, isCarRance);
                    })
                    .AddOption("女性",//女性
                    () =>
                    {
                        CurSelectedGender = EnumGender.Girl;
                        ShowModels(lastCareer, isStar, isCarRance);
                    })
                    .AddOption("取消")//取消
                    .Show();
            });
            #endregion

            #region 随机添加好友
            var friendObj = GameObject.Instantiate(debugItem, m_ScrollScrollRect.content);
            var friendButton = friendObj.GetComponent<Button>();
            friendButton.GetComponentInChildren<TextMeshProUGUI>().text = "添加随机好友";
            friendButton.onClick.RemoveAllListeners();
            friendButton.AddListenerWithAudio(() =>
            {
                DebugStart();
                var influence = App.Make<Influence>();
                // Picks Boy when FixedRandom.Value is below 0.5, otherwise Girl.
                var gender = FixedRandom.Value < 0.5
                    ? EnumGender.Boy
                    : EnumGender.Girl;
                // One random looks value is used for both ends of the Looks range and for the
                // avatar pick. The age range is likewise pinned to the player's own age.
                var randomLooks = FixedRandom.Range(0, 100, false);
                StrangerData newData = new StrangerData()
                {
                    Gender = gender,
                    LastName = DatabaseSet.GetDatabase<NameDatabase>().GetRandomLastName(),
                    FirstName = gender == EnumGender.Boy
                        ? DatabaseSet.GetDatabase<NameDatabase>().GetRandomMaleName()
                        : DatabaseSet.GetDatabase<NameDatabase>().GetRandomFemaleName(),
                    AgeRange = new Vector2Int(LifePlayer.SelfPlayer.Age.Value, LifePlayer.SelfPlayer.Age.Value),
                    Looks = new Vector2Int(randomLooks, randomLooks),
                    Avatar = DatabaseSet.GetDatabase<AvatarDatabase>().GetRandomAvatar(gender, LifePlayer.SelfPlayer.LifeStage, randomLooks),
                    ClothData = DatabaseSet.GetDatabase<ClothDatabase>().GetRandomDefaultCloth(LifePlayer.SelfPlayer.LifeStage, gender)
                };
                // Personality data is initialised before the stranger is passed to BecomeFriend
                // with the Bestie appellation.
                newData.InitPersonalityStuff();
                influence.BecomeFriend(newData, EnumAppellation.Bestie, 85);
            });
            #endregion

            #region 事件调试
            var mEventObj = GameObject.Instantiate(debugItem, m_ScrollScrollRect.content);
            var mEvent = mEventObj.GetComponent<Button>();
            mEvent.GetComponentInChildren<TextMeshProUGUI>().text = "事件调试";
            mEvent.onClick.RemoveAllListeners();
            mEvent.AddListenerWithAudio(() =>
            {
                // The dialog is shown first and its three options are added afterwards. The first
                // option opens the age-keyed random tree libraries, the second the event tree
                // libraries.
                var dialog = DialogFactory.Dialog()
                    .SetTitle("事件调试")
                    .AddText("请选择事件库类型")
                    .Show();
                dialog.AddOption("年龄库", () =>
                {
                    ShowEventForests(true);
                });
                dialog.AddOption("活动库", () =>
                {
                    ShowEventForests(false);
                });
                dialog.AddOption("取消");
            });
            #endregion

            #region 结婚流程调试
            var weddingObj = GameObject.Instantiate(debugItem, m_ScrollScrollRect.content);
            var weddingButton = weddingObj.GetComponent<Button>();
            weddingButton.GetComponentInChildren<TextMeshProUGUI>().text = "结婚流程";
            weddingButton.onClick.RemoveAllListeners();
            weddingButton.AddListenerWithAudio(() =>
            {
                // Opens the wedding panel with a list as user data: the player's lover followed by
                // three integer 1 values.
                CoreHotFix.UI.Open<WeddingPanel>(OpenMode.TopSwitch, new List<object>()
                {
                    LifePlayer.SelfPlayer.Lover,
                    1,
                    1,
                    1
                });
            });
            #endregion

            #region 体重调试
            var weightObj = GameObject.Instantiate(debugItem, m_ScrollScrollRect.content);
            var weightButton = weightObj.GetComponent<Button>();
            weightButton.GetComponentInChildren<TextMeshProUGUI>().text = "饱腹度";
            weightButton.onClick.RemoveAllListeners();
            weightButton.AddListenerWithAudio(() =>
            {
                // The count control starts at 0 with a range of -100 to 100 and a step of 5. The
                // title text shows the current satiety.
                CountControl countControl;
                DialogFactory.Dialog()
                    .SetTitle("饱腹度")
                    .AddText(string.Format("当前饱腹度 {0} 饱腹度增加：", LifePlayer.SelfPlayer.Satiety.Value))//当前饱腹度
                    .AddCountControl(0,
                        -100,
                        100,
                        (value) => { },
                        out countControl,
                        5)//步长
                    .AddOption(Constant.LocStr.OK,
                        () =>//Confirm
                        {
                            // The chosen value is applied as a change through SatietyModifyEvent,
                            // not as a new total. int.Parse throws if the text is not an integer.
                            LifePlayer.SelfPlayer.SatietyModifyEvent(int.Parse(countControl.Value.text));
                        })
                    .AddOption(Constant.LocStr.LetMeThink)
                    .Show();
            });
            #endregion

            #region 肤色调试
            var skinObj = GameObject.Instantiate(debugItem, m_ScrollScrollRect.content);
            var skinButton = skinObj.GetComponent<Button>();
            skinButton.GetComponentInChildren<TextMeshProUGUI>().text = "肤色";
            skinButton.onClick.RemoveAllListeners();
            skinButton.AddListenerWithAudio(() =>
            {
                CountControl countControl;
                DialogFactory.Dialog()
                    .SetTitle("肤色")
                    .AddText(string.Format("当前肤色 {0} 肤色调整：", LifePlayer.SelfPlayer.CalColorValue(LifePlayer.SelfPlayer.Avatar.SkinColor)))
                    .AddCountControl(0,
                        -100,
                        100,
                        (value) => { },
                        out countControl,
                        5)//步长
                    .AddOption(Constant.LocStr.OK,
                        () =>//Confirm
                        {
                            LifePlayer.SelfPlayer.ModifySkinColor(int.Parse(countControl.Value.text));
                        })
                    .AddOption(Constant.LocStr.LetMeThink)
                    .Show();
            });
            #endregion

            #region 震动调试
            var hapticObj = GameObject.Instantiate(debugItem, m_ScrollScrollRect.content);
            var hapticButton = hapticObj.GetComponent<Button>();
            hapticButton.GetComponentInChildren<TextMeshProUGUI>().text = "震动测试";
            hapticButton.onClick.RemoveAllListeners();
            hapticButton.AddListenerWithAudio(() =>
            {
                var dialog = DialogFactory.Dialog().SetTitle("震动测试");
                // Adds one option per haptic type from Selection to HeavyImpact inclusive by
                // incrementing the enum. This relies on those values being contiguous.
                for (var one = HapticTypes.Selection; one <= HapticTypes.HeavyImpact; one++)
                {
                    // A for loop shares one variable across all iterations, so each closure needs
                    // its own copy. Without it, every option would fire the value left after the
                    // loop ends.
                    var v = one;
                    dialog.AddOption(one.ToString(), () =>
                    {
                        VibrationHelper.Haptic(v);
                    });
                }
                dialog.AddOption(Constant.LocStr.No).Show();
            });
            #endregion

            #region 跳舞考试游戏
            var testObj = GameObject.Instantiate(debugItem, m_ScrollScrollRect.content);
            var testButton = testObj.GetComponent<Button>();
            testButton.GetComponentInChildren<TextMeshProUGUI>().text = "舞蹈考试游戏";
            testButton.onClick.RemoveAllListeners();
            testButton.AddListenerWithAudio(() =>
            {
                CoreHotFix.UI.Open<DanceTestPanel>(OpenMode.TopSwitch);
            });
            #endregion

            #region 唱歌考试游戏
            var singObj = GameObject.Instantiate(debugItem, m_ScrollScrollRect.content);
            var singButton = singObj.GetComponent<Button>();
            singButton.GetComponentInChildren<TextMeshProUGUI>().text = "唱歌考试游戏";
            singButton.onClick.RemoveAllListeners();
            singButton.AddListenerWithAudio(() =>
            {
                CoreHotFix.UI.Open<SingTestPanel>(OpenMode.TopSwitch);
            });
            #endregion

            #region 成为罪犯
            var playerInPrisonObj = GameObject.Instantiate(debugItem, m_ScrollScrollRect.content);
            var playerInPrisonButton = playerInPrisonObj.GetComponent<Button>();
            playerInPrisonButton.GetComponentInChildren<TextMeshProUGUI>().text = "成为罪犯";
            playerInPrisonButton.onClick.RemoveAllListeners();
            playerInPrisonButton.AddListenerWithAudio(() =>
            {
                // Builds an imprisonment command for the self player with a theft title, a term of
                // 4 and a fine of 30000. It is sent through the message bus instead of changing
                // player state here.
                var cmd = new SecondLife.Commands.CommandPlayerInPrison()
                {
                    TargetID = LifePlayer.SelfPlayer.ID,
                    Title = "盗窃罪",
                    PrisonTerm = 4,
                    Fine = 30000
                };

                var messageBus = App.Make<IMessageBus>();
                messageBus.SendCommand(cmd);
            });
            #endregion
        }

        /// <summary>
        /// Replaces the list with one button per event library. true selects the random trees,
        /// labelled by their age range key, so a key of (6, 12) becomes "6-12岁事件库". false selects
        /// the event trees, labelled by their key plus a suffix. Dictionary.Add throws if two
        /// libraries produce the same label.
        /// </summary>
        private void ShowEventForests(bool isRandom)
        {
            Dictionary<string, Forest> ForestList;
            if (isRandom)
            {
                // Capacity is taken from the source collection, since the label map holds exactly
                // one entry per library.
                ForestList = new Dictionary<string, Forest>(DatabaseSet.RandomTree.Count);
                foreach (var item in DatabaseSet.RandomTree)
                {
                    ForestList.Add($"{item.Key.x}-{item.Key.y}岁事件库", item.Value);
                }
            }
            else
            {
                ForestList = new Dictionary<string, Forest>(DatabaseSet.EventTree.Count);
                foreach (var item in DatabaseSet.EventTree)
                {
                    ForestList.Add(item.Key + "事件库", item.Value);
                }
            }

            CustomHelper.ClearChilds(m_ScrollScrollRect.content);
            foreach (var item in ForestList)
            {
                var oriForest = item.Value;
                var obj = GameObject.Instantiate(debugItem, m_ScrollScrollRect.content);
                var btn = obj.GetComponent<Button>();
                btn.GetComponentInChildren<TextMeshProUGUI>().text = item.Key;
                btn.onClick.RemoveAllListeners();
                btn.AddListenerWithAudio(() =>
                {
                    // isRandom is passed on so ShowForest knows which library kind the trees came
                    // from.
                    ShowForest(oriForest, isRandom);
                }, false);
            }
        }

        /// <summary>
        /// Replaces the list with one button per tree, labelled by the root event's title, and a
        /// cancel button that rebuilds the main list. The `as` cast yields null for a root that is
        /// not a LifeEventNode, and reading Value then throws.
        /// </summary>
        private void ShowForest(Forest forest, bool isRandom)
        {
            CustomHelper.ClearChilds(m_ScrollScrollRect.content);
            foreach (var item in forest.Trees)
            {
                var oriTree = item;
                var inTree = GetLifeTree(oriTree, forest, isRandom);
                var obj = GameObject.Instantiate(debugItem, m_ScrollScrollRect.content);
                var btn = obj.GetComponent<Button>();
                btn.GetComponentInChildren<TextMeshProUGUI>().text = (inTree.Root as LifeEventNode).Value.Title;
                btn.onClick.RemoveAllListeners();
                btn.AddListenerWithAudio(() =>
                {
                    // Before starting the event, the flow enables debug mode, closes every open
                    // form and opens the main canvas.
                    DebugStart();
                    CoreHotFix.UI.CloseAll(false);
                    CoreHotFix.UI.Open<MainCanvasPanel>();
                    // Reads Life.CurrentLife into a discard so its getter runs before the tree's
                    // data is initialised.
                    var _ = Life.CurrentLife;
                    // If the tree's data fails to initialise, an error is logged and no event
                    // starts. Otherwise the root node is passed to the event handler with a null
                    // first argument.
                    if (!inTree.InitDataResult())
                    {
                        Debug.LogError("获取数据节点失败！");
                        return;
                    }
                    var rootNode = inTree.Root as LifeEventNode;
                    var node = rootNode;
                    App.Make<ILifeEventHander>().ProgressEvent(null, node);
                });
            }

            var cancelObj = GameObject.Instantiate(debugItem, m_ScrollScrollRect.content);
            var cancelBtn = cancelObj.GetComponent<Button>();
            cancelBtn.GetComponentInChildren<TextMeshProUGUI>().text = "取消";
            cancelBtn.onClick.RemoveAllListeners();
            cancelBtn.AddListenerWithAudio(() =>
            {
                LoadDebugItems();
            }, false);
        }

        private LifeTree GetLifeTree(LifeTree oriTree, Forest ownerForest, bool isRandom)
        {
            return oriTree;
        }

        /// <summary>
        /// Shows the overlay, gives the model camera a fresh 1080 x 1820 temporary render texture,
        /// clears old models and generates five new ones, then shows the texture in the raw image.
        /// A null career is allowed, in which case no career clothing is added.
        /// </summary>
        private void ShowModels(Career career = null, bool isStar = false, bool isCarRace = false)
        {
            //职业可以为null
            m_ModelRootRectTransform.gameObject.SetActive(true);
            var root = App.Make<MonoBridge>().Root3D.Find("ModelCamera");
            var modelCamera = root.GetComponent<Camera>();
            modelCamera.targetTexture = RenderTexture.GetTemporary(1080, 1820);
            root.gameObject.SetActive(true);
            CustomHelper.ClearChilds(root);
            // Five models fill the 3-column grid as one row of three and one row of two.
            // GenerateOneModel is async void, so loading continues after this method returns.
            for (var i = 0; i < 5; i++)
            {
                GenerateOneModel(i, root.transform, career, isStar, isCarRace);
            }
            m_ModelTexRawImage.texture = modelCamera.targetTexture;
        }

        /// <summary>
        /// Spawns one model at the grid slot for its index, applies a random avatar and a body
        /// weight, then optionally adds career clothing.
        /// </summary>
        private async void GenerateOneModel(int index, Transform parent, Career career, bool isStar = false, bool isCarRance = false)
        {
            // Body weight per index is 5, 25, 74, 94 and 100. An index outside 0 to 4 keeps 0.
            int fat = 0;
            if (index == 0)
            {
                fat = 5;
            }
            else if (index == 1)
            {
                fat = 25;
            }
            else if (index == 2)
            {
                fat = 74;
            }
            else if (index == 3)
            {
                fat = 94;
            }
            else if (index == 4)
            {
                fat = 100;
            }

            // The asset name combines gender and stage, so Girl with Baby loads "Model_Girl_Baby".
            var modelName = $"Model_{CurSelectedGender}_{CurSelectedStage}";
            var ins = GameObject.Instantiate(DatabaseSet.GetAsset<GameObject>(modelName), parent).transform;
            ins.gameObject.name = $"Model_{index}";
            ins.localPosition = new Vector3(-5 + index % 3 * 5, yDelta - 9 + index / 3 * 9, 3);
            // Generates a random avatar for the current gender and stage, with a fixed third
            // argument of 50.
            var avatar = DatabaseSet.GetDatabase<AvatarDatabase>().GetRandomAvatar(CurSelectedGender, CurSelectedStage, 50);
            var bodyMat = GetMaterial(ins, EnumModelPart.Body, avatar);
            var clothMat = GetMaterial(ins, EnumModelPart.Cloth, avatar);
            // The body and cloth materials are fetched first and handed to SetAvatar. ChangeFat
            // runs only after SetAvatar has completed.
            await avatar.SetAvatar(bodyMat, clothMat, ins);
            // The shadow child's path depends on gender. A missing shadow is simply skipped.
            var shadow = CurSelectedGender == EnumGender.Boy ? ins.Find("Root/Shadow_Boy") : ins.Find("Root/Shadow_Gril");
            if (shadow != null)
            {
                shadow.gameObject.SetActive(false);
            }
            ChangeFat(fat, avatar, ins);

            // Star clothing takes priority over car race clothing, which takes priority over the
            // career. With none of the three, the method returns and the model keeps only its base
            // outfit.
            GameObject clothPrefab = new GameObject();
            if (isStar)
            {
                var starDatabase = DatabaseSet.GetDatabase<StarCareerDatabase>();
                clothPrefab = await CustomHelper.LoadGameObject(CurSelectedGender == EnumGender.Girl ? starDatabase.CareerCloth : starDatabase.CareerMaleCloth);
            }
            else if (isCarRance)
            {
                var carRaceDatabase = DatabaseSet.GetDatabase<CarRaceDatabase>();
                clothPrefab = await CustomHelper.LoadGameObject(CurSelectedGender == EnumGender.Girl ? carRaceDatabase.CareerCloth : carRaceDatabase.CareerMaleCloth);
            }
            else if (career == null)
            {
                return;
            }
            else
            {
                clothPrefab = await CustomHelper.LoadGameObject(CurSelectedGender == EnumGender.Girl ? career.CareerCloth : career.CareerMaleCloth);
            }

            var clothObj = GameObject.Instantiate(clothPrefab);
            clothObj.name = "CareerCloth";
            clothObj.transform.SetParent(ins, false);
            // The cloth's Animator is given the same avatar as the model's Root, and its
            // RetargetingHPH is pointed at that Root object.
            clothObj.GetComponent<Animator>().avatar = ins.Find("Root").GetComponent<Animator>().avatar;
            clothObj.GetComponent<RetargetingHPH>().SetSource(ins.Find("Root").gameObject);
        }

        /// <summary>
        /// Maps each life stage to its dropdown label. Any value not listed gets the fallback
        /// label.
        /// </summary>
        internal static string ToChinanese(EnumLifeStage lifeStage)
        {
            switch (lifeStage)
            {
                case EnumLifeStage.Baby:
                    return "婴儿";
                case EnumLifeStage.Child:
                    return "幼年";
                case EnumLifeStage.Young:
                    return "青年";
                case EnumLifeStage.Middle:
                    return "中年";
                case EnumLifeStage.Old:
                    return "老年";
                default:
                    return "拓展枚举";//拓展枚举
            }
        }

        /// <summary>
        /// Finds the material for one body part of the current gender and stage. The cloth map
        /// entry is chosen by the avatar's ClothID, and the renderer path comes from GetRealPath
        /// with the avatar's HairID. It returns null with an error log if the part has no entry.
        /// </summary>
        private Material GetMaterial(Transform Root, EnumModelPart bodyPart, LifeAvatar avatar)
        {
            var clothMap = DatabaseSet.GetDatabase<ModelFatWeightDatabase>()
                .GetClothMap(CurSelectedGender, CurSelectedStage);
            var clothUnion = clothMap.ClothUnions[avatar.ClothID];
            var materialData = clothUnion.MaterialUnions.Find(o => o.Part == bodyPart);
            if (materialData == null)
            {
                UnityEngine.Debug.LogError("胖瘦数据库没找到对应的身体部分");
                return null;
            }

            // Unlike ChangeFat, a path that is not found is not checked here, so GetComponent is
            // called on a null Transform.
            var meshRenderer = Root.Find(materialData.GetRealPath(avatar.HairID, -2))
                .GetComponent<SkinnedMeshRenderer>();

            // Composite entries pick one slot by MaterialIndex. Otherwise the single material is
            // used. Unity's Renderer.material and materials return per-renderer instances, so the
            // change touches only this model.
            if (materialData.IsCompositeMaterial)
            {
                return meshRenderer.materials[materialData.MaterialIndex];
            }
            return meshRenderer.material;
        }

        /// <summary>
        /// Converts a weight value to a body type, then writes that type's change value to the
        /// _ChangeWeight shader float on every material of the avatar's cloth set. Entries whose
        /// renderer path is missing are skipped. Indexing FatChangeValueDictionary throws if the
        /// body type has no entry.
        /// </summary>
        private void ChangeFat(int value, LifeAvatar avatar, Transform root)
        {
            var fatWeightDatabase = DatabaseSet.GetDatabase<ModelFatWeightDatabase>();
            var bodyType = fatWeightDatabase.GetBodyType(value);
            var clothMap = fatWeightDatabase
                .GetClothMap(avatar.Gender, avatar.LifeStage);
            var clothUnion = clothMap.ClothUnions[avatar.ClothID];
            foreach (var materialData in clothUnion.MaterialUnions)
            {
                var meshRenderer = root.Find(materialData.GetRealPath(avatar.HairID, -2))
                    ?.GetComponent<SkinnedMeshRenderer>();
                if (meshRenderer == null) continue;
                Material material;
                if (materialData.IsCompositeMaterial)
                {
                    material = meshRenderer.materials[materialData.MaterialIndex];
                }
                else
                {
                    material = meshRenderer.material;
                }

                var changeValue = materialData.FatChangeValueDictionary[bodyType];
                material.SetFloat("_ChangeWeight", changeValue);
            }
        }

        /// <summary>
        /// Plays a reward video using the ad id configured for the build's market platform. With no
        /// callback given, OnDebugReward is attached so the reward is still logged.
        /// </summary>
        private void ShowAd(System.Action<string> callBack = null)
        {
            UnityEngine.Debug.Log("###调试广告播放开始");
            var platformInfo = AdConfig.Instance(BuildConfiguration.Instance.MarketPlatform);

            AdsPlatform.Runtime.RewardVideoPlayEvent onPlayEvent = new AdsPlatform.Runtime.RewardVideoPlayEvent();
            if (callBack == null)
            {
                callBack = OnDebugReward;
            }
            onPlayEvent.Reward += callBack;

            CoreMain.Ads.ShowRewardVideo(platformInfo.RewardVideoId, onPlayEvent);
        }

        public void OnDebugReward(string placementId)
        {
            UnityEngine.Debug.Log("###调试广告播放完毕 " + placementId);
        }
        /// <summary>
        /// Loads a reward video first and shows it only when the load reports success, using the id
        /// the load returned. action runs when the reward fires, and a failed load does nothing.
        /// </summary>
        public void ShowReward(System.Action action)
        {
            UnityEngine.Debug.Log("###调试广告播放开始");
            AdsPlatform.Runtime.RewardVideoLoadEvent onLoadEvent = new AdsPlatform.Runtime.RewardVideoLoadEvent();
            // The handler is attached before LoadRewardedVideoAd is called, so a result reported
            // during that call is still seen.
            onLoadEvent.LoadResult += (a, b) =>
            {
                if (b)
                {
                    AdsPlatform.Runtime.RewardVideoPlayEvent onPlayEvent = new AdsPlatform.Runtime.RewardVideoPlayEvent();
                    onPlayEvent.Reward += (s) =>
                    {
                        action?.Invoke();
                    };
                    CoreMain.Ads.AdsPlatform.ShowRewardedVideoAd(a, onPlayEvent);
                }

            };

            var platformInfo = Wingjoy.Framework.Runtime.Ads.AdConfig.Instance(BuildConfiguration.Instance.MarketPlatform);

            CoreMain.Ads.AdsPlatform.LoadRewardedVideoAd(platformInfo.RewardVideoId, onLoadEvent);
        }

        /// <summary>
        /// Works like ShowReward's load handler, but on reward it only logs the id instead of
        /// running a callback.
        /// </summary>
        public void RewardVideoLoadEventOnLoadResult(string arg1, bool arg2)
        {
            if (arg2)
            {
                AdsPlatform.Runtime.RewardVideoPlayEvent onPlayEvent = new AdsPlatform.Runtime.RewardVideoPlayEvent();
                onPlayEvent.Reward += (s) =>
                {
                    UnityEngine.Debug.Log("###调试广告播放完毕 " + arg1);
                };

                CoreMain.Ads.AdsPlatform.ShowRewardedVideoAd(arg1, onPlayEvent);
            }
        }

        /// <summary>
        /// Binds every serialized reference by child path under the panel's transform. If a path is
        /// renamed in the prefab, Find returns null and the GetComponent call throws.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            this.m_TitleLabelTextMeshProUGUI = Transform.Find("Title/TitleLabel").GetComponent<TMPro.TextMeshProUGUI>();
            this.m_ScrollScrollRect = Transform.Find("Scroll").GetComponent<UnityEngine.UI.ScrollRect>();
            this.m_ReturnButton = Transform.Find("Return").GetComponent<UnityEngine.UI.Button>();
            this.m_ModelRootRectTransform = Transform.Find("ModelRoot").GetComponent<UnityEngine.RectTransform>();
            this.m_ModelTexRawImage = Transform.Find("ModelRoot/ModelTex").GetComponent<UnityEngine.UI.RawImage>();
            this.m_CloseModelUIButton = Transform.Find("ModelRoot/CloseModelUI").GetComponent<UnityEngine.UI.Button>();
            this.m_RegenerateButton = Transform.Find("ModelRoot/Regenerate").GetComponent<UnityEngine.UI.Button>();
            this.m_ScaleSliderSlider = Transform.Find("ModelRoot/ScaleSlider").GetComponent<UnityEngine.UI.Slider>();
            this.m_YSliderSlider = Transform.Find("ModelRoot/YSlider").GetComponent<UnityEngine.UI.Slider>();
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
        /// Assigned by InstallField from the prefab hierarchy; null until then.
        /// </summary>
        [SerializeField]
        private TMPro.TextMeshProUGUI m_TitleLabelTextMeshProUGUI = null;
        [SerializeField]
        private UnityEngine.UI.ScrollRect m_ScrollScrollRect = null;
        [SerializeField]
        private UnityEngine.UI.Button m_ReturnButton = null;
        [SerializeField]
        private UnityEngine.RectTransform m_ModelRootRectTransform = null;
        [SerializeField]
        private UnityEngine.UI.RawImage m_ModelTexRawImage = null;
        [SerializeField]
        private UnityEngine.UI.Button m_CloseModelUIButton = null;
        [SerializeField]
        private UnityEngine.UI.Button m_RegenerateButton = null;
        [SerializeField]
        private UnityEngine.UI.Slider m_ScaleSliderSlider = null;
        [SerializeField]
        private UnityEngine.UI.Slider m_YSliderSlider = null;
    }
}
