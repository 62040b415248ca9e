/*
 * Shows the player's owned cars in a scrolling list and lets them sell one through a chain of
 * dialogs. Opening the panel clears the list and rebuilds it: first a button that opens the
 * manufacturer panel, then personal cars, then family cars, each group with its own header.
 * Clicking a car opens an info dialog, whose sell option opens a confirmation dialog. Confirming
 * sells the car, rebuilds the list and shows a receipt. The list is rebuilt from
 * SelfPlayer.HoldCars each time, so it reflects current holdings.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using SecondLife.API;
using static SecondLife.Data.LifePlayer;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAssets;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Helper;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.UI;

namespace HotFixUIForm
{
    [UIPrefabName("GeneralActivityUIForm")]
    public class OwnCarPanel : GeneralActivityUIForm
    {
        public override void OnInit(object userData)
        {
            base.OnInit(userData);

            // The title is set once at init; only the list contents are rebuilt on each open.
            m_TitleLabelTextMeshProUGUI.text = CoreMain.Loc.GS("[OwnCarPanel.CarTitle]");
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // Clearing before loading stops a reopened panel from adding a second copy of every
            // row.
            ClearScrollAndCache();
            LoadCars();
        }

        void LoadCars()
        {
            LoadGenericButton(iconAtlas.GetSprite("Img_CarShopsIcon"), CoreMain.Loc.GS("[OwnCarPanel.Manufacturer]"), () =>
            {
                CoreHotFix.UI.Open<RealEstateDevelopersPanel>(Wingjoy.Framework.Runtime.HotFix.UI.OpenMode.TopSwitch, true);

            }, SecondLife.API.EnumGenericButtonBg.Orange, true);

            // Cars are split on IsFamilyAsset, so each held car appears in exactly one of the two
            // groups.
            ShowCars(SelfPlayer.HoldCars.FindAll(car =>
            {
                return !car.IsFamilyAsset;
            }), "个人财产");

            ShowCars(SelfPlayer.HoldCars.FindAll(car =>
            {
                return car.IsFamilyAsset;
            }), "家庭财产");
        }

        private void ShowCars(List<CarData> cars, string titleLable)
        {
            // The header row is created only when the first car is reached, so an empty group gets
            // no header at all.
            bool isFirst = true;
            foreach (var car in cars)
            {
                if (isFirst)
                {
                    var stall = GameObject.Instantiate(DatabaseSet.GetAsset<GameObject>("StallLine"), m_ScrollScrollRect.content);
                    var label = stall.transform.Find("Label").GetComponent<TextMeshProUGUI>();
                    label.text = titleLable;
                    isFirst = false;
                }

                var carData = car;
                // Item1 of the lookup result is the car definition; it supplies the icon, type,
                // speed, durability and description, while price, name, plate and upkeep come from
                // the owned car record.
                var carDef = DatabaseSet.GetDatabase<CarDatabase>().FindCar(carData.GUID);

                var button = CustomHelper.LoadCarButton(carDef.Item1, m_ScrollScrollRect.content, () =>
                {
                    // Starts at the full price and is shared by the sell and receipt closures
                    // below; it changes only for family cars.
                    long sellPrice = carData.Price;
                    CarDatabase database = DatabaseSet.GetDatabase<CarDatabase>();

                    DialogObject npcDialogOb = DialogFactory.Dialog(EnumDialogType.NonModal, EnumDialogStyle.SellHouse).SetTitle(carData.Name).AddCarInfoItem(out GameObject carItem)
                    .AddText(string.Format(CoreMain.Loc.GS("[Car.SellPrice]"), CustomHelper.MoneyFormat(carData.Price)));

                    // The icon loads asynchronously and is not awaited, so the dialog can appear
                    // before the image does.
                    carDef.Item1.Icon.LoadSprite(carItem.transform.Find("IconBg/Icon").GetComponent<Image>(), new Vector2(532f, 352f)).Forget();

                    carItem.transform.Find("InfoBg/LableMgr").GetComponent<TextMeshProUGUI>().text = carData.CarProducerName;
                    carItem.transform.Find("InfoBg/LableType").GetComponent<TextMeshProUGUI>().text = database.GetCarTypeName(carDef.Item1.Type);
                    carItem.transform.Find("InfoBg/LableSpeed").GetComponent<TextMeshProUGUI>().text = CustomHelper.MoneyFormat(carDef.Item1.Speed);
                    carItem.transform.Find("InfoBg/LableDurability").GetComponent<TextMeshProUGUI>().text = CustomHelper.MoneyFormat(carDef.Item1.Durability);
                    carItem.transform.Find("IconBg/CarNum/").gameObject.SetActive(true);
                    carItem.transform.Find("IconBg/CarNum/Num").GetComponent<TextMeshProUGUI>().text = carData.CarNum;
                    carItem.transform.Find("InfoBg/LableCaring").GetComponent<TextMeshProUGUI>().text = CustomHelper.MoneyFormat(carData.YearMaintainPrice) + "元";

                    carItem.transform.Find("DesBg/Lable").GetComponent<TextMeshProUGUI>().text = carDef.Item1.Desc;

                    npcDialogOb.AddOption(CoreMain.Loc.GS("[Car.Sell]"), () =>
                    {
                        DialogObject dialogOb = DialogFactory.Dialog(EnumDialogType.NonModal, EnumDialogStyle.SellHouse)
                            .SetTitle(CoreMain.Loc.GS("[Car.Sell]")).AddImageReferenceAfterTitle(carDef.Item1.Icon, 280f, true)
                            .AddText(string.Format(CoreMain.Loc.GS("[Car.SellPrice]"), CustomHelper.MoneyFormat(carData.Price)));

                        if (carData.IsFamilyAsset)
                        {
                            // A family car pays out only the owner's share: a price of 200000 at
                            // an InvestmentRate of 40 gives 200000 * 40 / 100 = 80000. Multiplying
                            // before dividing keeps the share exact when the result is a whole
                            // number.
                            sellPrice = carData.Price * carData.InvestmentRate / 100;
                            dialogOb.AddText("你仅能获得同等出资比例的卖出收益")
                            .AddText($"出资{carData.InvestmentRate}%")
                            .AddText($"获得{CustomHelper.MoneyFormat(sellPrice)}元");
                        }

                        dialogOb.AddText(string.Format(CoreMain.Loc.GS("[RealEstate.SellDes]"), carData.Name)).AddOption(Constant.LocStr.OK, () =>
                        {
                            // The car's position is found by matching the same record in HoldCars.
                            // This must happen before SellAsset, because SellAsset takes the index
                            // and the sale changes the list.
                            var carIndex = 0;
                            for (int i = 0; i < SelfPlayer.HoldCars.Count; i++)
                            {
                                if (SelfPlayer.HoldCars[i] == carData)
                                {
                                    carIndex = i;
                                    break;
                                }
                            }

                            SellAsset(SelfPlayer, EnumAssetType.Car, carIndex);

                            // The list is rebuilt after the sale so the sold car's row disappears
                            // and an emptied group loses its header.
                            ClearScrollAndCache();
                            LoadCars();

                            // This receipt is modal, unlike the two dialogs before it, and it
                            // reports sellPrice, which is the share for family cars.
                            DialogFactory.Dialog(EnumDialogType.Modal, EnumDialogStyle.SellHouse)
                            .SetTitle(CoreMain.Loc.GS("[Car.Sell]"))
                            .AddText($"我以{CustomHelper.MoneyFormat(sellPrice)}元出售了{CoreMain.Loc.GS("[OwnCarPanel.CarTitle]")}{carData.Name}")
                            .Show(SecondLife.UI.EnumDialogPriorityType.AssetReplacement, sfxAudio: EnumSfxAudio.buyAssets);

                        }).AddOption(Constant.LocStr.Cancel).Show(SecondLife.UI.EnumDialogPriorityType.AssetReplacement, sfxAudio: EnumSfxAudio.buyAssets);

                    }).AddOption(Constant.LocStr.Cancel).Show(SecondLife.UI.EnumDialogPriorityType.AssetReplacement, sfxAudio: EnumSfxAudio.buyAssets);
                }, carData.Price);
            }
        }
    }
}
