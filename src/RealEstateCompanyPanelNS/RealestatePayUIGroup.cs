/*
 * Confirms the purchase of a house or car chosen on the company panel. OnOpen unpacks this year's
 * price, the asset and its developer or producer from a list, labels the three payment toggles,
 * binds the buy button and toggles, and resets the choice to cash. The toggles only record the pay
 * way in _currentPayway. OnConfirmClick reads it, checks cash, bank balance or loan eligibility,
 * and on success calls BuyAsset, which records an EventPlayerBuyAsset, saves the event list and
 * shows the result. The window closes after every confirm, whether or not the purchase went
 * through.
 */
using System.Collections.Generic;
using System;
using CatLib;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Evnets;
using SecondLife.Game.LifeAssets;
using SecondLife.Game.LifeDialog;
using SecondLife.Helper;
using SecondLife.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using WingjoyEventSource.Runtime.API;
using WingjoyEventSource.Runtime.Facotries;
using WingjoyEventSource.Runtime.Helper;
namespace HotFixUIForm.RealEstateCompanyPanelNS
{
    /// <summary>
    /// Holds the state for one open of the pay dialog; every public field is overwritten in OnOpen
    /// from the caller's list.
    /// </summary>
    public class RealestatePayUIGroup : UIGroupBase
    {
        #region Fields
        /// <summary>
        /// Pay way the confirm button acts on; it is set to Cash on every open and then changed by
        /// whichever toggle last raised a value-changed event.
        /// </summary>
        EnumPayWay _currentPayway;
        /// <summary>
        /// Amount charged: it is the payment, the amount checked against cash or bank money, the
        /// loan amount, and for cars also the recorded maximum price.
        /// </summary>
        public long priceThisYear;
        public LifeAsset buyAsset;
        /// <summary>
        /// Only one of these two is read per purchase: developers for real estate, producer for
        /// cars.
        /// </summary>
        public RealEstateDevelopers currentDevelopers;
        public CarProducer currentProducer;
        #endregion


        #region Install Bind Field
        [SerializeField] private RealEstateCompanyPanel m_Parent;
        [SerializeField] private TextMeshProUGUI m_BuyDescTextMeshProUGUI;
        [SerializeField] private Button m_BuyButtonButton;
        [SerializeField] private Button m_CancleButtonButton;
        [SerializeField] private Toggle m_CashWayToggle;
        [SerializeField] private TextMeshProUGUI m_CashLabelTextMeshProUGUI;
        [SerializeField] private Toggle m_BankCardToggle;
        [SerializeField] private TextMeshProUGUI m_BankCardLabelTextMeshProUGUI;
        [SerializeField] private Toggle m_LoanToggle;
        [SerializeField] private TextMeshProUGUI m_LoanLabelTextMeshProUGUI;
        #endregion


        #region Install Bind Logic

        public override void InstallField()
        {
            base.InstallField();
            // Each lookup follows a fixed child path under this group's transform; if a path is
            // missing, Find returns null and the GetComponent call throws.
            m_BuyDescTextMeshProUGUI = Transform.Find("Root/BuyDesc").GetComponent<TextMeshProUGUI>();
            m_BuyButtonButton = Transform.Find("Root/BuyButton").GetComponent<Button>();
            m_CancleButtonButton = Transform.Find("Root/CancleButton").GetComponent<Button>();
            m_CashWayToggle = Transform.Find("Root/BtnRoot/CashWay").GetComponent<Toggle>();
            m_CashLabelTextMeshProUGUI = Transform.Find("Root/BtnRoot/CashWay/CashLabel").GetComponent<TextMeshProUGUI>();
            m_BankCardToggle = Transform.Find("Root/BtnRoot/BankCard").GetComponent<Toggle>();
            m_BankCardLabelTextMeshProUGUI = Transform.Find("Root/BtnRoot/BankCard/BankCardLabel").GetComponent<TextMeshProUGUI>();
            m_LoanToggle = Transform.Find("Root/BtnRoot/Loan").GetComponent<Toggle>();
            m_LoanLabelTextMeshProUGUI = Transform.Find("Root/BtnRoot/Loan/LoanLabel").GetComponent<TextMeshProUGUI>();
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
            // Cancel is bound once here, while the buy button and toggles are rebound on every
            // open.
            m_CancleButtonButton.AddListenerWithAudio(() => { Close(); });
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // The caller must pass a List<object> in exactly this order: long price, LifeAsset,
            // RealEstateDevelopers, CarProducer; a price that is not a boxed long fails the
            // unboxing cast, and a list shorter than four throws on indexing.
            var customParams = userData as List<object>;
            priceThisYear = (long)customParams[0];
            buyAsset = (LifeAsset)customParams[1];
            currentDevelopers = (RealEstateDevelopers)customParams[2];
            currentProducer = (CarProducer)customParams[3];
            // Order matters: the toggle listeners are attached before RefreshWindow turns the cash
            // toggle on, so if it was off, that change also reaches OnCashToggleValueChanged.
            InitLable();
            BindBtns();
            BindToggles();
            RefreshWindow();
        }

        public override void OnClose(object userData)
        {
            base.OnClose(userData);
            CustomHelper.ClearAssetsInPlace(this);
        }

        void InitLable()
        {
            m_CashLabelTextMeshProUGUI.text = CoreMain.Loc.GS("[RealEstateCompanyPanel.ModeMoney]");
            m_BankCardLabelTextMeshProUGUI.text = CoreMain.Loc.GS("[RealEstateCompanyPanel.ModeCard]");
            m_LoanLabelTextMeshProUGUI.text = CoreMain.Loc.GS("[RealEstateCompanyPanel.ModeLoan]");
        }


        void RefreshWindow()
        {
            // The field is set directly as well, because setting isOn raises no event when the
            // cash toggle is already on; this keeps a pay way picked on an earlier open from
            // carrying over.
            _currentPayway = EnumPayWay.Cash;
            m_CashWayToggle.isOn = true;
            // Both branches use the same format with price, maker name and asset name; an asset of
            // any other type leaves the previous description text in place.
            if (buyAsset is RealEstate realestate) //房子
                m_BuyDescTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[RealEstateCompanyPanel.PayForAsset]"), CustomHelper.MoneyFormat(priceThisYear), currentDevelopers.Name, realestate.Name);
            if (buyAsset is Car car) //车
                m_BuyDescTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[RealEstateCompanyPanel.PayForAsset]"), CustomHelper.MoneyFormat(priceThisYear), currentProducer.Name, car.Name);
        }

        void BindBtns()
        {
            // Clearing first keeps repeated opens from stacking listeners, which would run
            // OnConfirmClick more than once per click.
            m_BuyButtonButton.onClick.RemoveAllListeners();
            m_BuyButtonButton.AddListenerWithAudio(OnConfirmClick);
        }

        void BindToggles()
        {
            m_CashWayToggle.onValueChanged.RemoveAllListeners();
            m_CashWayToggle.onValueChanged.AddListener(OnCashToggleValueChanged);

            m_BankCardToggle.onValueChanged.RemoveAllListeners();
            m_BankCardToggle.onValueChanged.AddListener(OnBankCardToggleValueChanged);

            m_LoanToggle.onValueChanged.RemoveAllListeners();
            m_LoanToggle.onValueChanged.AddListener(OnLoanToggleValueChanged);

            // When the discount behavior keyed by this asset's name has been triggered, the loan
            // label gets a fixed text instead of the localized one; OnConfirmClick passes the same
            // check to Loan. InitLable runs before this on each open, so assets without the
            // discount get the localized text back.
            if (Life.CurrentLife.IsBehaviorTriggered(Constant.YearBehavior.AdDisCountBuyAsset + buyAsset.Name))
                m_LoanLabelTextMeshProUGUI.text = "免息贷款";
        }

        void CheckNeedSendRefreshMsg()
        {
            // Only single-instance real estate sends the refresh message; cars and other real
            // estate send nothing.
            if (buyAsset is RealEstate realEstate && realEstate.IsOnlyOne)
            {
                CoreHotFix.UI.SendUIMessage("BuyRealEstateSuccess", realEstate.GUID);
            }
        }

        string GetTitle()
        {
            // Returns a fixed category text for dialog titles, with a fallback for any other asset
            // type.
            if (buyAsset is RealEstate)
            {
                return "房产";
            }
            if (buyAsset is Car)
            {
                return "车辆";
            }
            return "未知";
        }

        void BuyAsset(LifePlayer player, long price, long maxPrice, bool isLoan = false)
        {
            string text = "";
            // The cached event list is taken so the new buy event can be appended and the whole
            // list saved together.
            List<IEvent> eventList = WingjoyEventCache.GetEventList();
            EventPlayerBuyAsset buyEvent = WingjoyEventsFactory.CreateEvent<EventPlayerBuyAsset>(player.ID);
            // For real estate the custom parameters are the player's current city and the
            // developer name; for cars they are the producer name, the producer GUID and a newly
            // generated plate number.
            if (buyAsset is RealEstate realestate)
            {
                buyEvent.FillData(EnumAssetType.RealEstate, buyAsset.GUID, price, maxPrice, _currentPayway, new string[]
                {
                    player.CurrentCityName,
                    currentDevelopers.Name
                });
            }
            else if (buyAsset is Car car)
            {
                buyEvent.FillData(EnumAssetType.Car, buyAsset.GUID, price, maxPrice, _currentPayway, new string[]
                    {
                        currentProducer.Name,
                        currentProducer.GUID,
                        SecondLife.Data.LifePlayer.SelfPlayer.GetRandomCarNum()
                    }
                );
            }
            // The purchase reads its values back from the filled event, so the stored event and
            // the applied purchase match; the returned text is the message shown to the player.
            text = player.BuyAsset(buyAsset, buyEvent.PayWay, buyEvent.Price, buyEvent.MaxPrice, buyEvent.CustomParas);
            eventList.Add(buyEvent);
            App.Make<IEventStore>().Save(eventList);
            // Loan purchases skip this dialog because OnConfirmClick has already shown the loan
            // success message.
            if (!isLoan)
            {
                var dialog = DialogFactory.Dialog(EnumDialogType.Fast).SetTitle(CoreMain.Loc.GS("[RealEstateCompanyPanel.Title]")).AddText(text);
                dialog.Show(EnumDialogPriorityType.System);
            }
            CheckNeedSendRefreshMsg();

        }


        #endregion


        #region Event

        void OnConfirmClick()
        {
            LifePlayer selfPlayer = LifePlayer.SelfPlayer;
            long price = priceThisYear;
            // num becomes the maximum price recorded with the purchase. For real estate it is
            // drawn from IFixedRandom between the asset's lower and upper bounds; for a car it is
            // simply this year's price, so an 80000 car records 80000.
            long num = 0L;
            if (buyAsset is RealEstate realestate)
            {
                num = App.Make<IFixedRandom>().Range(realestate.MaxPriceLower, realestate.MaxPriceUper);
            }

            else if (buyAsset is Car car)
            {
                num = priceThisYear;
            }
            switch (_currentPayway)
            {
                case EnumPayWay.Cash:
                    {
                        // Cash must cover the full price, and an equal amount is enough: 500 money
                        // buys a 500 asset. Otherwise a not-enough dialog is shown and nothing is
                        // bought.
                        if (selfPlayer.Money.Value >= price)
                        {
                            BuyAsset(selfPlayer, price, num, false);
                        }
                        else
                        {
                            DialogFactory.Dialog(EnumDialogType.Fast)
                                .SetTitle(CoreMain.Loc.GS("[RealEstateDevelopersPanel.assetNotEnough]"))
                                .AddText(CoreMain.Loc.GS("[RealEstateDevelopersPanel.moneyNotEnoughToPay]"))
                                .Show(EnumDialogPriorityType.System);
                        }
                        break;
                    }
                case EnumPayWay.BankCard:
                    {
                        // Checks the bank balance rather than the player's cash; the shortage
                        // message is formatted with the asset category.
                        if (Life.CurrentLife.PlayerBank.Money >= price)
                        {
                            BuyAsset(selfPlayer, price, num);
                        }
                        else
                        {
                            DialogFactory.Dialog(EnumDialogType.Fast)
                                .SetTitle(GetTitle())
                                .AddText(string.Format(CoreMain.Loc.GS("[RealEstateDevelopersPanel.BankCardLack]"), GetTitle()))
                                .Show(EnumDialogPriorityType.System);
                        }
                        break;
                    }
                case EnumPayWay.Loan:
                    {
                        // A loan needs a bank among the current city's activities; without one the
                        // case ends early and the window still closes.
                        if (!LifePlayer.SelfPlayer.CurrentCityDefinition.AviliableActivities.Contains(EnumActivitiesType.Bank))
                        {
                            DialogFactory.Dialog(EnumDialogType.Fast)
                                .SetTitle(GetTitle())
                                .AddText(string.Format(CoreMain.Loc.GS("[Bank.NoBank]"), GetTitle()))
                                .Show(EnumDialogPriorityType.System);
                            break;
                        }
                        // While the ApplyLoanForBuyRealEstate behavior counts as triggered,
                        // further loan requests are refused with a message.
                        if (Life.CurrentLife.IsBehaviorTriggered("ApplyLoanForBuyRealEstate"))
                        {
                            DialogFactory.Dialog(EnumDialogType.Fast)
                                .SetTitle(GetTitle())
                                .AddText(string.Format(CoreMain.Loc.GS("[Bank.RequestLoanAlready]"), GetTitle()))
                                .Show(EnumDialogPriorityType.System);
                            break;
                        }

                        // The term passed to Loan is fixed at 3; the last argument is the same
                        // discount check used for the loan label.
                        int loanTime = 3;
                        if (Life.CurrentLife.Loan(buyAsset.Name, priceThisYear, loanTime, null, buyAsset, Life.CurrentLife.IsBehaviorTriggered(Constant.YearBehavior.AdDisCountBuyAsset + buyAsset.Name)))
                        {
                            DialogFactory.Dialog(EnumDialogType.Fast)
                                .SetTitle(GetTitle())
                                .AddText(string.Format(CoreMain.Loc.GS("[Bank.LoanBuyOK]"), GetTitle()))
                                .Show(EnumDialogPriorityType.System);
                            BuyAsset(selfPlayer, price, num, true);
                            CheckNeedSendRefreshMsg();
                        }
                        // The flag is set after the attempt whether Loan succeeded or not, so a
                        // refused request also blocks the next one.
                        Life.CurrentLife.TriggerBehavior("ApplyLoanForBuyRealEstate");
                        break;
                    }
            }
            // Reached from every branch, including the early breaks, so the window closes whether
            // or not anything was bought.
            Close();
        }


        /// <summary>
        /// Each toggle handler ignores its bool, so a toggle turning off also writes its own pay
        /// way; the last event to fire decides.
        /// </summary>
        void OnCashToggleValueChanged(bool b)
        {
            _currentPayway = EnumPayWay.Cash;
        }

        void OnBankCardToggleValueChanged(bool b)
        {
            _currentPayway = EnumPayWay.BankCard;
        }

        void OnFamilyPropertyToggleValueChanged(bool b)
        {
            _currentPayway = EnumPayWay.FamilyPropertyRight;
        }

        void OnLoanToggleValueChanged(bool b)
        {
            _currentPayway = EnumPayWay.Loan;
        }

        #endregion
    }
}
