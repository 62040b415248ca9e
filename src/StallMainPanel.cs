/*
 * Shows one village stall's screen: a header listing the crops the stall buys, with current prices
 * and up or down arrows, plus a scrolling list of harvested crops and seeds for sale. OnInit loads
 * the item prefab and the farming database once, and OnOpen stores the stall data from userData
 * and calls Refresh to rebuild both parts. Each item button opens a purchase dialog. When that
 * purchase event returns true, Refresh runs again so the list shows the stall's updated stock. The
 * stall name from the current data is also passed to every purchase event.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using SecondLife.API;
using SecondLife.Data;
using static SecondLife.Data.Life;
using static SecondLife.Data.LifePlayer;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeFarm;
using SecondLife.Helper;
using SecondLife.UI;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime.UI;
using Object = UnityEngine.Object;


namespace HotFixUIForm
{
    [UIPrefabName(Name = "StallMainPanel")]
    public class StallMainPanel : UIFormBase
    {
        [SerializeField]
        private RectTransform m_ContentRectTransform;
        [SerializeField]
        private RectTransform m_TopBgRectTransform;
        [SerializeField]
        private TextMeshProUGUI m_TitleLableTextMeshProUGUI;
        [SerializeField]
        private Image m_Line4Image;
        [SerializeField]
        private Button m_GeneralFarmButtonButton;
        [SerializeField]
        private Button m_ReturnButton;

        public GameObject generalFarmButton;
        public GameObject cropGuideItem;
        public GameObject itemButton;
        
        public VillageStallsData villageStallsData;

        public FarmingSeriesDatabase farmingSeriesDatabase;

        /// <summary>
        /// Binds the serialized fields by fixed hierarchy paths under this form's Transform, so
        /// renaming any of these child objects breaks binding. The return button sits outside Root.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();

            m_ContentRectTransform = Transform.Find("Root/Scroll/Viewport/Content").GetComponent<RectTransform>();
            m_TopBgRectTransform = Transform.Find("Root/TopBg").GetComponent<RectTransform>();
            m_TitleLableTextMeshProUGUI = Transform.Find("Root/TopBg/TitleLable").GetComponent<TextMeshProUGUI>();
            m_Line4Image = Transform.Find("Root/TopBg/Line4").GetComponent<Image>();
            m_GeneralFarmButtonButton = Transform.Find("Root/GeneralFarmButton").GetComponent<Button>();
            m_ReturnButton = Transform.Find("Return").GetComponent<Button>();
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
        /// Prefabs and the database are fetched here, once per form instance, because Refresh uses
        /// them on every open and after every purchase.
        /// </summary>
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            
            cropGuideItem = DatabaseSet.GetAsset<GameObject>("CropGuideItem");
            generalFarmButton = DatabaseSet.GetAsset<GameObject>("GeneralFarmButton");

            farmingSeriesDatabase = DatabaseSet.GetDatabase<FarmingSeriesDatabase>();
            itemButton = DatabaseSet.GetAsset<GameObject>("ItemButton");

            CustomHelper.AddReturnListenerWithAudio(m_ReturnButton, () => { CoreHotFix.UI.Close(this); }, GameObject);
        }

        /// <summary>
        /// Because the method is async void, callers cannot await the fade. All content is built
        /// before the await, so the panel is already filled when it fades in.
        /// </summary>
        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);
            
            // The direct cast throws InvalidCastException if the opener passes anything other than
            // VillageStallsData. Each open replaces the stall shown.
            villageStallsData = (VillageStallsData)userData;
            
            Refresh();

            // This listener replaces the previous one on every open, and the panel is opened again
            // with the current stall data.
            m_GeneralFarmButtonButton.onClick.RemoveAllListeners();
            CustomHelper.AddListenerWithAudio(m_GeneralFarmButtonButton, delegate
            {
                // The acquisition panel gets the stall's bought-crop names, a true flag and the
                // header object. It reads villageStallsData at click time, so it sees whichever
                // stall was opened last.
                CoreHotFix.UI.Open<AcquisitionPanel>(OpenMode.Cover,
                    new List<object>() { villageStallsData.AcquisitionNames, true, m_TopBgRectTransform.gameObject
                    });
            });
           
            await UIAnim.ShowFade(GameObject);
        }


        public override void OnClose(object userData, System.Action closeComplete)
        {
            base.OnClose(userData, closeComplete);

            CustomHelper.ClearAssetsInPlace(this);
        }
        
        /// <summary>
        /// Rebuilds the header and the item list from villageStallsData and
        /// CurrentLife.CropsPriceTrend. ClearAll resets header slots 1 to 4 first, so slots no
        /// longer used by the current stall stay blank.
        /// </summary>
        private void Refresh()
        {
            ClearAll();
            // Item buttons are instantiated under this same content, so it is cleared before the
            // loops below add new ones.
            CustomHelper.ClearChilds(m_ContentRectTransform);
            m_TitleLableTextMeshProUGUI.text = villageStallsData.Name + " 收购";
            for (int i = 0; i < villageStallsData.AcquisitionNames.Count; i++)
            {
                string key = villageStallsData.AcquisitionNames[i];
                string unit = farmingSeriesDatabase.GetCropsUnit(farmingSeriesDatabase.GetCropsDataByName(key)
                    .cropsType);
                // Entry i fills the header slot numbered i + 1. Only slots Lable1 to Lable4 are
                // reset by ClearAll.
                m_TopBgRectTransform.Find($"Lable{i + 1}").GetComponent<TextMeshProUGUI>().text = key;
                // Index 1 of a crop's price trend is the price shown. It is rounded,
                // money-formatted and followed by the crop's unit.
                m_TopBgRectTransform.Find($"PriceLable{i + 1}").GetComponent<TextMeshProUGUI>().text =
                    string.Format("{0}元/{1}", CustomHelper.MoneyFormat(CustomHelper.Round(CurrentLife.CropsPriceTrend[key][1])), unit);
                m_TopBgRectTransform.Find($"Line{i + 1}").gameObject.SetActive(true);
                // The arrow compares the rounded index 0 and index 1 values. If index 0 rounds to
                // 12 and index 1 to 10, Down is shown. If they are 10 and 12, Up is shown. If both
                // are 10, neither arrow shows.
                if (CustomHelper.Round(CurrentLife.CropsPriceTrend[key][0]) >
                    CustomHelper.Round(CurrentLife.CropsPriceTrend[key][1]))
                {
                    m_TopBgRectTransform.Find($"Down{i + 1}").gameObject.SetActive(true);
                }
                else if (CustomHelper.Round(CurrentLife.CropsPriceTrend[key][0]) !=
                         CustomHelper.Round(CurrentLife.CropsPriceTrend[key][1]))
                {
                    m_TopBgRectTransform.Find($"Up{i + 1}").gameObject.SetActive(true);
                }
            }


            
            // Harvested crops sell at 1.25 times the current trend price, then rounded. A trend
            // price of 8 gives 10 per unit.
            for (int i = 0; i < villageStallsData.HoldCropsHarves.Count; i++)
            {
                CropsHarvestData data = villageStallsData.HoldCropsHarves[i];
                Crops info = farmingSeriesDatabase.GetCropsDataByName(data.Name);
                int price = CustomHelper.Round(CurrentLife.CropsPriceTrend[data.Name][1] * 1.25f);
                // The button is created with a null callback, so its built-in listener does
                // nothing. The purchase action is added here afterward. data, info and price are
                // declared inside the loop body, so each button's lambda keeps its own values.
                CustomHelper.AddListenerWithAudio(LoadItemtButton(
                    info.Icon,
                    data.Name ?? "",
                    price,
                    null,
                    false
                ), () => { ShowDiaBuyCrops(villageStallsData.Name, data, info, price); });
            }

            for (int i = 0; i < villageStallsData.HoldCropsSeeds.Count; i++)
            {
                CropsSeedData seedData = villageStallsData.HoldCropsSeeds[i];
                // Seeds are looked up by both GUID and name. Their price comes straight from the
                // seed data, not from the price trend.
                Crops info = farmingSeriesDatabase.GetCropsDataByGuidAndName(seedData.GUID, seedData.Name);
                CustomHelper.AddListenerWithAudio(LoadItemtButton(
                    info.Icon,
                    info.Name + "种子",
                    seedData.CropsPrice,
                    null,
                    false
                ), () => { ShowDiaBuySeed(seedData, info, villageStallsData.Name); });
            }
        }


        /// <summary>
        /// Builds a quantity dialog for buying part of a harvest. The count control starts at 1 and
        /// is bounded by 1 and HarvestCount. The total shown is price times the chosen count.
        /// </summary>
        private void ShowDiaBuyCrops(string name, CropsHarvestData data, Crops info, int price)
        {
            string unit = farmingSeriesDatabase.GetCropsUnit(data.CropsType);
            // tmp is captured by the count-change lambda before AddTextOut assigns it further down
            // the chain. Changing the count therefore updates the text created by AddTextOut.
            TextMeshProUGUI tmp = null;
            DialogObjectExtensions.AddText(DialogObjectExtensions.AddImageReferenceWithStyle(
                    DialogObjectExtensions.SetTitle(DialogFactory.Dialog(), "购买"), info.Icon),
                $"当前有{data.HarvestCount}{unit}{data.Name},请问此次要购买多少{unit}?",
                false)
                .AddCountControl(1, 1, data.HarvestCount,
                    (a) => { tmp.text = $"购买需要: {CustomHelper.MoneyFormat(price * a)}元"; }, out var countControl)
                .AddTextOut($"购买需要: {CustomHelper.MoneyFormat(price)}元", out tmp, false)
                .AddOption(Constant.LocStr.OK, delegate
                {
                    // The chosen quantity is read back from the count control's text, not from the
                    // callback value. int.Parse throws if that text is not a plain integer.
                    int value = int.Parse(countControl.Value.text);
                    // The purchase event receives the unit price and the quantity separately. The
                    // list refreshes only when the event returns true.
                    if (LifeEventHelper.FarmBuyHarvestModifyEvent(SelfPlayer, data.GUID, data.Name,
                            data.TimeOut, value, price, name))
                    {
                        Refresh();
                    }
                })
                .AddOption(Constant.LocStr.Cancel, null)
                .Show(EnumDialogPriorityType.Top, null, EnumSfxAudio.DiaShop);
        }
        
        
        /// <summary>
        /// Shows a seed's details and a single buy option. Unlike harvests, a whole seed lot is
        /// bought at its fixed CropsPrice.
        /// </summary>
        private void ShowDiaBuySeed(CropsSeedData data, Crops info,string stallName)
        {
            GameObject diaContent;
            DialogObject dialogObject = DialogObjectExtensions.AddImageReferenceWithStyle(DialogObjectExtensions.SetTitle(DialogFactory.Dialog(), data.Name + "种子"), info.Icon).AddDiaFarmItem(out diaContent);
            Transform transform = diaContent.transform;
            transform.Find("TitleLable").GetComponent<TextMeshProUGUI>().text = data.Name;
            // Rate, production and price descriptions are joined on separate lines, with
            // int.MinValue passed as the last argument to each GetCropsDes call.
            transform.Find("StateLable1").GetComponent<TextMeshProUGUI>().text = this.farmingSeriesDatabase.GetCropsDes(EnumCropsDes.Rate, info, int.MinValue) + "\n" + this.farmingSeriesDatabase.GetCropsDes(EnumCropsDes.Production, info, int.MinValue) + "\n" + this.farmingSeriesDatabase.GetCropsDes(EnumCropsDes.Price, info, int.MinValue);
            transform.Find("StateLable2").gameObject.SetActive(true);
            transform.Find("StateLable2").GetComponent<TextMeshProUGUI>().text = this.farmingSeriesDatabase.GetCropsDes(EnumCropsDes.Season, info, int.MinValue);
            // Storage years are shown as TimeOutSeed + 1, so a TimeOutSeed of 2 displays 3 years.
            transform.Find("DesLable").GetComponent<TextMeshProUGUI>().text = string.Format("可播种{0}亩地", data.SeedUseCount) + "\n" + string.Format("可保存年限{0}年", data.TimeOutSeed + 1);
            dialogObject.AddText(string.Format("购买价格:{0}元", CustomHelper.MoneyFormat(data.CropsPrice)))
             .AddOption(Constant.LocStr.Buy, delegate
             {
                 if (LifeEventHelper.CropsSeedsBuyModifyEvent(SelfPlayer, data.GUID, data.Name, data.TimeOutSeed, data.SeedUseCount, data.CropsPrice, stallName))
                 {
                     Refresh();
                 }
             }).AddOption(Constant.LocStr.Cancel, null).Show(EnumDialogPriorityType.Top, null, EnumSfxAudio.DiaShop);
        }
        
        /// <summary>
        /// Instantiates an item prefab under the content list and fills its icon, name, tag group
        /// and price text. The button is returned so callers can attach their own listener.
        /// </summary>
        public Button LoadItemtButton(AssetReferenceSprite sprite, string name, int price, System.Action callback,
            bool IsSpecialOffer,List<string> tags = null)
        {
            Button button = Object.Instantiate(itemButton, m_ContentRectTransform).GetComponent<Button>();
            Image image = button.transform.Find("Icon").GetComponent<Image>();

            // The sprite load is started without awaiting, so the button is returned and laid out
            // before its icon appears.
            CustomHelper.LoadSprite(sprite, image, new Vector2(100, 100), null, default, this).Forget();

            button.transform.Find("Label").GetComponent<TextMeshProUGUI>().text = name;
            string parent = string.Empty;
            // Only two or three tags use a labelled tag group. A null list, or any other count
            // including one, falls back to TagBg0 with no tag text.
            if (tags == null)
            {
                parent = $"TagBg0";
            }
            else if (tags.Count == 2)
            {
                parent = $"TagBg2";
                button.transform.Find($"{parent}/tag1").GetComponent<TextMeshProUGUI>().text = tags[0];
                button.transform.Find($"{parent}/tag2").GetComponent<TextMeshProUGUI>().text = tags[1];
            }
            else if (tags.Count == 3)
            {
                parent = $"TagBg3";
                button.transform.Find($"{parent}/tag1").GetComponent<TextMeshProUGUI>().text = tags[0];
                button.transform.Find($"{parent}/tag2").GetComponent<TextMeshProUGUI>().text = tags[1];
                button.transform.Find($"{parent}/tag3").GetComponent<TextMeshProUGUI>().text = tags[2];
            }
            else
            {
                parent = $"TagBg0";
            }

            button.transform.Find($"{parent}").gameObject.SetActive(true);

            // A price of zero or below shows the localized free label instead of a formatted
            // amount.
            if (price > 0)
            {
                button.transform.Find($"{parent}/Price").GetComponent<TextMeshProUGUI>()
                    .text = string.Format(CoreMain.Loc.GS("[ExhibitionCenter.PriceFormat]"), CustomHelper.MoneyFormat(price));
            }
            else
            {
                button.transform.Find($"{parent}/Price").GetComponent<TextMeshProUGUI>().text =
                    CoreMain.Loc.GS("[ExhibitionCenter.Free]");
            }
          

            button.transform.Find($"Icon/tag1").gameObject.SetActive(IsSpecialOffer);

            // Listeners are cleared before the wrapper is added, and this happens before return. A
            // listener added by the caller afterward is therefore kept.
            button.onClick.RemoveAllListeners();
            CustomHelper.AddListenerWithAudio(button, delegate() { callback?.Invoke(); });

            return button;
        }
        
        
        
        /// <summary>
        /// Blanks header slots 1 to 4: both labels, the divider line and both arrows. Arrows hidden
        /// here only show again if Refresh finds a price change for that slot.
        /// </summary>
        private void ClearAll()
        {
            for (int i = 1; i < 5; i++)
            {
                m_TopBgRectTransform.Find($"Lable{i}").GetComponent<TextMeshProUGUI>().text = string.Empty;
                m_TopBgRectTransform.Find($"PriceLable{i}").GetComponent<TextMeshProUGUI>().text = string.Empty;
                m_TopBgRectTransform.Find($"Line{i}").gameObject.SetActive(false);
                m_TopBgRectTransform.Find($"Down{i}").gameObject.SetActive(false);
                m_TopBgRectTransform.Find($"Up{i}").gameObject.SetActive(false);
            }
        }
    }
}
