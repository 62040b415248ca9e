/*
 * Runs a coffee bar ordering form: the player picks dishes, may invite companions and then pays.
 * On open, the dish list is read (cached in the current life's behavior record after the first
 * read). One button per dish is then built under the drink, dessert or frozen-dessert column, and
 * the relative, family and friend candidate lists are rebuilt. Clicking a dish toggles its
 * Selected marker and its place in the chosen list, which recomputes CurCost. The CurCost setter
 * refreshes the label and enables paying only for a positive total. ShowChoosedPeople adds or
 * toggles invitee avatars and registers camera-release callbacks that OnClose runs, and ConfirmPay
 * charges the player, applies dish results and shows a summary dialog.
 */
using CatLib;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeEvent;
using SecondLife.Game.LifeModel;
using SecondLife.Game.LifeRestaurant;
using SecondLife.Helper;
using SecondLife.Model3D;
using SecondLife.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime.UI;

namespace HotFixUIForm
{
    [UIPrefabName(Name = "CoffeeBarOrderPanel")]
    public class CoffeeBarOrderPanel : UIFormBase
    {
        /// <summary>
        /// Bound to the ChoosePeople child in InstallField; the four SubUIGroup overrides below
        /// forward each lifecycle step to it.
        /// </summary>
        [SerializeField] private HotFixUIForm.CoffeeBarOrderPanelNS.ChoosePeopleUIGroup m_ChoosePeopleUIGroup;

        [SerializeField] private RectTransform m_RootRectTransform;
        [SerializeField] private TextMeshProUGUI m_TitleLabelTextMeshProUGUI;
        [SerializeField] private ScrollRect m_ScrollScrollRect;
        [SerializeField] private ScrollRect m_InvitePeopleRootScrollRect;
        [SerializeField] private Button m_AddInvitePeopleItemButton;
        [SerializeField] private RectTransform m_DrinkTitleRectTransform;
        [SerializeField] private VerticalLayoutGroup m_DrinkContentVerticalLayoutGroup;
        [SerializeField] private RectTransform m_DesertTitleRectTransform;
        [SerializeField] private VerticalLayoutGroup m_DesertContentVerticalLayoutGroup;
        [SerializeField] private RectTransform m_FrozenDessertTitleRectTransform;
        [SerializeField] private VerticalLayoutGroup m_FrozenDessertContentVerticalLayoutGroup;
        [SerializeField] private TextMeshProUGUI m_CostTMPTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI m_CostLabelTextMeshProUGUI;
        [SerializeField] private Button m_ConfirmPayButton;
        [SerializeField] private Button m_ReturnButton;

        /// <summary>
        /// Loaded in OnInit and instantiated once per newly shown invitee in ShowChoosedPeople.
        /// </summary>
        public GameObject invitePeopleItem;

        /// <summary>
        /// Prefab for one menu entry, instantiated by LoadDishes under the column chosen by
        /// GetRoot.
        /// </summary>
        private GameObject dishesItem;

        private CoffeeBarDatabase coffeeBarDatabase;

        /// <summary>
        /// Full menu for the current life, either fresh from the database or the list cached on the
        /// first read.
        /// </summary>
        private List<CoffeeBarDishesData> coffeeBarDishesDatas;
        private UnityEngine.U2D.SpriteAtlas iconAtlas;
        /// <summary>
        /// Chosen dishes in click order, with no duplicates because RecordChoosedDishes checks
        /// membership first; this order is the order of dish names in the payment summary.
        /// </summary>
        private List<CoffeeBarDishesData> curChoosedDishesData;
        /// <summary>
        /// Backing field for CurCost; writes go through the property so the label and pay button
        /// stay in step.
        /// </summary>
        private long curCost;

        /// <summary>
        /// Read by ConfirmPay and UnlockPreference; in this class it is only created and cleared,
        /// never filled.
        /// </summary>
        public List<LifePlayer> ChoosedPlayers;
        public List<LifePlayer> CanChooseRelatives;
        public List<LifePlayer> CanChooseFamilyMembers;
        public List<LifePlayer> CanChooseFriends;
        /// <summary>
        /// Maps player.ID to that player's avatar item in the invite strip, so repeated show and
        /// hide calls reuse one item.
        /// </summary>
        private Dictionary<int, GameObject> peopleDic;

        /// <summary>
        /// Each child is found by its hierarchy path, so renaming or moving a node makes Find
        /// return null and the following GetComponent or gameObject access throw.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            m_ChoosePeopleUIGroup = new HotFixUIForm.CoffeeBarOrderPanelNS.ChoosePeopleUIGroup();
            m_ChoosePeopleUIGroup.BindGameObject(Transform.Find("ChoosePeople").gameObject);
            m_ChoosePeopleUIGroup.BindParent(this);
            m_RootRectTransform = Transform.Find("Root").GetComponent<RectTransform>();
            m_TitleLabelTextMeshProUGUI = Transform.Find("Root/Title/TitleLabel").GetComponent<TextMeshProUGUI>();
            m_ScrollScrollRect = Transform.Find("Root/Scroll").GetComponent<ScrollRect>();
            m_InvitePeopleRootScrollRect = Transform.Find("Root/Scroll/InvitePeopleRoot").GetComponent<ScrollRect>();
            m_AddInvitePeopleItemButton = Transform.Find("Root/Scroll/InvitePeopleRoot/Viewport/PeopleContent/AddInvitePeopleItem").GetComponent<Button>();
            m_DrinkTitleRectTransform = Transform.Find("Root/Scroll/Viewport/Content/DrinkTitle").GetComponent<RectTransform>();
            m_DrinkContentVerticalLayoutGroup = Transform.Find("Root/Scroll/Viewport/Content/DrinkContent").GetComponent<VerticalLayoutGroup>();
            m_DesertTitleRectTransform = Transform.Find("Root/Scroll/Viewport/Content/DesertTitle").GetComponent<RectTransform>();
            m_DesertContentVerticalLayoutGroup = Transform.Find("Root/Scroll/Viewport/Content/DesertContent").GetComponent<VerticalLayoutGroup>();
            m_FrozenDessertTitleRectTransform = Transform.Find("Root/Scroll/Viewport/Content/FrozenDessertTitle").GetComponent<RectTransform>();
            m_FrozenDessertContentVerticalLayoutGroup = Transform.Find("Root/Scroll/Viewport/Content/FrozenDessertContent").GetComponent<VerticalLayoutGroup>();
            m_CostTMPTextMeshProUGUI = Transform.Find("Root/Scroll/CostRoot/Line/CostTMP").GetComponent<TextMeshProUGUI>();
            m_CostLabelTextMeshProUGUI = Transform.Find("Root/Scroll/CostRoot/Line/CostLabel").GetComponent<TextMeshProUGUI>();
            m_ConfirmPayButton = Transform.Find("Root/Scroll/CostRoot/Line/ConfirmPay").GetComponent<Button>();
            m_ReturnButton = Transform.Find("Return").GetComponent<Button>();
        }

        /// <summary>
        /// Each SubUIGroup override calls the base first and then the matching step on
        /// m_ChoosePeopleUIGroup.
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

        #region Override Methods
        /// <summary>
        /// Shared title for every tip dialog this form shows.
        /// </summary>
        private string PanelDialogTitle => CoreMain.Loc.GS("[BookStoreCoffeeBar]");

        /// <summary>
        /// 当前总价
        /// </summary>
        public long CurCost
        {
            get => curCost;
            // The setter always calls OnCostValueChanged, even when the value is unchanged, so
            // assigning 0 in ClearAll still refreshes the label and disables paying.
            set
            {
                curCost = value;
                OnCostValueChanged(value);
            }
        }
        /// <summary>
        /// 界面初始化函数
        /// </summary>
        /// <param name="userData">初始化数据</param>
        public override void OnInit(object userData)
        {
            // One-time setup: the lists are created here so that OnOpen, through ClearAll and
            // RefreshPlayersData, can clear them on every open.
            base.OnInit(userData);
            coffeeBarDatabase = DatabaseSet.GetDatabase<CoffeeBarDatabase>();
            dishesItem = DatabaseSet.GetAsset<GameObject>("CoffeeBarInvitationItem");
            invitePeopleItem = DatabaseSet.GetAsset<GameObject>("InvitePeopleItem");
            iconAtlas = DatabaseSet.GetAsset<UnityEngine.U2D.SpriteAtlas>("IconAtlas");
            curChoosedDishesData = new List<CoffeeBarDishesData>();
            ChoosedPlayers = new List<LifePlayer>();
            CanChooseRelatives = new List<LifePlayer>();
            CanChooseFamilyMembers = new List<LifePlayer>();
            CanChooseFriends = new List<LifePlayer>();
            peopleDic = new Dictionary<int, GameObject>();

            // Removing listeners before adding keeps each button at one handler if OnInit runs
            // again on the same objects.
            m_ReturnButton.onClick.RemoveAllListeners();
            m_ReturnButton.AddReturnListenerWithAudio(() => CoreHotFix.UI.Close(this), GameObject);
            m_AddInvitePeopleItemButton.onClick.RemoveAllListeners();
            m_AddInvitePeopleItemButton.AddListenerWithAudio(OnInvitePeopleClick);
            m_ConfirmPayButton.onClick.RemoveAllListeners();
            m_ConfirmPayButton.AddListenerWithAudio(ConfirmPay);
        }

        /// <summary>
        /// 界面打开时触发
        /// </summary>
        /// <param name="userData">UI传递进来的参数</param>
        public async override void OnOpen(object userData)
        {
            // Order matters: GetDishesData fills coffeeBarDishesDatas, which LoadDishes reads.
            // LoadDishes begins with ClearAll, which resets the cost and selection and destroys
            // the previous open's items. The fade is awaited only after everything is built.
            base.OnOpen(userData);
            GetDishesData();
            LoadDishes();
            RefreshPlayersData();

            await UIAnim.ShowFade(GameObject);
        }

        /// <summary>
        /// 界面关闭时触发
        /// </summary>
        /// <param name="userData">UI传递进来的参数</param>
        public override void OnClose(object userData, Action closeComplete)
        {
            // Each stored callback releases one invitee's head camera before the base close; the
            // dictionary itself is cleared later by ClearAll on the next open.
            foreach (var item in PlayerRecyCleCamDic)
            {
                item.Value?.Invoke();
            }
            base.OnClose(userData, closeComplete);
        }

        #endregion


        #region BusinessLogic
        /// <summary>
        /// 获取菜单信息
        /// </summary>
        private void GetDishesData()
        {
            // The first read in a life stores the dish list as the behavior's user data, and later
            // reads cast that same object back. The menu therefore stays fixed for the life,
            // whatever the database returns afterwards.
            if (!Life.CurrentLife.IsBehaviorTriggered("GetCoffeeBarDisherData"))
            {
                coffeeBarDishesDatas = coffeeBarDatabase.GetDishes();
                Life.CurrentLife.TriggerBehavior("GetCoffeeBarDisherData", coffeeBarDishesDatas);
            }
            else
                coffeeBarDishesDatas = (List<CoffeeBarDishesData>)Life.CurrentLife.GetTriggerBehaviorUserData("GetCoffeeBarDisherData");
        }

        /// <summary>
        /// The tag layout is chosen by the TagContent count. Null uses TagsRoot0 with the raw
        /// price, 2 uses TagsRoot2, and 3 uses TagsRoot3 with the formatted price plus the currency
        /// word. Any other count (0, 1, 4 or more) falls to TagsRoot0 with the formatted price, so
        /// a one-tag dish shows no tag.
        /// </summary>
        private void LoadDishes()
        {
            ClearAll();
            foreach (var dishes in coffeeBarDishesDatas)
            {
                // GetRoot throws for an unlisted dish type, which stops the loop and leaves later
                // dishes unbuilt.
                Transform root = GetRoot(dishes);
                Transform dishesItem = GameObject.Instantiate(this.dishesItem, root).transform;
                // The sprite name is built from the enum name, so a Drink dish looks up
                // "Img_Bookstore_Drink" in the atlas.
                dishesItem.Find("Icon").GetComponent<Image>().sprite = iconAtlas.GetSprite($"Img_Bookstore_{dishes.DishesType}");
                dishesItem.Find("Label").GetComponent<TextMeshProUGUI>().text = dishes.Name;
                Button button = dishesItem.GetComponent<Button>();
                if (dishes.TagContent == null)
                {
                    dishesItem.Find("TagsRoot0").gameObject.SetActive(true);
                    dishesItem.Find("TagsRoot0/price").GetComponent<TextMeshProUGUI>().text = $"{dishes.Price}";
                }
                else if (dishes.TagContent.Count == 2)
                {
                    dishesItem.Find("TagsRoot2").gameObject.SetActive(true);
                    dishesItem.Find("TagsRoot2/tag1").GetComponent<TextMeshProUGUI>().text = dishes.TagContent[0];
                    dishesItem.Find("TagsRoot2/tag2").GetComponent<TextMeshProUGUI>().text = dishes.TagContent[1];
                    dishesItem.Find("TagsRoot2/price").GetComponent<TextMeshProUGUI>().text = $"{dishes.Price}";
                }
                else if (dishes.TagContent.Count == 3)
                {
                    dishesItem.Find("TagsRoot3").gameObject.SetActive(true);
                    dishesItem.Find("TagsRoot3/tag1").GetComponent<TextMeshProUGUI>().text = dishes.TagContent[0];
                    dishesItem.Find("TagsRoot3/tag2").GetComponent<TextMeshProUGUI>().text = dishes.TagContent[1];
                    dishesItem.Find("TagsRoot3/tag3").GetComponent<TextMeshProUGUI>().text = dishes.TagContent[2];
                    dishesItem.Find("TagsRoot3/price").GetComponent<TextMeshProUGUI>().text = $"{CustomHelper.MoneyFormat(dishes.Price)}{Constant.LocStr.Yuan}";
                }
                else
                {
                    dishesItem.Find("TagsRoot0").gameObject.SetActive(true);
                    dishesItem.Find("TagsRoot0/price").GetComponent<TextMeshProUGUI>().text = $"{CustomHelper.MoneyFormat(dishes.Price)}";
                }
                // The click handler captures this iteration's dish and its Selected object, so
                // each button toggles only its own entry.
                GameObject select = dishesItem.Find("Selected").gameObject;
                button.onClick.RemoveAllListeners();
                button.AddListenerWithAudio(() => OnDishesClick(dishes, select));
            }
        }

        /// <summary>
        /// Maps a dish type to its column; an enum value not listed here throws rather than being
        /// placed somewhere.
        /// </summary>
        private Transform GetRoot(CoffeeBarDishesData dishesData)
        {
            switch (dishesData.DishesType)
            {
                case EnumCoffeeBarDishes.Drink:
                    return m_DrinkContentVerticalLayoutGroup.transform;
                case EnumCoffeeBarDishes.Desert:
                    return m_DesertContentVerticalLayoutGroup.transform;
                case EnumCoffeeBarDishes.FrozenDessert:
                    return m_FrozenDessertContentVerticalLayoutGroup.transform;
                default:
                    throw new Exception($"拓展枚举{dishesData.DishesType}");
            }
        }

        /// <summary>
        /// The total is recomputed only when membership actually changes, so adding a dish already
        /// chosen or removing one that isn't has no effect.
        /// </summary>
        private void RecordChoosedDishes(CoffeeBarDishesData dishesData, bool add)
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
        /// 计算总价
        /// </summary>
        public void CalTotalCost()
        {
            // Sums the chosen prices, e.g. 18 + 25 = 43. An empty selection gives 0, which
            // disables the pay button through the CurCost setter.
            long totalcost = 0;
            foreach (var item in curChoosedDishesData)
            {
                totalcost += item.Price;
            }
            CurCost = totalcost;
        }

        private void OnCostValueChanged(long value)
        {
            m_CostLabelTextMeshProUGUI.text = CustomHelper.MoneyFormat(value);
            // curCost already equals value here, because the setter assigns the field before
            // calling this.
            m_ConfirmPayButton.interactable = curCost > 0;
        }
        /// <summary>
        /// The cost is reset before the selection list is cleared. Recycle callbacks are dropped
        /// without being run, since OnClose is where they run. The invite strip keeps only its
        /// AddInvitePeopleItem button.
        /// </summary>
        private void ClearAll()
        {
            CurCost = 0;
            curChoosedDishesData.Clear();
            CustomHelper.ClearChilds(m_DrinkContentVerticalLayoutGroup.transform);
            CustomHelper.ClearChilds(m_DesertContentVerticalLayoutGroup.transform);
            CustomHelper.ClearChilds(m_FrozenDessertContentVerticalLayoutGroup.transform);
            PlayerRecyCleCamDic.Clear();
            CustomHelper.ClearChilds(m_InvitePeopleRootScrollRect.content, new List<string>() { "AddInvitePeopleItem" });
        }

        /// <summary>
        /// The old lists are cleared before being replaced, so any other holder of the previous
        /// list references sees them empty. peopleDic is cleared to match the strip that ClearAll
        /// just emptied.
        /// </summary>
        private void RefreshPlayersData()
        {
            //刷新数据
            ChoosedPlayers.Clear();
            CanChooseRelatives.Clear();
            CanChooseFamilyMembers.Clear();
            CanChooseFriends.Clear();
            peopleDic.Clear();
            CanChooseRelatives = GetAvaliablePlayers(Constant.LocStr.Relative);
            CanChooseFamilyMembers = GetAvaliablePlayers(Constant.LocStr.FamilyMember);
            // Friends are reordered so that partners come first in the candidate list.
            CanChooseFriends = SortFriends(GetAvaliablePlayers(Constant.LocStr.Friend));
        }

        /// <summary>
        /// Takes the appellations grouped under moduleName and keeps only players who are alive, in
        /// the self player's current area, and not of the two restaurant appellations.
        /// </summary>
        private List<LifePlayer> GetAvaliablePlayers(string moduleName)
        {
            List<EnumAppellation> appellations = DatabaseSet.GetDatabase<FamilyDatabase>().GetAppellationGroupByName(moduleName);
            return LifePlayer.SelfPlayer.GetPlayers(appellations).FindAll((o) => o.Appellation != EnumAppellation.FemaleRestaurant && o.Appellation != EnumAppellation.MaleRestaurant && !o.IsDead && LifePlayer.SelfPlayer.IsPlayerSameCurrentArea(o));
        }

        /// <summary>
        /// Stable partition: boyfriends and girlfriends first, then everyone else, each part in its
        /// original order. For example, [A friend, B girlfriend, C friend] becomes [B, A, C].
        /// </summary>
        private List<LifePlayer> SortFriends(List<LifePlayer> players)
        {
            List<LifePlayer> result = new List<LifePlayer>();
            foreach (var item in players)
            {
                if (item.Appellation == EnumAppellation.BoyFriend || item.Appellation == EnumAppellation.GirlFriend)
                {
                    result.Add(item);
                }
            }
            foreach (var item in players)
            {
                if (!result.Contains(item))
                {
                    result.Add(item);
                }
            }
            return result;
        }
        /// <summary>
        /// For a player who already has an item, show reloads the model, rebinds the head camera to
        /// the RawImage and moves the item to the front, while hide releases the camera at once.
        /// For a new player, a hide request is ignored and a show request builds the item. The
        /// async void method cannot be awaited by callers.
        /// </summary>
        public async void ShowChoosedPeople(LifePlayer player, bool show)
        {
            if (peopleDic.TryGetValue(player.ID, out GameObject value))//player信息显示再底部
            {
                if (show)
                {
                    ModelData modelData = await ModelFactory.GetUIModel(player);
                    CustomHelper.SetCameraRT(modelData, EnumPlayerModelCamera.HeadCamera, value.transform.Find("RawImage").GetComponent<RawImage>());
                    if (!PlayerRecyCleCamDic.ContainsKey(player))
                    {
                        PlayerRecyCleCamDic.Add(player, () =>
                        {
                            modelData.RecycleCamera(EnumPlayerModelCamera.HeadCamera);
                        });
                    }

                    // Becoming the first sibling puts this avatar ahead of the other children,
                    // including the AddInvitePeopleItem button.
                    value.transform.SetAsFirstSibling();
                }
                else
                {
                    // Hiding a player frees that player's head camera right away and removes the
                    // entry. Showing the player again attaches a new camera. A player hidden while
                    // the first model load is still pending has no entry yet.
                    if (PlayerRecyCleCamDic.TryGetValue(player, out var recycle))
                    {
                        recycle?.Invoke();
                    }
                    PlayerRecyCleCamDic.Remove(player);
                }
                // In the show branch this runs after the await, so the item becomes visible only
                // once its camera is bound; hiding is immediate.
                value.gameObject.SetActive(show);
            }
            else
            {
                if (show == false)
                {
                    return;
                }
                // A new item is built only for a show request, under the invite strip's content.
                Transform trans = GameObject.Instantiate(invitePeopleItem, m_InvitePeopleRootScrollRect.content).transform;
                // Added before the model load, so a call during the wait shows or hides this item.
                peopleDic.Add(player.ID, trans.gameObject);
                ModelData modelData = await ModelFactory.GetUIModel(player);
                // The player's head camera renders into this item's RawImage.
                CustomHelper.SetCameraRT(modelData, EnumPlayerModelCamera.HeadCamera, trans.Find("RawImage").GetComponent<RawImage>());
                // Partners get the Checked marker.
                if (player.Appellation == EnumAppellation.BoyFriend || player.Appellation == EnumAppellation.GirlFriend)
                {
                    trans.Find("Checked").gameObject.SetActive(true);
                }
                // Indexer assignment replaces any entry already stored for this player instead of
                // throwing as Add would.
                PlayerRecyCleCamDic[player] = () =>
                {
                    modelData.RecycleCamera(EnumPlayerModelCamera.HeadCamera);
                };

                trans.Find("Name").GetComponent<TextMeshProUGUI>().text = player.FullName;
                // Disabling the Button leaves the strip avatar display-only; UnChecked is hidden
                // because every shown player counts as chosen.
                trans.GetComponent<Button>().enabled = false;
                trans.Find("UnChecked").gameObject.SetActive(false);
                trans.SetAsFirstSibling();
            }
        }
        /// <summary>
        /// For each chosen player, every tag of every chosen dish that appears in that player's
        /// preference list fires an unlock event. For example, a player who prefers "Sweet",
        /// ordering a dish tagged ["Sweet", "Cold"], gets one event for "Sweet". A tag shared by
        /// two dishes fires once per dish.
        /// </summary>
        private void UnlockPreference()
        {
            if (ChoosedPlayers == null || curChoosedDishesData == null)
            {
                return;
            }
            List<LifePlayer> lifePlayers = ChoosedPlayers;
            for (int i = 0; i < lifePlayers.Count; i++)
            {
                if (lifePlayers[i] != null)
                {
                    List<string> perferences = LifePlayer.SelfPlayer.GetPreferencesList(lifePlayers[i]);

                    for (int y = 0; y < curChoosedDishesData.Count; y++)
                    {
                        if (curChoosedDishesData[y] != null && curChoosedDishesData[y].TagContent != null)
                        {
                            for (int n = 0; n < curChoosedDishesData[y].TagContent.Count; n++)
                            {
                                if (perferences.Contains(curChoosedDishesData[y].TagContent[n]))
                                {
                                    LifeEventHelper.PreferenceUnlockModifyEvent(lifePlayers[i], curChoosedDishesData[y].TagContent[n]);
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region Buttons
        private void OnInvitePeopleClick()
        {
            // With all three candidate lists empty, a tip is shown and the chooser is not opened.
            if (CanChooseFamilyMembers.Count == 0 && CanChooseFriends.Count == 0 && CanChooseRelatives.Count == 0)
            {
                DialogFactory.Dialog(EnumDialogType.Tips, EnumDialogStyle.Normal, EnumActivitiesType.None, EnumAnimType.Fade, 0, null).SetTitle(PanelDialogTitle).AddText(CoreMain.Loc.GS("[CoffeeBarOrderPanel.NoFamliyCanInvite]")).Show(EnumDialogPriorityType.Urgent, null, EnumSfxAudio.Toast_TapNegative);
                return;
            }
            m_ChoosePeopleUIGroup.Open();
        }

        /// <summary>
        /// 下单
        /// </summary>
        private void ConfirmPay()
        {
            // The cost may equal the money held; only a larger cost is refused, and nothing is
            // charged in that case.
            if (curCost > LifePlayer.SelfPlayer.Money.Value)
            {
                DialogFactory.Dialog(EnumDialogType.Tips, EnumDialogStyle.Normal, EnumActivitiesType.None, EnumAnimType.Fade, 0, null).SetTitle(PanelDialogTitle).AddText(CoreMain.Loc.GS("[RealEstateDevelopersPanel.assetNotEnough]")).Show(EnumDialogPriorityType.Urgent, null, EnumSfxAudio.Toast_TapNegative);
                return;
            }
            // Names are captured in click order before the per-type sorting below.
            List<string> names = curChoosedDishesData.Select(o => o.Name).ToList();

            // Results are gathered drinks first, then desserts, then frozen desserts, each by
            // price from high to low. For example, drinks at 30 and 20 and a dessert at 15 give
            // the order 30, 20, 15. Equal prices keep click order because LINQ ordering is stable.
            List<CoffeeBarDishesData> drinkDishesData = curChoosedDishesData.FindAll(o => o.DishesType == EnumCoffeeBarDishes.Drink).OrderByDescending(o => o.Price).ToList();
            List<CoffeeBarDishesData> desertDishesData = curChoosedDishesData.FindAll(o => o.DishesType == EnumCoffeeBarDishes.Desert).OrderByDescending(o => o.Price).ToList();
            List<CoffeeBarDishesData> frozenDishesData = curChoosedDishesData.FindAll(o => o.DishesType == EnumCoffeeBarDishes.FrozenDessert).OrderByDescending(o => o.Price).ToList();

            List<CoffeeBarDishesData> sortDishesData = new List<CoffeeBarDishesData>();
            sortDishesData.AddRange(drinkDishesData);
            sortDishesData.AddRange(desertDishesData);
            sortDishesData.AddRange(frozenDishesData);
            List<LifeResult> results = new List<LifeResult>();
            foreach (var dishes in sortDishesData)
            {
                results.AddRange(dishes.Results);
            }
            // The condition and influence services are touched only when at least one dish has
            // results.
            if (results.Count > 0)
            {
                App.Make<LifeCondition>().InitCurrentPlayer(LifePlayer.SelfPlayer);
                App.Make<Influence>().GetResult(results);
            }
            // Invite effects are applied, then the money is deducted, the bill is recorded as a
            // negative entry and the pay behavior is triggered, all before the form closes.
            CustomHelper.InviteResult(ChoosedPlayers, CurCost);
            LifePlayer.SelfPlayer.MoneyModifyEvent(-curCost);
            Life.CurrentLife.RecordBill(EnumBillEntry.CoffeeShopConsumption, -curCost);
            Life.CurrentLife.TriggerBehavior($"{EnumActivitiesType.go_coffeebar}_Pay");

            // The code after the close still reads names, CurCost and ChoosedPlayers from this
            // instance to build the summary.
            CoreHotFix.UI.Close(this);
            // Joins the names with "、", so ["Latte", "Cake"] becomes "Latte、Cake"; an empty list
            // gives an empty string.
            var selfOrderMes = string.Empty;
            for (int i = 0; i < names.Count; i++)
            {
                if (i < names.Count - 1)
                {
                    selfOrderMes += names[i] + "、";
                }
                else
                {
                    selfOrderMes += names[i];
                }
            }
            // Without invitees the self-order summary is shown and the method returns, so
            // UnlockPreference runs only when someone was invited.
            if (ChoosedPlayers.Count == 0)
            {
                DialogFactory.Dialog(EnumDialogType.Tips, EnumDialogStyle.Normal, EnumActivitiesType.None, EnumAnimType.Fade, 0, null).SetTitle(PanelDialogTitle).AddText(string.Format(CoreMain.Loc.GS("[BookStoreCoffeeBar.SelfOrder]"), CustomHelper.MoneyFormat(CurCost), selfOrderMes)).Show(EnumDialogPriorityType.Urgent, null, EnumSfxAudio.Toast_TapNegative);
                return;
            }
            var inviteOrderMes = string.Empty;
            for (int i = 0; i < ChoosedPlayers.Count; i++)
            {
                if (i < ChoosedPlayers.Count - 1)
                {
                    inviteOrderMes += ChoosedPlayers[i].FullName + "、";
                }
                else
                {
                    inviteOrderMes += ChoosedPlayers[i].FullName;
                }
            }
            // The format arguments are the formatted cost, the invitee names and the dish names,
            // in that order.
            DialogFactory.Dialog(EnumDialogType.Tips, EnumDialogStyle.Normal, EnumActivitiesType.None, EnumAnimType.Fade, 0, null).SetTitle(PanelDialogTitle).AddText(string.Format(CoreMain.Loc.GS("[BookStoreCoffeeBar.InviteOrder]"), CustomHelper.MoneyFormat(CurCost), inviteOrderMes, selfOrderMes)).Show(EnumDialogPriorityType.Urgent, null, EnumSfxAudio.Toast_TapNegative);
            UnlockPreference();
        }
        /// <summary>
        /// The flipped Selected visibility is also the add or remove flag, which keeps the marker
        /// and the chosen list in step.
        /// </summary>
        private void OnDishesClick(CoffeeBarDishesData dishesData, GameObject select)
        {
            bool state = !select.gameObject.activeSelf;
            select.gameObject.SetActive(state);
            RecordChoosedDishes(dishesData, state);
        }
        #endregion

        /// <summary>
        /// Holds one camera-release action per shown invitee. ShowChoosedPeople adds entries and
        /// removes them on hide, OnClose runs them all, and ClearAll empties the map.
        /// </summary>
        public Dictionary<LifePlayer, Action> PlayerRecyCleCamDic = new Dictionary<LifePlayer, Action>();
    }
}
