/*
 * Shows a house or car for sale. OnOpen accepts a RealEstate or a Car, keeps it in one of two
 * mutually exclusive fields, and fills the title, name, icon, optional description and price from
 * it and from the parent panel's current developer or producer. GetItemPrice fixes the shown price
 * by storing it as behavior user data under a key built from the asset name, so later opens read
 * the stored value instead of computing a new one. The buy button only closes the window.
 * ChoosePayWayMsg pairs a price with an asset.
 */
using System.Threading;
using SecondLife.API;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAssets;
using SecondLife.Helper;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime.HotFix.UI;
using CatLib;
using SecondLife.Data;
using SecondLife.Evnets;
using SecondLife.Game.LifeDialog;
using SecondLife.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using WingjoyEventSource.Runtime.API;
using WingjoyEventSource.Runtime.Facotries;
using WingjoyEventSource.Runtime.Helper;
namespace HotFixUIForm.RealEstateCompanyPanelNS
{
    public class RealEstateWindowUIGroup : UIGroupBase
    {
        #region Install Bind Field
        [SerializeField] private RealEstateCompanyPanel m_Parent;
        [SerializeField] private Image m_RootImage;
        [SerializeField] private TextMeshProUGUI m_RealEstateWindowTitleTextMeshProUGUI;
        [SerializeField] private Image m_EstateIconImage;
        [SerializeField] private RectTransform m_EstateNameRootRectTransform;
        [SerializeField] private TextMeshProUGUI m_EstateNameLabelTextMeshProUGUI;
        [SerializeField] private RectTransform m_EstateIntroRootRectTransform;
        [SerializeField] private TextMeshProUGUI m_EstateIntroLabelTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI m_PriceTextMeshProUGUI;
        [SerializeField] private Button m_BuyButton;
        [SerializeField] private TextMeshProUGUI m_BuyLabelTextMeshProUGUI;
        [SerializeField] private Button m_CancelButton;
        [SerializeField] private TextMeshProUGUI m_CancelLabelTextMeshProUGUI;
        #endregion


        #region Fields
        /// <summary>
        /// After a successful OnOpen at most one of these is non-null; GetItemPrice checks real
        /// estate first.
        /// </summary>
        RealEstate _currentRealEstate = null;
        Car _currentCar = null;
        #endregion


        #region Install Bind Logic

        public override void InstallField()
        {
            base.InstallField();
            // The root object also carries the VerticalLayoutGroup whose spacing the refresh
            // methods change.
            m_RootImage = Transform.Find("Root").GetComponent<Image>();
            m_RealEstateWindowTitleTextMeshProUGUI = Transform.Find("Root/RealEstateWindowTitle").GetComponent<TextMeshProUGUI>();
            m_EstateIconImage = Transform.Find("Root/EstateRoot/EstateIcon").GetComponent<Image>();
            m_EstateNameRootRectTransform = Transform.Find("Root/EstateNameRoot").GetComponent<RectTransform>();
            m_EstateNameLabelTextMeshProUGUI = Transform.Find("Root/EstateNameRoot/EstateNameLabel").GetComponent<TextMeshProUGUI>();
            m_EstateIntroRootRectTransform = Transform.Find("Root/EstateIntroRoot").GetComponent<RectTransform>();
            m_EstateIntroLabelTextMeshProUGUI = Transform.Find("Root/EstateIntroRoot/EstateIntroLabel").GetComponent<TextMeshProUGUI>();
            m_PriceTextMeshProUGUI = Transform.Find("Root/Price").GetComponent<TextMeshProUGUI>();
            m_BuyButton = Transform.Find("Root/Buy").GetComponent<Button>();
            m_BuyLabelTextMeshProUGUI = Transform.Find("Root/Buy/BuyLabel").GetComponent<TextMeshProUGUI>();
            m_CancelButton = Transform.Find("Root/Cancel").GetComponent<Button>();
            m_CancelLabelTextMeshProUGUI = Transform.Find("Root/Cancel/CancelLabel").GetComponent<TextMeshProUGUI>();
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

        public virtual void BindParent(RealEstateCompanyPanel parent)
        {
            m_Parent = parent;
        }

        #endregion


        #region Bind UI Logic

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            // Labels and listeners are set once at init; listeners are cleared first so they are
            // not duplicated if init runs again.
            m_BuyLabelTextMeshProUGUI.text = Constant.LocStr.Buy;
            m_CancelLabelTextMeshProUGUI.text = Constant.LocStr.Cancel;

            m_CancelButton.onClick.RemoveAllListeners();
            m_CancelButton.AddListenerWithAudio(() => { Close(); });

            m_BuyButton.onClick.RemoveAllListeners();
            m_BuyButton.AddListenerWithAudio(OnBuyClick);
        }

        private void OnBuyClick()
        {
            // Buying here only closes the window; this group makes no purchase itself.
            Close();
        }


        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // Any other userData type leaves both fields and all texts as they were after the
            // previous open.
            if (userData is RealEstate)
            {
                _currentRealEstate = (RealEstate)userData;
                _currentCar = null;
                RefreshRealEstateWindow();
                return;
            }
            if (userData is Car)
            {
                _currentRealEstate = null;
                _currentCar = (Car)userData;
                RefreshCarWindow();
            }
        }

        public override void OnClose(object userData)
        {
            base.OnClose(userData);
            CustomHelper.ClearAssetsInPlace(this);
        }

        void RefreshCarWindow()
        {
            // The title comes from the parent panel's current producer, not from the car, so the
            // parent must have it set before this opens.
            m_RealEstateWindowTitleTextMeshProUGUI.text = m_Parent.CurrentProducer.Name;
            m_EstateNameLabelTextMeshProUGUI.text = _currentCar.Name;

            // With no icon, the image keeps whatever sprite it showed before.
            _currentCar.Icon?.LoadSprite(m_EstateIconImage, null, null, default(CancellationToken), m_Parent);
            if (string.IsNullOrEmpty(_currentCar.Desc))
            {
                // Without a description the intro row is hidden and the wider spacing of 28 is
                // used; with one, the row is shown and the spacing drops to 9.8.
                m_RootImage.GetComponent<VerticalLayoutGroup>().spacing = 28;
                m_EstateIntroRootRectTransform.gameObject.SetActive(false);
            }
            else
            {
                m_RootImage.GetComponent<VerticalLayoutGroup>().spacing = 9.8f;
                m_EstateIntroRootRectTransform.gameObject.SetActive(true);
                m_EstateIntroLabelTextMeshProUGUI.text = _currentCar.Desc;
            }
            m_PriceTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[RealEstatePanel.SellPriceFormat]"), CustomHelper.MoneyFormat(GetItemPrice()));
        }

        void RefreshRealEstateWindow()
        {
            // Same layout as the car view, but titled with the parent panel's current developer.
            m_RealEstateWindowTitleTextMeshProUGUI.text = m_Parent.CurrentDevelopers.Name;
            m_EstateNameLabelTextMeshProUGUI.text = _currentRealEstate.Name;

            _currentRealEstate.Icon?.LoadSprite(m_EstateIconImage, null, null, default(CancellationToken), m_Parent);

            if (string.IsNullOrEmpty(_currentRealEstate.Desc))
            {
                m_RootImage.GetComponent<VerticalLayoutGroup>().spacing = 28;
                m_EstateIntroRootRectTransform.gameObject.SetActive(false);
            }
            else
            {
                m_RootImage.GetComponent<VerticalLayoutGroup>().spacing = 9.8f;
                m_EstateIntroRootRectTransform.gameObject.SetActive(true);
                m_EstateIntroLabelTextMeshProUGUI.text = _currentRealEstate.Desc;
            }
            m_PriceTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[RealEstatePanel.SellPriceFormat]"), CustomHelper.MoneyFormat(GetItemPrice()));
        }

        long GetItemPrice()
        {
            long num = 0L;
            if (_currentRealEstate != null)
            {
                // The price is cached per asset name under "Year-" plus the name. The first call
                // computes the regional price and triggers the behavior with it as user data;
                // later calls return that value. If the first call computes 120000, every later
                // open shows 120000 while the behavior keeps its data.
                string realEstateKey = "Year-" + _currentRealEstate.Name;
                object cachedPrice = Life.CurrentLife.GetTriggerBehaviorUserData(realEstateKey);
                if (cachedPrice != null)
                {
                    // The stored object must be a boxed long, as written below, or this unboxing
                    // cast throws.
                    num = (long)cachedPrice;
                }
                else
                {
                    num = _currentRealEstate.Price.GetRegionPrice();
                    Life.CurrentLife.TriggerBehavior(realEstateKey, num);
                }
            }
            else if (_currentCar != null)
            {
                string carKey = "Year-" + _currentCar.Name;
                object cachedCarPrice = Life.CurrentLife.GetTriggerBehaviorUserData(carKey);
                if (cachedCarPrice != null)
                {
                    num = (long)cachedCarPrice;
                }
                else
                {

                    num = _currentCar.Price.GetRegionPrice();
                    Life.CurrentLife.TriggerBehavior(carKey, num);
                }
            }
            // Returns 0 when neither asset is set.
            return num;
        }
        #endregion


        #region Event
        #endregion


        /// <summary>
        /// Carries a price and asset pair; the constructor only sets the two properties.
        /// </summary>
        public struct ChoosePayWayMsg
        {
            public long PriceThisYear { get; set; }
            public LifeAsset BuyAsset { get; set; }

            public ChoosePayWayMsg(long price, LifeAsset item)
            {
                PriceThisYear = price;
                BuyAsset = item;
            }
        }
    }
}
