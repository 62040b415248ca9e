/*
 * Fills a market guide from Life.CurrentLife with three lists: crops whose prices are affected,
 * affected crop types, and next year's village stalls. InstallField finds the return button and
 * the three content roots by path. OnInit loads the two row prefabs and the farming database and
 * wires the return button to close the form. Each open clears and rebuilds all three lists in
 * RefreshPanel and then fades the panel in. The sub-UI group overrides only call the base.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using SecondLife.Data;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeFarm;
using SecondLife.Helper;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.UI;
using UIFormBase = Wingjoy.Framework.Runtime.HotFix.UI.UIFormBase;

namespace HotFixUIForm
{
    [UIPrefabName(Name = "MarketGuidePanel")]
    public class MarketGuidePanel : UIFormBase
    {
        /// <summary>
        /// Row prefab used for both the crop-type list and the stall list; it needs NameLable and
        /// Sign1 to Sign4 children.
        /// </summary>
        public GameObject cropStallItem;

        /// <summary>
        /// Row prefab for an affected crop; it needs PriceLable, Bg/NameLable and Bg/Icon children.
        /// </summary>
        public GameObject cropGuideItem;

        public FarmingSeriesDatabase farmingSeriesDatabase;

        /// <summary>
        /// These serialized references are assigned again by InstallField from hierarchy paths.
        /// </summary>
        [SerializeField] private Button m_ReturnButton = null;

        [SerializeField] private RectTransform m_CropsRootContentRectTransform = null;

        [SerializeField] private RectTransform m_OtherGuideContentRectTransform = null;

        [SerializeField] private RectTransform m_StallContentRectTransform = null;

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            cropGuideItem = DatabaseSet.GetAsset<GameObject>("CropGuideItem");
            cropStallItem = DatabaseSet.GetAsset<GameObject>("CropStallItem");
            farmingSeriesDatabase = DatabaseSet.GetDatabase<FarmingSeriesDatabase>();
            CustomHelper.AddReturnListenerWithAudio(m_ReturnButton, () =>
            {
                CoreHotFix.UI.Close(this);
            }, GameObject);
        }

        /// <summary>
        /// RefreshPanel runs synchronously before the fade is awaited, so all rows already exist
        /// when the animation starts.
        /// </summary>
        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);
            RefreshPanel();
            await UIAnim.ShowFade(GameObject);
        }

        public override void OnClose(object userData, System.Action closeComplete)
        {
            base.OnClose(userData, closeComplete);
            // Asset cleanup runs after the base close call.
            CustomHelper.ClearAssetsInPlace(this);
        }

        private void RefreshPanel()
        {
            // Each open clears the three roots first, so reopening does not stack duplicate rows.
            CustomHelper.ClearChilds(m_CropsRootContentRectTransform);
            CustomHelper.ClearChilds(m_OtherGuideContentRectTransform);
            CustomHelper.ClearChilds(m_StallContentRectTransform);

            LifePlayer player = LifePlayer.SelfPlayer;
            List<VillageStallsData> nextStalls = Life.CurrentLife.NextYearVillageStalls;

            // Each name in InfluenceCropsName gives one guide row. The result of
            // GetCropsDataByName is used without a null check, so every name must exist in the
            // database.
            for (int i = 0; i < Life.CurrentLife.InfluenceCropsName.Count; i++)
            {
                string m_Name = Life.CurrentLife.InfluenceCropsName[i];
                Crops m_Crops = farmingSeriesDatabase.GetCropsDataByName(m_Name);
                string crpsUnit = farmingSeriesDatabase.GetCropsUnit(m_Crops.cropsType);
                GameObject m_GuideItem = GameObject.Instantiate(cropGuideItem, m_CropsRootContentRectTransform);

                // Uses element [1] of the crop's trend, so CropsPriceTrend must hold the name as a
                // key and at least two entries. The value is rounded, money-formatted and followed
                // by a fixed suffix and the crop's unit.
                m_GuideItem.transform.Find("PriceLable").GetComponent<TextMeshProUGUI>().text = $"{CustomHelper.MoneyFormat(CustomHelper.Round(Life.CurrentLife.CropsPriceTrend[m_Name][1]))}元/{crpsUnit}";

                m_GuideItem.transform.Find("Bg/NameLable").GetComponent<TextMeshProUGUI>().text = m_Name;

                // The sprite load is started and not awaited, so icons can appear after the rows
                // are built and the loop does not wait for them.
                CustomHelper.LoadSprite(m_Crops.Icon,
                    m_GuideItem.transform.Find("Bg/Icon").GetComponent<Image>(),
                    new Vector2(100, 100),
                    null,
                    default,
                    this).Forget();
            }

            // One row per affected crop type, labelled with the type's display name inside fixed
            // text.
            for (int i = 0; i < Life.CurrentLife.InfluenceCropsTypeName.Count; i++)
            {
                GameObject m_StallItem = GameObject.Instantiate(cropStallItem, m_OtherGuideContentRectTransform);

                m_StallItem.transform.Find("NameLable").GetComponent<TextMeshProUGUI>().text = $"部分{farmingSeriesDatabase.GetEnumCropsTypeName(Life.CurrentLife.InfluenceCropsTypeName[i])}产品";

                // Turns on one sign per row: Grain uses Sign1, Flower Sign2, Vegetable Sign3 and
                // Fruit Sign4, while Medicine and any other value fall back to Sign1.
                switch (Life.CurrentLife.InfluenceCropsTypeName[i])
                {
                    case EnumCropsType.Grain:
                        m_StallItem.transform.Find("Sign1").gameObject.SetActive(true);
                        break;
                    case EnumCropsType.Flower:
                        m_StallItem.transform.Find("Sign2").gameObject.SetActive(true);
                        break;
                    case EnumCropsType.Vegetable:
                        m_StallItem.transform.Find("Sign3").gameObject.SetActive(true);
                        break;
                    case EnumCropsType.Fruit:
                        m_StallItem.transform.Find("Sign4").gameObject.SetActive(true);
                        break;
                    case EnumCropsType.Medicine:
                        m_StallItem.transform.Find("Sign1").gameObject.SetActive(true);
                        break;
                    default:
                        m_StallItem.transform.Find("Sign1").gameObject.SetActive(true);
                        break;
                }
            }

            // Stall rows use the same type-to-sign mapping, keyed by each stall's
            // VillageStallType.
            for (int i = 0; i < nextStalls.Count; i++)
            {
                GameObject m_StallItem = GameObject.Instantiate(cropStallItem, m_StallContentRectTransform);
                m_StallItem.transform.Find("NameLable").GetComponent<TextMeshProUGUI>().text = nextStalls[i].Name;
                switch (nextStalls[i].VillageStallType)
                {
                    case EnumCropsType.Grain:
                        m_StallItem.transform.Find("Sign1").gameObject.SetActive(true);
                        break;
                    case EnumCropsType.Flower:
                        m_StallItem.transform.Find("Sign2").gameObject.SetActive(true);
                        break;
                    case EnumCropsType.Vegetable:
                        m_StallItem.transform.Find("Sign3").gameObject.SetActive(true);
                        break;
                    case EnumCropsType.Fruit:
                        m_StallItem.transform.Find("Sign4").gameObject.SetActive(true);
                        break;
                    case EnumCropsType.Medicine:
                        m_StallItem.transform.Find("Sign1").gameObject.SetActive(true);
                        break;
                    default:
                        m_StallItem.transform.Find("Sign1").gameObject.SetActive(true);
                        break;
                }
            }
        }

        /// <summary>
        /// These paths must match the prefab hierarchy; a missing node makes Transform.Find return
        /// null, and the GetComponent call then throws.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            m_ReturnButton                   = Transform.Find("Return").GetComponent<Button>();
            m_CropsRootContentRectTransform  = Transform.Find("TopBg/GuideBg/CropsRoot/Viewport/CropsRootContent").GetComponent<RectTransform>();
            m_OtherGuideContentRectTransform = Transform.Find("TopBg/OtherGuideRoot/Viewport/OtherGuideContent").GetComponent<RectTransform>();
            m_StallContentRectTransform      = Transform.Find("DownBg/StallRoot/Viewport/StallContent").GetComponent<RectTransform>();
        }

        /// <summary>
        /// This and the three sub-UI overrides below only forward to the base class.
        /// </summary>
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
    }
}
