/*
 * Lists the stalls of the current village as buttons, one per entry in
 * Life.CurrentLife.ThisVillageStalls, each with an icon chosen by its crop type. The button prefab
 * is loaded once at init, and the list is rebuilt from scratch on every open. Clicking a button
 * opens StallMainPanel in TopSwitch mode with that stall's data.
 */
using System;
using Cysharp.Threading.Tasks;
using CatLib;
using DG.Tweening;
using SecondLife;
using SecondLife.API;
using SecondLife.Commands;
using SecondLife.Data;
using static SecondLife.Data.LifePlayer;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeFarm;
using SecondLife.Helper;
using SecondLife.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityExtension;
using WingjoyEventSource.Runtime;
using WingjoyEventSource.Runtime.API;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.UI;
using UI = Wingjoy.Framework.Runtime.HotFix.UI;

namespace HotFixUIForm
{
    [UIPrefabName("GeneralActivityUIForm")]
    public class StallPanel : GeneralActivityUIForm
    {
        public GameObject generalFarmButton;

        public FarmingSeriesDatabase farmingSeriesDatabase;

        public override void OnInit(object userData)
        {
            base.OnInit(userData);

            // The title is a hard-coded string rather than a localization lookup, unlike the title
            // in ActivityPanel.
            m_TitleLabelTextMeshProUGUI.text = "集市摊位";

            // Prefab and database are fetched once per form instance and reused for every rebuild.
            generalFarmButton = DatabaseSet.GetAsset<GameObject>("GeneralFarmButton");
            farmingSeriesDatabase = DatabaseSet.GetDatabase<FarmingSeriesDatabase>();
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            LoadMarketItems();
        }

        private void LoadMarketItems()
        {
            // Old stall buttons are removed before new ones are created, so reopening never
            // duplicates entries.
            CustomHelper.ClearChilds(m_ScrollScrollRect.content);

            var mPlayer = LifePlayer.SelfPlayer;

            var mData = Life.CurrentLife.ThisVillageStalls;

            for (var i = 0; i < mData.Count; i++)
            {
                var obj = UnityEngine.Object.Instantiate(generalFarmButton, m_ScrollScrollRect.content);
                // The label child is looked up by the name "Lable"; renaming it in the prefab
                // would make Find return null here.
                obj.transform.Find("Lable").GetComponent<TextMeshProUGUI>().text = mData[i].Name;

                var icon = obj.transform.Find("Icon").GetComponent<Image>();
                // Medicine and any unlisted crop type reuse the wheat icon.
                switch (mData[i].VillageStallType)
                {
                    case EnumCropsType.Grain:
                        icon.sprite = iconAtlas.GetSprite("icon_GuidanceWheat");
                        break;
                    case EnumCropsType.Vegetable:
                        icon.sprite = iconAtlas.GetSprite("icon_GuidanceVegetable");
                        break;
                    case EnumCropsType.Fruit:
                        icon.sprite = iconAtlas.GetSprite("icon_GuidanceFruit");
                        break;
                    case EnumCropsType.Flower:
                        icon.sprite = iconAtlas.GetSprite("icon_GuidanceFlower");
                        break;
                    case EnumCropsType.Medicine:
                        icon.sprite = iconAtlas.GetSprite("icon_GuidanceWheat");
                        break;
                    default:
                        icon.sprite = iconAtlas.GetSprite("icon_GuidanceWheat");
                        break;
                }

                // The loop counter is copied because all iterations share i; without the copy
                // every click would read mData at index mData.Count and go out of range.
                var idx = i;
                obj.GetComponent<Button>().AddListenerWithAudio(delegate
                {
                    CoreHotFix.UI.Open<StallMainPanel>(UI.OpenMode.TopSwitch, mData[idx]);
                });
            }
        }
    }
}
