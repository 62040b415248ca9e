/*
 * Lists the player's owned real estate in a shared activity form: a developer-company button, then
 * entries split into a current-city section and an other-city section. Clicking an entry opens a
 * detail card, and its sell option opens a confirmation that works out the proceeds, sells the
 * matching asset by index and rebuilds the list. Both OnOpen and a completed sale clear the scroll
 * content before calling LoadRealEstates, so entries are never stacked on old ones.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using System;
using SecondLife.API;
using SecondLife.Data;
using static SecondLife.Data.LifePlayer;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeEvent;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeAssets;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Helper;
using Wingjoy.Framework.Runtime.UI;
using Wingjoy.Framework.Runtime.HotFix;

namespace HotFixUIForm
{
    /// <summary>
    /// The panel reuses the general activity prefab, so its title label is overwritten in OnInit
    /// rather than coming from the prefab.
    /// </summary>
    [UIPrefabName("GeneralActivityUIForm")]
    public class OwnRealEstatePanel : GeneralActivityUIForm
    {

        #region UiForm
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            m_TitleLabelTextMeshProUGUI.text = Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[OwnRealEstatePanel.EstateTitle]");

        }
        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // Without this clear, reopening the panel would append a second copy of every entry
            // under the old ones.
            ClearScrollAndCache();
            LoadRealEstates();
        }

        public override void OnClose(object userData, Action closeComplete)
        {
            base.OnClose(userData, closeComplete);
            // Releases the assets held by this form after the base close has run.
            CustomHelper.ClearAssetsInPlace(this);
        }
        #endregion

        /// <summary>
        /// 加载房产
        /// </summary>
        private void LoadRealEstates()
        {
            // Loaded first so the company button sits at the top of the scroll content, above both
            // property sections.
            LoadGenericButton(iconAtlas.GetSprite("Img_RealEstateCompanyIcon"), Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[OwnRealEstatePanel.EstateCompany]"),
                () => { CoreHotFix.UI.Open<RealEstateDevelopersPanel>(Wingjoy.Framework.Runtime.HotFix.UI.OpenMode.TopSwitch, false, null); },
                EnumGenericButtonBg.Red);
            //显示当前城市地产
            ShowEstatePanel(SelfPlayer.RealEstates.FindAll(rs => rs.CityName == SelfPlayer.CurrentCityName), "当前城市房产");
            //显示其他城市地产           
            ShowEstatePanel(SelfPlayer.RealEstates.FindAll(rs => rs.CityName != SelfPlayer.CurrentCityName), "其他城市房产");

        }
        /// <summary>
        /// 显示地产
        /// </summary>
        private void ShowEstatePanel(List<RealEstateData> cityRs, string titleLable)
        {
            // The section header is created only on the first iteration, so an empty list adds
            // neither header nor entries.
            bool begin = true;
            foreach (var rs in cityRs)
            {
                if (begin)
                {
                    GameObject line = GameObject.Instantiate(DatabaseSet.GetAsset<GameObject>("StallLine"), m_ScrollScrollRect.content);
                    line.transform.Find("Label").GetComponent<TextMeshProUGUI>().text = titleLable;
                    begin = false;
                }

                var rsData = rs;
                // The returned message is unused; a property with no matching definition is
                // skipped silently, but its section header may already have been added.
                var (rsDef, message) = DatabaseSet.GetDatabase<RealEstateDatabase>().FindRealEstate(rsData.GUID, rsData.DeveloperName);
                if (rsDef != null)
                {
                    CustomHelper.LoadRealEstateButton(rsDef, m_ScrollScrollRect.content, () =>
                    {
                        // Starts as the full price and is lowered in the sell dialog for family
                        // assets; the final sale report shows this value.
                        long sellPrice = rsData.Price;
                        var dO = DialogFactory.Dialog(EnumDialogType.Confirm, EnumDialogStyle.Card)
                       .SetTitle(rsData.Name)
                       .AddAssetInfoItem(out var asset3DButton)
                       .AddText((CustomHelper.MoneyFormat(rsData.Price)) + "元", "AssetsSellPrice");
                        // The icon loads asynchronously and is not awaited, so the card can appear
                        // before the sprite is set.
                        CustomHelper.LoadSprite(rsDef.Icon, asset3DButton.transform.Find("IconBg/Icon").GetComponent<Image>(), new Vector2(243, 297)).Forget();
                        asset3DButton.transform.Find("InfoBg/LableType").GetComponent<TextMeshProUGUI>().text = rsDef.RealEstateType;
                        asset3DButton.transform.Find("InfoBg/LableArea").GetComponent<TextMeshProUGUI>().text = rs.CityName;
                        asset3DButton.transform.Find("InfoBg/LableM2").GetComponent<TextMeshProUGUI>().text = rsDef.SquareMeter.x + "";
                        // A zero bedroom count leaves the layout label blank; otherwise (3,2,1)
                        // reads "3室2厅1卫".
                        if (rsDef.BrLrBa.x == 0)
                        {
                            asset3DButton.transform.Find("InfoBg/LableHouseType").GetComponent<TextMeshProUGUI>().text = "";
                        }
                        else
                        {
                            asset3DButton.transform.Find("InfoBg/LableHouseType").GetComponent<TextMeshProUGUI>().text = $"{rsDef.BrLrBa.x}室{rsDef.BrLrBa.y}厅{rsDef.BrLrBa.z}卫";
                        }

                        // Only the y component of PetExtraRoomNum is shown here.
                        asset3DButton.transform.Find("InfoBg/LablePetWo").GetComponent<TextMeshProUGUI>().text = rsDef.PetExtraRoomNum.y + "个";

                        string spotStr = string.Empty;
                        // Only the first scenic area is displayed, and an empty list shows "无".
                        if (rsDef.ScenicAreas.Count == 0)
                        {
                            spotStr = "无";
                        }
                        else
                        {
                            spotStr = rsDef.ScenicAreas[0];
                        }
                        asset3DButton.transform.Find("InfoBg/LableSpot").GetComponent<TextMeshProUGUI>().text = spotStr;
                        asset3DButton.transform.Find("DesBg/Lable").GetComponent<TextMeshProUGUI>().text = rsDef.Desc;

                        // Selling needs a second confirmation card, opened from this option's
                        // callback, before anything changes.
                        dO.AddOption(Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[Car.Sell]"), () =>
                        {
                            var dO = DialogFactory.Dialog(EnumDialogType.Confirm, EnumDialogStyle.Card)
                            .SetTitle(Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[Car.Sell]"))
                            .AddImageReferenceAfterTitle(rsDef.Icon)
                            .AddText(string.Format(Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[Car.SellPrice]"), CustomHelper.MoneyFormat(rsData.Price)));

                            if (rsData.IsFamilyAsset)
                            {
                                // The multiplication happens before the division by 100, so the
                                // result is truncated: a price of 1,234,567 at a 40% rate gives
                                // 49,382,680 / 100 = 493,826.
                                sellPrice = rsData.Price * rsData.InvestmentRate / 100;
                                dO.AddText("你仅能获得同等出资比例的卖出收益")
                               .AddText($"出资{rsData.InvestmentRate}%")
                               .AddText($"获得{CustomHelper.MoneyFormat(sellPrice)}元");
                            }
                            dO.AddText(string.Format(Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[RealEstate.SellDes]"), rsData.Name))
                            .AddOption(Constant.LocStr.OK, () =>
                            {
                                // SellAsset takes a list position, so the entry is found by
                                // comparing references against the captured rsData.
                                int index = 0;
                                for (int i = 0; i < SelfPlayer.RealEstates.Count; i++)
                                {
                                    if (SelfPlayer.RealEstates[i] == rsData)
                                    {
                                        index = i;
                                        break;
                                    }
                                }
                                // The list is rebuilt right after the sale so the sold property no
                                // longer appears.
                                LifePlayer.SellAsset(SelfPlayer, EnumAssetType.RealEstate, index);
                                ClearScrollAndCache();
                                LoadRealEstates();
                                // The report uses sellPrice, so a family asset shows the player's
                                // share rather than the full price.
                                DialogFactory.Dialog(EnumDialogType.Warning, EnumDialogStyle.Card)
                                .SetTitle(Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[Car.Sell]"))
                                .AddText(string.Format("我以{0}元出售了{1}{2}", CustomHelper.MoneyFormat(sellPrice), Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[OwnRealEstatePanel.EstateTitle]"), rsData.Name)).Show();
                            }).AddOption(Constant.LocStr.Cancel).Show();
                        }).AddOption(Constant.LocStr.Cancel).Show();
                    }, rsData.Price, this);
                }
            }
        }

    }
}
