/*
 * Builds the village office activity menu: a job-help button, a matchmaking button, and a farm
 * button whose icon, label and click behavior depend on the player's farm state. OnInit caches the
 * farming database and creates the two fixed buttons once. OnOpen rebuilds the farm button and
 * sets the matchmaking button's state from the player's age and single status. btnList remembers
 * the farm button so LoadBuildFarmBtn can destroy and recreate it, both on open and after a farm
 * is unlocked. BuildFarm chains dialogs: a yes/no prompt, then a details dialog offering a paid
 * unlock, an ad unlock or deferral.
 */
using System.Collections.Generic;
using SecondLife.Data;
using static SecondLife.Data.Life;
using UnityEngine;
using UnityEngine.UI;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeEvent;
using SecondLife.Game.LifeDatabase;
using System;
using SecondLife.API;
using Cysharp.Threading.Tasks;
using SecondLife.Helper;
using SecondLife.Game.LifeFarm;
using SecondLife.Game.LifeDialog;
using SecondLife.UI;
using TMPro;
using Wingjoy.Framework.Runtime.Localization;
using UnityExtension;
using UnityEngine.EventSystems;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.UI;
using DG.Tweening;
using HotFixUIForm;
using SecondLife.Game.LifeAssets;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using static Wingjoy.Framework.Runtime.CoreMain;

namespace HotFixUIForm
{
    [UIPrefabName("GeneralActivityUIForm")]
    public class VillageOfficePanel : GeneralActivityUIForm
    {
        /// <summary>
        /// Cached once in OnInit; BuildFarm uses it to turn the reward farmland type into a display
        /// name.
        /// </summary>
        FarmingSeriesDatabase farmingSeriesDatabase;
        /// <summary>
        /// Farm button objects made by LoadBuildFarmBtn, kept so the next call can destroy them
        /// first; without this, each open would add another farm button.
        /// </summary>
        List<GameObject> btnList;
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            m_TitleLabelTextMeshProUGUI.text = Constant.LocStr.VillageOffice;
            farmingSeriesDatabase = DatabaseSet.GetDatabase<FarmingSeriesDatabase>();
            btnList = new List<GameObject>();
            // Only the fixed buttons are created here; the farm button is left to OnOpen because
            // its icon and label must reflect the farm state at each opening.
            LoadItems();
        }
        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // Ensures the panel has a CanvasGroup, adding one if the prefab lacks it, and lets it
            // receive pointer input again each time it opens.
            this.GameObject.GetOrAddComponent<CanvasGroup>().blocksRaycasts = true;
            LoadBuildFarmBtn();
            // At age 22 or below the third argument is false whatever the marital status; above 22
            // it follows IsSingle. For example, age 22 single gives false, age 23 single gives
            // true, age 23 married gives false.
            if (LifePlayer.SelfPlayer.Age.Value <= 22)
            {
                // CacheItems is keyed by the localized label given to LoadGenericButton in
                // LoadItems, so this key must stay identical to that label.
                CustomHelper.SetButtonState(CacheItems[Loc.GS("[VillageOfficePanel.helpToFindLover]")], true ,false);
            }
            else
            {
                CustomHelper.SetButtonState(CacheItems[Loc.GS("[VillageOfficePanel.helpToFindLover]")], true, LifePlayer.SelfPlayer.IsSingle());
            }
        }
        private void LoadItems()      //加载item
        {
            LoadGenericButton(iconAtlas.GetSprite("Img_VillageOffice_ConvenientService"), Loc.GS("[VillageOfficePanel.helpToFindJob]"), async () =>
            {
                // A player whose status is already Job gets an info dialog instead of the job
                // list.
                if (LifePlayer.SelfPlayer.LifeStatus == EnumLifeStatus.Job)
                {
                    DialogFactory.Dialog(EnumDialogType.Confirm, EnumDialogStyle.Normal, EnumActivitiesType.VillageOffice, EnumAnimType.Zero_Two)
                    .SetTitle(Constant.LocStr.VillageOffice)
                    .AddText(Loc.GS("[VillageOffice.AlreadyHadJob]"))
                    .Show(EnumDialogPriorityType.Normal , null, EnumSfxAudio.windowExitAudio);
                }
                else
                {
                    // The fade-out of this panel is awaited before FindJobsPanel opens in
                    // TopSwitch mode.
                    await UIAnim.HideFade(GameObject);
                    CoreHotFix.UI.Open<FindJobsPanel>(OpenMode.TopSwitch);
                }
            } ,EnumGenericButtonBg.Empty);
            LoadGenericButton(iconAtlas.GetSprite("Img_VillageOffice_FindWife"), Loc.GS("[VillageOfficePanel.helpToFindLover]"), () =>
            {
                Debug.Log("打开相亲界面");
                // Opens in Cover mode without fading this panel, unlike the job path.
                CoreHotFix.UI.Open<MatchmakingCornerHelpPanel>(OpenMode.Cover);
            } ,EnumGenericButtonBg.Empty);
        }
        private void LoadBuildFarmBtn()
        {
            // The click handler closes over this player object and reads HoldFarmData when
            // clicked, not when the button is built.
            var player = LifePlayer.SelfPlayer;
            for (var i = 0; i < btnList.Count; i++)
            {
                // Destroys the previous farm button before creating the new one, so repeated opens
                // leave exactly one.
                UnityEngine.Object.Destroy(btnList[i]);
            }
            btnList.Clear();
            var icon = "Img_Farm_BuildFarm";
            var name = Loc.GS("[FarmMainPanel.BuildFarm]");
            // Defaults to the build icon and label; switches to the farm ones only when farm data
            // exists and IsUnlockFarm is true.
            if (player.HoldFarmData != null && player.HoldFarmData.IsUnlockFarm)
            {
                icon = "Img_Farm_Farm";
                name = Loc.GS("[FarmMainPanel.Farm]");
            }
            var btn = LoadGenericButton(iconAtlas.GetSprite(icon), name, () =>
            {
                // No farm data, or a locked farm, leads to building, allowed only when the hukou
                // city equals the current city; otherwise a message says a non-local hukou cannot
                // build a farm there.
                if (player.HoldFarmData == null || player.HoldFarmData.IsUnlockFarm == false)
                {
                    if (LifePlayer.SelfPlayer.HukouArea.CityName == LifePlayer.SelfPlayer.CurrentCityName)
                    {
                        BuildFarm();
                    }
                    else
                    {
                        DialogFactory.Dialog(EnumDialogType.Confirm, EnumDialogStyle.FarmSystem, EnumActivitiesType.Default, EnumAnimType.Zero_Two)
                        .SetTitle(Loc.GS("[FarmMainPanel.BuildFarm]"))
                        .AddText("非本地户口无法在当地建设农场!")
                        .Show(EnumDialogPriorityType.Normal , null, EnumSfxAudio.windowExitAudio);
                    }
                }
                else if (LifePlayer.SelfPlayer.CurrentCityName == LifePlayer.SelfPlayer.HoldFarmData.FarmArea.CityName
                      && LifePlayer.SelfPlayer.HukouArea.CityName == LifePlayer.SelfPlayer.HoldFarmData.FarmArea.CityName)
                {
                    CoreHotFix.UI.Open<FarmMainPanel>(OpenMode.TopSwitch);
                }
                else
                {
                    // When a check fails, the current-city mismatch is reported first. Example:
                    // farm in A, hukou A, current B gives the not-in-farm-area message; current A,
                    // hukou B gives the hukou-moved message; both different also gives the
                    // not-in-farm-area message.
                    if (LifePlayer.SelfPlayer.CurrentCityName != LifePlayer.SelfPlayer.HoldFarmData.FarmArea.CityName)
                    {
                        DialogFactory.Dialog(EnumDialogType.Confirm, EnumDialogStyle.FarmSystem, EnumActivitiesType.Default, EnumAnimType.Zero_Two)
                        .SetTitle(Loc.GS("[FarmMainPanel.Farm]"))
                        .AddText("不在农场所在区域无法操作农场!")
                        .Show(EnumDialogPriorityType.Normal , null, EnumSfxAudio.windowExitAudio);
                    }
                    else
                    {
                        DialogFactory.Dialog(EnumDialogType.Confirm, EnumDialogStyle.FarmSystem, EnumActivitiesType.Default, EnumAnimType.Zero_Two)
                        .SetTitle(Loc.GS("[FarmMainPanel.Farm]"))
                        .AddText("户口已经不在农场所在地,无法操作农场!")
                        .Show(EnumDialogPriorityType.Normal , null, EnumSfxAudio.windowExitAudio);
                    }
                }
            }, EnumGenericButtonBg.Empty, false);
            // Only the returned button's GameObject is recorded, which is what the next rebuild
            // destroys.
            btnList.Add(btn.gameObject);
        }
        private void BuildFarm()        //建设农场
        {
            // The fixed 50000 cost is checked twice: once here to color the price text, and again
            // on click, since money may change while the dialog is open.
            var cost = 50000;
            var cityData = DatabaseSet.GetDatabase<CityDatabase>();
            // The default farm is the first farm of the first series entry; a player who built
            // before instead gets the entry whose Level matches the held farm's level.
            var farmData = DatabaseSet.GetDatabase<FarmingSeriesDatabase>().FarmDatabase[0].Farms[0];
            // The reward farmland is looked up from the hukou city and rented together with the
            // farm on either unlock path.
            var farmLandData = cityData.GetBuildRewardFarmLandByCityName(LifePlayer.SelfPlayer.HukouArea.CityName);
            var holdFarmData = LifePlayer.SelfPlayer.HoldFarmData;
            // This snapshot only decides whether the price is drawn in the warning color; it does
            // not block the option.
            var isCanBuild = LifePlayer.SelfPlayer.Money.Value >= cost;
            if (holdFarmData != null && holdFarmData.BuildBefore == true)
            {
                farmData = DatabaseSet.GetDatabase<FarmingSeriesDatabase>().FarmDatabase[0].Farms.Find(o => o.Level == holdFarmData.Level);
            }
            DialogFactory.Dialog(EnumDialogType.Option, EnumDialogStyle.FarmSystem, EnumActivitiesType.Default, EnumAnimType.Zero_Two)
            .SetTitle(Loc.GS("[FarmMainPanel.BuildFarm]"))
            .AddText("你当前无农场,是否建设农场")
            .AddOption(Constant.LocStr.OK, () =>
            {
                // The details dialog is built only after the first prompt is confirmed.
                var buildFarmDialog = DialogFactory.Dialog(EnumDialogType.Option, EnumDialogStyle.FarmSystem, EnumActivitiesType.Default, EnumAnimType.Zero_Two)
                .SetTitle(Loc.GS("[FarmMainPanel.BuildFarm]"))
                .AddImageReferenceWithStyle(farmData.Icon, EnumDialogStyle.FarmSystem);
                buildFarmDialog.AddDiaFarmItem(out var farmObj, EnumFarmItemType.Normal);
                var farmTrans = farmObj.transform;
                // Children are found by name, so these strings must match the child names in the
                // farm item prefab.
                farmTrans.Find("TitleLable").GetComponent<TextMeshProUGUI>().text = farmData.Name;
                // The location shown is the hukou area, matching the area passed to the unlock
                // event below.
                farmTrans.Find("StateLable1").GetComponent<TextMeshProUGUI>().text = $"位于{LifePlayer.SelfPlayer.HukouArea.FullAreaName}\n额外带两亩" + farmingSeriesDatabase.GetFarmLandTypeName(farmLandData.FarmlandType) + $"\n(前三年无年租费用)";
                farmTrans.Find("StateLable2").gameObject.SetActive(true);
                farmTrans.Find("StateLable2").GetComponent<TextMeshProUGUI>().text = "需注意";
                farmTrans.Find("DesLable").GetComponent<TextMeshProUGUI>().text = "<color=#BB4D40>农场所有者必须保持本地村镇户籍\n变更为非本地村镇户籍时农场会立刻冻结\n同时需要处于农场所在的村镇才可以操作农场</color>";
                if (isCanBuild)
                {
                    buildFarmDialog.AddText($"建设费用 { CustomHelper.MoneyFormat(cost)}元");
                }
                else
                {
                    buildFarmDialog.AddText($"建设费用<color=#FF615D> { CustomHelper.MoneyFormat(cost)}元</color>");
                }
                // Paid path: recheck money, deduct the cost, unlock the farm, rent the reward
                // land, record history, rebuild the farm button, then show a success dialog that
                // can open FarmMainPanel.
                buildFarmDialog.AddOption($"花费{CustomHelper.MoneyFormat(cost)}元解锁", () =>
                {
                    // Shows a shortage dialog and returns before any money or farm state changes.
                    if (LifePlayer.SelfPlayer.Money.Value < cost)
                    {
                        DialogFactory.Dialog(EnumDialogType.Confirm, EnumDialogStyle.FarmSystem, EnumActivitiesType.Default, EnumAnimType.Zero_Two)
                        .SetTitle(Loc.GS("[FarmMainPanel.BuildFarm]"))
                        .AddText("你的钱不足以支付建设农场的费用！")
                        .Show(EnumDialogPriorityType.Normal , null, EnumSfxAudio.windowExitAudio);
                        return;
                    }
                    // Money is deducted before the unlock and rent events run.
                    LifePlayer.SelfPlayer.MoneyModifyEvent(-cost);
                    string farmNameOld = DatabaseSet.GetDatabase<FarmingSeriesDatabase>().FarmDatabase[0].Farms[0].Name;
                    // Unlocks at the hukou region and city with the chosen farm's name, acreage
                    // cap, upgrade fee and level.
                    LifeEventHelper.FarmUnlockModifyEvent(LifePlayer.SelfPlayer, farmData.Name, LifePlayer.SelfPlayer.HukouArea.Region, LifePlayer.SelfPlayer.HukouArea.CityName, farmData.InclueAcresMax, farmData.UpLevelFee, farmData.Level, true);
                    LifeEventHelper.RentFarmLandModifyEvent(LifePlayer.SelfPlayer, farmLandData.GUID, farmLandData.FarmlandType, cityData.GetFarmLandNameByCityName(), Loc.GS("[FarmMainPanel.LandMoudle]") + "1", farmLandData.PriceRange, 2, CustomHelper.RandomInRange(farmLandData.FertilePowerRange), farmLandData.FertilePowerChangeRange, CustomHelper.RandomInRange(farmLandData.PriceRange), 3, false);
                    CurrentLife.HistoryRecordAdd($"我在{LifePlayer.SelfPlayer.HukouArea.CityName}建设了{farmData.Name}");
                    // Rebuilding re-reads HoldFarmData so the farm button's icon, label and click
                    // branch follow the new state.
                    LoadBuildFarmBtn();
                    DialogFactory.Dialog(EnumDialogType.Option, EnumDialogStyle.FarmSystem, EnumActivitiesType.Default, EnumAnimType.Zero_Two)
                    .SetTitle(Loc.GS("[FarmMainPanel.BuildFarm]"))
                    .AddText(Loc.GS("[FarmMainPanel.BuildFarmSuccess]"))
                    .AddOption(Constant.LocStr.OK, () =>
                    {
                        CoreHotFix.UI.Open<FarmMainPanel>(OpenMode.TopSwitch);
                    })
                    .Show(EnumDialogPriorityType.Normal , null, EnumSfxAudio.windowExitAudio);
                }).AddAdOption("免费解锁", "农场解锁", () =>
                {
                    // Ad path: runs the same unlock, rent and history steps but deducts no money
                    // and shows no success dialog.
                    string farmNameOld = DatabaseSet.GetDatabase<FarmingSeriesDatabase>().FarmDatabase[0].Farms[0].Name;
                    LifeEventHelper.FarmUnlockModifyEvent(LifePlayer.SelfPlayer, farmData.Name, LifePlayer.SelfPlayer.HukouArea.Region, LifePlayer.SelfPlayer.HukouArea.CityName, farmData.InclueAcresMax, farmData.UpLevelFee, farmData.Level, true);
                    LifeEventHelper.RentFarmLandModifyEvent(LifePlayer.SelfPlayer, farmLandData.GUID, farmLandData.FarmlandType, cityData.GetFarmLandNameByCityName(), Loc.GS("[FarmMainPanel.LandMoudle]") + "1", farmLandData.PriceRange, 2, CustomHelper.RandomInRange(farmLandData.FertilePowerRange), farmLandData.FertilePowerChangeRange, CustomHelper.RandomInRange(farmLandData.PriceRange), 3, false);
                    CurrentLife.HistoryRecordAdd($"我在{LifePlayer.SelfPlayer.HukouArea.CityName}建设了{farmData.Name}");
                    // Same rebuild as the paid path, so the farm button reflects the unlock.
                    LoadBuildFarmBtn();
                }).AddOption(Constant.LocStr.LetMeThink);
                // The details dialog offers paid unlock, ad unlock and a let-me-think option that
                // closes it without changes.
                buildFarmDialog.Show(EnumDialogPriorityType.Normal , null, EnumSfxAudio.windowExitAudio);
            }).AddOption(Constant.LocStr.Cancel)
            .Show(EnumDialogPriorityType.Normal , null, EnumSfxAudio.windowExitAudio);
        }
    }
}
