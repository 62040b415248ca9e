/*
 * Lets the player order bar drinks and refreshments, invite guests and pay for the order. OnOpen
 * gets the item list, builds one card per item and reloads the guests who can be chosen. The list
 * is rolled once and stored with Life.CurrentLife through a behavior trigger; while that behavior
 * is recorded, later opens reuse the stored list. Clicking a card flips its Selected marker and
 * adds or removes the item in curChoosedBarItemData, which recomputes CurCost; the CurCost setter
 * refreshes the cost label and the pay button. ShowChoosedPeople shows or hides guest cards that
 * render each guest's 3D model, and the cameras it registers are released when the panel closes.
 * ConfirmPay checks money and drinks, applies drunkenness and item results, charges the bill,
 * records behaviors, closes the panel and shows a summary dialog.
 */
using CatLib;
using Cysharp.Threading.Tasks;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeBar;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeEvent;
using SecondLife.Game.LifeModel;
using SecondLife.Helper;
using SecondLife.Model3D;
using SecondLife.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Events;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime.UI;
using WingjoyEventSource.Runtime.API;
using static SecondLife.API.EnumPlayerModelCamera;
using static Wingjoy.Framework.Runtime.CoreMain;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Sprite = UnityEngine.Sprite;
using Text = UnityEngine.UI.Text;

namespace HotFixUIForm
{
    [UIPrefabName(Name = "BarOrderPanel")]
    public class BarOrderPanel : UIFormBase
    {
        #region 变量

        /// <summary>
        /// Built in InstallField and bound to the ChoosePeople child; the SubUIGroup overrides
        /// forward init, update, open and dispose to it.
        /// </summary>
        [SerializeField]
        private BarOrderPanelNS.ChoosePeopleUIGroup m_ChoosePeopleUIGroup;

        [SerializeField]
        private RectTransform m_RootRectTransform;

        [SerializeField]
        private TextMeshProUGUI m_TitleLabelTextMeshProUGUI;

        [SerializeField]
        private ScrollRect m_ScrollScrollRect;

        [SerializeField]
        private ScrollRect m_InvitePeopleRootScrollRect;

        [SerializeField]
        private Button m_AddInvitePeopleItemButton;

        [SerializeField]
        private RectTransform m_DrinkTitleRectTransform;

        [SerializeField]
        private VerticalLayoutGroup m_DrinkContentVerticalLayoutGroup;

        [SerializeField]
        private RectTransform m_RefreshmentsTitleRectTransform;

        [SerializeField]
        private VerticalLayoutGroup m_RefreshmentsContentVerticalLayoutGroup;

        [SerializeField]
        private TextMeshProUGUI m_CostTMPTextMeshProUGUI;

        [SerializeField]
        private TextMeshProUGUI m_CostLabelTextMeshProUGUI;

        [SerializeField]
        private Button m_ConfirmPayButton;

        [SerializeField]
        private Button m_ReturnButton;

        private string PanelDialogTitle => Constant.LocStr.Bar;

        /// <summary>
        /// Behavior key under which the rolled item list is stored, so the same prices and alcohol
        /// values come back on later opens.
        /// </summary>
        private string BarItemsDataBT => "GetBarItemsData";

        public GameObject invitePeopleItem;

        private GameObject dishesItem;

        BarDatabase barDatabase;

        /// <summary>
        /// Every item offered on this visit, not the player's picks; the picks are kept in
        /// curChoosedBarItemData.
        /// </summary>
        List<BarItemData> barItemsSelected = new List<BarItemData>();

        /// <summary>
        /// Game time at which barItemsSelected was last read back from the stored behavior; while
        /// it equals Dashboard.GameTime, GetBariItemsData keeps the list already in memory.
        /// </summary>
        int Time;

        private IRepository Repository => App.Make<IRepository>();

        private ILifeDashboard Dashboard => App.Make<ILifeDashboard>();

        private IFixedRandom FixedRandom => App.Make<IFixedRandom>();

        private IMessageBus MessageBus => App.Make<IMessageBus>();

        /// <summary>
        /// The player's current picks. Entries are the same objects held in barItemsSelected, so
        /// clicking a card a second time finds and removes the entry it added.
        /// </summary>
        List<BarItemData> curChoosedBarItemData;

        long curCost;

        /// <summary>
        /// Assign the cost through this property rather than curCost, so the label and the pay
        /// button stay in step with the value.
        /// </summary>
        public long CurCost
        {
            get => curCost;
            set
            {
                curCost = value;

                OnCostValueChanged(value);
            }
        }

        /// <summary>
        /// Invited guests. Their count divides the drink strength in ConfirmPay and picks which
        /// dialog is shown; RefreshPlayersData empties the list on each open.
        /// </summary>
        public List<LifePlayer> ChoosedPlayers;

        /// <summary>
        /// Holds, for each guest, an action that releases the camera rendering that guest's model.
        /// OnClose runs every action, and hiding a guest runs and removes that guest's entry.
        /// </summary>
        public Dictionary<LifePlayer, Action> PlayerRecyCleCamDic = new();

        /// <summary>
        /// Candidate guests by group, refilled on each open; CanChooseFriends lists lovers and
        /// girlfriends first.
        /// </summary>
        public List<LifePlayer> CanChooseRelatives;
        public List<LifePlayer> CanChooseFamilyMembers;
        public List<LifePlayer> CanChooseFriends;

        /// <summary>
        /// Guest card for each player ID, so showing a guest again reuses the existing card instead
        /// of making a new one.
        /// </summary>
        Dictionary<int, GameObject> peopleDic;
        #endregion

        #region 生命周期

        /// <summary>
        /// Looks up each widget by its child path under Transform. If a path no longer matches,
        /// Find returns null and the GetComponent call on it throws, so renaming a child in the
        /// prefab means changing the path here.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();

            m_ChoosePeopleUIGroup = new BarOrderPanelNS.ChoosePeopleUIGroup();
            m_ChoosePeopleUIGroup.BindGameObject(Transform.Find("ChoosePeople").gameObject);
            m_ChoosePeopleUIGroup.BindParent(this);
            m_RootRectTransform = Transform.Find("Root").GetComponent<RectTransform>();
            m_TitleLabelTextMeshProUGUI = Transform.Find("Root/Title/TitleLabel").GetComponent<TextMeshProUGUI>();
            m_ScrollScrollRect = Transform.Find("Root/Scroll").GetComponent<ScrollRect>();
            m_InvitePeopleRootScrollRect = Transform.Find("Root/Scroll/InvitePeopleRoot").GetComponent<ScrollRect>();
            m_AddInvitePeopleItemButton = Transform.Find("Root/Scroll/InvitePeopleRoot/Viewport/PeopleContent/AddInvitePeopleItem").GetComponent<Button>();
            m_DrinkTitleRectTransform = Transform.Find("Root/Scroll/Viewport/Content/DrinkTitle").GetComponent<RectTransform>();
            m_DrinkContentVerticalLayoutGroup = Transform.Find("Root/Scroll/Viewport/Content/DrinkContent").GetComponent<VerticalLayoutGroup>();
            m_RefreshmentsTitleRectTransform = Transform.Find("Root/Scroll/Viewport/Content/RefreshmentsTitle").GetComponent<RectTransform>();
            m_RefreshmentsContentVerticalLayoutGroup = Transform.Find("Root/Scroll/Viewport/Content/RefreshmentsContent").GetComponent<VerticalLayoutGroup>();
            m_CostTMPTextMeshProUGUI = Transform.Find("Root/Scroll/CostRoot/Line/CostTMP").GetComponent<TextMeshProUGUI>();
            m_CostLabelTextMeshProUGUI = Transform.Find("Root/Scroll/CostRoot/Line/CostLabel").GetComponent<TextMeshProUGUI>();
            m_ConfirmPayButton = Transform.Find("Root/Scroll/CostRoot/Line/ConfirmPay").GetComponent<Button>();
            m_ReturnButton = Transform.Find("Return").GetComponent<Button>();
        }

        /// <summary>
        /// Each SubUIGroup override calls the base first and then forwards to the guest chooser, so
        /// that group follows the panel's own lifecycle.
        /// </summary>
        public override void InitSubUIGroup(object userData)
        {
            base.InitSubUIGroup(userData);

            m_ChoosePeopleUIGroup.OnInit(userData);
        }

        public override void UpdateSubUIGroup()
        {
            base.UpdateSubUIGroup();

            m_ChoosePeopleUIGroup.OnUpdate();
        }
        public override void OpenSubUIGroup(object userData)
        {
            base.OpenSubUIGroup(userData);

            m_ChoosePeopleUIGroup.OnFormOpen(userData);
        }
        public override void DisposeSubUIGroup()
        {
            base.DisposeSubUIGroup();
            m_ChoosePeopleUIGroup.Release();
        }

        /// <summary>
        /// 界面初始化。只在界面第一次打开时执行一次。
        /// </summary>
        /// <param name="userData"></param>
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            // Runs once. The listeners are removed before they are added, so running this again
            // cannot bind a button twice.
            barDatabase = DatabaseSet.GetDatabase<BarDatabase>();
            dishesItem = DatabaseSet.GetAsset<GameObject>("BarInvitationItem");
            invitePeopleItem = DatabaseSet.GetAsset<GameObject>("InvitePeopleItem");

            curChoosedBarItemData = new();
            ChoosedPlayers = new();

            CanChooseRelatives = new();
            CanChooseFamilyMembers = new();
            CanChooseFriends = new();
            peopleDic = new();

            m_ReturnButton.onClick.RemoveAllListeners();
            m_ReturnButton.AddReturnListenerWithAudio(() => { CoreHotFix.UI.Close(this); }, GameObject);
            m_AddInvitePeopleItemButton.onClick.RemoveAllListeners();
            m_AddInvitePeopleItemButton.AddListenerWithAudio(OnInvitePeopleClick);
            m_ConfirmPayButton.onClick.RemoveAllListeners();
            m_ConfirmPayButton.AddListenerWithAudio(ConfirmPay);
        }

        /// <summary>
        /// 界面打开。每次界面打开时执行。
        /// </summary>
        /// <param name="userData"></param>
        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);

            // The order matters. LoadBarItems calls ClearAll, which resets the cost and the picks
            // and destroys the old cards. The fade is awaited only after everything is built, so
            // the panel appears complete.
            GetBariItemsData();
            LoadBarItems();
            RefreshPlayersData();

            await UIAnim.ShowFade(GameObject);
        }

        /// <summary>
        /// 界面关闭：每次界面隐藏时执行
        /// </summary>
        /// <param name="userData"></param>
        public override void OnClose(object userData, Action closeComplete)
        {
            // The model cameras are released before the base close runs; hidden guests were
            // already released and removed from the map when they were hidden.
            foreach (var dic in PlayerRecyCleCamDic)
            {
                dic.Value?.Invoke();
            }
            base.OnClose(userData, closeComplete);
            this.ClearAssetsInPlace();
        }


        /// <summary>
        /// When the cached time differs from the game time and the behavior has not fired yet, a
        /// new list is rolled: the price is the regional price truncated to int, ExtraData is a
        /// random alcohol value and only drinks get tags. The list is then stored through
        /// TriggerBehavior. Once the behavior has fired, the stored list is read back and the time
        /// is cached, so later calls at the same game time do nothing.
        /// </summary>
        void GetBariItemsData()
        {
            if (Time != Dashboard.GameTime)
            {
                if (!Life.CurrentLife.IsBehaviorTriggered(BarItemsDataBT))
                {
                    List<BarItem> dat = barDatabase.GetBarOrderItems();
                    barItemsSelected.Clear();
                    foreach (BarItem bar in dat)
                    {
                        // Items that are not drinks are cast to BarRefreshments, so a refreshment
                        // also rolls an alcohol value; ConfirmPay subtracts that value when it
                        // works out drunkenness.
                        var isDrink = bar is BarDrinks;
                        barItemsSelected.Add(new BarItemData
                        {
                            IsDrink = isDrink,
                            GUID = bar.GUID,
                            Price = (int)bar.Price.GetRegionPrice(),
                            ExtraData = isDrink ? (bar as BarDrinks).AlcoholContent.RandomInRange() : (bar as BarRefreshments).AlcoholContent.RandomInRange(),
                            Tags = isDrink ? (bar as BarDrinks).TagContent : null
                        });
                    }
                    Life.CurrentLife.TriggerBehavior(BarItemsDataBT, barItemsSelected);
                }
                else
                {
                    barItemsSelected = Life.CurrentLife.GetTriggerBehaviorUserData(BarItemsDataBT) as List<BarItemData>;
                    Time = Dashboard.GameTime;
                }
            }
        }

        /// <summary>
        /// Rebuilds the two lists from barItemsSelected, one card under the drink or refreshment
        /// content for each item. Each click handler captures that card's item and its Selected
        /// object.
        /// </summary>
        void LoadBarItems()
        {
            ClearAll();
            foreach (BarItemData barItem in barItemsSelected)
            {
                Transform root = GetRoot(barItem);

                BarItem item = barDatabase.GetBarItemByGuid(barItem.GUID, barItem.IsDrink);
                Transform dish = Object.Instantiate(dishesItem, root).transform;
                // The icon loads in the background through Forget, so the card shows before its
                // sprite arrives.
                item.Icon.LoadSprite(dish.Find("Icon").GetComponent<Image>(), new Vector2(100, 100), null, default, this).Forget();
                dish.Find("Label").GetComponent<TextMeshProUGUI>().text = item.Name;
                if (barItem.IsDrink)
                {
                    dish.Find("TagsRoot3").gameObject.SetActive(true);
                    // A drink card reads Tags[0] and Tags[1], so every drink needs at least two
                    // tag entries.
                    dish.Find("TagsRoot3/tag1").GetComponent<TextMeshProUGUI>().text = barItem.Tags[0];
                    dish.Find("TagsRoot3/tag2").GetComponent<TextMeshProUGUI>().text = barItem.Tags[1];
                    dish.Find("TagsRoot3/tag3").GetComponent<TextMeshProUGUI>().text = GetWineDushuDesc(barItem.ExtraData);
                    dish.Find("TagsRoot3/price").GetComponent<TextMeshProUGUI>().text = barItem.Price.MoneyFormat() + Constant.LocStr.Yuan;
                }
                else
                {
                    dish.Find("TagsRoot0").gameObject.SetActive(true);
                    dish.Find("TagsRoot0/price").GetComponent<TextMeshProUGUI>().text = barItem.Price.MoneyFormat() + Constant.LocStr.Yuan;
                }
                GameObject select = dish.Find("Selected").gameObject;
                Button barButton = dish.GetComponent<Button>();
                barButton.onClick.RemoveAllListeners();
                barButton.AddListenerWithAudio(() => OnBarItemClick(barItem, select));
            }
        }

        /// <summary>
        /// Maps a strength to a band: 0 gives none, 1–15 low, 16–30 mid, and anything else gives
        /// high, negatives included. For example, 12 gives low, 30 gives mid and 31 gives high.
        /// </summary>
        string GetWineDushuDesc(int degree)
        {
            if (degree == 0)
            {
                return Loc.GS("[Bar.NoDegrees]");
            }
            if (degree > 0 && degree < 16)
            {
                return Loc.GS("[Bar.LowDegrees]");
            }
            if (degree >= 16 && degree <= 30)
            {
                return Loc.GS("[Bar.MidDegrees]");
            }

            return Loc.GS("[Bar.HighDegrees]");
        }

        Transform GetRoot(BarItemData barItem)
        {
            if (barItem.IsDrink)
            {
                return m_DrinkContentVerticalLayoutGroup.transform;
            }
            else
            {
                return m_RefreshmentsContentVerticalLayoutGroup.transform;
            }
        }

        /// <summary>
        /// Adding an item already present, or removing one that is absent, does nothing, so the
        /// total is only recomputed on a real change.
        /// </summary>
        void RecordChoosedItems(BarItemData dishesData, bool add)
        {
            if (add)
            {
                if (!curChoosedBarItemData.Contains(dishesData))
                {
                    curChoosedBarItemData.Add(dishesData);
                    CalTotalCost();
                }
            }
            else
            {
                if (curChoosedBarItemData.Contains(dishesData))
                {
                    curChoosedBarItemData.Remove(dishesData);
                    CalTotalCost();
                }
            }
        }

        /// <summary>
        /// Adds up the Price of every pick into a long; picks priced 38 and 25 give a CurCost of
        /// 63.
        /// </summary>
        public void CalTotalCost()
        {
            long cost = 0;
            foreach (var dish in curChoosedBarItemData)
            {
                cost += dish.Price;
            }
            CurCost = cost;
        }

        void OnCostValueChanged(long value)
        {
            m_CostLabelTextMeshProUGUI.text = value.MoneyFormat();
            // Paying is only possible when the total is positive. This reads the field, which the
            // setter has just written.
            m_ConfirmPayButton.interactable = curCost > 0;
        }

        /// <summary>
        /// Resets the cost through the setter, which disables the pay button, and empties the
        /// picks. It then destroys the item cards and the guest cards; the list passed for the
        /// guest row names the add-guest button. peopleDic still points at the destroyed guest
        /// cards until RefreshPlayersData clears it later in OnOpen.
        /// </summary>
        void ClearAll()
        {
            CurCost = 0;
            curChoosedBarItemData.Clear();

            m_DrinkContentVerticalLayoutGroup.transform.ClearChilds();
            m_RefreshmentsContentVerticalLayoutGroup.transform.ClearChilds();

            PlayerRecyCleCamDic.Clear();
            m_InvitePeopleRootScrollRect.content.ClearChilds(new List<string>() { "AddInvitePeopleItem" });
        }

        void RefreshPlayersData()
        {
            ChoosedPlayers.Clear();
            CanChooseRelatives.Clear();
            CanChooseFamilyMembers.Clear();
            CanChooseFriends.Clear();

            peopleDic.Clear();
            // Each list is replaced by a new result from Life.GetAvaliablePlayers, so the Clear
            // calls above only matter for any holder of the old list instances.
            CanChooseRelatives = Life.GetAvaliablePlayers(Constant.LocStr.Relative, true);
            CanChooseFamilyMembers = Life.GetAvaliablePlayers(Constant.LocStr.FamilyMember, true);
            CanChooseFriends = SortFriends(Life.GetAvaliablePlayers(Constant.LocStr.Friend, true));
        }

        /// <summary>
        /// Puts lovers and girlfriends first and then everyone else, each group keeping its input
        /// order. For example, [A friend, B Gf, C friend, D Lover] becomes [B, D, A, C].
        /// </summary>
        List<LifePlayer> SortFriends(List<LifePlayer> players)
        {
            List<LifePlayer> lifePlayers = new ();
            foreach (var item in players)
            {
                if (item.Appellation == EnumAppellation.Lover || item.Appellation == EnumAppellation.Gf)
                {
                    lifePlayers.Add(item);
                }
            }
            foreach (var item in players)
            {
                if (!lifePlayers.Contains(item))
                {
                    lifePlayers.Add(item);
                }
            }
            return lifePlayers;
        }

        /// <summary>
        /// For a guest who already has a card, showing loads the model, binds its camera to the
        /// card's RawImage, registers a release action and moves the card to the front; hiding runs
        /// and removes that action. A guest with no card gets a new one only when shown, with the
        /// Checked marker for lovers and girlfriends and with its button disabled.
        /// </summary>
        public async void ShowChoosedPeople(LifePlayer player, bool show)
        {
            if (peopleDic.TryGetValue(player.ID, out var target))
            {
                if (show)
                {
                    var modelData = await ModelFactory.GetUIModel(player);
                    modelData.SetCameraRT(Normal, target.transform.Find("RawImage").GetComponent<RawImage>());
                    if (!PlayerRecyCleCamDic.ContainsKey(player))
                    {
                        PlayerRecyCleCamDic.Add(player, () => { modelData.RecycleCamera(Normal); });
                    }

                    // First sibling, so the guest shown most recently sits at the start of the
                    // row.
                    target.transform.SetAsFirstSibling();
                }
                else
                {
                    // 回收相机
                    // A guest hidden while the first model load is still pending has no recycle
                    // entry yet.
                    if (PlayerRecyCleCamDic.TryGetValue(player, out var recycle))
                    {
                        recycle?.Invoke();
                    }
                    PlayerRecyCleCamDic.Remove(player);
                }

                target.gameObject.SetActive(show);
            }
            else
            {
                if (!show)
                {
                    return;
                }

                Transform playerItem = Object.Instantiate(invitePeopleItem, m_InvitePeopleRootScrollRect.content).transform;
                // Added before the model load, so a call during the wait shows or hides this card.
                peopleDic.Add(player.ID, playerItem.gameObject);
                var modelData = await ModelFactory.GetUIModel(player);
                modelData.SetCameraRT(Normal, playerItem.Find("RawImage").GetComponent<RawImage>());
                if (player.Appellation == EnumAppellation.Lover || player.Appellation == EnumAppellation.Gf)
                {
                    playerItem.Find("Checked").gameObject.SetActive(true);
                }
                // A show during the wait may have registered the same recycle already.
                PlayerRecyCleCamDic[player] = () => { modelData.RecycleCamera(Normal); };

                playerItem.Find("Name").GetComponent<TextMeshProUGUI>().text = player.FullName;
                playerItem.GetComponent<Button>().enabled = false;
                playerItem.Find("UnChecked").gameObject.SetActive(false);
                playerItem.SetAsFirstSibling();
            }
        }

        /// <summary>
        /// Opens the guest chooser with no user data.
        /// </summary>
        void OnInvitePeopleClick()
        {
            m_ChoosePeopleUIGroup.Open(null);
        }

        /// <summary>
        /// Finds the two highest prices in one pass and appends the higher one first. An item must
        /// be strictly higher to take a place, so the earlier item wins a tie. An empty list
        /// appends nothing, and a single item appends one. For prices 30, 50, 40: top1 becomes 30,
        /// then 50 moves 30 down to top2, then 40 beats 30, giving [50, 40].
        /// </summary>
        void GetTop2MaxItem(List<BarItemData> items, List<BarItemData> result)
        {
            BarItemData top1 = null;
            BarItemData top2 = null;

            foreach (var item in items)
            {
                if (top1 == null)
                {
                    top1 = item;
                }
                else if (top2 == null)
                {
                    if (item.Price > top1.Price)
                    {
                        top2 = top1;
                        top1 = item;
                    }
                    else
                    {
                        top2 = item;
                    }
                }
                else if (item.Price > top1.Price)
                {
                    top2 = top1;
                    top1 = item;
                }
                else if (item.Price > top2.Price)
                {
                    top2 = item;
                }
            }

            if (top1 != null)
            {
                result.Add(top1);
            }

            if (top2 != null)
            {
                result.Add(top2);
            }
        }

        void ConfirmPay()
        {
            // The money check comes before the drink check, so a player who is short of money
            // never sees the drink requirement.
            if (curCost > LifePlayer.SelfPlayer.Money.Value)
            {
                DialogFactory.Dialog().SetTitle(PanelDialogTitle).AddText(Loc.GS("[RealEstateDevelopersPanel.assetNotEnough]")).Show(sfxAudio: EnumSfxAudio.Insufficient);
                return;
            }

            var currentDrinks = curChoosedBarItemData.FindAll((d) => d.IsDrink);
            var hasDrink = currentDrinks.Count;

            if (hasDrink < 1)
            {
                DialogFactory.Dialog().SetTitle(PanelDialogTitle).AddText(Loc.GS("[Bar.LeastOneAlcohol]")).Show(sfxAudio: EnumSfxAudio.Insufficient);
                return;
            }

            int maxDrink = 10;
            List<BarItemData> finalChooseDrinks = new();
            // With one or two drinks all of them are kept; with more, only the two highest-priced.
            // Refreshments are added to the same list in the same way, so it ends with at most
            // four items.
            if (hasDrink <= 2)
            {
                if (hasDrink == 1)
                {
                    maxDrink = (int)(maxDrink * 0.6f);
                }
                finalChooseDrinks.AddRange(currentDrinks);
            }
            else
            {
                GetTop2MaxItem(currentDrinks, finalChooseDrinks);
            }

            var currentRefreshments = curChoosedBarItemData.FindAll((d) => !d.IsDrink);
            if (currentRefreshments.Count <= 2)
            {
                finalChooseDrinks.AddRange(currentRefreshments);
            }
            else
            {
                GetTop2MaxItem(currentRefreshments, finalChooseDrinks);
            }

            // Integer maths: the total drink strength is split between the player and the guests,
            // then twice the refreshment total is taken off. Drinks 12 and 20 with one guest and a
            // refreshment of 3 give 32 / 2 - 6 = 10. The result can be negative, and zero is
            // skipped.
            int drunk = currentDrinks.Sum(d => d.ExtraData) / (ChoosedPlayers.Count + 1) - currentRefreshments.Sum(r => r.ExtraData) * 2;
            if (drunk != 0)
            {
                LifePlayer.SelfPlayer.DrinkValueEvent(drunk);
            }

            List<LifeResult> results = new();
            // Only the kept items, drinks and refreshments alike, add results. The condition's
            // current player is set to the player before GetResult runs.
            foreach (BarItemData data in finalChooseDrinks)
            {
                var item = barDatabase.GetBarItemByGuid(data.GUID, data.IsDrink);
                if (item.Results != null)
                {
                    results.AddRange(item.Results);
                }
            }
            if (results.Count > 0)
            {
                App.Make<LifeCondition>().InitCurrentPlayer(LifePlayer.SelfPlayer);
                App.Make<Influence>().GetResult(results);
            }
            // Charges the full cost of every pick, not only the kept ones, and records one
            // behavior for each guest keyed by OutBar plus the guest's full name.
            ChoosedPlayers.InviteResult(CurCost);
            LifePlayer.SelfPlayer.MoneyModifyEvent(-CurCost);
            Life.CurrentLife.RecordBill(EnumBillEntry.Restaurant, -CurCost);
            for (int i = 0; i < ChoosedPlayers.Count; i++)
            {
                Life.CurrentLife.TriggerBehavior($"{EnumActivitiesType.OutBar}{ChoosedPlayers[i].FullName}");
            }
            Life.CurrentLife.TriggerBehavior($"{EnumActivitiesType.BookStoreCoffeeBar}_Pay");
            // This panel's OnClose does not clear the picks or the guests, so the dialog text
            // built below still sees this order.
            CoreHotFix.UI.Close(this);

            string curCostDishes = string.Empty;
            // Names are joined with "、" and none follows the last one: [A, B, C] gives "A、B、C".
            // The guest names below are joined the same way.
            List<string> dinshesNames = curChoosedBarItemData.Select(d => barDatabase.GetBarItemByGuid(d.GUID, d.IsDrink).Name).ToList();
            for (int i = 0; i < dinshesNames.Count; i++)
            {
                if (i < dinshesNames.Count - 1)
                {
                    curCostDishes += dinshesNames[i] + "、";
                }
                else
                {
                    curCostDishes += dinshesNames[i];
                }
            }

            // A solo order shows its own dialog and returns before UnlockPreference, which only
            // acts on guests.
            if (ChoosedPlayers.Count == 0)
            {
                DialogFactory.Dialog().SetTitle(PanelDialogTitle).AddText(string.Format(Loc.GS("[BookStoreCoffeeBar.SelfOrder]"), CurCost.MoneyFormat(), curCostDishes)).Show(sfxAudio: EnumSfxAudio.Insufficient);
                return;
            }

            string names = string.Empty;
            for (int i = 0; i < ChoosedPlayers.Count; i++)
            {
                if (i < ChoosedPlayers.Count - 1)
                {
                    names += ChoosedPlayers[i].FullName + "、";
                }
                else
                {
                    names += ChoosedPlayers[i].FullName;
                }
            }
            DialogFactory.Dialog().SetTitle(PanelDialogTitle).AddText(string.Format(Loc.GS("[BookStoreCoffeeBar.InviteOrder]"), CurCost.MoneyFormat(), names, curCostDishes)).Show(sfxAudio: EnumSfxAudio.Insufficient);

            UnlockPreference();
        }

        /// <summary>
        /// The Selected marker's active state is the selection state: the click flips it and
        /// records the new state.
        /// </summary>
        void OnBarItemClick(BarItemData itemData, GameObject select)
        {
            var selected = !select.gameObject.activeSelf;
            select.gameObject.SetActive(selected);
            RecordChoosedItems(itemData, selected);
        }

        /// <summary>
        /// For each guest and each pick, the item is looked up as a drink and kept only if it is
        /// BarDrinks. Each of its tags that appears in the player's preference list for that guest
        /// fires an unlock event, so a tag shared by two drinks fires twice.
        /// </summary>
        void UnlockPreference()
        {
            if (ChoosedPlayers == null || curChoosedBarItemData == null)
            {
                return;
            }

            var players = ChoosedPlayers;
            for (int i = 0; i < players.Count; i++)
            {
                if (players[i] != null)
                {
                    var preferencesList = LifePlayer.SelfPlayer.GetPreferencesList(players[i]);

                    for (int n = 0; n < curChoosedBarItemData.Count; n++)
                    {
                        if (curChoosedBarItemData[n] != null)
                        {
                            if (barDatabase.GetBarItemByGuid(curChoosedBarItemData[n].GUID, true) is BarDrinks bar)
                            {
                                for (int j = 0; j < bar.TagContent.Count; j++)
                                {
                                    if (bar.TagContent != null && preferencesList.Contains(bar.TagContent[j]))
                                    {
                                        LifeEventHelper.PreferenceUnlockModifyEvent(players[i], bar.TagContent[j], true);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
