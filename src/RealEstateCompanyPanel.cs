/*
 * Shows one company's catalogue as a scrollable list of buttons and runs the purchase dialogs for
 * it. The company is either a real-estate developer, whose properties in the player's current city
 * are listed, or a car producer, whose cars are listed. OnOpen picks the mode from the runtime
 * type of userData, and RefreshPanel builds the buttons, keying each by asset GUID in _insDic so a
 * later UI message can hide it. A button opens a details dialog whose price comes from
 * GetCarItemPrice, which caches it in the current life's behavior data, and is cut by an ad
 * discount once one is recorded. From that dialog the player either buys alone through the pay
 * sub-group or negotiates a joint purchase with a living lover, which records an
 * EventPlayerBuyAsset, saves the event list and tells the UI to hide unique properties that were
 * bought.
 */
using UnityEngine;
using System.Collections.Generic;
using Wingjoy.Framework.Runtime;
using static Wingjoy.Framework.Runtime.CoreMain;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Cysharp.Threading.Tasks;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.UI;
using UnityEngine.UI;
using System;
using SecondLife.Game.LifeEvent;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeAssets;
using SecondLife.Game.LifeTask;
using WingjoyEventSource.Runtime.Helper;
using SecondLife.Game.LifeDatabase;
using SecondLife.Data;
using static SecondLife.Data.Life;
using static SecondLife.Data.LifePlayer;
using SecondLife.Definition;
using SecondLife.Helper;
using DG.Tweening;
using TMPro;
using SecondLife.Evnets;
using CatLib;
using WingjoyEventSource.Runtime.Facotries;
using WingjoyEventSource.Runtime.API;
using System.Linq;
using UObject = UnityEngine.Object;
using SecondLife.Definition.ConstantVariable;
using SecondLife.API;
using SecondLife.UI;
using SecondLife.Game.LifeAudio;
using UnityEngine.AddressableAssets;
using UnityEngine.U2D;

namespace HotFixUIForm
{
    /// <summary>
    /// The attribute names the UI prefab this form is built from.
    /// </summary>
    [UIPrefabName("RealEstateCompanyPanel")]
    public class RealEstateCompanyPanel : UIFormBase
    {
        /// <summary>
        /// Sub-group wrapping the "RealEstateWindow" child; it is created and bound in InstallField
        /// and driven by the SubUIGroup overrides below.
        /// </summary>
        [SerializeField] private RealEstateCompanyPanelNS.RealEstateWindowUIGroup m_RealEstateWindowUIGroup;
        /// <summary>
        /// Sub-group for the "RealestatePay" child; OpenChoosePayWay opens it with the chosen price
        /// and asset.
        /// </summary>
        [SerializeField] private RealEstateCompanyPanelNS.RealestatePayUIGroup m_RealestatePayUIGroup;
        [SerializeField] private TextMeshProUGUI m_TitleLabelTextMeshProUGUI;
        [SerializeField] private ScrollRect m_ScrollScrollRect;
        [SerializeField] private RectTransform m_RealestateCompanyRootRectTransform;
        [SerializeField] private TextMeshProUGUI m_CompanyNameTextMeshProUGUI;
        [SerializeField] private Image m_CompanyIconImage;
        [SerializeField] private TextMeshProUGUI m_CompanyIntroTextMeshProUGUI;
        [SerializeField] private Image m_CompanyIcon2Image;
        [SerializeField] private Button m_ReturnButton;
        /// <summary>
        /// Resolves every view reference by hierarchy path under this form's transform.
        /// Transform.Find returns null for a missing path, so a renamed or moved child makes the
        /// following .gameObject or GetComponent call throw here rather than later.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            m_RealEstateWindowUIGroup= new RealEstateCompanyPanelNS.RealEstateWindowUIGroup();
            // Each sub-group is bound to its GameObject first and to this panel as parent second,
            // before InitSubUIGroup calls its OnInit.
            m_RealEstateWindowUIGroup.BindGameObject(this.Transform.Find("RealEstateWindow").gameObject);
            m_RealEstateWindowUIGroup.BindParent(this);
            m_RealestatePayUIGroup= new RealEstateCompanyPanelNS.RealestatePayUIGroup();
            m_RealestatePayUIGroup.BindGameObject(this.Transform.Find("RealestatePay").gameObject);
            m_RealestatePayUIGroup.BindParent(this);
            // Everything under Root/Scroll/RealestateCompanyRoot is the company header that
            // RefreshPanel fills for whichever company is open.
            m_TitleLabelTextMeshProUGUI= this.Transform.Find("Root/Title/TitleLabel").GetComponent<TextMeshProUGUI>();
            m_ScrollScrollRect= this.Transform.Find("Root/Scroll").GetComponent<ScrollRect>();
            m_RealestateCompanyRootRectTransform= this.Transform.Find("Root/Scroll/RealestateCompanyRoot").GetComponent<RectTransform>();
            m_CompanyNameTextMeshProUGUI= this.Transform.Find("Root/Scroll/RealestateCompanyRoot/CompanyName").GetComponent<TextMeshProUGUI>();
            m_CompanyIconImage= this.Transform.Find("Root/Scroll/RealestateCompanyRoot/CompanyIcon").GetComponent<Image>();
            m_CompanyIntroTextMeshProUGUI= this.Transform.Find("Root/Scroll/RealestateCompanyRoot/CompanyIntro").GetComponent<TextMeshProUGUI>();
            m_CompanyIcon2Image = this.Transform.Find("Root/Scroll/RealestateCompanyRoot/CompanyIcon2").GetComponent<Image>();

            // The return button sits outside Root; BindBtns attaches its close handler.
            m_ReturnButton= this.Transform.Find("Return").GetComponent<Button>();
        }

        /// <summary>
        /// Forwards the form's init to both sub-groups, window group first, pay group second; the
        /// same order is kept in the update, open and dispose forwards below.
        /// </summary>
        public override void InitSubUIGroup(object userData)
        {
            base.InitSubUIGroup(userData);
            m_RealEstateWindowUIGroup.OnInit(userData);
			m_RealestatePayUIGroup.OnInit(userData);
        }

        /// <summary>
        /// Called per form update; each sub-group gets its own OnUpdate tick.
        /// </summary>
        public override void UpdateSubUIGroup()
        {
            base.UpdateSubUIGroup();
            m_RealEstateWindowUIGroup.OnUpdate();
			m_RealestatePayUIGroup.OnUpdate();
        }

        /// <summary>
        /// Gives both sub-groups the same userData the panel itself is opened with (a developer or
        /// a producer).
        /// </summary>
        public override void OpenSubUIGroup(object userData)
        {
            base.OpenSubUIGroup(userData);
            m_RealEstateWindowUIGroup.OnFormOpen(userData);
			m_RealestatePayUIGroup.OnFormOpen(userData);
        }

        /// <summary>
        /// Releases both sub-groups after the base class has disposed its own sub-group state.
        /// </summary>
        public override void DisposeSubUIGroup()
        {
            base.DisposeSubUIGroup();
            m_RealEstateWindowUIGroup.Release();
			m_RealestatePayUIGroup.Release();
        }

        /// <summary>
        /// One-time setup: creates the button map, fetches the shared button prefab and the icon
        /// atlas from DatabaseSet, then registers the purchase message and the return button.
        /// </summary>
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            _insDic = new();
            // The atlas is read later by OnBuyTogetherClick for the lover's mood sprites, so it
            // must be loaded before any joint-purchase dialog opens.
            _genericButton = DatabaseSet.GetAsset<GameObject>("GenericButton");
            iconAtlas = DatabaseSet.GetAsset<SpriteAtlas>("IconAtlas");
            RegistryUIMsg();
            BindBtns();
        }

        /// <summary>
        /// Selects the company from userData, rebuilds the list from scratch and only then plays
        /// the fade-in. As async void, any exception after the await is not returned to the caller.
        /// </summary>
        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // Exactly one of CurrentDevelopers and CurrentProducer is left non-null for the two
            // known types, and RefreshPanel branches on which one it is.
            if (userData is RealEstateDevelopers)
            {
                this.CurrentDevelopers = (RealEstateDevelopers)userData;
                this.m_TitleLabelTextMeshProUGUI.text = CurrentDevelopers.Name;
                this.CurrentProducer = null;

            }

            else if (userData is CarProducer)
            {
                this.CurrentProducer = (CarProducer)userData;
                this.CurrentDevelopers = null;
                this.m_TitleLabelTextMeshProUGUI.text = CurrentProducer.Name;
            }
            else
            {
                // For any other userData only an error is logged; both company fields keep
                // whatever the previous open left in them.
                Debug.LogError("RealEstateCompanyPanel错误的显示信息：" + userData?.ToString());
            }
            // Clearing the map and the scroll content first is needed because RefreshPanel adds
            // with Dictionary.Add, which throws on a GUID already present from an earlier open.
            _insDic.Clear();
            this.m_ScrollScrollRect.content.ClearChilds();
            RefreshPanel();
            // Fade-in starts only after the whole list has been built.
            await UIAnim.ShowFade(this.GameObject);
        }

        /// <summary>
        /// The base close runs first, with the completion callback, and then
        /// CustomHelper.ClearAssetsInPlace is given the panel.
        /// </summary>
        public override void OnClose(object userData, Action closeComplete)
        {
            base.OnClose(userData, closeComplete);
            CustomHelper.ClearAssetsInPlace(this);
        }
        /// <summary>
        /// Set by OnOpen; when non-null the panel is in developer mode, and BuyAssetTogether reads
        /// its Name for real-estate purchases.
        /// </summary>
        public RealEstateDevelopers CurrentDevelopers;
        public CarProducer CurrentProducer;
        GameObject _genericButton;
        /// <summary>
        /// Maps asset GUID to its list button's transform; it is filled by RefreshPanel and read by
        /// the "BuyRealEstateSuccess" handler.
        /// </summary>
        Dictionary<string, Transform> _insDic;
        /// <summary>
        /// Supplies the icon_PropertyMood sprites shown in the joint-purchase dialog.
        /// </summary>
        public SpriteAtlas iconAtlas;

        /// <summary>
        /// Hooks the panel to the "BuyRealEstateSuccess" UI message, which CheckNeedSendRefreshMsg
        /// sends with the bought property's GUID.
        /// </summary>
        private void RegistryUIMsg()
        {
            this.RegisterUIMessageReceiver("BuyRealEstateSuccess", (userData) =>
            {
                // Hides rather than destroys the bought property's button. The payload must be a
                // string GUID present in _insDic, or the cast or the indexer throws.
                _insDic[(string)userData].gameObject.SetActive(false);
            });
        }

        /// <summary>
        /// Fills the company header and adds one button per listed item to the scroll content. It
        /// assumes the content and _insDic are empty, which OnOpen and RefreBtn ensure.
        /// </summary>
        void RefreshPanel()
        {
            if (CurrentDevelopers != null)
            {
                m_CompanyNameTextMeshProUGUI.text = CurrentDevelopers.Name;
                // The same icon is loaded into both header images at 200x200, with this panel
                // passed as ScopeObject.
                CurrentDevelopers?.Icon.LoadSprite(m_CompanyIconImage, new Vector2(200, 200), ScopeObject: this);
                CurrentDevelopers?.Icon.LoadSprite(m_CompanyIcon2Image, new Vector2(200, 200), ScopeObject: this);
                m_CompanyIntroTextMeshProUGUI.text = CurrentDevelopers.Introduction;
                // Properties are looked up by developer name together with the region and name of
                // the city the player is currently in, so the list changes when the player moves.
                var realEstateItems =
                    DatabaseSet.GetDatabase<RealEstateDatabase>().GetRealEstate(CurrentDevelopers.Name,
                        LifePlayer.SelfPlayer.CurrentCityDefinition.Region,
                        LifePlayer.SelfPlayer.CurrentCityDefinition.Name);
                // GUIDs of properties the player already owns, used to filter the listing below.
                var assetGUIDList = LifePlayer.SelfPlayer.RealEstates.Select(o => o.GUID).ToList();

                foreach (var buyRealestate in realEstateItems)
                {
                    // A property is listed unless the player already owns it and it is unique. For
                    // example, an owned property with IsOnlyOne false still appears, while an
                    // owned one with IsOnlyOne true does not.
                    if (!assetGUIDList.Contains(buyRealestate.GUID) || !buyRealestate.IsOnlyOne)
                    {
                        // The base price is cached per asset by GetCarItemPrice, so every rebuild
                        // shows the same price while that cache entry exists.
                        long price = GetCarItemPrice(buyRealestate);
                        int disCount = 1;
                        // A recorded per-asset ad discount holds a percentage of the price to
                        // keep. The ad option in OpenPurchaseDialog stores 70, so 2,000,000
                        // becomes 2,000,000 * 70 / 100.0 = 1,400,000.
                        if (Life.CurrentLife.IsBehaviorTriggered(Constant.YearBehavior.AdDisCountBuyAsset + buyRealestate.Name))
                        {

                            disCount = int.Parse(Life.CurrentLife.GetTriggerBehaviorUserData(Constant.YearBehavior.AdDisCountBuyAsset + buyRealestate.Name).ToString());
                            // The long product is divided by a float, so the result is rounded to
                            // float precision before the cast truncates it back to long.
                            price = (long)(price * disCount / 100.0f);
                        }
                        // The click closure captures this loop's item, so each button opens the
                        // dialog for its own property.
                        var genericButton = CustomHelper.LoadRealEstateButton(buyRealestate, m_ScrollScrollRect.content,
                            () => { OpenPurchaseDialog(buyRealestate); },  price, this);
                        // Add throws on a duplicate key, so two listed properties sharing a GUID
                        // would stop the rebuild at the second one.
                        _insDic.Add(buyRealestate.GUID, genericButton);
                    }
                }
            }
            else if (this.CurrentProducer != null)
            {
                // Car mode mirrors the developer header but lists every car of the producer, with
                // no ownership filter.
                m_CompanyNameTextMeshProUGUI.text = CurrentProducer.Name;
                CurrentProducer?.Icon.LoadSprite(m_CompanyIconImage, new Vector2(200, 200), ScopeObject: this);
                CurrentProducer?.Icon.LoadSprite(m_CompanyIcon2Image, new Vector2(200, 200), ScopeObject: this);
                m_CompanyIntroTextMeshProUGUI.text = CurrentProducer.Introduction;

                foreach (var car in CurrentProducer.Cars)
                {
                    // The displayed car price goes through the same cache and discount steps as
                    // properties.
                    long price = GetCarItemPrice(car);
                    int disCount = 1;
                    if (Life.CurrentLife.IsBehaviorTriggered(Constant.YearBehavior.AdDisCountBuyAsset + car.Name))
                    {
                        disCount = int.Parse(Life.CurrentLife.GetTriggerBehaviorUserData(Constant.YearBehavior.AdDisCountBuyAsset + car.Name).ToString());
                        price = (long)(price * disCount / 100.0f);
                    }
                    var genericButton = CustomHelper.LoadCarButton(car, m_ScrollScrollRect.content,
                            () => { OpenPurchaseDialog(car); }, price);
                    // Car buttons are keyed by GUID too, though the purchase message handler only
                    // ever hides property buttons.
                    _insDic.Add(car.GUID, genericButton);
                }
            }
        }

        /// <summary>
        /// Returns a price that is fixed per asset once set. The first call stores the region price
        /// under the behavior key "Year-" plus the asset name, and later calls return that stored
        /// value. Any asset that is neither a Car nor a RealEstate gets 0.
        /// </summary>
        private long GetCarItemPrice(LifeAsset data)
        {
            long price=0;
            if (data is Car car)
            {
                // Assets with the same name share one cache key and therefore one price.
                var key = "Year-" + car.Name;
                object triggerBehaviorUserData = Life.CurrentLife.GetTriggerBehaviorUserData(key);
                if (triggerBehaviorUserData != null)
                {
                    // Unboxing to long only succeeds when the stored object is a boxed long, which
                    // is what the else branch stores.
                    price = (long)triggerBehaviorUserData;
                }
                else
                {
                    // On a cache miss the price comes from the asset's own region pricing and is
                    // then saved so later reads agree.
                    price = car.Price.GetRegionPrice();
                    Life.CurrentLife.TriggerBehavior(key,price, false);
                }
            }
            else if (data is RealEstate realEstate)
            {
                var key = "Year-" + realEstate.Name;
                object triggerBehaviorUserData = Life.CurrentLife.GetTriggerBehaviorUserData(key);
                if (triggerBehaviorUserData != null)
                {
                    price = (long)triggerBehaviorUserData;
                }
                else
                {
                    price = realEstate.Price.GetRegionPrice();
                    Life.CurrentLife.TriggerBehavior(key, price, false);
                }
            }


            // Callers apply any discount themselves; this value is always the undiscounted cached
            // price.
            return price;
        }
        /// <summary>
        /// Builds and shows the detail dialog for a car or a property, with buy, optional
        /// joint-buy, optional ad-discount and cancel options.
        /// </summary>
        void OpenPurchaseDialog(LifeAsset data)
        {
            if (data is Car car)
            {
                // Without a driving licence the car dialog is replaced by a refusal. This happens
                // only while CustomHelper.DebugClose is true.
                var license = SelfPlayer.CheckHadCertificate(EnumCertificate.DriveLicense);
                if (!license && CustomHelper.DebugClose)
                {
                    // 提示不能购买汽车
                    DialogFactory
                        .Dialog(EnumDialogType.Event, EnumDialogStyle.GotoVotingCity, EnumActivitiesType.None,
                            EnumAnimType.Show)
                        .SetTitle(CurrentProducer.Name)
                        .AddText(Loc.GS("[RealEstateCompanyPanelLogic.BuyCarNot]") + "(请前往就近的城市考取驾照)", playAudio: false)
                        .Show();
                    return;
                }

                // The dialog repeats the list's price computation, so the price shown here and
                // passed to the buy options matches the button's price.
                var price = GetCarItemPrice(data);
                var disCount = 100;
                if (Life.CurrentLife.IsBehaviorTriggered(Constant.YearBehavior.AdDisCountBuyAsset + data.Name))
                {
                    disCount = int.Parse(Life.CurrentLife.GetTriggerBehaviorUserData(Constant.YearBehavior.AdDisCountBuyAsset + data.Name).ToString());
                    price = (long)(price * disCount / 100.0f);
                }
                var database =   DatabaseSet.GetDatabase<CarDatabase>();
                // AddCarInfoItem hands back the info GameObject, whose child labels are filled by
                // path just below; a missing child path throws.
                var carItem =DialogFactory.Dialog(EnumDialogType.Normal, EnumDialogStyle.GotoVotingCity).SetTitle(data.Name).AddCarInfoItem(out GameObject buyCarInfoObj).AddText(
                    CustomHelper.MoneyFormat(price) + "元"
                    , "AssetsSellPrice");
                CustomHelper.LoadSprite(data.Icon, buyCarInfoObj.transform.Find("IconBg/Icon").GetComponent<Image>(),
                    new Vector2(532, 352)).Forget();
                    
                    buyCarInfoObj.transform.Find("InfoBg/LableMgr").GetComponent<TextMeshProUGUI>().text = CurrentProducer.Name;
                    buyCarInfoObj.transform.Find("InfoBg/LableType").GetComponent<TextMeshProUGUI>().text =
                        database.GetCarTypeName(car.Type);
                    buyCarInfoObj.transform.Find("InfoBg/LableSpeed").GetComponent<TextMeshProUGUI>().text = CustomHelper.MoneyFormat(car.Speed);
                    buyCarInfoObj.transform.Find("InfoBg/LableDurability").GetComponent<TextMeshProUGUI>().text = CustomHelper.MoneyFormat(car.Durability);
                    buyCarInfoObj.transform.Find("InfoBg/LableCaring").GetComponent<TextMeshProUGUI>().text =
                        CustomHelper.MoneyFormat(car.YearMaintainPrice.GetMedicinePrice()) + "元";
                    buyCarInfoObj.transform.Find("DesBg/Lable").GetComponent<TextMeshProUGUI>().text = car.Desc;

                // The ad offer is shown only while the global discount flag is unset, so watching
                // one ad discounts a single asset.
                if (!Life.CurrentLife.IsBehaviorTriggered(Constant.YearBehavior.AdDisCountBuyAsset))
                {
                    carItem.AddAdOption(Constant.LocStr.AdBuyAssetDisCount, "房产折扣1", () =>
                    {
                        DialogFactory.Dialog(EnumDialogType.Event, EnumDialogStyle.GotoVotingCity).SetTitle(data.Name)
                            .AddText($"{data.Name}价格已经下调，且可以使用免息贷款", playAudio: false).Show();
                        // The stored 70 means pay 70% of the price; the second call sets the
                        // global flag that hides the offer on later dialogs.
                        Life.CurrentLife.TriggerBehavior(Constant.YearBehavior.AdDisCountBuyAsset + data.Name, 70, false);
                        Life.CurrentLife.TriggerBehavior(Constant.YearBehavior.AdDisCountBuyAsset, null, false);
                        // The list is rebuilt so the buttons show the new discounted price. This
                        // open dialog keeps its old price, because the buy options captured it
                        // when the dialog was built.
                        this.RefreBtn();
                    });
                }

                // The price captured here is the one at dialog-open time, including any discount
                // already applied.
                carItem.AddOption(Constant.LocStr.Buy, () => { OnBuyClick(price, car); });
                // Joint purchase is offered only when the player has a lover who is alive.
                if (SelfPlayer.EmotionalState == EnumEmotionalState.Lover && !SelfPlayer.Lover.IsDead)
                {
                    carItem.AddOption("夫妻共同购买", () => { OnBuyTogetherClick(price, car); });
                }
                carItem.AddOption(Constant.LocStr.Cancel).Show();
            }

            else if (data is RealEstate realEstate)
            {
                // Property pricing follows the same cache-then-discount steps as cars.
                var price = GetCarItemPrice(data);
                
                var disCount = 1;
                if (Life.CurrentLife.IsBehaviorTriggered(Constant.YearBehavior.AdDisCountBuyAsset + data.Name))
                {
                    disCount = int.Parse(Life.CurrentLife.GetTriggerBehaviorUserData(Constant.YearBehavior.AdDisCountBuyAsset + data.Name).ToString());
                    price = (long)(price * disCount / 100.0f);
                }

                // AddAssetInfoItem yields the info GameObject that is populated after the options
                // are added and Show is called.
                var buildingInfoItem = DialogFactory.Dialog(EnumDialogType.Normal, EnumDialogStyle.GotoVotingCity).SetTitle(data.Name).AddAssetInfoItem(out GameObject buyAssetInfo).AddText(
                    CustomHelper.MoneyFormat(price) + "元"
                    , "AssetsSellPrice");

                // The ad discount works as in the car branch: per-asset 70% plus the global flag,
                // then a list rebuild.
                if (!Life.CurrentLife.IsBehaviorTriggered(Constant.YearBehavior.AdDisCountBuyAsset))
                {
                    buildingInfoItem.AddAdOption(Constant.LocStr.AdBuyAssetDisCount, "房产折扣2", () =>
                    {
                        DialogFactory.Dialog(EnumDialogType.Event, EnumDialogStyle.GotoVotingCity).SetTitle(data.Name)
                            .AddText($"{data.Name}的房价已经下调并开放了免息贷款，快去看看吧！", playAudio: false).Show();
                        Life.CurrentLife.TriggerBehavior(Constant.YearBehavior.AdDisCountBuyAsset + data.Name, 70, false);
                        Life.CurrentLife.TriggerBehavior(Constant.YearBehavior.AdDisCountBuyAsset, null, false);
                        this.RefreBtn();

                    });
                }

                // Buying alone goes through OnBuyClick and the pay sub-group rather than
                // completing the purchase here.
                buildingInfoItem.AddOption(Constant.LocStr.Buy, () => { OnBuyClick(price, realEstate); });
                if (SelfPlayer.EmotionalState == EnumEmotionalState.Lover && !SelfPlayer.Lover.IsDead)
                {
                    buildingInfoItem.AddOption("夫妻共同购买", () => { OnBuyTogetherClick(price, realEstate); });
                }
                buildingInfoItem.AddOption(Constant.LocStr.Cancel).Show();


                // The property icon is loaded at 243x297 without waiting for it; Forget drops the
                // returned task.
                CustomHelper.LoadSprite(data.Icon, buyAssetInfo.transform.Find("IconBg/Icon").GetComponent<Image>(),
                    new Vector2(243, 297)).Forget();


                buyAssetInfo.transform.Find("InfoBg/LableType").GetComponent<TextMeshProUGUI>().text = realEstate.RealEstateType;
                buyAssetInfo.transform.Find("InfoBg/LableArea").GetComponent<TextMeshProUGUI>().text = LifePlayer.SelfPlayer.CurrentCityName;
                buyAssetInfo.transform.Find("InfoBg/LableM2").GetComponent<TextMeshProUGUI>().text = CustomHelper.MoneyFormat(realEstate.SquareMeter.x);
                // A zero first component of BrLrBa means there is no room layout, so the label is
                // blanked. Otherwise (3,2,1) renders as "3室2厅1卫".
                if (realEstate.BrLrBa.x == 0)
                {
                    buyAssetInfo.transform.Find("InfoBg/LableHouseType").GetComponent<TextMeshProUGUI>().text = "";

                }
                else
                {
                    buyAssetInfo.transform.Find("InfoBg/LableHouseType").GetComponent<TextMeshProUGUI>().text = realEstate.BrLrBa.x + "室" + realEstate.BrLrBa.y + "厅" + realEstate.BrLrBa.z + "卫";
                }
                
                // Only the second component of PetExtraRoomNum is displayed.
                buyAssetInfo.transform.Find("InfoBg/LablePetWo").GetComponent<TextMeshProUGUI>().text = CustomHelper.MoneyFormat(realEstate.PetExtraRoomNum.y) + "个";
                string scenicString = string.Empty;
                // Only the first scenic area is shown; an empty list shows "无".
                if (realEstate.ScenicAreas.Count == 0)
                {
                    scenicString = "无";
                }
                else
                {
                    scenicString = realEstate.ScenicAreas[0];
                }
                buyAssetInfo.transform.Find("InfoBg/LableSpot").GetComponent<TextMeshProUGUI>().text = scenicString;
                //房产介绍
                buyAssetInfo.transform.Find("DesBg/Lable").GetComponent<TextMeshProUGUI>().text = realEstate.Desc;
            }
        }

        /// <summary>
        /// Opens the pay sub-group for this asset at the given (already discounted) price.
        /// </summary>
        void OnBuyClick(long price, LifeAsset lifeAsset)
        {
            this.OpenChoosePayWay(new ChoosePayWayMsg(price, lifeAsset));
        }

        /// <summary>
        /// Builds the joint-purchase negotiation dialog, in which a slider sets the player's
        /// percentage share of the price and a mood icon previews how the lover will react.
        /// </summary>
        void OnBuyTogetherClick(long price, LifeAsset lifeAsset)
        {
            var favorability = LifePlayer.SelfPlayer.Lover.Favorability.Value;
            float orgRate = 0.0f;
            float loverMaxRate = 0.0f;
            // Favorability picks two limits: orgRate, the lover's suggested share, and
            // loverMaxRate, the most the lover will pay before the mood turns bad. For example,
            // favorability 75 gives orgRate 30 and loverMaxRate 60.
            if (favorability < 50)
            {
                orgRate = 15;
                loverMaxRate = 0;
            }
            else if (favorability < 70)
            {
                orgRate = 15;
                loverMaxRate = 30;
            }
            else if (favorability < 90)
            {
                orgRate = 30;
                loverMaxRate = 60;
            }
            else
            {
                orgRate = 50;
                loverMaxRate = 85;
            }

            // Captured for the "商议购买" option's cash checks.
            LifePlayer player = LifePlayer.SelfPlayer;
            long maxPrice = 0;
            var dialogItem = DialogFactory
            .Dialog(EnumDialogType.Normal, EnumDialogStyle.GotoVotingCity, EnumActivitiesType.None, EnumAnimType.Show)
            .SetTitle("夫妻共同购买");

            // maxPrice is passed on to the purchase event. For a property it is a fixed-random
            // value between the property's MaxPriceLower and MaxPriceUper; for a car it is just
            // the price.
            if (lifeAsset is RealEstate realEstate)
            {
                maxPrice = App.Make<IFixedRandom>().Range(realEstate.MaxPriceLower, realEstate.MaxPriceUper);
                dialogItem.AddText(string.Format("购买 {0} {1}\n售价：{2}元", realEstate.RealEstateType, realEstate.Name, CustomHelper.MoneyFormat(price)),
                    "BuyAssetInfoItem");
            }
            else if(lifeAsset is Car car)
            {
                maxPrice = price;
                dialogItem.AddText(string.Format("购买 {0} {1}\n售价：{2}元", DatabaseSet.GetDatabase<CarDatabase>().GetCarTypeName(car.Type), car.Name, CustomHelper.MoneyFormat(price)),
                    "BuyAssetInfoItem");
            }
            // The opening text splits the price at the suggested share. With orgRate 30 and a
            // price of 1,000,000 it reads: player 70%, 700,000; lover 30%, 300,000.
            dialogItem.AddTextOut(string.Format("我出资{0}，{1}\n{2}出资{3}，{4}", (100 - orgRate) + "%",
                CustomHelper.MoneyFormat(price - (int)((orgRate / 100) * price)) + "元",
                LifePlayer.SelfPlayer.Lover.GetAppellationDescribe(), orgRate + "%",
                        CustomHelper.MoneyFormat((int)((orgRate / 100) * price)) + "元"), out TextMeshProUGUI tmpu).AddBuyAssetSlider(out GameObject slider);
            // The mood image and the slider are child paths inside the slider item returned by
            // AddBuyAssetSlider.
            Image moodImg = slider.transform.Find("Slider/Mood").GetComponent<Image>();
            Slider sliderCom = slider.transform.Find("Slider").GetComponent<Slider>();
            // The initial mood is bad below favorability 50, neutral otherwise, and forced to bad
            // if the lover cannot afford the suggested share.
            if (LifePlayer.SelfPlayer.Lover.Favorability.Value < 50)
            {
                moodImg.sprite = iconAtlas.GetSprite("icon_PropertyMood3");
            }
            else
            {
                moodImg.sprite = iconAtlas.GetSprite("icon_PropertyMood2");
            }
            if (LifePlayer.SelfPlayer.Lover.Money.Value < (int)((orgRate / 100) * price))
            {
                moodImg.sprite = iconAtlas.GetSprite("icon_PropertyMood3");
            }
            // The slider value is the player's percentage, so it starts at 100 minus the lover's
            // suggested share.
            sliderCom.value = 100 - orgRate;
            // Each slider change clamps the player's share to 15..85, recomputes the mood and
            // rewrites the split text.
            sliderCom.onValueChanged.AddListener((a) =>
            {
                // Writing sliderCom.value inside its own listener can raise the event again, but
                // with an in-range value, so the second pass does no further clamping.
                if (a > 85)
                {
                    a = 85;
                    sliderCom.value = 85;
                }
                if (a < 15)
                {
                    a = 15;
                    sliderCom.value = 15;
                }
                // The mood is graded only at favorability 50 or more, by the lover's share 100 -
                // a. With loverMaxRate 60 and orgRate 30: 65 is bad, 45 is neutral, and 20 is
                // good.
                if (LifePlayer.SelfPlayer.Lover.Favorability.Value >= 50)
                {
                    if (100 - a > loverMaxRate)
                    {
                        moodImg.sprite = iconAtlas.GetSprite("icon_PropertyMood3");
                    }
                    else if (100 - a >= orgRate)
                    {
                        moodImg.sprite = iconAtlas.GetSprite("icon_PropertyMood2");
                    }
                    else
                    {
                        moodImg.sprite = iconAtlas.GetSprite("icon_PropertyMood1");
                    }
                }
                // Whatever the favorability, a lover whose cash is below their remaining share
                // sets the mood to bad.
                if (LifePlayer.SelfPlayer.Lover.Money.Value < price - (int)((a / 100) * price))
                {
                    moodImg.sprite = iconAtlas.GetSprite("icon_PropertyMood3");
                }
                // The player's part is truncated to int first, and the lover's part is the
                // remainder, so the two parts always add up to price.
                tmpu.text = string.Format("我出资{0}，{1}\n{2}出资{3}，{4}", a + "%",
                     CustomHelper.MoneyFormat((int)((a / 100) * price)) + "元",
                    LifePlayer.SelfPlayer.Lover.GetAppellationDescribe(), (100 - a) + "%",
                        CustomHelper.MoneyFormat(price - (int)((a / 100) * price)) + "元");
            });
            // "商议购买" checks both parties' cash against the current slider split before asking the
            // lover. For a 1,000,000 price at slider 70, the player needs 700,000 and the lover
            // 300,000.
            dialogItem.AddOption("商议购买", () =>
            {
                if ((int)(price * sliderCom.value / 100) > player.Money.Value)
                {
                    DialogFactory
                        .Dialog(EnumDialogType.Event, EnumDialogStyle.GotoVotingCity, EnumActivitiesType.None,
                            EnumAnimType.Show)
                        .SetTitle("夫妻共同购买")
                        .AddText("你持有的现金不足以摊付",
                            playAudio: false)
                        .Show();
                }
                else if (price - (int)(price * sliderCom.value / 100) > player.Lover.Money.Value)
                {
                    DialogFactory
                        .Dialog(EnumDialogType.Event, EnumDialogStyle.GotoVotingCity, EnumActivitiesType.None,
                            EnumAnimType.Show)
                        .SetTitle("夫妻共同购买")
                        .AddText($"{player.Lover.GetAppellationName()}持有的现金不足以摊付，所以拒绝了共同出资购买",
                            playAudio: false)
                        .Show();
                }
                else
                {
                    // The slider value is passed on as rate, the player's percentage share.
                    BuyAssetTogether(SelfPlayer, price, maxPrice, lifeAsset, sliderCom.value);
                }
            })
            .AddOption(Constant.LocStr.LetMeThink)
            .Show();
        }

        /// <summary>
        /// Decides whether the lover agrees to the split and, if so, performs the purchase and
        /// records it as a JointPurchase event. rate is the player's share in percent.
        /// </summary>
        void BuyAssetTogether(LifePlayer player, long price, long maxPrice, LifeAsset buyAsset, float rate)
        {
            var favorability = LifePlayer.SelfPlayer.Lover.Favorability.Value;
            // Below favorability 50 the lover always refuses, however the price is split.
            if (favorability < 50)
            {
                // 拒绝
                DialogFactory
                    .Dialog(EnumDialogType.Event, EnumDialogStyle.GotoVotingCity, EnumActivitiesType.None,
                        EnumAnimType.Show)
                    .SetTitle("夫妻共同购买")
                    .AddText($"{player.Lover.GetAppellationName()}拒绝与你共同购买该资产!", playAudio: false)
                    .Show();
                return;
            }
            else if (favorability < 70)
            {
                // At favorability 50..69, a player share under 70% is refused with 80%
                // probability; otherwise the purchase goes ahead, with a 25% chance of a
                // favorability event on the lover.
                if (rate < 70&&CustomHelper.SatisfyProbility(80))
                {
                    // 拒绝
                    DialogFactory
                        .Dialog(EnumDialogType.Event, EnumDialogStyle.GotoVotingCity, EnumActivitiesType.None,
                            EnumAnimType.Show)
                        .SetTitle("夫妻共同购买")
                        .AddText($"{player.Lover.GetAppellationName()}拒绝与你共同购买该资产!", playAudio: false)
                        .Show();
                    return;
                }
                else
                {
                    // The favorability event is rolled only on the non-refused path and does not
                    // block the purchase.
                    if (CustomHelper.SatisfyProbility(25))
                    {
                        LifeEventHelper.ModifyPropertyValueEvent(SelfPlayer.Lover, "Favorability",5, 20);//修改好感度事件
                    }
                    
                }
            }
            else if (favorability < 90)
            {
                // At favorability 70..89 the threshold drops to a 40% player share, with the same
                // 80% refusal roll and 25% event chance.
                if (rate < 40&&CustomHelper.SatisfyProbility(80))
                {
                    // 拒绝
                    DialogFactory
                        .Dialog(EnumDialogType.Event, EnumDialogStyle.GotoVotingCity, EnumActivitiesType.None,
                            EnumAnimType.Show)
                        .SetTitle("夫妻共同购买")
                        .AddText($"{player.Lover.GetAppellationName()}拒绝与你共同购买该资产!", playAudio: false)
                        .Show();
                    return;
                }
                else
                {
                    if (CustomHelper.SatisfyProbility(25))
                    {
                        LifeEventHelper.ModifyPropertyValueEvent(SelfPlayer.Lover, "Favorability", 5, 20);//修改好感度事件
                    }
                    
                }
            }
            else
            {
                // At favorability 90 or more, refusal needs a share under 15%, which the slider's
                // lower clamp keeps the player from choosing.
                if (rate < 15)
                {
                    // 拒绝
                    DialogFactory
                        .Dialog(EnumDialogType.Event, EnumDialogStyle.GotoVotingCity, EnumActivitiesType.None,
                            EnumAnimType.Show)
                        .SetTitle("夫妻共同购买")
                        .AddText($"{player.Lover.GetAppellationName()}拒绝与你共同购买该资产!", playAudio: false)
                        .Show();
                    return;
                }
            }


            string endPrompt = "";


            // The event is appended to the cached event list, and that whole list is then saved,
            // so the purchase is persisted together with earlier cached events.
            List<IEvent> eventList = WingjoyEventCache.GetEventList();
            var payAssetEvent = WingjoyEventsFactory.CreateEvent<EventPlayerBuyAsset>(player.ID);
            // The real-estate branch reads CurrentDevelopers and the car branch reads
            // CurrentProducer, so the asset type must match the mode the panel was opened in. The
            // rate string is stored in the event's custom parameters.
            if (buyAsset is RealEstate)
            {
                payAssetEvent.FillData(EnumAssetType.RealEstate, buyAsset.GUID, price, maxPrice, EnumPayWay.JointPurchase,
                player.CurrentCityName, CurrentDevelopers.Name, rate.ToString());
            }
            else if (buyAsset is Car)
            {
                payAssetEvent.FillData(EnumAssetType.Car, buyAsset.GUID, price, maxPrice, EnumPayWay.JointPurchase,
                CurrentProducer.Name, CurrentProducer.GUID, rate.ToString(), SelfPlayer.GetRandomCarNum());
            }
            // The purchase itself is done by the player object using the event's filled fields,
            // and it returns the text shown in the result dialog.
            endPrompt = player.BuyAsset(buyAsset, payAssetEvent.PayWay, payAssetEvent.Price, payAssetEvent.MaxPrice, payAssetEvent.CustomParas);

            // The event is added only after BuyAsset has returned.
            eventList.Add(payAssetEvent);

            App.Make<IEventStore>().Save(eventList);
            


            DialogFactory.Dialog(EnumDialogType.Event, EnumDialogStyle.Normal)
                .SetTitle(Loc.GS("[RealEstateCompanyPanel.Title]"))
                .AddText(endPrompt)
                .Show();
            // The UI message is sent after the result dialog has been shown.
            CheckNeedSendRefreshMsg(buyAsset);
        }

        /// <summary>
        /// Only unique properties trigger the message; cars and non-unique properties keep their
        /// buttons after a purchase.
        /// </summary>
        void CheckNeedSendRefreshMsg(LifeAsset buyAsset)
        {
            // The message reaches this panel's handler, which hides the button whose GUID matches.
            if (buyAsset is RealEstate buyRealestate && buyRealestate.IsOnlyOne)
            {
                CoreHotFix.UI.SendUIMessage("BuyRealEstateSuccess", buyRealestate.GUID);
            }
        }

        /// <summary>
        /// Opens the pay sub-group with a list of price, asset, developer and producer in that
        /// order. One of the last two is null for the two open modes set by OnOpen.
        /// </summary>
        public void OpenChoosePayWay(ChoosePayWayMsg msg)
        {
            m_RealestatePayUIGroup.Open(new List<object>()
            {
                msg.PriceThisYear, msg.BuyAsset,CurrentDevelopers,CurrentProducer
            });
        }

       

        /// <summary>
        /// Removing existing listeners first keeps a second OnInit from adding a second close
        /// handler.
        /// </summary>
        private void BindBtns()
        {
            this.m_ReturnButton.onClick.RemoveAllListeners();
            CustomHelper.AddReturnListenerWithAudio(this.m_ReturnButton, () => { CoreHotFix.UI.Close(this); }, GameObject);
        }

        /// <summary>
        /// Rebuilds the list the same way OnOpen does, clearing first so GUID keys can be added
        /// again; it is used after an ad discount changes prices.
        /// </summary>
        void RefreBtn()
        {
            _insDic.Clear();
            this.m_ScrollScrollRect.content.ClearChilds();
            RefreshPanel();
        }

        /// <summary>
        /// Carries the price and asset from OnBuyClick to OpenChoosePayWay, which copies them into
        /// the pay sub-group's open list.
        /// </summary>
        public struct ChoosePayWayMsg
        {
            public ChoosePayWayMsg(long price, LifeAsset item)
            {
                PriceThisYear = price;
                BuyAsset = item;
            }

            public long PriceThisYear { get; set; }
            public LifeAsset BuyAsset { get; set; }
        }
    }
}
