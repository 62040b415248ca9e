/*
 * Lists this year's crop seeds in a scroll view, with one button per seed showing the crop icon,
 * name and price. Pressing a button opens a dialog that describes the crop's price, quality,
 * yield, season, acreage and shelf life. Confirming runs the player's buy event and, on success,
 * records the seed in the database and rebuilds the list. The database reference is fetched in
 * OnInit and used by every later call, so OnOpen relies on OnInit having run first.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using SecondLife.API;
using static SecondLife.Data.LifePlayer;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeEvent;
using SecondLife.Game.LifeFarm;
using SecondLife.Helper;
using SecondLife.UI;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime.UI;
using Random = UnityEngine.Random;

namespace HotFixUIForm
{
    [UIPrefabName("GeneralActivityUIForm")]
    public class CropsSeedShopPanel : GeneralActivityUIForm
    {
        public FarmingSeriesDatabase farmingSeriesDatabase;
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            m_TitleLabelTextMeshProUGUI.text = "作物种子店";
            farmingSeriesDatabase = DatabaseSet.GetDatabase<FarmingSeriesDatabase>();

        }
        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            LoadMarketSeedItems();
        }



        private void LoadMarketSeedItems()
        {
            // Clearing first keeps a reopen or a successful purchase from stacking duplicate
            // buttons.
            m_ScrollScrollRect.content.ClearChilds();
            var allSeedData = farmingSeriesDatabase.GetYearsCropsSeed();
            for (int i = 0; i < allSeedData.Count; i++)
            {
                var seedData = allSeedData[i];
                // Each seed entry is matched to its crop record by GUID and name, and that record
                // supplies the icon and display name.
                var cropsInfo = farmingSeriesDatabase.GetCropsDataByGuidAndName(seedData.GUID, seedData.Name);
                var button = LoadItemtButton(cropsInfo.Icon, cropsInfo.Name + "种子", seedData.CropsPrice);
                // seedData and cropsInfo are declared inside the loop, so each listener captures
                // its own entry rather than the last one.
                button.AddListenerWithAudio(() => { ShowDiaBuySeed(seedData, cropsInfo); });
            }
        }

        private void ShowDiaBuySeed(CropsSeedData data, Crops info)
        {
            var diaTf = DialogFactory.Dialog(EnumDialogType.QuickDialog, EnumDialogStyle.DiaFarmItem)
                .SetTitle(data.Name + "种子").AddImageReferenceWithStyle(info.Icon, EnumDialogStyle.DiaFarmItem, 0).AddDiaFarmItem(out var tf);
            var trans = tf.transform;
            trans.Find("TitleLable").GetComponent<TextMeshProUGUI>().text = data.Name;
            trans.Find("StateLable1").GetComponent<TextMeshProUGUI>().text =farmingSeriesDatabase.GetCropsDes(EnumCropsDes.Price, info)+ "\n"+ farmingSeriesDatabase.GetCropsDes(EnumCropsDes.Quality, info)+ "\n"+  farmingSeriesDatabase.GetCropsDes(EnumCropsDes.Yield, info) ;
            trans.Find("StateLable2").gameObject.SetActive(true);
            trans.Find("StateLable2").GetComponent<TextMeshProUGUI>().text =farmingSeriesDatabase.GetCropsDes(EnumCropsDes.Season, info);
            // Shelf life shows TimeOutSeed plus one, so a TimeOutSeed of 0 reads as 1 year.
            trans.Find("DesLable").GetComponent<TextMeshProUGUI>().text = $"可播种{data.SeedUseCount}亩地"+"\n"+$"可保存年限{data.TimeOutSeed + 1}年";
            diaTf.AddText($"购买价格:{CustomHelper.MoneyFormat(data.CropsPrice)}元", false).AddOption(Constant.LocStr.Buy, () =>
                {
                    // The database update and the list reload happen only when the buy event
                    // reports success; a failed purchase leaves both unchanged.
                    if (LifeEventHelper.CropsSeedsBuyModifyEvent(SelfPlayer, data.GUID,data.Name,data.TimeOutSeed,data.SeedUseCount, data.CropsPrice))
                    {
                        farmingSeriesDatabase.SetYearsRentFarmLandData(data);
                        LoadMarketSeedItems();
                    }
                }).AddOption(Constant.LocStr.Cancel).Show(EnumDialogPriorityType.TimelineHigh, null, EnumSfxAudio.UpGrade);
        }
    }
}
