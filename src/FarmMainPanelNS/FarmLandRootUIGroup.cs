/*
 * Shows the player's rented farmland as a scrollable list of cards inside the farm main panel, and
 * runs the per-plot actions through chained dialogs. OnInit loads the card and crop-entry prefabs.
 * OnOpen takes over the parent's return button, rebuilds the cards from SelfPlayer.HoldFarmData
 * and fills the weather box. Each card's button opens an info dialog whose options lead to the
 * planting, clearing, harvest, curing, pest and end-rent dialogs. The planting, clearing, harvest,
 * pest and end-rent confirm handlers fire LifeEventHelper events and then call LoadAllFarmLandItem
 * again so the cards show the new state. The planting dialog keeps its choice in the selectedCrop
 * and selectedCropsSeed fields, which its entry click handlers and its confirm handler share.
 */
using CatLib;
using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix.UI;
using SecondLife.API;
using SecondLife.Data;
using static SecondLife.Data.LifePlayer;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAssets;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeCropsOrder;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeEvent;
using SecondLife.Game.LifeFarm;
using SecondLife.Helper;
using SecondLife.UI;
using TMPro;

namespace HotFixUIForm.FarmMainPanelNS
{
    /// <summary>
    /// Child group of FarmMainPanel. The InitSubUIGroup, UpdateSubUIGroup, OpenSubUIGroup and
    /// DisposeSubUIGroup overrides below only forward to UIGroupBase; the farmland logic begins at
    /// OnInit.
    /// </summary>
    public class FarmLandRootUIGroup: UIGroupBase
    {
        /// <summary>
        /// Title used by the rename validation dialogs. It is fetched here at construction and
        /// fetched again in OnInit.
        /// </summary>
        private string PanelDialogTitle = CoreMain.Loc.GS("[FarmLandRootUIGroup.Land]");
        #region ×Ô¶¯Éú³É

        /// <summary>
        /// Owning farm panel, set through BindParent or serialization. It supplies the city and
        /// farming databases, the shared title label and return button, and the rent group. It must
        /// be set before OnOpen, because OnReturnBtn dereferences it first thing.
        /// </summary>
        [SerializeField]
        private FarmMainPanel m_Parent;
        [SerializeField]
        private TextMeshProUGUI m_WeatherTitleLableTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_WeatherDesLableTextMeshProUGUI;
        [SerializeField]
        private Image m_WeatherIconImage;
        [SerializeField]
        private RectTransform m_FarmLandContentRectTransform;
        /// <summary>
        /// Prefab cloned once per rented plot in LoadAllFarmLandItem; OnInit loads it by name.
        /// </summary>
        private GameObject farmLandItem;
        /// <summary>
        /// Card objects that ClearAll destroys; OnInit creates the list empty.
        /// </summary>
        public List<GameObject> farmItems;
        /// <summary>
        /// Prefab cloned for each crop entry and each seed entry in the planting dialog.
        /// </summary>
        private GameObject plantItem;
        /// <summary>
        /// Entries of the open planting dialog. Each entry's click handler walks this list to
        /// switch off every Selected highlight before marking the clicked entry. The list is
        /// emptied when the dialog is confirmed or cancelled.
        /// </summary>
        private List<GameObject> lisPlantItems;
        /// <summary>
        /// Planting choice shared by the entry click handlers and the OK handler of ShowDiaPlant.
        /// Clicking a crop entry sets this field and nulls selectedCropsSeed, and clicking a seed
        /// entry does the reverse. The OK handler treats a null selectedCrop as seed planting. OK
        /// and Cancel both reset the two fields to null.
        /// </summary>
        private Crops selectedCrop;
        private CropsSeedData selectedCropsSeed;

        /// <summary>
        /// Resolves the serialized UI references by child path under this group's Transform. If a
        /// child is renamed, Find returns null and the GetComponent call after it throws.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            m_WeatherTitleLableTextMeshProUGUI = Transform.Find("WeatherBg/WeatherTitleLable").GetComponent<TextMeshProUGUI>();
            m_WeatherDesLableTextMeshProUGUI = Transform.Find("WeatherBg/WeatherDesLable").GetComponent<TextMeshProUGUI>();
            m_WeatherIconImage = Transform.Find("WeatherBg/WeatherIcon").GetComponent<Image>();
            m_FarmLandContentRectTransform = Transform.Find("Viewport/FarmLandContent").GetComponent<RectTransform>();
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

        #endregion

        public virtual void BindParent(FarmMainPanel parent)
        {
            m_Parent = parent;
        }

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            PanelDialogTitle = CoreMain.Loc.GS("[FarmLandRootUIGroup.Land]");
            // The prefabs and both lists are created here, so OnInit has to run before OnOpen or
            // the planting dialog uses them.
            farmLandItem = DatabaseSet.GetAsset<GameObject>("FarmLandItem");
            plantItem = DatabaseSet.GetAsset<GameObject>("PlantItem");
            farmItems = new List<GameObject>();
            lisPlantItems = new List<GameObject>();
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // Rewires the parent's shared title and return button on every open, replacing
            // whatever runtime handler the button had, before the cards are rebuilt and the
            // weather is filled.
            OnReturnBtn();
            LoadAllFarmLandItem();
            RefreshFarmdWeather();
        }

        public override void OnClose(object userData)
        {
            base.OnClose(userData);
        }

        /// <summary>
        /// Copies the current life's weather name and description into the header labels. The icon
        /// loads asynchronously at 100x100, and Forget lets the method return before the sprite
        /// arrives.
        /// </summary>
        private void RefreshFarmdWeather()
        {
            Weather weatherInfo = Life.CurrentLife.GetCurrentWeatherInfo();
            m_WeatherTitleLableTextMeshProUGUI.text = weatherInfo.WeatherName;
            m_WeatherDesLableTextMeshProUGUI.text = weatherInfo.weatherDes;
            CustomHelper.LoadSprite(weatherInfo.Icon, m_WeatherIconImage, new Vector2(100, 100)).Forget();
        }

        /// <summary>
        /// Rebuilds the card list from scratch. It clears every child of the content, clones one
        /// card per entry of HoldFarmLandDatas in list order, and fills each card's labels, icon,
        /// status text and buttons. Then it asks the parent to add the rent-land button to the same
        /// content. The plant, clear, harvest, pest and end-rent confirm handlers call this method
        /// again, which is why clearing comes first. An empty plot list leaves only the rent
        /// button.
        /// </summary>
        private void LoadAllFarmLandItem()
        {
            CustomHelper.ClearChilds(m_FarmLandContentRectTransform);

            for (int i = 0; i < SelfPlayer.HoldFarmData.HoldFarmLandDatas.Count; i++)
            {
                var itemObj = GameObject.Instantiate(farmLandItem, m_FarmLandContentRectTransform);
                // data is declared inside the loop, so each card's button closures capture their
                // own plot rather than the last one.
                FarmLandData data = SelfPlayer.HoldFarmData.HoldFarmLandDatas[i];
                TextMeshProUGUI moduleNameLable = itemObj.transform.Find("TitleLable").GetComponent<TextMeshProUGUI>();
                moduleNameLable.text = data.ModuleName;
                itemObj.transform.Find("FarmLandNameLable").GetComponent<TextMeshProUGUI>().text = data.Name;
                itemObj.transform.Find("FarmLandRentLable").GetComponent<TextMeshProUGUI>().text = string.Format(CoreMain.Loc.GS("[FarmLandRootUIGroup.YearRent]"), CustomHelper.MoneyFormat(data.ThisYearRent));

                Image iconImage = itemObj.transform.Find("IconBg/Icon").GetComponent<Image>();
                // The icon comes from the city database entry that matches the plot's GUID. It
                // loads asynchronously at 172x172.
                CustomHelper.LoadSprite(m_Parent.cityDatabase.GetFarmLandDataByFarmLandData(data.GUID).Icon, iconImage, new Vector2(172, 172), default, default, m_Parent).Forget();

                string farmLandDes = string.Empty;
                // The description starts with acres and land type; the status and warning lines
                // below are appended under it with newlines.
                farmLandDes = string.Format(CoreMain.Loc.GS("[FarmLandRootUIGroup.TypeAresLand]"), data.Acres, m_Parent.farmingSeriesDatabase.GetFarmLandTypeName(data.FarmlandType));
                // The status branches are tested in order: Planted, CanHarvest, CanCuring, Bad,
                // and anything else counts as free land. Only the first match writes the corner
                // label. Because CanCuring is checked before Bad, a Bad crop that can also be
                // cured shows the curing label and gets no bad-crop line.
                if (data.Crop.PlantState == EnumPlantSate.Planted)
                {
                    farmLandDes += "\n" + string.Format(CoreMain.Loc.GS("[FarmLandRootUIGroup.Planted]"), data.Crop.Name);
                    // A grow-years value of 1 or less reads as harvestable next year. A larger
                    // value, for example 3, is passed into the many-years text.
                    if (data.Crop.CropsGrowYears <= 1)
                    {
                        farmLandDes += "\n" + CoreMain.Loc.GS("[FarmLandRootUIGroup.NextYearCanHar]");
                    }
                    else
                    {
                        farmLandDes += "\n" + string.Format(CoreMain.Loc.GS("[FarmLandRootUIGroup.ManyYearsCanHar]"), data.Crop.CropsGrowYears);
                    }
                    itemObj.transform.Find("Lable").GetComponent<TextMeshProUGUI>().text = "<color=#939393>" + CoreMain.Loc.GS("[FarmLandRootUIGroup.PlantedTitle]") + "</color>";
                }
                else if (data.Crop.PlantState == EnumPlantSate.CanHarvest)
                {
                    farmLandDes += "\n" + data.Crop.Name + CoreMain.Loc.GS("[FarmLandRootUIGroup.CanHarTitle]");
                    itemObj.transform.Find("Lable").GetComponent<TextMeshProUGUI>().text = "<color=#30596E>" + CoreMain.Loc.GS("[FarmLandRootUIGroup.CanHarTitle]") + "</color>";
                }
                else if (data.Crop.CanCuring)
                {
                    itemObj.transform.Find("Lable").GetComponent<TextMeshProUGUI>().text = "<color=#23A079>" + CoreMain.Loc.GS("[FarmLandRootUIGroup.CuringTitle]") + "</color>";
                }
                else if (data.Crop.PlantState == EnumPlantSate.Bad)
                {
                    farmLandDes += "\n" + data.Crop.Name + CoreMain.Loc.GS("[FarmLandRootUIGroup.BadTitle]");
                    itemObj.transform.Find("Lable").GetComponent<TextMeshProUGUI>().text = "<color=#E24A4E>" + CoreMain.Loc.GS("[FarmLandRootUIGroup.CanWipeOut]") + "</color>";
                }
                else
                {
                    farmLandDes += "\n" + CoreMain.Loc.GS("[FarmLandRootUIGroup.CurFree]") + "\n" + CoreMain.Loc.GS("[FarmLandRootUIGroup.CanPlantTitleLong]");
                    itemObj.transform.Find("Lable").GetComponent<TextMeshProUGUI>().text = "<color=#23A079>" + CoreMain.Loc.GS("[FarmLandRootUIGroup.CanPlantTitle]") + "</color>";
                }

                // Fertility strictly below -30 adds a red warning and reveals the Sign marker, so
                // -31 warns and -30 does not. The two disaster checks below turn on the same Sign
                // object, so any one of the three conditions shows it.
                if (data.Fertile < -30)
                {
                    farmLandDes += "\n<color=red>" + CoreMain.Loc.GS("[FarmLandRootUIGroup.FeiliLow]") + "</color>";
                    itemObj.transform.Find("Sign").gameObject.SetActive(true);
                }

                // LongDisaster and Disaster are reported separately, so a plot that has both gets
                // two red lines.
                if (data.LongDisaster != EnumDisasterType.None)
                {
                    farmLandDes += "\n<color=red>" + CoreMain.Loc.GS("[FarmLandRootUIGroup.Happenpend]") + m_Parent.farmingSeriesDatabase.GetEnumDisasterTypeName(data.LongDisaster) + "</color>";
                    itemObj.transform.Find("Sign").gameObject.SetActive(true);
                }

                if (data.Disaster != EnumDisasterType.None)
                {
                    farmLandDes += "\n<color=red>" + CoreMain.Loc.GS("[FarmLandRootUIGroup.Happenpend]") + m_Parent.farmingSeriesDatabase.GetEnumDisasterTypeName(data.Disaster) + "</color>";
                    itemObj.transform.Find("Sign").gameObject.SetActive(true);
                }

                // The description is written once, after every branch has appended its lines.
                itemObj.transform.Find("FarmLandDesLable").GetComponent<TextMeshProUGUI>().text = farmLandDes;

                // Frozen plots and plots hit by Rotten get the disabled overlay and the frozen
                // marker, and no listeners are attached. Their cards open neither the info dialog
                // nor the rename dialog. The corner label set above is overwritten here.
                if (data.FarmLandState == EnumFarmLandState.Freeze || data.Disaster == EnumDisasterType.Rotten)
                {
                    itemObj.transform.Find("CanHarvestBg").gameObject.SetActive(false);
                    itemObj.transform.Find("FreeBg").gameObject.SetActive(false);
                    itemObj.transform.Find("RottenBg").gameObject.SetActive(false);
                    itemObj.transform.Find("UnEnableBg/Lable").GetComponent<TextMeshProUGUI>().text = CoreMain.Loc.GS("[FarmLandRootUIGroup.Frozen]");
                    itemObj.transform.Find("Lable").GetComponent<TextMeshProUGUI>().text = "<color=#23A079>" + CoreMain.Loc.GS("[FarmLandRootUIGroup.PlantedTitle]") + "</color>";
                    itemObj.transform.Find("UnEnableBg").gameObject.SetActive(true);
                    itemObj.transform.Find("Frozen").gameObject.SetActive(true);
                }
                else
                {
                    // Only plots that are neither frozen nor rotten get the info button and the
                    // rename handler.
                    SetInfoBtn(itemObj.transform.Find("LandButton").GetComponent<Button>(), data);
                    // resultName changes only through the input field's change callback. It starts
                    // empty when the card is built and afterwards holds whatever the field last
                    // reported, across repeated openings of this card's rename dialog.
                    string resultName = string.Empty;
                    CustomHelper.AddListenerWithAudio(itemObj.transform.Find("TitleLable/ReNameButton").GetComponent<Button>(), () =>
                    {
                        DialogFactory.Dialog(EnumDialogType.Reusable, EnumDialogStyle.IconAndText)
                        .SetTitle(CoreMain.Loc.GS("[ActivityPanelLogic.Police.ChangeName]"))
                        .AddText(CoreMain.Loc.GS("[FarmLandRootUIGroup.LandRename]"))
                        .AddInputField(data.ModuleName, out TMP_InputField inputField, default, str => resultName = str, "")
                        .AddOption(Constant.LocStr.OK, () =>
                        {
                            // CheckInput is given a limit of 5 here. On failure the field is reset
                            // to the current module name; otherwise resultName goes to
                            // OnConfirmNameClick for its own checks and a second confirmation.
                            if (!CustomHelper.CheckInput(inputField.text, CoreMain.Loc.GS("[FarmLandRootUIGroup.LandRenameUnPass]"), 5, string.Format(CoreMain.Loc.GS("[FarmLandRootUIGroup.LandRenameLimit]"), 5), CoreMain.Loc.GS("[FarmLandRootUIGroup.LandRenamePassPleass]")))
                            {
                                inputField.text = data.ModuleName;
                            }
                            else
                            {
                                OnConfirmNameClick(resultName, moduleNameLable, data.GUID, data.Name);
                            }
                        })
                        .AddOption(Constant.LocStr.LetMeThink, null)
                        .Show();
                    });
                }
            }

            // Added after the loop, into the same content. The button opens the rent-land group
            // with the argument "Land" and then closes this group.
            m_Parent.LoadFarmButton(CoreMain.Loc.GS("[FarmLandRootUIGroup.RentLand]"), "Img_Farm_RentFarm", () =>
            {
                m_Parent.m_RentFarmLandRootUIGroup.Open("Land");
                Close(default, default);
            }, m_FarmLandContentRectTransform);
        }

        /// <summary>
        /// Attaches the info dialog to a card's button. The dialog is built at click time from the
        /// plot's field values: a summary with acres, type, fertility and rent, a disaster note, a
        /// state line, and options that depend on the plot. The options are added in this order:
        /// pest, curing, the state action, end rent, then the cancel option.
        /// </summary>
        private void SetInfoBtn(Button btn, FarmLandData data)
        {
            CustomHelper.AddListenerWithAudio(btn, () =>
            {
                // The player is read once per click and reused by the end-rent confirmation.
                var play = SelfPlayer;
                DialogObject dialogObject = DialogFactory.Dialog(EnumDialogType.Reusable, EnumDialogStyle.IconAndText)
                    .SetTitle(data.ModuleName)
                    .AddImageReferenceWithStyle(m_Parent.cityDatabase.GetFarmLandDataByFarmLandData(data.GUID).Icon, EnumDialogStyle.IconAndText);
                // AddDiaFarmItem hands back the item object whose children are filled by path
                // below.
                dialogObject.AddDiaFarmItem(out var diaFarmItemObj);
                Transform diaFarmItem = diaFarmItemObj.transform;

                diaFarmItem.Find("TitleLable").GetComponent<TextMeshProUGUI>().text = data.Name;
                diaFarmItem.Find("StateLable1").GetComponent<TextMeshProUGUI>().text = string.Format(CoreMain.Loc.GS("[FarmLandRootUIGroup.TypeAresLand]"), data.Acres ,m_Parent.farmingSeriesDatabase.GetFarmLandTypeName(data.FarmlandType))
                    + "\n" + string.Format(CoreMain.Loc.GS("[FarmLandRootUIGroup.LandFeiLi]"), data.Fertile) 
                    + "\n" + string.Format(CoreMain.Loc.GS("[FarmLandRootUIGroup.LandRentCost]"), CustomHelper.MoneyFormat(data.ThisYearRent));
                TextMeshProUGUI plateName = diaFarmItem.Find("StateLable2").GetComponent<TextMeshProUGUI>();
                // StateLable2 is always shown; the state branches below set its text.
                plateName.gameObject.SetActive(true);
                // The description defaults to the no-pest text; disaster notes go into the Sign
                // label instead.
                diaFarmItem.Find("DesLable").GetComponent<TextMeshProUGUI>().text = CoreMain.Loc.GS("[FarmLandRootUIGroup.landRightNoPest]");
                string diasastTxt = string.Empty;
                if (data.LongDisaster != EnumDisasterType.None)
                {
                    diasastTxt += CoreMain.Loc.GS("[FarmLandRootUIGroup.landHappenpend]") + m_Parent.farmingSeriesDatabase.GetEnumDisasterTypeName(data.LongDisaster) + "\n";
                    diaFarmItem.Find("Sign").gameObject.SetActive(true);
                }
                if (data.Disaster != EnumDisasterType.None)
                {
                    diasastTxt += CoreMain.Loc.GS("[FarmLandRootUIGroup.landHappenpend]") + m_Parent.farmingSeriesDatabase.GetEnumDisasterTypeName(data.Disaster) + "\n";
                    diaFarmItem.Find("Sign").gameObject.SetActive(true);
                }

                // Sign/Lable is always written, as an empty string when neither disaster is set.
                // Only the checks above make the Sign object visible.
                diaFarmItem.Find("Sign/Lable").GetComponent<TextMeshProUGUI>().text = diasastTxt;
                // Only a Pest stored in LongDisaster offers the pest option; a Pest held only in
                // Disaster does not.
                if (data.LongDisaster == EnumDisasterType.Pest)
                {
                    dialogObject.AddOption(CoreMain.Loc.GS("[FarmLandRootUIGroup.DoPest]"), () =>
                    {
                        ShowDiaSolvePest(data);
                    });
                }
                if (data.Crop.CanCuring)
                {
                    dialogObject.AddOption(CoreMain.Loc.GS("[FarmLandRootUIGroup.Curing]"), () =>
                    {
                        ShowDiaCuring(data);
                    });
                }

                // Exactly one state action is added: harvest for CanHarvest, clear for Planted or
                // Bad, and plant for any other state.
                if (data.Crop.PlantState == EnumPlantSate.CanHarvest)
                {
                    plateName.text = data.Crop.Name + CoreMain.Loc.GS("[FarmLandRootUIGroup.CanHarTitle]");
                    dialogObject.AddOption(CoreMain.Loc.GS("[Fields.HarvestTitle]"), () =>
                    {
                        ShowDiaHarvest(data);
                    });
                }
                else if (data.Crop.PlantState == EnumPlantSate.Planted)
                {
                    plateName.text = data.Crop.Name + CoreMain.Loc.GS("[FarmLandRootUIGroup.Planting]");
                    dialogObject.AddOption(CoreMain.Loc.GS("[FarmLandRootUIGroup.Wipe]"), () =>
                    {
                        ShowDiaUnPlant(data);
                    });
                }
                else if (data.Crop.PlantState == EnumPlantSate.Bad)
                {
                    plateName.text = data.Crop.Name + CoreMain.Loc.GS("[FarmLandRootUIGroup.BadTitle]");
                    dialogObject.AddOption(CoreMain.Loc.GS("[FarmLandRootUIGroup.Wipe]"), () =>
                    {
                        ShowDiaUnPlant(data);
                    });
                }
                else
                {
                    plateName.text = CoreMain.Loc.GS("[FarmLandRootUIGroup.CurFree]") + "\n" + CoreMain.Loc.GS("[FarmLandRootUIGroup.CanPlantTitleLong]");
                    dialogObject.AddOption(CoreMain.Loc.GS("[FarmLandRootUIGroup.DoPlant]"), () =>
                    {
                        ShowDiaPlant(data);
                    });
                }

                // Every state except Unknown adds growth details. Many-year crops show durability
                // and, when HarvestCount is zero or more, the harvests left. All other grow types
                // show when harvest is due, using the same 1-or-less rule as the card.
                if (data.Crop.PlantState != EnumPlantSate.Unknown)
                {
                    if (data.Crop.cropsGrowType == CropsGrowType.ManyYears)
                    {
                        plateName.text += $"\n{CoreMain.Loc.GS("[FarmLandRootUIGroup.NaiJiuDu]")}：{data.Crop.Durable}";
                        if (data.Crop.HarvestCount >= 0)
                        {
                            plateName.text += $"\n{CoreMain.Loc.GS("[FarmLandRootUIGroup.CanHarCount]")}：{data.Crop.HarvestCount}";
                        }
                    }
                    else
                    {
                        string harestTime = string.Empty;
                        if (data.Crop.CropsGrowYears <= 1)
                        {
                            harestTime = CoreMain.Loc.GS("[FarmLandRootUIGroup.NextYearCanHar]");
                        }
                        else
                        {
                            harestTime = string.Format(CoreMain.Loc.GS("[FarmLandRootUIGroup.ManyYearsCanHar]"), data.Crop.CropsGrowYears);
                        }
                        plateName.text += "\n" + harestTime;
                    }

                }

                // Ending the rent asks for a second confirmation. Only that confirmation's OK
                // fires the unrent event and rebuilds the card list.
                dialogObject.AddOption(CoreMain.Loc.GS("[FarmLandRootUIGroup.EndRent]"), () =>
                {
                    DialogFactory.Dialog(EnumDialogType.Reusable, EnumDialogStyle.IconAndText)
                    .SetTitle(data.ModuleName)
                    .AddImageReferenceWithStyle(m_Parent.cityDatabase.GetFarmLandDataByFarmLandData(data.GUID).Icon, EnumDialogStyle.IconAndText)
                    .AddText(CoreMain.Loc.GS("[FarmLandRootUIGroup.EndRentRule]"))
                    .AddOption(Constant.LocStr.OK, () =>
                    {
                        LifeEventHelper.UnRentFarmLandModifyEvent(play, data.GUID, data.Name, data.ModuleName);
                        LoadAllFarmLandItem();
                    })
                    .AddOption(Constant.LocStr.LetMeThink, null)
                    .Show();
                })
                .AddOption(Constant.LocStr.LetMeThink, null)
                .Show();
            });
        }

        /// <summary>
        /// The pest cost is Acres * 1000, so a 4-acre plot costs 4000. The cost is shown in the
        /// rule text and passed to the disaster event, and the card list is rebuilt after
        /// confirming.
        /// </summary>
        private void ShowDiaSolvePest(FarmLandData data)
        {
            DialogFactory.Dialog(EnumDialogType.Reusable, EnumDialogStyle.IconAndText)
                .SetTitle(CoreMain.Loc.GS("[FarmLandRootUIGroup.DoPest]"))
                .AddText(string.Format(CoreMain.Loc.GS("[FarmLandRootUIGroup.DoPestRule]"), CustomHelper.MoneyFormat(data.Acres * 1000), data.ModuleName))
                .AddOption(Constant.LocStr.OK, () =>
                {
                    LifeEventHelper.LandDisasterModifyEvent(SelfPlayer, EnumDisasterType.Pest, data, data.Acres * 1000);
                    LoadAllFarmLandItem();
                })
                .AddOption(Constant.LocStr.LetMeThink, null)
                .Show();
        }

        /// <summary>
        /// Runs the name through four checks in order and stops at the first failure with a short
        /// gossip dialog: empty, illegal characters, sensitive words, and length over 7. A name
        /// that passes needs one more confirmation. Its OK fires the rename event and writes the
        /// name straight into the card's label, without rebuilding the list.
        /// </summary>
        private void OnConfirmNameClick(string name, TextMeshProUGUI textMeshPro, string farmLandGuid, string landName)
        {
            if (string.IsNullOrEmpty(name))
            {
                DialogFactory.Dialog(EnumDialogType.Gossip, EnumDialogStyle.Undefined).SetTitle(PanelDialogTitle).AddText(CoreMain.Loc.GS("[Pet.ChangeNameTip]"))
                    .Show();
                return;
            }

            if (!CustomHelper.NoIllegalCharacterCheck(name))
            {
                DialogFactory.Dialog(EnumDialogType.Gossip, EnumDialogStyle.Undefined).SetTitle(PanelDialogTitle).AddText(CoreMain.Loc.GS("[Pet.ChangeNameInvild]"))
                    .Show();
                return;
            }

            // The name fails when the filter's output contains an asterisk.
            if (SensitiveWordFilterHelper.Filter(name).Contains("*"))
            {
                DialogFactory.Dialog(EnumDialogType.Gossip, EnumDialogStyle.Undefined).SetTitle(PanelDialogTitle).AddText(CoreMain.Loc.GS("[Pet.ChangeNameInvild]"))
                    .Show();
                return;
            }

            // Length counts UTF-16 chars, so a 7-char name passes and an 8-char one is refused.
            if (name.Length > 7)
            {
                DialogFactory.Dialog(EnumDialogType.Gossip, EnumDialogStyle.Undefined).SetTitle(PanelDialogTitle).AddText(string.Format(CoreMain.Loc.GS("[FarmLandRootUIGroup.LandRenameLimit]"), 7))
                    .Show();
                return;
            }

            DialogFactory.Dialog(EnumDialogType.Reusable, EnumDialogStyle.Undefined)
            .SetTitle(CoreMain.Loc.GS("[ActivityPanelLogic.Police.ChangeName]"))
            .AddText(string.Format(CoreMain.Loc.GS("[FarmLandRootUIGroup.RenameLandRes]"), name))
            .AddOption(Constant.LocStr.OK, () =>
            {
                LifeEventHelper.ReNameFarmLandModifyEvent(SelfPlayer, farmLandGuid, name, landName);
                textMeshPro.text = name;
            })
            .AddOption(Constant.LocStr.LetMeThink, null)
            .Show();
        }

        /// <summary>
        /// Builds the planting dialog: a land summary, then a scrollable viewport with crop entries
        /// unlocked by the farm's level and fame, followed by held seeds usable on this land type,
        /// then a detail text and a cost text. Entry clicks update the shared selection and rewrite
        /// both texts. OK plants the chosen crop or seed and rebuilds the card list. OK and Cancel
        /// both reset the selection and empty lisPlantItems.
        /// </summary>
        private void ShowDiaPlant(FarmLandData data)
        {
            // Counts every entry added, crops and seeds alike; three or fewer entries shrink the
            // viewport further down.
            int plantState = 0;
            var player = SelfPlayer;
            // Targets for the entry click handlers. The lambdas capture these variables, not their
            // current values, so once AddTextOut reassigns them further down, later clicks update
            // the dialog's actual texts.
            TextMeshProUGUI tmpDes = new TextMeshProUGUI();
            TextMeshProUGUI tmp = new TextMeshProUGUI();

            DialogObject dialog = DialogFactory.Dialog(EnumDialogType.Reusable, EnumDialogStyle.IconAndText).SetTitle(data.ModuleName + CoreMain.Loc.GS("[FarmLandRootUIGroup.DoPlant]"));
            dialog.AddDiaFarmItem(out var diaFarmItemObj, EnumFarmItemType.Land);
            diaFarmItemObj.transform.Find("TitleLable").GetComponent<TextMeshProUGUI>().text = data.Name;
            diaFarmItemObj.transform.Find("DesLable").GetComponent<TextMeshProUGUI>().text = string.Format(CoreMain.Loc.GS("[FarmLandRootUIGroup.TypeAresLand]"), data.Acres, m_Parent.farmingSeriesDatabase.GetFarmLandTypeName(data.FarmlandType)) + "\n" + string.Format(CoreMain.Loc.GS("[FarmLandRootUIGroup.LandFeiLiDot]"), data.Fertile);
            diaFarmItemObj.GetComponent<LayoutElement>().preferredHeight = 260;

            dialog.AddDiaFarmItem(out var diaFarmViewport, EnumFarmItemType.PlantViewport);
            // Crop and seed entries are parented to this content.
            Transform content = diaFarmViewport.transform.Find("ScrollView/Viewport/Content");

            // Finds the crop rules for this land's FarmlandType in the first crops template entry.
            var dbLandOwnCrops = m_Parent.farmingSeriesDatabase.CropsTemplateDatabase[0].LandOwnCrops.Find(o => o.farmlandType == data.FarmlandType);
            bool isFirst = true;
            // A level band unlocks its crops only when the farm fame level and the farm level both
            // reach the band's limits, compared as ints. For example, fame 2 and level 3 pass a
            // band needing 2 and 1, but fail one needing 3 and 1.
            for (int i = 0; i < dbLandOwnCrops.landLevelLimits.Count; i++)
            {
                if ((int)player.HoldFarmData.FameLevel >= (int)dbLandOwnCrops.landLevelLimits[i].farmFameLevel
                    && player.HoldFarmData.Level >= dbLandOwnCrops.landLevelLimits[i].farmlandLevel)
                {
                    for (int j = 0; j < dbLandOwnCrops.landLevelLimits[i].cropsNamaAndPercentage.Count; j++)
                    {
                        var obj = GameObject.Instantiate(plantItem, content);
                        Crops info = m_Parent.farmingSeriesDatabase.GetCropsDataByName(dbLandOwnCrops.landLevelLimits[i].cropsNamaAndPercentage[j].name);
                        // The order marker shows when an active crop order needs this crop; see
                        // IsOrderCrops.
                        obj.transform.Find("OrderSign").gameObject.SetActive(IsOrderCrops(info.Name));
                        obj.transform.Find("LableBg/Lable").GetComponent<TextMeshProUGUI>().text = info.Name;
                        CustomHelper.LoadSprite(info.Icon, obj.transform.Find("Icon").GetComponent<Image>(), new Vector2(130, 130), default, default, m_Parent).Forget();
                        // Tracked so that every click handler can clear all highlights, including
                        // the seed entries added later.
                        lisPlantItems.Add(obj);
                        // Clears every highlight in lisPlantItems, marks this entry, selects the
                        // crop and drops any seed choice, then rewrites the detail and cost texts.
                        // The shown cost is the rounded value at index 4 of the crop's price trend
                        // times Acres, so a rounded price of 12 on 5 acres shows 60.
                        CustomHelper.AddListenerWithAudio(obj.GetComponent<Button>(), () =>
                        {
                            for (int j = 0; j < lisPlantItems.Count; j++)
                            {
                                lisPlantItems[j].transform.Find("Selected").gameObject.SetActive(false);
                            }
                            obj.transform.Find("Selected").gameObject.SetActive(true);
                            selectedCrop = info;
                            var cropsData = m_Parent.farmingSeriesDatabase.GetCropsDataByGuidAndName(selectedCrop.GUID, selectedCrop.Name);
                            tmp.text = CoreMain.Loc.GS("[FarmLandRootUIGroup.PlantCost]") + "：<color=#FF615D>" + CustomHelper.MoneyFormat(CustomHelper.Round(Life.CurrentLife.CropsPriceTrend[info.Name][4]) * data.Acres) + CoreMain.Loc.GS("[Constant.LocStr.Yuan]") + "</color>";
                            tmpDes.text = $"{selectedCrop.Name}\n{m_Parent.farmingSeriesDatabase.GetEnumCropsTypeName(selectedCrop.cropsType, true)}\n{m_Parent.farmingSeriesDatabase.GetCropsDes(EnumCropsDes.Time, cropsData)}\n{m_Parent.farmingSeriesDatabase.GetCropsDes(EnumCropsDes.Sell, cropsData)}";
                            selectedCropsSeed = null;
                        }, false);
                        plantState++;
                        // The first crop entry created is preselected, so the texts built after
                        // the loops have a crop to describe. Seed entries are never preselected.
                        if (isFirst)
                        {
                            selectedCrop = info;
                            selectedCropsSeed = null;
                            obj.transform.Find("Selected").gameObject.SetActive(true);
                        }
                        isFirst = false;
                    }
                }
            }

            // Seed entries follow the crop entries; each shows its held count and the seed marker.
            List<CropsSeedData> canPlantSeeds = GetCanPlantSeeds(data);
            if (canPlantSeeds.Count > 0)
            {
                for (int i = 0; i < canPlantSeeds.Count; i++)
                {
                    CropsSeedData seedData = canPlantSeeds[i];
                    var obj = GameObject.Instantiate(plantItem, content);
                    Crops info = m_Parent.farmingSeriesDatabase.GetCropsDataByName(seedData.Name);
                    obj.transform.Find("OrderSign").gameObject.SetActive(IsOrderCrops(info.Name));
                    obj.transform.Find("LableBg/Lable").GetComponent<TextMeshProUGUI>().text = info.Name;
                    obj.transform.Find("Count").GetComponent<TextMeshProUGUI>().text = seedData.SeedUseCount.ToString();
                    CustomHelper.LoadSprite(info.Icon, obj.transform.Find("Icon").GetComponent<Image>(), new Vector2(130, 130), default, default, m_Parent).Forget();
                    obj.transform.Find("SeedSign").gameObject.SetActive(true);
                    lisPlantItems.Add(obj);
                    // Selecting a seed nulls selectedCrop, which sends the OK handler down the
                    // seed path. The cost text names the seed instead of a price.
                    CustomHelper.AddListenerWithAudio(obj.GetComponent<Button>(), () =>
                    {
                        for (int j = 0; j < lisPlantItems.Count; j++)
                        {
                            lisPlantItems[j].transform.Find("Selected").gameObject.SetActive(false);
                        }
                        obj.transform.Find("Selected").gameObject.SetActive(true);
                        selectedCropsSeed = seedData;
                        var cropsData = m_Parent.farmingSeriesDatabase.GetCropsDataByGuidAndName(selectedCropsSeed.GUID, selectedCropsSeed.Name);
                        tmpDes.text = $"{selectedCropsSeed.Name}\n{m_Parent.farmingSeriesDatabase.GetEnumCropsTypeName(selectedCropsSeed.CropsType, true)}\n{m_Parent.farmingSeriesDatabase.GetCropsDes(EnumCropsDes.Time, cropsData)}\n{m_Parent.farmingSeriesDatabase.GetCropsDes(EnumCropsDes.Sell, cropsData)}";
                        tmp.text = CoreMain.Loc.GS("[FarmLandRootUIGroup.PlantCost]") + "：<color=#FF615D>" + selectedCropsSeed.Name + CoreMain.Loc.GS("[FarmLandRootUIGroup.Seed]") + "</color>";
                        selectedCrop = null;
                    }, false);

                    plantState++;
                }
            }

            // For example, two crops and one seed give 3, and the viewport height drops to 220.
            if (plantState <= 3)
            {
                diaFarmViewport.GetComponent<LayoutElement>().preferredHeight = 220;
            }

            // The first detail and cost texts describe selectedCrop, which is the preselected
            // first crop.
            var dataInfo = m_Parent.farmingSeriesDatabase.GetCropsDataByGuidAndName(selectedCrop.GUID, selectedCrop.Name);
            dialog.AddTextOut($"{selectedCrop.Name}\n{m_Parent.farmingSeriesDatabase.GetEnumCropsTypeName(selectedCrop.cropsType, true)}\n{m_Parent.farmingSeriesDatabase.GetCropsDes(EnumCropsDes.Time, dataInfo)}\n{m_Parent.farmingSeriesDatabase.GetCropsDes(EnumCropsDes.Sell, dataInfo)}"
                , out var tmpdes);
            // AddTextOut hands back the dialog's own text object. Assigning it to the captured
            // tmpDes redirects the click handlers to it; the cost text gets the same treatment
            // through out tmp.
            tmpDes = tmpdes;
            dialog.AddTextOut(CoreMain.Loc.GS("[FarmLandRootUIGroup.PlantCost]") + "：<color=#FF615D>" + CustomHelper.MoneyFormat(CustomHelper.Round(Life.CurrentLife.CropsPriceTrend[selectedCrop.Name][4]) * data.Acres) + CoreMain.Loc.GS("[Constant.LocStr.Yuan]") + "</color>", out tmp);
            dialog.AddOption(Constant.LocStr.OK, () =>
            {
                CropsPlantingData plantData = null;
                if (selectedCrop == null)
                {
                    m_Parent.farmingSeriesDatabase.GetCropsDataByGuidAndName(selectedCropsSeed.GUID, selectedCropsSeed.Name);
                }
                else
                {
                    m_Parent.farmingSeriesDatabase.GetCropsDataByGuidAndName(selectedCrop.GUID, selectedCrop.Name);
                }

                // A NormalOneYears crop is planted with one harvest and no durability. Any other
                // grow type is stored as ManyYears, taking the harvest count and durability from
                // the crop's many-year configuration, or from the seed data on the seed path.
                if (selectedCrop != null)
                {
                    if (selectedCrop.cropsGrowType == CropsGrowType.NormalOneYears)
                    {
                        plantData = new CropsPlantingData()
                        {
                            CropsGrowYears = selectedCrop.cropsGrowYears,
                            cropsGrowType = CropsGrowType.NormalOneYears,
                            CropsType = selectedCrop.cropsType,
                            PlantingType = EnumPlantingType.Crops,
                            GUID = selectedCrop.GUID,
                            Name = selectedCrop.Name,
                            PlantState = EnumPlantSate.Planted,
                            HarvestCount = 1,
                        };
                    }
                    else
                    {
                        plantData = new CropsPlantingData()
                        {
                            CropsGrowYears = selectedCrop.cropsGrowYears,
                            cropsGrowType = CropsGrowType.ManyYears,
                            CropsType = selectedCrop.cropsType,
                            PlantingType = EnumPlantingType.Crops,
                            GUID = selectedCrop.GUID,
                            Name = selectedCrop.Name,
                            PlantState = EnumPlantSate.Planted,
                            HarvestCount = selectedCrop.manyYearsCropsConfigure.harvestCount,
                            Durable = selectedCrop.manyYearsCropsConfigure.durable,
                        };
                    }
                }
                else
                {
                    if (selectedCropsSeed.cropsGrowType == CropsGrowType.NormalOneYears)
                    {
                        plantData = new CropsPlantingData()
                        {
                            CropsGrowYears = selectedCropsSeed.CropsGrowYears,
                            cropsGrowType = CropsGrowType.NormalOneYears,
                            CropsType = selectedCropsSeed.CropsType,
                            PlantingType = EnumPlantingType.Seed,
                            GUID = selectedCropsSeed.GUID,
                            Name = selectedCropsSeed.Name,
                            PlantState = EnumPlantSate.Planted,
                            HarvestCount = 1,
                        };
                    }
                    else
                    {
                        plantData = new CropsPlantingData()
                        {
                            CropsGrowYears = selectedCropsSeed.CropsGrowYears,
                            cropsGrowType = CropsGrowType.ManyYears,
                            CropsType = selectedCropsSeed.CropsType,
                            PlantingType = EnumPlantingType.Seed,
                            GUID = selectedCropsSeed.GUID,
                            Name = selectedCropsSeed.Name,
                            PlantState = EnumPlantSate.Planted,
                            HarvestCount = selectedCropsSeed.HarvestCount,
                            Durable = selectedCropsSeed.Durable,
                        };
                    }
                }

                // The seeds used are the smaller of held seeds and acres. 10 seeds on 4 acres use
                // 4, and the message reports 6 left. 3 or 4 seeds on 4 acres use all of them and
                // produce the used-up message.
                if (selectedCrop == null)
                {
                    int ponit = 0;
                    string desTxt = string.Empty;
                    if (selectedCropsSeed.SeedUseCount > data.Acres)
                    {
                        ponit = data.Acres;
                        desTxt = string.Format(CoreMain.Loc.GS("[FarmLandRootUIGroup.PlantDesSeed]"), ponit, selectedCropsSeed.Name, data.ModuleName, selectedCropsSeed.SeedUseCount - ponit);
                    }
                    else
                    {
                        ponit = selectedCropsSeed.SeedUseCount;
                        desTxt = string.Format(CoreMain.Loc.GS("[FarmLandRootUIGroup.PlantDesSeedOut]"), ponit, selectedCropsSeed.Name, data.ModuleName);
                    }

                    // The event receives the seed's held count, price and timeout values, ponit as
                    // the number used, the plot and the new planting data.
                    LifeEventHelper.UseSeedPlantModifyEvent(player, selectedCropsSeed.GUID, selectedCropsSeed.Name, selectedCropsSeed.TimeOutSeed, selectedCropsSeed.SeedUseCount, selectedCropsSeed.CropsPrice, ponit, data, plantData);

                    DialogFactory.Dialog(EnumDialogType.Gossip, EnumDialogStyle.IconAndText).SetTitle(CoreMain.Loc.GS("[FarmLandRootUIGroup.DoPlant]")).AddText(desTxt)
                        .Show();
                    // The same message is also added to the life history record.
                    SecondLife.Data.Life.CurrentLife.HistoryRecordAdd(desTxt);
                }
                else
                {
                    // The charge is trend * Acres * the fame plant-price factor, rounded once at
                    // the end. For example, trend 12, 5 acres and factor 0.9 charge 54.
                    int price = CustomHelper.Round(Life.CurrentLife.CropsPriceTrend[plantData.Name][4] * data.Acres * player.HoldFarmData.GetFarmFameResult(EnumFarmFameResult.PlantPrice));
                    // Money equal to the price is enough. With less, a message is shown and
                    // nothing is planted, but the reset and rebuild below still run.
                    if (player.Money.Value >= price)
                    {
                        // Money is deducted before the plant event fires and the planting sound
                        // plays.
                        player.MoneyModifyEvent(-price);
                        LifeEventHelper.FarmPlantModifyEvent(player, data, plantData);
                        App.Make<AudioManager>().Play(EnumFarmAudio.Plante);
                        string desTxt = string.Format(CoreMain.Loc.GS("[FarmLandRootUIGroup.PlantDes]"), data.Acres, plantData.Name, data.ModuleName, CustomHelper.MoneyFormat(price));
                        DialogFactory.Dialog(EnumDialogType.Gossip, EnumDialogStyle.IconAndText).SetTitle(CoreMain.Loc.GS("[FarmLandRootUIGroup.DoPlant]")).AddText(desTxt)
                            .Show();
                        SecondLife.Data.Life.CurrentLife.HistoryRecordAdd(desTxt);
                    }
                    else
                    {
                        DialogFactory.Dialog(EnumDialogType.Gossip, EnumDialogStyle.IconAndText).SetTitle(CoreMain.Loc.GS("[FarmLandRootUIGroup.DoPlant]")).AddText(CoreMain.Loc.GS("[FarmLandRootUIGroup.PlantCostNoEng]"))
                            .Show();
                    }
                }

                // Reset on every OK, whether or not planting happened, so the next planting dialog
                // starts with no stale selection or entries.
                selectedCrop = null;
                selectedCropsSeed = null;
                lisPlantItems.Clear();
                LoadAllFarmLandItem();
            })
            .AddOption(Constant.LocStr.Cancel, () =>
            {
                selectedCrop = null;
                selectedCropsSeed = null;
                lisPlantItems.Clear();
            })
                .Show();
        }

        /// <summary>
        /// Confirmation for clearing a planted or bad crop. OK fires the unplant event, plays the
        /// removal sound and rebuilds the card list; Cancel does nothing.
        /// </summary>
        private void ShowDiaUnPlant(FarmLandData data)
        {
            var play = SelfPlayer;
            DialogObject desObject = DialogFactory.Dialog(EnumDialogType.Reusable, EnumDialogStyle.IconAndText).SetTitle(data.ModuleName + CoreMain.Loc.GS("[FarmLandRootUIGroup.Wipe]")).AddText(string.Format(CoreMain.Loc.GS("[FarmLandRootUIGroup.WipeOutDes]"), data.Crop.Name));
            desObject.AddDiaFarmItem(out var diaFarmItemObj, EnumFarmItemType.Land);
            diaFarmItemObj.transform.Find("TitleLable").GetComponent<TextMeshProUGUI>().text = data.Name;
            diaFarmItemObj.transform.Find("DesLable").GetComponent<TextMeshProUGUI>().text = string.Format(CoreMain.Loc.GS("[FarmLandRootUIGroup.TypeAresLand]"), data.Acres, m_Parent.farmingSeriesDatabase.GetFarmLandTypeName(data.FarmlandType)) + "\n" + string.Format(CoreMain.Loc.GS("[FarmLandRootUIGroup.LandFeiLiDot]"), data.Fertile);
            diaFarmItemObj.GetComponent<LayoutElement>().preferredHeight = 260;
            desObject.AddOption(Constant.LocStr.OK, () =>
            {
                LifeEventHelper.FarmUnPlantModifyEvent(play, data);
                App.Make<AudioManager>().Play(EnumFarmAudio.RemovePlant);
                LoadAllFarmLandItem();
            }).AddOption(Constant.LocStr.Cancel, null).Show();
        }

        /// <summary>
        /// Lists each pending harvest record by age, then offers a single option, OK. It fires the
        /// harvest event, plays the harvest sound and rebuilds the card list.
        /// </summary>
        private void ShowDiaHarvest(FarmLandData data)
        {
            var player = SelfPlayer;
            DialogObject desObject = DialogFactory.Dialog(EnumDialogType.Reusable, EnumDialogStyle.IconAndText).SetTitle(data.ModuleName + CoreMain.Loc.GS("[Fields.HarvestTitle]"));
            desObject.AddDiaFarmItem(out var diaFarmItemObj, EnumFarmItemType.Land);
            diaFarmItemObj.transform.Find("TitleLable").GetComponent<TextMeshProUGUI>().text = data.Name;
            diaFarmItemObj.transform.Find("DesLable").GetComponent<TextMeshProUGUI>().text = string.Format(CoreMain.Loc.GS("[FarmLandRootUIGroup.TypeAresLand]"), data.Acres, m_Parent.farmingSeriesDatabase.GetFarmLandTypeName(data.FarmlandType)) + "\n" + string.Format(CoreMain.Loc.GS("[FarmLandRootUIGroup.LandFeiLiDot]"), data.Fertile);
            diaFarmItemObj.GetComponent<LayoutElement>().preferredHeight = 260;
            string txt = string.Empty;
            for (int i = 0; i < data.Crop.CropsHarvestDatas.Count; i++)
            {
                // Age 0 uses the this-year text and age 1 the last-year text. Any other age, for
                // example 3, uses the general text with the age filled in.
                if (data.Crop.CropsHarvestDatas[i].Age == 0)
                {
                    txt += string.Format(CoreMain.Loc.GS("[FarmLandRootUIGroup.CurYearHarCount]"), data.Crop.CropsHarvestDatas[i].Name, data.Crop.CropsHarvestDatas[i].HarvestCount);
                }
                else if (data.Crop.CropsHarvestDatas[i].Age == 1)
                {
                    txt += string.Format(CoreMain.Loc.GS("[FarmLandRootUIGroup.LastYearHarCount]"), data.Crop.CropsHarvestDatas[i].Name, data.Crop.CropsHarvestDatas[i].HarvestCount);
                }
                else
                {
                    txt += string.Format(CoreMain.Loc.GS("[FarmLandRootUIGroup.YearHarCount]"), data.Crop.CropsHarvestDatas[i].Name, data.Crop.CropsHarvestDatas[i].Age, data.Crop.CropsHarvestDatas[i].HarvestCount);
                }
            }
            // The closing prompt is appended after all records, so a crop with no records shows
            // only this prompt.
            txt += CoreMain.Loc.GS("[FarmLandRootUIGroup.ClickHar]");
            desObject.AddText(txt);
            desObject.AddOption(Constant.LocStr.OK, () =>
            {
                LifeEventHelper.FarmHarvestModifyEvent(player, data);
                App.Make<AudioManager>().Play(EnumFarmAudio.ManyYearsCropsHarvest);
                LoadAllFarmLandItem();
            }).Show();
        }

        /// <summary>
        /// The price is conservationCost * PlantAcres * the fame curing factor, truncated by the
        /// int cast; for example, 150 per acre on 3 acres at 0.9 gives 405. Money is checked on OK;
        /// with too little, a message is shown and no event fires. The card list is not rebuilt
        /// here.
        /// </summary>
        private void ShowDiaCuring(FarmLandData data)
        {
            var player = SelfPlayer;
            DialogObject desObject = DialogFactory.Dialog(EnumDialogType.Reusable, EnumDialogStyle.IconAndText).SetTitle(data.ModuleName + CoreMain.Loc.GS("[FarmLandRootUIGroup.Curing]"));
            desObject.AddDiaFarmItem(out var diaFarmItemObj, EnumFarmItemType.Land);
            diaFarmItemObj.transform.Find("TitleLable").GetComponent<TextMeshProUGUI>().text = data.Crop.Name;
            diaFarmItemObj.transform.Find("DesLable").GetComponent<TextMeshProUGUI>().text = $"{CoreMain.Loc.GS("[FarmLandRootUIGroup.NaiJiuDu]")}：{data.Crop.Durable}" + "\n" + $"{CoreMain.Loc.GS("[FarmLandRootUIGroup.CanHarCount]")}：{data.Crop.HarvestCount}";
            diaFarmItemObj.GetComponent<LayoutElement>().preferredHeight = 260;

            // The crop configuration is looked up by the planted crop's name to read its
            // conservation cost.
            var cropsInfo = m_Parent.farmingSeriesDatabase.GetCropsDataByName(data.Crop.Name);
            int price = (int)(cropsInfo.manyYearsCropsConfigure.conservationCost * data.PlantAcres * player.HoldFarmData.GetFarmFameResult(EnumFarmFameResult.Curing));
            desObject.AddText(string.Format(CoreMain.Loc.GS("[FarmLandRootUIGroup.CuringDes]"), CustomHelper.MoneyFormat(price)))
                .AddOption(Constant.LocStr.OK, () =>
                {
                    // Money equal to the price passes the check.
                    if (player.Money.Value < price)
                    {
                        DialogFactory.Dialog(EnumDialogType.Gossip, EnumDialogStyle.IconAndText).SetTitle(CoreMain.Loc.GS("[FarmLandRootUIGroup.Curing]")).AddText(CoreMain.Loc.GS("[FarmLandRootUIGroup.CuringCostUnEng]")).Show();
                        return;
                    }

                    LifeEventHelper.FarmLandCuringModifyEvent(player, data);
                    App.Make<AudioManager>().Play(EnumFarmAudio.Curing);
                })
                .AddOption(Constant.LocStr.Cancel, null)
                .Show();
        }

        /// <summary>
        /// Destroys every tracked card object and empties the list. Unity's Destroy takes effect
        /// after the current frame's update, so the objects linger until then.
        /// </summary>
        private void ClearAll()
        {
            for (int i = 0; i < farmItems.Count; i++)
            {
                UnityEngine.Object.Destroy(farmItems[i]);
            }
            farmItems.Clear();
        }

        /// <summary>
        /// Points the parent's shared title and return button at this group. RemoveAllListeners
        /// comes first so earlier runtime handlers on the button do not also fire. The new handler
        /// closes this group before handing control back to the parent.
        /// </summary>
        public void OnReturnBtn()
        {
            m_Parent.m_TitleLabelTextMeshProUGUI.text = CoreMain.Loc.GS("[FarmLandRootUIGroup.Land]");
            m_Parent.m_ReturnButton.onClick.RemoveAllListeners();
            CustomHelper.AddReturnListenerWithAudio(m_Parent.m_ReturnButton, () =>
            {
                Close(default, default);
                m_Parent.OnReturnBtnForGroup();
            });
        }

        /// <summary>
        /// Keeps the player's held seeds whose crop configuration, looked up by GUID and crop type,
        /// lists this plot's FarmlandType among its special planting lands. The order follows
        /// HoldCropsSeeds, and an empty hold gives an empty list.
        /// </summary>
        public List<CropsSeedData> GetCanPlantSeeds(FarmLandData data)
        {
            List<CropsSeedData> canPlantSeeds = new List<CropsSeedData>();
            for (int i = 0; i < SelfPlayer.HoldCropsSeeds.Count; i++)
            {
                CropsSeedData seedData = SelfPlayer.HoldCropsSeeds[i];
                var info = m_Parent.farmingSeriesDatabase.GetCropsDataByGuidAndType(seedData.GUID, seedData.CropsType);
                if (info.specialPlantingCondition.enumFarmlands.Contains(data.FarmlandType))
                {
                    canPlantSeeds.Add(seedData);
                }
            }
            return canPlantSeeds;
        }

        /// <summary>
        /// Returns true only when the player holds an order with a needs table, the order state is
        /// not None, and a needs key exactly equals the crop name. A missing order or table returns
        /// false instead of throwing.
        /// </summary>
        private bool IsOrderCrops(string name)
        {
            var orderData = SelfPlayer.HoldFarmData.HoldOrderData;
            if (orderData == null || orderData.CropsNeeds == null)
                return false;

            if (orderData.CropsOrderState == EnumCropsOrderState.None)
                return false;

            foreach (var item in orderData.CropsNeeds)
            {
                if (item.Key == name)
                    return true;
            }

            return false;
        }
    }
}
