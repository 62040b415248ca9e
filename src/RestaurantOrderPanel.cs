/*
 * Runs a restaurant ordering screen: the player picks dishes, may invite people, then pays, and
 * the meal's effects, money, bill and history are applied. OnInit loads the item prefabs, icon
 * atlas and databases and wires the buttons. Each OnOpen receives a RestaurantData, hides
 * categories for fast restaurants, wipes the previous order, rebuilds the candidate guest lists
 * and spawns one item per dish. Toggling a dish edits the chosen-dish list and recomputes the cost
 * through the CurCost setter, which refreshes the label and the pay button. Confirming pay applies
 * dish results, unlocks guest preferences, writes history and returns to the main canvas, while
 * PlayerRecyCleCamDic holds per-guest callbacks that release thumbnail cameras when the panel
 * closes.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime.UI;
using SecondLife;
using SecondLife.Game.LifeDatabase;
using SecondLife.Data;
using SecondLife.Helper;
using SecondLife.Definition.ConstantVariable;
using System;
using SecondLife.Game.LifeEvent;
using CatLib;
using Cysharp.Threading.Tasks;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeStickers;
using SecondLife.UI;
using SecondLife.Game.LifeModel;
using System.Linq;
using API = SecondLife.API;

namespace HotFixUIForm
{
    [UIPrefabName(Name = "RestaurantOrderPanel")]
    public class RestaurantOrderPanel : UIFormBase
    {
        /// <summary>
        /// Guest item prefab, loaded in OnInit and instantiated by ShowChoosedPeople the first time
        /// a given player is shown.
        /// </summary>
        public GameObject invitePeopleItem;
        GameObject dishesItem;
        /// <summary>
        /// Set from OnOpen's userData; its level decides which menu sections are visible and
        /// whether CalTotalCost multiplies by the guest count.
        /// </summary>
        public RestaurantDatabase.RestaurantData curRestaurant;

        RestaurantDatabase restaurantDatabase;
        FamilyDatabase familyDatabase;

        /// <summary>
        /// Cleared by ClearAll; LoadDishes declares a local list with this same name, so the dishes
        /// it shows come from that local list.
        /// </summary>
        List<RestaurantDatabase.DishesData> curResDishesData;
        /// <summary>
        /// Dishes currently toggled on. RecordChoosedDishes keeps it free of duplicates, and it
        /// feeds the cost, ApplyResult and UnlockPreference.
        /// </summary>
        List<RestaurantDatabase.DishesData> curChoosedDishesData;

        /// <summary>
        /// Backing value read directly by the pay checks; writes go through CurCost so the UI
        /// follows.
        /// </summary>
        long curCost;

        public long CurCost
        {
            get
            {
                return curCost;
            }
            // Every assignment refreshes the label and the pay button, even when the value is
            // unchanged, which is how ClearAll resets the UI to zero.
            set
            {
                curCost = value;
                OnCostValueChanged(value);
            }
        }

        /// <summary>
        /// Invited guests. Their count multiplies the cost at family restaurants, and they are
        /// named in the history text and checked for preference unlocks.
        /// </summary>
        public List<LifePlayer> ChoosedPlayers;

        /// <summary>
        /// These three candidate lists are replaced with new lists on every open by
        /// RefreshPlayersData. If all three are empty, the invite button shows a dialog instead of
        /// the picker.
        /// </summary>
        public List<LifePlayer> CanChooseRelatives;

        public List<LifePlayer> CanChooseFamilyMembers;

        public List<LifePlayer> CanChooseFriends;

        /// <summary>
        /// One callback per guest that recycles the guest model's thumbnail camera; OnClose invokes
        /// them all, and ClearAll empties the map.
        /// </summary>
        public Dictionary<LifePlayer, Action> PlayerRecyCleCamDic = new Dictionary<LifePlayer, Action>();

        /// <summary>
        /// Guest items keyed by player ID. An item is created once and afterwards only shown or
        /// hidden, never removed while the panel is open.
        /// </summary>
        Dictionary<int, GameObject> peopleDic;

        /// <summary>
        /// Dish icons are looked up in it as "Img_Restaurant_" plus the dish type name.
        /// </summary>
        SpriteAtlas iconAtlas;

        /// <summary>
        /// Sub-group for picking guests, created and bound in InstallField; its lifecycle is
        /// forwarded by the overrides at the end of the class.
        /// </summary>
        [SerializeField]
        private RestaurantOrderPanelNS.ChoosePeopleUIGroup m_ChoosePeopleUIGroup;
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
        private RectTransform m_SpecialTitleRectTransform;
        [SerializeField]
        private VerticalLayoutGroup m_SpecialContentVerticalLayoutGroup;
        [SerializeField]
        private RectTransform m_MainVegeTitleRectTransform;
        [SerializeField]
        private VerticalLayoutGroup m_MainVegeContentVerticalLayoutGroup;
        [SerializeField]
        private RectTransform m_MainFoodTitleRectTransform;
        [SerializeField]
        private VerticalLayoutGroup m_MainFoodContentVerticalLayoutGroup;
        [SerializeField]
        private RectTransform m_DesertTitleRectTransform;
        [SerializeField]
        private VerticalLayoutGroup m_DesertContentVerticalLayoutGroup;
        [SerializeField]
        private RectTransform m_SoupTitleRectTransform;
        [SerializeField]
        private VerticalLayoutGroup m_SoupContentVerticalLayoutGroup;
        [SerializeField]
        private RectTransform m_DrinkTitleRectTransform;
        [SerializeField]
        private VerticalLayoutGroup m_DrinkContentVerticalLayoutGroup;
        [SerializeField]
        private TextMeshProUGUI m_CostLabelTextMeshProUGUI;
        [SerializeField]
        private Button m_ConfirmPayButton;
        [SerializeField]
        private Button m_ReturnButton;

        /// <summary>
        /// Loads shared assets and databases once and creates the working lists that later opens
        /// only clear. Each button's listeners are removed before adding, so a repeated init does
        /// not stack handlers.
        /// </summary>
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            invitePeopleItem = DatabaseSet.GetAsset<GameObject>("InvitePeopleItem");
            dishesItem = DatabaseSet.GetAsset<GameObject>("DishesItem");
            iconAtlas = DatabaseSet.GetAsset<SpriteAtlas>("IconAtlas");
            restaurantDatabase = DatabaseSet.GetDatabase<RestaurantDatabase>();
            familyDatabase = DatabaseSet.GetDatabase<FamilyDatabase>();

            curResDishesData = new List<RestaurantDatabase.DishesData>();
            curChoosedDishesData = new List<RestaurantDatabase.DishesData>();

            ChoosedPlayers = new List<LifePlayer>();
            CanChooseRelatives = new List<LifePlayer>();
            CanChooseFamilyMembers = new List<LifePlayer>();
            CanChooseFriends = new List<LifePlayer>();
            peopleDic = new Dictionary<int, GameObject>();

            m_ReturnButton.onClick.RemoveAllListeners();
            m_ReturnButton.AddReturnListenerWithAudio(() =>
            {
                CoreHotFix.UI.Close(this);
            }, this.GameObject);

            m_AddInvitePeopleItemButton.onClick.RemoveAllListeners();
            m_AddInvitePeopleItemButton.AddListenerWithAudio(OnInvitePeopleClick);

            m_ConfirmPayButton.onClick.RemoveAllListeners();
            m_ConfirmPayButton.AddListenerWithAudio(OnConfirmPayClick);
        }

        /// <summary>
        /// Expects userData to be a RestaurantData; anything else makes the cast throw. ClearAll
        /// must run before RefreshPlayersData and LoadDishes so the old dish and guest items are
        /// gone before new ones are built. The fade is awaited last, after the content is in place.
        /// </summary>
        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);
            curRestaurant = (RestaurantDatabase.RestaurantData)userData;
            m_TitleLabelTextMeshProUGUI.text = curRestaurant.Name;

            SetResLevelUI();
            ClearAll();
            RefreshPlayersData();
            LoadDishes();
            await this.GameObject.ShowFade();
        }

        /// <summary>
        /// Guest cameras are released before the base close; the null-conditional call tolerates a
        /// null callback in the map.
        /// </summary>
        public override void OnClose(object userData, Action closeComplete)
        {
            //释放3d model
            foreach (var player in PlayerRecyCleCamDic)
            {
                player.Value?.Invoke();
            }

            base.OnClose(userData, closeComplete);
        }

        /// <summary>
        /// For a Fast restaurant only the vegetarian and main food sections stay visible; any other
        /// level shows all six sections. A special dish still goes to the Special section, which is
        /// hidden at Fast level.
        /// </summary>
        void SetResLevelUI()
        {
            bool active = curRestaurant.RestaurantLevel == RestaurantDatabase.RestaurantLevel.Fast;
            m_SpecialTitleRectTransform.gameObject.SetActive(!active);
            m_SpecialContentVerticalLayoutGroup.gameObject.SetActive(!active);
            m_DesertTitleRectTransform.gameObject.SetActive(!active);
            m_DesertContentVerticalLayoutGroup.gameObject.SetActive(!active);
            m_SoupTitleRectTransform.gameObject.SetActive(!active);
            m_SoupContentVerticalLayoutGroup.gameObject.SetActive(!active);
            m_DrinkTitleRectTransform.gameObject.SetActive(!active);
            m_DrinkContentVerticalLayoutGroup.gameObject.SetActive(!active);
        }


        /// <summary>
        /// The first open of a restaurant asks the database for dishes and stores the list as user
        /// data of a behavior named from the restaurant GUID plus "GetDishes", e.g. GUID "R1" gives
        /// "R1GetDishes". Later opens read that stored list back, so the same menu is reused for
        /// this life.
        /// </summary>
        void LoadDishes()
        {
            string triggerName = curRestaurant.GUID + "GetDishes";
            List<RestaurantDatabase.DishesData> curResDishesData;
            if (!Life.CurrentLife.IsBehaviorTriggered(triggerName))
            {
                curResDishesData = restaurantDatabase.GetDishes(curRestaurant);
                Life.CurrentLife.TriggerBehavior(triggerName, curResDishesData);
            }
            else
            {
                curResDishesData = (List<RestaurantDatabase.DishesData>)Life.CurrentLife.GetTriggerBehaviorUserData(triggerName);
            }


            // Each dish gets one item under its category root. GetRoot throws on an unmapped type,
            // which stops the remaining items from being created.
            foreach (var dishes in curResDishesData)
            {
                Transform upper = GetRoot(dishes);

                Transform t = GameObject.Instantiate(dishesItem, upper).transform;

                t.Find("Icon").GetComponent<Image>().sprite = iconAtlas.GetSprite($"Img_Restaurant_{dishes.DishesType}");
                t.Find("Name").GetComponent<TextMeshProUGUI>().text = dishes.Name;

                // The Select mark's active state is the only record on the item of whether the
                // dish is chosen; OnDishesClick flips it.
                GameObject select = t.Find("ChooseMark/Select").gameObject;

                var btn = t.GetComponent<Button>();
                btn.onClick.RemoveAllListeners();
                // The lambda captures this iteration's dish and mark, so each item toggles its own
                // dish.
                btn.AddListenerWithAudio(() =>
                {
                    OnDishesClick(dishes, select);
                });
            }
        }

        /// <summary>
        /// Flips the mark and passes the new state on, so clicking twice adds and then removes the
        /// dish.
        /// </summary>
        void OnDishesClick(RestaurantDatabase.DishesData dishesData, GameObject select)
        {
            bool active = !select.gameObject.activeSelf;
            select.gameObject.SetActive(active);
            RecordChoosedDishes(dishesData, active);
        }

        /// <summary>
        /// Adding a dish already present or removing one not present does nothing, and the cost is
        /// recomputed only on a real change.
        /// </summary>
        void RecordChoosedDishes(RestaurantDatabase.DishesData dishesData, bool add)
        {
            if (add)
            {
                if (!curChoosedDishesData.Contains(dishesData))
                {
                    curChoosedDishesData.Add(dishesData);
                    CalTotalCost();
                }
            }
            else
            {
                if (curChoosedDishesData.Contains(dishesData))
                {
                    curChoosedDishesData.Remove(dishesData);
                    CalTotalCost();
                }
            }
        }

        /// <summary>
        /// 算总价格
        /// </summary>
        public void CalTotalCost()
        {
            long cost = 0;
            foreach (var dishesData in curChoosedDishesData)
            {
                cost += dishesData.Price;
            }

            if (curRestaurant.RestaurantLevel == RestaurantDatabase.RestaurantLevel.Family && ChoosedPlayers.Count > 0)
            {
                CurCost = cost * ChoosedPlayers.Count;
            }
            else
            {
                CurCost = cost;
            }
        }

        void OnCostValueChanged(long value)
        {
            // The localized cost template gets the money-formatted value as its single argument.
            m_CostLabelTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[CostFormat]"), CustomHelper.MoneyFormat(value));
            CheckConfirmPayBtnState();
        }

        /// <summary>
        /// Pay is enabled only when the cost is positive and the player's money covers it, so an
        /// empty order cannot be paid. It reflects money only when the cost changes, which is why
        /// OnConfirmPayClick checks again.
        /// </summary>
        public void CheckConfirmPayBtnState()
        {
            m_ConfirmPayButton.interactable = curCost > 0 && ChoosedPlayers.Count >= 0 && LifePlayer.SelfPlayer.Money.Value >= curCost;
        }

        /// <summary>
        /// The special flag wins over the dish type; otherwise each of the five dish types has its
        /// own section.
        /// </summary>
        Transform GetRoot(RestaurantDatabase.DishesData dishesData)
        {
            if (dishesData.IsSpecial)
                return m_SpecialContentVerticalLayoutGroup.transform;

            switch (dishesData.DishesType)
            {
                case API.EnumDishes.Vegetarianism:
                    return m_MainVegeContentVerticalLayoutGroup.transform;
                case API.EnumDishes.Dessert:
                    return m_DesertContentVerticalLayoutGroup.transform;
                case API.EnumDishes.Soup:
                    return m_SoupContentVerticalLayoutGroup.transform;
                case API.EnumDishes.Drink:
                    return m_DrinkContentVerticalLayoutGroup.transform;
                case API.EnumDishes.Food:
                    return m_MainFoodContentVerticalLayoutGroup.transform;
            }

            // Any dish type outside the five cases throws, naming the type.
            throw new Exception($"拓展枚举{dishesData.DishesType}");
        }

        /// <summary>
        /// Runs after ClearAll has destroyed the guest items, so clearing peopleDic here keeps it
        /// in step with the empty guest row. The three candidate lists are then replaced by fresh
        /// query results.
        /// </summary>
        void RefreshPlayersData()
        {
            ChoosedPlayers.Clear();
            CanChooseRelatives.Clear();
            CanChooseFamilyMembers.Clear();
            CanChooseFriends.Clear();
            peopleDic.Clear();

            CanChooseRelatives = GetAvaliablePlayers(Constant.LocStr.Relative);
            CanChooseFamilyMembers = GetAvaliablePlayers(Constant.LocStr.FamilyMember);
            CanChooseFriends = SortFriends(GetAvaliablePlayers(Constant.LocStr.Friend));
        }

        /// <summary>
        /// Gets the self player's players in the appellation group named by the module, then drops
        /// the player themselves, the family head, the dead, and anyone not in the same current
        /// area.
        /// </summary>
        List<LifePlayer> GetAvaliablePlayers(string moduleName)
        {
            List<API.EnumAppellation> appellationGrop = familyDatabase.GetAppellationGroupByName(moduleName);
            return LifePlayer.SelfPlayer.GetPlayers(appellationGrop).FindAll(o => { return o.Appellation != API.EnumAppellation.Player && o.Appellation != API.EnumAppellation.FamilyHead && !o.IsDead && LifePlayer.SelfPlayer.IsPlayerSameCurrentArea(o); });
        }

        /// <summary>
        /// Stable partition: husbands and wives first, then everyone else in their original order,
        /// e.g. [A friend, B wife, C friend] becomes [B, A, C].
        /// </summary>
        List<LifePlayer> SortFriends(List<LifePlayer> players)
        {
            List<LifePlayer> coupleOrLover = new List<LifePlayer>();
            foreach (var player in players)
            {
                if (player.Appellation == API.EnumAppellation.Husband || player.Appellation == API.EnumAppellation.Wife)
                {
                    coupleOrLover.Add(player);
                }
            }

            foreach (var player in players)
            {
                if (!coupleOrLover.Contains(player))
                {
                    coupleOrLover.Add(player);
                }
            }
            return coupleOrLover;
        }

        /// <summary>
        /// Reuses a guest's existing item when one is present; otherwise it creates one, but only
        /// when showing. Because the model is awaited, the visible state is applied after the model
        /// has loaded and been rendered into the item's RawImage.
        /// </summary>
        public async void ShowChoosedPeople(LifePlayer player, bool show)//隐藏并不是删除，因为不知道是男的还是女的
        {
            if (peopleDic.TryGetValue(player.ID, out GameObject target))
            {
                if (show)
                {
                    var model = await ModelFactory.GetUIModel(player);
                    CustomHelper.SetCameraRT(model, API.EnumPlayerModelCamera.ThumbnailForRole, target.transform.Find("RawImage").GetComponent<RawImage>());
                    // An existing recycle callback is kept, so a guest shown again does not get a
                    // second entry.
                    if (!PlayerRecyCleCamDic.ContainsKey(player))
                    {
                        PlayerRecyCleCamDic.Add(player, () =>
                        {
                            model.RecycleCamera(API.EnumPlayerModelCamera.ThumbnailForRole);
                        });
                    }

                    // Moving the item to the first sibling puts the most recently shown guest at
                    // the front of the row.
                    target.transform.SetAsFirstSibling();
                }
                else
                {
                    // A guest hidden while the first model load is still pending has no recycle
                    // entry yet.
                    if (PlayerRecyCleCamDic.TryGetValue(player, out var recycle))
                    {
                        recycle?.Invoke();
                    }
                    // Removing a missing key is a no-op, so a hide without a recycle entry is
                    // harmless.
                    PlayerRecyCleCamDic.Remove(player);
                }
                target.gameObject.SetActive(show);
            }
            else
            {
                if (!show)//不存在还要设置为不显示，则为bug
                {
                    return;
                }

                // The item is instantiated and added to peopleDic before the model loads
                // asynchronously, so a call during the wait shows or hides this item.
                Transform ins = GameObject.Instantiate(invitePeopleItem, m_InvitePeopleRootScrollRect.content).transform;
                // peopleDic is written before the await, so a second call for this player during
                // the load takes the reuse branch and does not build a duplicate item.
                peopleDic.Add(player.ID, ins.gameObject);

                var model = await ModelFactory.GetUIModel(player);
                CustomHelper.SetCameraRT(model, API.EnumPlayerModelCamera.ThumbnailForRole, ins.Find("RawImage").GetComponent<RawImage>());

                // Husbands and wives get their Checked mark turned on.
                if (player.Appellation == API.EnumAppellation.Husband || player.Appellation == API.EnumAppellation.Wife)
                {
                    ins.Find("Checked").gameObject.SetActive(true);
                }

                // Indexer assignment overwrites any callback already stored for this player, for
                // example one added by a show call made during the await.
                PlayerRecyCleCamDic[player] = () =>
                {
                    model.RecycleCamera(API.EnumPlayerModelCamera.ThumbnailForRole);
                };

                ins.Find("Name").GetComponent<TextMeshProUGUI>().text = player.FullName;
                // Guest items in the row are display only: the button is disabled and the
                // UnChecked mark is hidden.
                ins.GetComponent<Button>().enabled = false;
                ins.Find("UnChecked").gameObject.SetActive(false);
                ins.SetAsFirstSibling();
            }
        }

        /// <summary>
        /// Setting CurCost to zero resets the label and disables pay. The recycle map is emptied
        /// without invoking its callbacks, which OnClose has already run. The guest row clear
        /// passes the add-button item's name along with the content.
        /// </summary>
        void ClearAll()
        {
            CurCost = 0;

            curResDishesData.Clear();
            curChoosedDishesData.Clear();

            m_MainVegeContentVerticalLayoutGroup.transform.ClearChilds();
            m_MainFoodContentVerticalLayoutGroup.transform.ClearChilds();
            m_SpecialContentVerticalLayoutGroup.transform.ClearChilds();
            m_DesertContentVerticalLayoutGroup.transform.ClearChilds();
            m_SoupContentVerticalLayoutGroup.transform.ClearChilds();
            m_DrinkContentVerticalLayoutGroup.transform.ClearChilds();

            PlayerRecyCleCamDic.Clear();
            m_InvitePeopleRootScrollRect.content.ClearChilds(new List<string>() { "AddInvitePeopleItem" });
        }

        private void OnInvitePeopleClick()
        {
            // When no candidate exists in any of the three groups, a fixed message dialog is shown
            // and the picker stays closed.
            if (CanChooseFamilyMembers.Count == 0 && CanChooseFriends.Count == 0 && CanChooseRelatives.Count == 0)
            {
                DialogFactory.Dialog(API.EnumDialogType.Global, API.EnumDialogStyle.Normal, animType: API.EnumAnimType.OnceAnimation)
                    .SetTitle(CoreMain.Loc.GS("[Constant.LocStr.Restaurant]"))
                    .AddText("没有可邀请的亲友！")
                    .Show(SecondLife.UI.EnumDialogPriorityType.DefaultDialog, sfxAudio: EnumSfxAudio.DialogClose);
                return;
            }

            m_ChoosePeopleUIGroup.Open();
        }

        void OnConfirmPayClick()
        {
            // Money is checked again here because the pay button's state was last set when the
            // cost changed, and money may have changed since then.
            if (curCost > LifePlayer.SelfPlayer.Money.Value)
            {
                DialogFactory.Dialog(API.EnumDialogType.Global, API.EnumDialogStyle.Normal, API.EnumActivitiesType.Shopping, animType: API.EnumAnimType.OnceAnimation)
                .SetTitle(CoreMain.Loc.GS("[Constant.LocStr.Restaurant]"))
                .AddText(CoreMain.Loc.GS("[Restaurant.LackMoney]"))
                .Show(SecondLife.UI.EnumDialogPriorityType.DefaultDialog, sfxAudio: EnumSfxAudio.DialogClose);
                return;
            }

            //设置结果
            ApplyResult();

            //解锁偏好
            UnlockPreference();

            string describe = string.Empty;
            // Joins the guests with "、" between names and nothing after the last one, e.g. three
            // guests give "A、B、C".
            for (int i = 0; i < ChoosedPlayers.Count; i++)
            {
                string punctuation = i < ChoosedPlayers.Count - 1 ? "、" : "";
                LifePlayer lifePlayer = ChoosedPlayers[i];
                describe += lifePlayer.GetAppellationDescribe() + lifePlayer.FullName + punctuation;
            }

            describe = string.Format(CoreMain.Loc.GS("[History.RestaurantOrder]"), describe, CustomHelper.MoneyFormat(curCost) + "元");
            string dialogDescribe = CoreMain.Loc.GS("[Restaurant.Invite]");
            // With no guests, both the history text and the dialog title are replaced by fixed
            // solo texts.
            if (ChoosedPlayers.Count == 0)
            {
                describe = "你独自一人吃了一顿饭!";
                dialogDescribe = "吃饭";
            }
            Life.CurrentLife.HistoryRecordAdd(describe, API.EnumDecsribeStyle.Normal, EnumStickersUse.Restaurant);
            // All UI is closed, the main canvas is opened, and only then is the result dialog
            // shown on top.
            CoreHotFix.UI.CloseAll();
            CoreHotFix.UI.Open<MainCanvasPanel>(OpenMode.TopSwitch);

            DialogFactory.Dialog(API.EnumDialogType.Global, API.EnumDialogStyle.Normal, API.EnumActivitiesType.Shopping, animType: API.EnumAnimType.OnceAnimation)
                .SetTitle(dialogDescribe)
                .AddText(describe)
                .Show(SecondLife.UI.EnumDialogPriorityType.DefaultDialog, sfxAudio: EnumSfxAudio.DialogClose);

        }

        void ApplyResult()
        {
            // For each dish type, the chosen dishes are sorted by price, highest first, and
            // GetElementFromIndex(0, 2) takes a leading slice. The result lists of that slice are
            // collected, and special dishes are included by their type.
            List<List<LifeResult>> medicines = curChoosedDishesData.FindAll(o => { return o.DishesType == API.EnumDishes.Food; }).OrderByDescending(o => o.Price).ToList().GetElementFromIndex(0, 2).Select(o => o.DishesResults).ToList();
            List<List<LifeResult>> vegitarianism = curChoosedDishesData.FindAll(o => { return o.DishesType == API.EnumDishes.Vegetarianism; }).OrderByDescending(o => o.Price).ToList().GetElementFromIndex(0, 2).Select(o => o.DishesResults).ToList();
            List<List<LifeResult>> desserts = curChoosedDishesData.FindAll(o => { return o.DishesType == API.EnumDishes.Dessert; }).OrderByDescending(o => o.Price).ToList().GetElementFromIndex(0, 2).Select(o => o.DishesResults).ToList();
            List<List<LifeResult>> soups = curChoosedDishesData.FindAll(o => { return o.DishesType == API.EnumDishes.Soup; }).OrderByDescending(o => o.Price).ToList().GetElementFromIndex(0, 2).Select(o => o.DishesResults).ToList();
            List<List<LifeResult>> drinks = curChoosedDishesData.FindAll(o => { return o.DishesType == API.EnumDishes.Drink; }).OrderByDescending(o => o.Price).ToList().GetElementFromIndex(0, 2).Select(o => o.DishesResults).ToList();

            // Results are concatenated in a fixed order: food, vegetarian, dessert, soup, drink.
            List<LifeResult> results = new List<LifeResult>();
            foreach (var a in medicines)
            {
                results.AddRange(a);
            }

            foreach (var a in vegitarianism)
            {
                results.AddRange(a);
            }

            foreach (var a in desserts)
            {
                results.AddRange(a);
            }

            foreach (var a in soups)
            {
                results.AddRange(a);
            }

            foreach (var a in drinks)
            {
                results.AddRange(a);
            }

            // The influence step runs only when there is at least one result, and the current
            // player is set on LifeCondition before GetResult.
            if (results.Count > 0)
            {
                App.Make<LifeCondition>().InitCurrentPlayer(LifePlayer.SelfPlayer);
                App.Make<Influence>().GetResult(results);
            }

            // The invite result receives the full cost, which at family restaurants already
            // includes the guest multiplier.
            SecondLife.Helper.CustomHelper.InviteResult(ChoosedPlayers, CurCost);

            // The same negative amount is applied to the player's money and recorded as a
            // restaurant bill entry.
            LifePlayer.SelfPlayer.MoneyModifyEvent(-curCost);
            Life.CurrentLife.RecordBill(API.EnumBillEntry.Restaurant, -curCost);
        }

        /// <summary>
        /// For each guest, every tag of every chosen dish that appears in that guest's preference
        /// list is unlocked. For example, tags ["spicy", "sweet"] with preferences ["sweet"] unlock
        /// "sweet". A tag that appears on two chosen dishes triggers the unlock call twice, and
        /// dishes with null tag lists are skipped.
        /// </summary>
        private void UnlockPreference()
        {
            if (ChoosedPlayers == null || curChoosedDishesData == null)
            {
                return;
            }

            foreach (var player in ChoosedPlayers)
            {
                List<string> preference = LifePlayer.SelfPlayer.GetPreferencesList(player);

                for (int i = 0; i < curChoosedDishesData.Count; i++)
                {
                    if (curChoosedDishesData[i].DishesTagContent != null)
                    {
                        for (int j = 0; j < curChoosedDishesData[i].DishesTagContent.Count; j++)
                        {
                            if (preference.Contains(curChoosedDishesData[i].DishesTagContent[j]))//解锁
                                LifeEventHelper.PreferenceUnlockModifyEvent(player, curChoosedDishesData[i].DishesTagContent[j], true);
                        }

                    }
                }
            }
        }


        private void OnBackPackClick()
        {
            Debug.Log("背包按钮点击");
        }

        void OnBillClick()
        {

        }

        private void OnTaskClick()
        {
            Debug.Log("任务按钮点击");
        }

        private void OnSettingClick()
        {
            Debug.Log("设置按钮点击");
        }

        /// <summary>
        /// Binds every field by hierarchy path under this form's transform. If a node is renamed in
        /// the prefab, Find returns null and the following GetComponent call throws. The guest
        /// picker is created by reflection and bound to the "ChoosePeople" node with this panel as
        /// its parent.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            m_ChoosePeopleUIGroup = Activator.CreateInstance<RestaurantOrderPanelNS.ChoosePeopleUIGroup>();
            m_ChoosePeopleUIGroup.BindGameObject(Transform.Find("ChoosePeople").gameObject);
            m_ChoosePeopleUIGroup.BindParent(this);
            m_RootRectTransform = Transform.Find("Root").GetComponent<RectTransform>();
            m_TitleLabelTextMeshProUGUI = Transform.Find("Root/Title/TitleLabel").GetComponent<TextMeshProUGUI>();
            m_ScrollScrollRect = Transform.Find("Root/Scroll").GetComponent<ScrollRect>();
            m_InvitePeopleRootScrollRect = Transform.Find("Root/Scroll/InvitePeopleRoot").GetComponent<ScrollRect>();
            m_AddInvitePeopleItemButton = Transform.Find("Root/Scroll/InvitePeopleRoot/Viewport/PeopleContent/AddInvitePeopleItem").GetComponent<Button>();
            m_SpecialTitleRectTransform = Transform.Find("Root/Scroll/Viewport/Content/SpecialTitle").GetComponent<RectTransform>();
            m_SpecialContentVerticalLayoutGroup = Transform.Find("Root/Scroll/Viewport/Content/SpecialContent").GetComponent<VerticalLayoutGroup>();
            m_MainVegeTitleRectTransform = Transform.Find("Root/Scroll/Viewport/Content/MainVegeTitle").GetComponent<RectTransform>();
            m_MainVegeContentVerticalLayoutGroup = Transform.Find("Root/Scroll/Viewport/Content/MainVegeContent").GetComponent<VerticalLayoutGroup>();
            m_MainFoodTitleRectTransform = Transform.Find("Root/Scroll/Viewport/Content/MainFoodTitle").GetComponent<RectTransform>();
            m_MainFoodContentVerticalLayoutGroup = Transform.Find("Root/Scroll/Viewport/Content/MainFoodContent").GetComponent<VerticalLayoutGroup>();
            m_DesertTitleRectTransform = Transform.Find("Root/Scroll/Viewport/Content/DesertTitle").GetComponent<RectTransform>();
            m_DesertContentVerticalLayoutGroup = Transform.Find("Root/Scroll/Viewport/Content/DesertContent").GetComponent<VerticalLayoutGroup>();
            m_SoupTitleRectTransform = Transform.Find("Root/Scroll/Viewport/Content/SoupTitle").GetComponent<RectTransform>();
            m_SoupContentVerticalLayoutGroup = Transform.Find("Root/Scroll/Viewport/Content/SoupContent").GetComponent<VerticalLayoutGroup>();
            m_DrinkTitleRectTransform = Transform.Find("Root/Scroll/Viewport/Content/DrinkTitle").GetComponent<RectTransform>();
            m_DrinkContentVerticalLayoutGroup = Transform.Find("Root/Scroll/Viewport/Content/DrinkContent").GetComponent<VerticalLayoutGroup>();
            m_CostLabelTextMeshProUGUI = Transform.Find("Root/Scroll/CostRoot/Line/CostLabel").GetComponent<TextMeshProUGUI>();
            m_ConfirmPayButton = Transform.Find("Root/Scroll/CostRoot/Line/ConfirmPay").GetComponent<Button>();
            m_ReturnButton = Transform.Find("Return").GetComponent<Button>();
        }

        /// <summary>
        /// Each of these overrides calls the base first and then forwards the same lifecycle step
        /// to the guest picker sub-group.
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

        /// <summary>
        /// Releases the guest picker when the panel's sub-groups are disposed.
        /// </summary>
        public override void DisposeSubUIGroup()
        {
            base.DisposeSubUIGroup();
            m_ChoosePeopleUIGroup.Release();
        }
    }
}
