/*
 * Runs the bar and coffee-bar panel. OnOpen picks the venue from userData, then loads or creates
 * three discounted recommendations and a small set of stranger NPCs, and builds both into the
 * scroll view. Both lists are stored as behavior user data on Life.CurrentLife, under keys made of
 * the activity name plus a suffix such as _Item or _NPC, so reopening the panel reuses them. Buy
 * buttons open a detail dialog that charges money. NPC buttons open dialogs for a guessing round,
 * a phone request or an ad-based friendship, and a new friendship removes that NPC and saves the
 * list again. OnInit must run before OnOpen because it loads the atlas, the NPC button prefab and
 * the question database that the later steps use.
 */
using CatLib;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.AddressableAssets.ResourceLocators;
using UnityEngine.U2D;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime.UI;
using WingjoyEventSource.Runtime.Abstract;
using WingjoyEventSource.Runtime.API;
using SecondLife;
using SecondLife.API;
using SecondLife.Commands;
using SecondLife.Data;
using static SecondLife.Data.Life;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeBar;
using SecondLife.Game.LifeCustomTip;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeEvent;
using SecondLife.Game.LifeItem;
using SecondLife.Game.LifeItem.Books;
using SecondLife.Game.LifeModel;
using SecondLife.Game.LifeDatabase;
using SecondLife.Helper;
using SecondLife.Model3D;
using SecondLife.UI;
using SecondLife.Game.LifeTask;
using static Wingjoy.Framework.Runtime.CoreMain;

namespace HotFixUIForm
{
    /// <summary>
    /// UIPrefabName links this form to its prefab, and InstallField finds the four serialized UI
    /// references by path under the form's Transform.
    /// </summary>
    [UIPrefabName(Name = "BookStoreCoffeeBarPanel")]
    public class BookStoreCoffeeBarPanel : UIFormBase
    {
        #region 字段
        /// <summary>
        /// 回收模型UI
        /// </summary>
        private Dictionary<SpecificStrangerData, ModelData> recycleModels = new Dictionary<SpecificStrangerData, ModelData>();

        /// <summary>
        /// OnOpen only ever sets this to go_bar or go_coffeebar. Its enum name is the prefix of
        /// every behavior key, so the bar and the coffee bar keep separate records.
        /// </summary>
        private EnumActivitiesType CurrentActivity;

        /// <summary>
        /// GenerateNPCData fills this list, or it is restored from the _NPC behavior data.
        /// SaveNpcData stores it again after every change, such as a LikePercent gain or a removal.
        /// </summary>
        private List<SpecificStrangerData> npcThisYear;

        /// <summary>
        /// 生成的Npc按钮
        /// </summary>
        private GameObject npcButton;

        /// <summary>
        /// npc按钮的根节点
        /// </summary>
        private Dictionary<SpecificStrangerData, GameObject> npcBtnDic;

        /// <summary>
        /// Supplies the book options for the coffee-bar guessing round in OnComunicateClick. It is
        /// loaded once in OnInit.
        /// </summary>
        private CoffeeBarFriendQuestionDatabase coffeeBarFriendQuestionDatabase;

        /// <summary>
        /// 推荐咖啡数据
        /// </summary>
        private List<RecommendationItem> RecommendationItemList;

        /// <summary>
        /// 图集
        /// </summary>
        private SpriteAtlas iconAtlas;
        #endregion

        #region Properties
        /// <summary>
        /// 面板标题
        /// </summary>
        private string PanelDialogTitle
        {
            // The title is computed on every read, so it always follows the CurrentActivity that
            // OnOpen last set.
            get
            {
                // Any activity other than go_coffeebar gets the bar title, so go_bar falls into
                // the first branch.
                if (CurrentActivity != EnumActivitiesType.go_coffeebar)
                    return Loc.GS("[Constant.LocStr.Bar]");
                else
                    return Loc.GS("[BookStoreCoffeeBar]");
            }
        }
        #endregion

        #region 服务实例
        /// <summary>
        /// Each of these properties calls the CatLib container on every access instead of keeping a
        /// field.
        /// </summary>
        private IRepository Repository => App.Make<IRepository>();
        private ILifeDashboard Dashboard => App.Make<ILifeDashboard>();
        /// <summary>
        /// Source of the NPC count, the ages, the amounts, the like-percent gains and the
        /// correct-answer positions below.
        /// </summary>
        private IFixedRandom FixedRandom => App.Make<IFixedRandom>();
        private IMessageBus MessageBus => App.Make<IMessageBus>();
        #endregion

        /// <summary>
        /// 初始化UI窗口时触发
        /// </summary>
        /// <param name="userData"></param>
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            // The atlas provides the NPC button backgrounds and the split-line sprite. npcButton
            // is the prefab cloned once for each NPC.
            iconAtlas = DatabaseSet.GetAsset<SpriteAtlas>("IconAtlas");
            npcButton = DatabaseSet.GetAsset<GameObject>("NpcButton");
            coffeeBarFriendQuestionDatabase = DatabaseSet.GetDatabase<CoffeeBarFriendQuestionDatabase>();
            // The dictionary is created here rather than on open, so ClearInstantiatedBtns can
            // already run during the first LoadNpcUI.
            npcBtnDic = new Dictionary<SpecificStrangerData, GameObject>();
            // The return button is bound only once per init, and BindBtns removes earlier
            // listeners before adding its own.
            BindBtns();
        }

        /// <summary>
        /// 打开UI窗口时触发
        /// </summary>
        /// <param name="userData"></param>
        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // userData must be an EnumActivitiesType: Bar opens the bar, the openers' others the
            // coffee bar; every key and branch in this panel depends on it.
            CurrentActivity = (EnumActivitiesType)userData == EnumActivitiesType.Bar ? EnumActivitiesType.go_bar : EnumActivitiesType.go_coffeebar;
            // This must come after CurrentActivity is set, because PanelDialogTitle reads it.
            m_TitleLabelTextMeshProUGUI.text = PanelDialogTitle;
            // Recommendations must exist before UpdateUpItemUI runs, because it indexes
            // RecommendationItemList at positions 0, 1 and 2.
            GetRecommendationItem();
            UpdateUpItemUI();
            // The NPC load task is handed to GameObject.ShowFade, and OnOpen continues only after
            // that awaited call returns.
            await GameObject.ShowFade(GetNpcDataThisYear(), false, false, true);
        }

        /// <summary>
        /// 关闭UI窗口时触发
        /// </summary>
        /// <param name="userData"></param>
        /// <param name="closeComplete"></param>
        public override void OnClose(object userData, Action closeComplete)
        {
            // Cameras are recycled before base.OnClose and before the asset clearing, while
            // recycleModels still holds the stranger models.
            RecycaleCam();
            base.OnClose(userData, closeComplete);
            // This panel is passed as the owner here, and it is the same owner passed to every
            // LoadSprite call in UpdateUpItemUI.
            CustomHelper.ClearAssetsInPlace(this);
        }

        /// <summary>
        /// 回收Npc模型
        /// </summary>
        private void RecycaleCam()
        {
            foreach (var kv in recycleModels)
            {
                kv.Value.RecycleCamera(EnumPlayerModelCamera.StrangerHeadPortraitCamera);
            }
            // Clearing the map lets the next open start empty, and LoadNpcUI then refills it.
            recycleModels.Clear();
        }

        /// <summary>
        /// 获取推荐今日推荐的物品
        /// <para>当日只会推荐1次</para>
        /// </summary>
        private void GetRecommendationItem()
        {
            // The key is the enum name plus _Item, for example go_bar_Item. The first visit
            // generates the list and stores it as behavior user data. Later opens read that list
            // back, so the picks and prices stay the same.
            if (!Life.CurrentLife.IsBehaviorTriggered(CurrentActivity + "_Item"))
            {
                // The capacity of 3 sets how many entries are requested. UpdateUpItemUI reads
                // exactly three.
                RecommendationItemList = new List<RecommendationItem>(3);
                if (CurrentActivity == EnumActivitiesType.go_bar)
                {
                    BarDatabase barDatabase = DatabaseSet.GetDatabase<BarDatabase>();
                    // Picks Capacity random drinks, three of them, from the bar database's Drinks
                    // list.
                    List<BarDrinks> recomendList = CustomHelper.GetRandomSpecificNumElement(barDatabase.Drinks, RecommendationItemList.Capacity).ToList();
                    foreach (BarDrinks drinks in recomendList)
                    {
                        // The price is the region price less 10%, rounded up. For example, a
                        // region price of 25 gives 22.5, which is stored as 23.
                        int price = Mathf.CeilToInt(drinks.Price.GetRegionPrice() * 0.9f);
                        // Each drink also keeps its tag strings and an alcohol degree rolled once
                        // from its AlcoholContent range. The degree shown in the slot is therefore
                        // the same value later applied by DrinkValueEvent.
                        RecommendationItemList.Add(new RecommendationItem(drinks.GUID, EnumItemType.Drinks, price, drinks.TagContent, CustomHelper.RandomInRange(drinks.AlcoholContent)));
                    }
                }
                else
                {
                    ItemDatabase itemDatabase = DatabaseSet.GetDatabase<ItemDatabase>();
                    // Coffee-bar items keep their ItemType next to the GUID, so later lookups can
                    // go through GetItemWithTypeAndID.
                    List<Item> itemlist = itemDatabase.GetRandomReconmentItems(RecommendationItemList.Capacity, CurrentActivity);
                    foreach (Item item in itemlist)
                    {
                        int price = Mathf.CeilToInt(item.Price.GetRegionPrice() * 0.9f);
                        RecommendationItemList.Add(new RecommendationItem(item.GUID, item.ItemType, price));
                    }
                }
                // Saving the list under the _Item key makes the else branch return it on later
                // opens.
                Life.CurrentLife.TriggerBehavior(CurrentActivity + "_Item", RecommendationItemList);
            }
            else
            {
                // The cast assumes the stored user data is the List<RecommendationItem> saved in
                // the branch above.
                RecommendationItemList = (List<RecommendationItem>)Life.CurrentLife.GetTriggerBehaviorUserData(CurrentActivity + "_Item");
            }
        }

        /// <summary>
        /// Builds the recommendation strip as the first child of the scroll, fills its three slots
        /// from RecommendationItemList, and wires the Order button and the three buy buttons.
        /// </summary>
        private void UpdateUpItemUI()
        {
            // Child 0 of the ScrollRect's own transform, not its content, is the strip from an
            // earlier open when its name contains "Clone", a suffix that Instantiate adds. That
            // strip is destroyed so the strip is not duplicated. Any other first child is left in
            // place.
            var destoryTran = m_ScrollScrollRect.transform.GetChild(0);
            if (destoryTran.name.Contains("Clone"))
                GameObject.Destroy(destoryTran.gameObject);

            // The prefab is chosen by venue: BarItem for the bar, CoffeeBarItem for the coffee
            // bar.
            Transform item = GameObject.Instantiate(DatabaseSet.GetAsset<GameObject>(CurrentActivity == EnumActivitiesType.go_bar ? "BarItem" : "CoffeeBarItem"), m_ScrollScrollRect.transform).transform;
            // Placing the strip at sibling 0 lets the Clone check above find it on the next open.
            item.SetAsFirstSibling();

            // Slots are found by the fixed names DailyRecommendation1 to DailyRecommendation3, and
            // slot n shows RecommendationItemList[n-1]. A missing path makes Transform.Find return
            // null, and the GetComponent call on it then throws.
            var buy1 = item.Find("DailyRecommendation1").GetComponent<Button>();
            var buy2 = item.Find("DailyRecommendation2").GetComponent<Button>();
            var buy3 = item.Find("DailyRecommendation3").GetComponent<Button>();

            var des1 = item.Find("DailyRecommendation1/Label").GetComponent<TextMeshProUGUI>();
            var des2 = item.Find("DailyRecommendation2/Label").GetComponent<TextMeshProUGUI>();
            var des3 = item.Find("DailyRecommendation3/Label").GetComponent<TextMeshProUGUI>();

            var icon1 = item.Find("DailyRecommendation1/Icon").GetComponent<Image>();
            var icon2 = item.Find("DailyRecommendation2/Icon").GetComponent<Image>();
            var icon3 = item.Find("DailyRecommendation3/Icon").GetComponent<Image>();

            if (CurrentActivity == EnumActivitiesType.go_bar)
            {
                var barDB = DatabaseSet.GetDatabase<BarDatabase>();
                // Drinks are matched by GUID. List.Find returns null when nothing matches, so
                // every saved GUID must still exist in Drinks for the Name reads below to work.
                BarDrinks drinks1 = barDB.Drinks.Find(o => o.GUID == RecommendationItemList[0].ItemGuid);
                BarDrinks drinks2 = barDB.Drinks.Find(o => o.GUID == RecommendationItemList[1].ItemGuid);
                BarDrinks drinks3 = barDB.Drinks.Find(o => o.GUID == RecommendationItemList[2].ItemGuid);
                des1.text = drinks1.Name;
                des2.text = drinks2.Name;
                des3.text = drinks3.Name;
                // Icons load asynchronously at 100x100 and are not awaited (Forget), so the names
                // appear before the sprites do.
                CustomHelper.LoadSprite(drinks1.Icon, icon1, new Vector2(100, 100), null, default, this).Forget();
                CustomHelper.LoadSprite(drinks2.Icon, icon2, new Vector2(100, 100), null, default, this).Forget();
                CustomHelper.LoadSprite(drinks3.Icon, icon3, new Vector2(100, 100), null, default, this).Forget();
            }
            else
            {
                var itemDB = DatabaseSet.GetDatabase<ItemDatabase>();
                // Items are looked up by the saved type and GUID, then collected in slot order.
                // Index i therefore matches both RecommendationItemList[i] and
                // DailyRecommendation{i+1}.
                Item bagItem = itemDB.GetItemWithTypeAndID(RecommendationItemList[0].ItemType, RecommendationItemList[0].ItemGuid);
                Item carItem = itemDB.GetItemWithTypeAndID(RecommendationItemList[1].ItemType, RecommendationItemList[1].ItemGuid);
                Item deviceItem = itemDB.GetItemWithTypeAndID(RecommendationItemList[2].ItemType, RecommendationItemList[2].ItemGuid);
                List<Item> recomendList = new List<Item>();
                recomendList.Add(bagItem);
                recomendList.Add(carItem);
                recomendList.Add(deviceItem);

                des1.text = bagItem.Name;
                des2.text = carItem.Name;
                des3.text = deviceItem.Name;

                CustomHelper.LoadSprite(bagItem.Icon, icon1, new Vector2(100, 100), null, default, this).Forget();
                CustomHelper.LoadSprite(carItem.Icon, icon2, new Vector2(100, 100), null, default, this).Forget();
                CustomHelper.LoadSprite(deviceItem.Icon, icon3, new Vector2(100, 100), null, default, this).Forget();
                for (int i = 0; i < recomendList.Count; ++i)
                {
                    GameObject TagsObj = null;
                    // Only dessert, book and snack items have tags. GetItemTags returns null for
                    // every other item type.
                    var tag = GetItemTags(recomendList[i]);
                    // An item without tags shows the TagsRoot0 layout, which has no tag labels.
                    if (tag == null)
                    {
                        item.Find($"DailyRecommendation{i + 1}/TagsRoot2").gameObject.SetActive(false);
                        item.Find($"DailyRecommendation{i + 1}/TagsRoot3").gameObject.SetActive(false);
                        TagsObj = item.Find($"DailyRecommendation{i + 1}/TagsRoot0").gameObject;
                        TagsObj.SetActive(true);
                    }
                    else if (tag.Count == 2)
                    {
                        // Exactly one TagsRoot stays active per slot, so the price label written
                        // after the branch goes into the visible root. Two tags fill tag1 and tag2
                        // of TagsRoot2.
                        item.Find($"DailyRecommendation{i + 1}/TagsRoot0").gameObject.SetActive(false);
                        item.Find($"DailyRecommendation{i + 1}/TagsRoot3").gameObject.SetActive(false);
                        TagsObj = item.Find($"DailyRecommendation{i + 1}/TagsRoot2").gameObject;
                        TagsObj.SetActive(true);
                        TagsObj.transform.Find("tag1").GetComponent<TextMeshProUGUI>().text = tag[0];
                        TagsObj.transform.Find("tag2").GetComponent<TextMeshProUGUI>().text = tag[1];
                    }
                    else if (tag.Count == 3)
                    {
                        // Three tags fill tag1 to tag3 of TagsRoot3, and TagsRoot0 and TagsRoot2
                        // are hidden.
                        item.Find($"DailyRecommendation{i + 1}/TagsRoot0").gameObject.SetActive(false);
                        item.Find($"DailyRecommendation{i + 1}/TagsRoot2").gameObject.SetActive(false);
                        TagsObj = item.Find($"DailyRecommendation{i + 1}/TagsRoot3").gameObject;
                        TagsObj.SetActive(true);
                        TagsObj.transform.Find("tag1").GetComponent<TextMeshProUGUI>().text = tag[0];
                        TagsObj.transform.Find("tag2").GetComponent<TextMeshProUGUI>().text = tag[1];
                        TagsObj.transform.Find("tag3").GetComponent<TextMeshProUGUI>().text = tag[2];
                    }
                    else
                    {
                        // Any other tag count, including zero, one, or more than three, falls back
                        // to the TagsRoot0 layout.
                        item.Find($"DailyRecommendation{i + 1}/TagsRoot2").gameObject.SetActive(false);
                        item.Find($"DailyRecommendation{i + 1}/TagsRoot3").gameObject.SetActive(false);
                        TagsObj = item.Find($"DailyRecommendation{i + 1}/TagsRoot0").gameObject;
                        TagsObj.SetActive(true);
                    }

                    // Each tag root has its own price label. Coffee-bar prices get a literal 元
                    // suffix, while the bar slots below use Constant.LocStr.Yuan.
                    TagsObj.transform.Find("price").GetComponent<TextMeshProUGUI>().text = CustomHelper.MoneyFormat(RecommendationItemList[i].Price) + "元";
                }
            }
            // Price, alcohol description and tag labels are filled only for the bar strip.
            if (CurrentActivity == EnumActivitiesType.go_bar)
            {
                item.Find("DailyRecommendation1/Price").GetComponent<TextMeshProUGUI>().text = CustomHelper.MoneyFormat(RecommendationItemList[0].Price) + Constant.LocStr.Yuan;
                item.Find("DailyRecommendation2/Price").GetComponent<TextMeshProUGUI>().text = CustomHelper.MoneyFormat(RecommendationItemList[1].Price) + Constant.LocStr.Yuan;
                item.Find("DailyRecommendation3/Price").GetComponent<TextMeshProUGUI>().text = CustomHelper.MoneyFormat(RecommendationItemList[2].Price) + Constant.LocStr.Yuan;

                // Each slot's degree label comes from the AlcoholDegree stored with the
                // recommendation, not from a new roll.
                item.Find("DailyRecommendation1/WineDushu").GetComponent<TextMeshProUGUI>().text = GetWineDushuDesc(RecommendationItemList[0].AlcoholDegree);
                item.Find("DailyRecommendation2/WineDushu").GetComponent<TextMeshProUGUI>().text = GetWineDushuDesc(RecommendationItemList[1].AlcoholDegree);
                item.Find("DailyRecommendation3/WineDushu").GetComponent<TextMeshProUGUI>().text = GetWineDushuDesc(RecommendationItemList[2].AlcoholDegree);
                // Child i of a TagsRoot gets TagContent[i], so each drink's TagContent needs at
                // least as many entries as the loop runs.
                var posterTags = item.Find("DailyRecommendation1/TagsRoot");
                for (int i = 0; i < posterTags.childCount; ++i)
                {
                    posterTags.GetChild(i).GetComponent<TextMeshProUGUI>().text = RecommendationItemList[0].TagContent[i];
                }
                var matchTags = item.Find("DailyRecommendation2/TagsRoot");
                for (int i = 0; i < posterTags.childCount; ++i)
                {
                    matchTags.GetChild(i).GetComponent<TextMeshProUGUI>().text = RecommendationItemList[1].TagContent[i];
                }
                var musicTags = item.Find("DailyRecommendation3/TagsRoot");
                for (int i = 0; i < posterTags.childCount; ++i)
                {
                    musicTags.GetChild(i).GetComponent<TextMeshProUGUI>().text = RecommendationItemList[2].TagContent[i];
                }
            }

            // The bar always opens its order panel. The coffee bar opens its order panel only
            // until the _Pay behavior is set, and after that it shows a "had gone" notice instead.
            // The panel fades out before the order panel opens.
            item.Find("Order").GetComponent<Button>().AddListenerWithAudio(async () =>
            {
                if (!Life.CurrentLife.IsBehaviorTriggered(CurrentActivity + "_Pay") || CurrentActivity == EnumActivitiesType.go_bar)
                {
                    // The fade is awaited so the order panel opens after this panel is hidden.
                    await GameObject.HideFade();
                    if (CurrentActivity == EnumActivitiesType.go_coffeebar)
                        CoreHotFix.UI.Open<CoffeeBarOrderPanel>(OpenMode.TopSwitch);
                    else if (CurrentActivity == EnumActivitiesType.go_bar)
                        CoreHotFix.UI.Open<BarOrderPanel>(OpenMode.TopSwitch);
                    return;
                }
                // This is reached only for the coffee bar once _Pay is set, because the bar always
                // returns above.
                DialogFactory.Dialog(EnumDialogType.OnlyChoose, EnumDialogStyle.Normal, EnumActivitiesType.go_coffeebar, EnumAnimType.OnlyDialog)
                    .SetTitle(PanelDialogTitle)
                    .AddText(string.Format(Loc.GS("[Const.HadGotoFormat]"), PanelDialogTitle))
                    .Show();
            });

            // Each button passes its slot index, 0 to 2, which also keys the _Buy{index} behavior.
            // The strip is freshly instantiated on every open, so these listeners do not stack.
            buy1.AddListenerWithAudio(() =>
            {
                BuyRecommendation(0);
            });

            buy2.AddListenerWithAudio(() =>
            {
                BuyRecommendation(1);
            });

            buy3.AddListenerWithAudio(() =>
            {
                BuyRecommendation(2);
            });

            // The split-line sprite is set on every strip build, using the atlas loaded in OnInit.
            m_LineImage.sprite = iconAtlas.GetSprite("Img_Bar_SplitLine");
        }
        /// <summary>
        /// Returns the TagContent list for DessertItem, BookItem or SnacksItem, checked in that
        /// order, and null for any other Item.
        /// </summary>
        private List<string> GetItemTags(Item item)
        {
            if (item is DessertItem)
            {
                DessertItem itemTest = (DessertItem)item;
                return itemTest.TagContent;
            }

            if (item is BookItem)
            {
                BookItem itemTest = (BookItem)item;
                return itemTest.TagContent;
            }
            if (item is SnacksItem)
            {
                SnacksItem itemTest = (SnacksItem)item;
                return itemTest.TagContent;
            }

            return null;
        }

        /// <summary>
        /// Maps an alcohol degree to a localized label: 0 gives none, 1 to 15 low, and 16 to 30
        /// mid. Negative values and anything above 30 fall through to high, so 12 gives low, 30
        /// gives mid and 31 gives high.
        /// </summary>
        private string GetWineDushuDesc(int degree)
        {
            if (degree == 0) return Loc.GS("[Bar.NoDegrees]");
            if (degree > 0 && degree < 16) return Loc.GS("[Bar.LowDegrees]");
            if (degree >= 16 && degree <= 30) return Loc.GS("[Bar.MidDegrees]");

            return Loc.GS("[Bar.HighDegrees]");
        }

        /// <summary>
        /// 生成NPC角色数据
        /// </summary>
        /// <returns></returns>
        private async UniTask GenerateNPCData()
        {
            // A new list replaces any earlier one, and the last step saves it under the _NPC key.
            npcThisYear = new List<SpecificStrangerData>();
            // This starting age is replaced for each NPC by the age range of its activity.
            int age = 18;
            EnumGender gender;
            int likePercent;
            int anmount;
            PersonalityDatabase personalityDB = DatabaseSet.GetDatabase<PersonalityDatabase>();
            BarDatabase barDB = DatabaseSet.GetDatabase<BarDatabase>();
            // The same count sizes the personality request. That list must hold at least npcCount
            // entries, because personalitys[i] is read by index.
            int npcCount = FixedRandom.Range(2, 3);
            List<string> personalitys = personalityDB.GetRandomPersonality(npcCount, new List<int>() { 17 });
            for (int i = 0; i < npcCount; i++)
            {
                if (CurrentActivity == EnumActivitiesType.go_coffeebar)
                {
                    // A 50% coin flip sets the coffee-bar upper bound to 35 or 65. Because ages
                    // from 18 up to 35 are possible under both bounds, younger ages come up more
                    // often.
                    age = FixedRandom.Range(18, (CustomHelper.SatisfyProbility(50) ? 35 : 65));
                }
                else if (CurrentActivity == EnumActivitiesType.go_bar)
                {
                    // Bar NPCs draw their age from FixedRandom.Range(25, 40).
                    age = FixedRandom.Range(25, 40);
                }
                gender = CustomHelper.SatisfyProbility(50) ? EnumGender.Man : EnumGender.Women;
                // The like percent depends on gender and activity. It later drives the roll in
                // OnAskNumberClick.
                likePercent = AlgorithmHelper.CalLikePercent(gender, CurrentActivity);
                // anmount is drawn from 25 to 90 and passed straight to GetSpecificStrangerData.
                anmount = FixedRandom.Range(25, 90);
                var data = CustomHelper.GetSpecificStrangerData(age, gender, likePercent, personalitys[i], anmount);
                if (CurrentActivity == EnumActivitiesType.go_bar)
                {
                    // Bar NPCs get a favourite drink, chosen with their VehiclePreferences tag
                    // list when they have one. Otherwise GetBarRandomDrink is called with null.
                    // The drink's GUID later drives the intro text and the drink guessing round.
                    if(data.data.TagList.TryGetValue(EnumGoodsTag.VehiclePreferences, out var tagList))
                    {
                        data.DrinkGuid = barDB.GetBarRandomDrink(tagList).GUID;
                    }
                    else
                    {
                        data.DrinkGuid = barDB.GetBarRandomDrink(null).GUID;
                    }
                }
                npcThisYear.Add(data);
            }
            // Saving right after generation means a reopen restores these NPCs instead of
            // generating new ones.
            SaveNpcData();
        }

        /// <summary>
        /// 展示今年的Npc
        /// </summary>
        /// <returns></returns>
        private async UniTask GetNpcDataThisYear()
        {
            // The first open generates and saves the NPCs, and later opens restore the saved list.
            // Both paths end in LoadNpcUI.
            if (!Life.CurrentLife.IsBehaviorTriggered(CurrentActivity + "_NPC"))
            {
                await GenerateNPCData();
                await LoadNpcUI();
            }
            else
            {
                npcThisYear = (List<SpecificStrangerData>)Life.CurrentLife.GetTriggerBehaviorUserData(CurrentActivity + "_NPC");
                await LoadNpcUI();
            }
        }

        /// <summary>
        /// 保存Npc记录
        /// </summary>
        private void SaveNpcData()
        {
            Life.CurrentLife.TriggerBehavior(CurrentActivity + "_NPC", npcThisYear);
        }

        /// <summary>
        /// 展示Npc
        /// </summary>
        private async UniTask LoadNpcUI()
        {
            // Empties the scroll content and the tracked buttons, then creates one button per NPC
            // with a background sprite, the full name and an async stranger portrait. Each button
            // is registered in npcBtnDic.
            var scroll = m_ScrollScrollRect;
            CustomHelper.ClearChilds(scroll.content);
            // Without this reset, npcBtnDic.Add below would throw on a duplicate key from an
            // earlier load of the same NPC objects.
            ClearInstantiatedBtns();
            var itemDB = DatabaseSet.GetDatabase<ItemDatabase>();
            var barDB = DatabaseSet.GetDatabase<BarDatabase>();
            for (int i = 0; i < npcThisYear.Count; i++)
            {
                var npc = npcThisYear[i];
                // The full name is last name followed by first name. It is also the title and part
                // of the _Number behavior key checked in the click handler.
                var npcFullName = npc.data.LastName + npc.data.FirstName;
                var npcBtn = GameObject.Instantiate(npcButton, scroll.content).GetComponent<Button>();
                npcBtn.GetComponent<Image>().sprite = iconAtlas.GetSprite(CurrentActivity == EnumActivitiesType.go_bar ? "Bar_NPC" : "Img_CoffeeBar_NPC");
                npcBtn.transform.Find("Name").GetComponent<TextMeshProUGUI>().text = npcFullName;
                // recycleModels is passed in so the loaded stranger model can be recorded for
                // camera recycling on close.
                CustomHelper.AsyncLoadStranger(npc, npcBtn.transform.Find("Icon/RawImage").GetComponent<RawImage>(), recycleModels);
                npcBtnDic.Add(npc, npcBtn.gameObject);
                // Old listeners are removed before the audio listener is added, so each button
                // runs a single handler.
                npcBtn.onClick.RemoveAllListeners();
                npcBtn.AddListenerWithAudio(async () =>
                {
                    // The coffee bar takes a random line from the NPC's ReaddingBook ContentList.
                    // The bar takes a random line from the Content of the NPC's favourite drink.
                    // The line is formatted with the string GetThirdStr returns for the NPC's
                    // gender, and it is shown again in the guessing dialog.
                    var des = string.Format(CurrentActivity == EnumActivitiesType.go_coffeebar ? CustomHelper.GetRandomElement(npc.ReaddingBook.ContentList) : CustomHelper.GetRandomElement(barDB.Drinks.Find(d => d.GUID == npc.DrinkGuid).Content), CustomHelper.GetThirdStr(npc.data.Gender));
                    var label = CurrentActivity == EnumActivitiesType.go_coffeebar ? Constant.LocStr.Communicate : string.Format(Loc.GS("[Bar.InviteDrink]"), CustomHelper.GetThirdStr(npc.data.Gender));
                    var dialog = DialogFactory.Dialog(EnumDialogType.LeftText, EnumDialogStyle.Normal, CurrentActivity, EnumAnimType.OnlyDialog)
                        .SetTitle(npcFullName).AddStrangerHeadRawImageAfterTitle(npc)
                        .AddText(des)
                        .AddOption(label, () => { OnComunicateClick(npc, des); });//介绍Npc喜欢的书
                    // The ad-friend check reads one behavior key that is not tied to any NPC. Once
                    // any ad friendship happens, every NPC that was already asked gets the phone
                    // option again.
                    if (Life.CurrentLife.IsBehaviorTriggered($"{CurrentActivity}_{npcFullName}_Number") && !Life.CurrentLife.IsBehaviorTriggered(Constant.YearBehavior.AdBeFriendFormat))//如果已要过号码，且未进行过广告交友
                    {
                        dialog.AddAdOption(string.Format(Constant.LocStr.AdBeFriend, npcFullName), "咖啡吧交友", () =>
                        {
                            // Ad friendship makes the same BecomeFriend call as a successful phone
                            // request, with a value of 40 to 60. It then removes the NPC and sets
                            // the shared ad flag.
                            CatLib.App.Make<Influence>().BecomeFriend(npc.data, EnumAppellation.Private, FixedRandom.Range(40, 60));
                            RemoveNpc(npc);
                            Life.CurrentLife.TriggerBehavior(Constant.YearBehavior.AdBeFriendFormat);
                        });
                    }
                    else
                        dialog.AddOption(Constant.LocStr.RequestPhone, () =>
                        {
                            OnAskNumberClick(npc);
                        });
                    // Cancel is always added last, after the communicate option and the phone or
                    // ad option.
                    dialog.AddOption(Constant.LocStr.Cancel).Show();
                }, false);
            }
        }

        /// <summary>
        /// 清除全部接待的Npc
        /// </summary>
        private void ClearInstantiatedBtns()
        {
            // Destroys every tracked NPC button and empties the map, so LoadNpcUI can add the same
            // NPCs again.
            foreach (var kv in npcBtnDic)
            {
                GameObject.Destroy(kv.Value);
            }
            npcBtnDic.Clear();
        }

        /// <summary>
        /// 移除Npc
        /// </summary>
        /// <param name="npc"></param>
        private void RemoveNpc(SpecificStrangerData npc)
        {
            // The indexer throws KeyNotFoundException when npc has no button, so this must only be
            // called for NPCs shown by LoadNpcUI. Removal covers the button, the stranger model,
            // the camera record and the list entry, then saves so the NPC stays gone on reopen.
            GameObject.Destroy(npcBtnDic[npc]);
            npcBtnDic.Remove(npc);
            ModelFactory.RemoveStrangerModel(npc);
            recycleModels.Remove(npc);
            npcThisYear.Remove(npc);
            SaveNpcData();
        }

        /// <summary>
        /// 绑定按钮
        /// </summary>
        private void BindBtns()
        {
            // Old listeners are removed first, so the return handler is not added twice if OnInit
            // runs again.
            m_ReturnButton.onClick.RemoveAllListeners();
            m_ReturnButton.AddReturnListenerWithAudio(() =>
            {
                CoreHotFix.UI.Close(this);
            }, GameObject);
        }

        /// <summary>
        /// 推荐商品购买操作
        /// </summary>
        /// <param name="index"></param>
        private void BuyRecommendation(int index)
        {
            // Each slot can be bought once per _Buy{index} flag, for example go_bar_Buy2, and
            // repeat clicks only show a notice.
            if (Life.CurrentLife.IsBehaviorTriggered(CurrentActivity + $"_Buy{index}"))
            {
                DialogFactory.Dialog(EnumDialogType.OnlyChoose, EnumDialogStyle.Normal, EnumActivitiesType.go_coffeebar, EnumAnimType.OnlyDialog).SetTitle(PanelDialogTitle)
                    .AddText(Loc.GS("[BookStore.HadBuyRecomendBook]"))
                    .Show();
                return;
            }
            // The record supplies the discounted price, the type and GUID for the lookup, and for
            // bar drinks the stored alcohol degree.
            var item = RecommendationItemList[index];
            string itemName;
            AssetReferenceSprite iconPath;
            string itemDesc;
            // i holds either a BarDrinks or an Item and is cast back inside the Buy callback, so
            // the activity check there must match the one here.
            object i;
            if (CurrentActivity == EnumActivitiesType.go_bar)
            {
                i = DatabaseSet.GetDatabase<BarDatabase>().Drinks.Find(o => o.GUID == item.ItemGuid);
                itemName = ((BarDrinks)i).Name;
                iconPath = ((BarDrinks)i).Icon;
                itemDesc = ((BarDrinks)i).Desc;
            }
            else
            {
                i = DatabaseSet.GetDatabase<ItemDatabase>().GetItemWithTypeAndID(item.ItemType, item.ItemGuid);
                itemName = ((Item)i).Name;
                iconPath = ((Item)i).Icon;
                itemDesc = ((Item)i).Desc;
            }

            // The coffee bar uses purple text and one price colour, and the bar uses yellow text
            // and another. Only the price line is coloured.
            EnumDialogStyle style = CurrentActivity == EnumActivitiesType.go_coffeebar ? EnumDialogStyle.PurpleText : EnumDialogStyle.YellowText;
            string priceColor = CurrentActivity == EnumActivitiesType.go_coffeebar ? "#7c5d5a" : "#696d9b";
            DialogFactory.Dialog(EnumDialogType.LeftText, style, EnumActivitiesType.go_coffeebar, EnumAnimType.OnlyDialog)
                .SetTitle(string.Format(Loc.GS("[BookStore.TodayRecomendBookFormat]"),itemName))
                .AddImageReferenceWithStyle(iconPath, EnumDialogStyle.YellowText, 0)
                .AddText(itemDesc)
                .AddText($"<color={priceColor}>" + string.Format((Loc.GS("[PreferentialpriceFormat]")), CustomHelper.MoneyFormat(item.Price)) + "</color>", "ItemPriceBox")
                .AddOption(Constant.LocStr.Buy, () =>
                {
                    // The discounted price from the record is charged, not the database's region
                    // price.
                    var price = item.Price;
                    // Money is checked only for positive prices. A price of 120 with 100 in hand
                    // fails with a money-not-enough dialog, while a price of 0 always passes.
                    if (price > 0 && price > LifePlayer.SelfPlayer.Money.Value)
                    {
                        DialogFactory.Dialog(EnumDialogType.OnlyChoose, EnumDialogStyle.Normal, EnumActivitiesType.go_bus, EnumAnimType.OnlyDialog)
                            .SetTitle(Loc.GS("[BuyItem.BuyFailed]"))
                            .AddText(string.Format(Loc.GS("[BuyItem.MoneyNotEnough]"), itemName))
                            .Show();
                        return;
                    }
                    // Bar purchases are handled here. Money is deducted and billed as a negative
                    // Recharge, a drink sound plays, and the stored alcohol degree is applied
                    // before any drink Results run.
                    if(CurrentActivity == EnumActivitiesType.go_bar){
                        var currentItem = (BarDrinks)i;
                        LifePlayer.SelfPlayer.MoneyModifyEvent(-item.Price);
                        Life.CurrentLife.RecordBill(EnumBillEntry.Recharge, -item.Price);
                        App.Make<AudioManager>().Play(EnumSfxAudio.DrinkSFX);
                        LifePlayer.SelfPlayer.DrinkValueEvent(item.AlcoholDegree);

                        // 影响解析
                        if (currentItem.Results != null && currentItem.Results.Count > 0)
                        {
                            // LifeCondition is pointed at the player before Influence evaluates
                            // the drink's Results.
                            App.Make<LifeCondition>().InitCurrentPlayer(LifePlayer.SelfPlayer);
                            App.Make<Influence>().GetResult(currentItem.Results);
                        }
                        var param = new List<object>() { currentItem, item.AlcoholDegree };
                        // The info tip receives the drink and the same alcohol degree that was
                        // just applied.
                        CustomTipFactory.Show<LifeBarItemInfo>(param);
                        // The slot flag is set only after a paid bar purchase, so a money failure
                        // leaves the slot buyable.
                        Life.CurrentLife.TriggerBehavior(CurrentActivity + $"_Buy{index}");
                    }
                    else
                    {
                        // Coffee-bar purchases go to BuyRecomendItem, which sets the slot flag
                        // only when BuyItem succeeds.
                        BuyRecomendItem((Item)i, item.Price, index);
                    }
                },0,true)
                .AddOption(Constant.LocStr.Cancel)
                .Show();
        }

        /// <summary>
        /// 与Npc交流
        /// </summary>
        /// <param name="npc"></param>
        private void OnComunicateClick(SpecificStrangerData npc, string des)
        {
            // Runs one guessing round per NPC, gated by the activity_fullname behavior. A right or
            // a wrong answer sets that flag, and later clicks show an "already talked" notice.
            var npcFullName = npc.GetFullName();
            if (!Life.CurrentLife.IsBehaviorTriggered(CurrentActivity + "_" + npcFullName))
            {
                string thirdStr = CustomHelper.GetThirdStr(npc.data.Gender);
                if (CurrentActivity == EnumActivitiesType.go_coffeebar)
                {
                    List<CoffeeBarBook> books = new List<CoffeeBarBook>();
                    // The list holds one book chosen for the NPC's personality, excluding the book
                    // they are reading, plus two random books chosen with the personality name as
                    // the filter. It is rebuilt until Distinct leaves three books.
                    do
                    {
                        books.Clear();
                        books.Add(coffeeBarFriendQuestionDatabase.GetRandomBook(npc.data.PersonalityName, new List<string>() { npc.ReaddingBook.Name }));
                        books.AddRange(coffeeBarFriendQuestionDatabase.GetRandomBook(2, new List<string>() { npc.data.PersonalityName }));
                    } while (books.Distinct().ToList().Count < 3);
                    // ChangeElementIndex is called with 0 and index, and the option at position
                    // index is wired as the right answer.
                    int index = FixedRandom.Range(0, 2);
                    Debug.Log($"第{index + 1}个是正确答案");
                    books.ChangeElementIndex(0, index);
                    var dialog = DialogFactory.Dialog(EnumDialogType.LeftText, EnumDialogStyle.Normal, EnumActivitiesType.go_coffeebar, EnumAnimType.OnlyDialog)
                        .SetTitle(Loc.GS("[BookStore.ShareBook]")).AddText(des)
                        .AddText(string.Format(Loc.GS("[BookStore.ChooseMayIntrestedStrFormat]"), npcFullName, thirdStr));
                    for (int i = 0; i < books.Count; i++)
                    {
                        // wi copies the loop variable so that each callback captures its own book
                        // index instead of the final value of i.
                        int wi = i;
                        if (i == index)
                        {
                            dialog.AddOption(books[wi].Name, () =>
                            {
                                // A right answer sends an EQ modify command with a 1 to 10 range
                                // and adds 1 to 10 to LikePercent, which raises the later
                                // phone-request odds. The NPC list is saved so the new value
                                // survives a reopen.
                                var recordEqValue = new CommandModifyIntProperty() { TargetID = LifePlayer.SelfPlayer.ID, ModifyPropertyName = "EQ", ModifyValueMin = 1, ModifyValueMax = 10, ResultValueMin = -1, ResultValueMax = -1 };
                                MessageBus.SendCommand(recordEqValue);
                                npc.LikePercent += FixedRandom.Range(1, 10);
                                SaveNpcData();
                                DialogFactory.Dialog(EnumDialogType.OnlyChoose, EnumDialogStyle.Normal, CurrentActivity, EnumAnimType.OnlyDialog).SetTitle(PanelDialogTitle)
                                .AddText(string.Format(Loc.GS("[BookStore.ChooseRightIntrestedStrFormat]"), books[wi].Name, thirdStr))
                                .Show();
                                Life.CurrentLife.TriggerBehavior(CurrentActivity + "_" + npcFullName);
                            });
                        }
                        else
                        {
                            dialog.AddOption(books[wi].Name, () =>
                            {
                                DialogFactory.Dialog(EnumDialogType.OnlyChoose, EnumDialogStyle.Normal, CurrentActivity, EnumAnimType.OnlyDialog).SetTitle(PanelDialogTitle)
                                .AddText(string.Format(Loc.GS("[BookStore.ChooseWrongIntrestedStrFormat]"), books[wi].Name, thirdStr))
                                .Show();
                                // A wrong answer only sets the round flag, and LikePercent is left
                                // unchanged.
                                Life.CurrentLife.TriggerBehavior(CurrentActivity + "_" + npcFullName);
                            });
                        }
                    }
                    // Choosing LetMeThink sets no flag, so the round can be opened again.
                    dialog.AddOption(Constant.LocStr.LetMeThink).Show();
                }
                else if (CurrentActivity == EnumActivitiesType.go_bar)
                {
                    var barDB = DatabaseSet.GetDatabase<BarDatabase>();
                    // tags stays null when the NPC has no VehiclePreferences entry, and that null
                    // is passed to GetBarComunicateDrinks.
                    List<string> tags = null;
                    if (npc.data.TagList.ContainsKey(EnumGoodsTag.VehiclePreferences))
                        tags = npc.data.TagList[EnumGoodsTag.VehiclePreferences];
                    List<BarDrinks> drinks = new List<BarDrinks>();

                    // GetBarComunicateDrinks receives the preference tags and the NPC's favourite
                    // drink. The returned list then gets the same ChangeElementIndex(0, index)
                    // call as the coffee-bar list.
                    drinks.AddRange(DatabaseSet.GetDatabase<BarDatabase>().GetBarComunicateDrinks(tags, barDB.Drinks.Find(d => d.GUID == npc.DrinkGuid)));
                    int index = FixedRandom.Range(0, 2);
                    drinks.ChangeElementIndex(0, index);
                    var dialog = DialogFactory.Dialog(EnumDialogType.LeftText, EnumDialogStyle.Normal, EnumActivitiesType.go_bar, EnumAnimType.OnlyDialog)
                        .SetTitle(PanelDialogTitle).AddText(des)
                        .AddText(string.Format(Loc.GS("[Bar.ChooseMayIntrestedStrFormat]"), npcFullName, thirdStr));
                    for (int i = 0; i < drinks.Count; i++)
                    {
                        var drink = drinks[i];
                        long drinkPrice = drink.Price.GetRegionPrice();
                        var name = drink.Name + $"({drinkPrice}{Constant.LocStr.Yuan})";
                        // An option also counts as right when it shares any tag with the drink at
                        // index, so more than one option can be correct.
                        if (i == index || (drink.TagContent.Intersect(drinks[index].TagContent).Count() > 0))//如果在找到了对应的客人喜好，设置成正确的
                        {
                            Debug.Log($"第{i + 1}个是正确答案");
                            dialog.AddOption(name, () =>
                            {
                                // The round flag is set before the money check, so failing to pay
                                // still ends this NPC's round.
                                Life.CurrentLife.TriggerBehavior(CurrentActivity + "_" + npcFullName);

                                // 钱不够
                                if (drinkPrice > LifePlayer.SelfPlayer.Money.Value)
                                {
                                    DialogFactory.Dialog(EnumDialogType.OnlyChoose, EnumDialogStyle.Normal, EnumActivitiesType.go_coffeebar, EnumAnimType.OnlyDialog).SetTitle(PanelDialogTitle)
                                    .AddText(string.Format(Loc.GS("[BookStoreCoffeeBarPanel.NoMoneyToPayWine]"), drink.Name,npcFullName))
                                    .Show();
                                    return;
                                }

                                var recordEqValue = new CommandModifyIntProperty() { TargetID = LifePlayer.SelfPlayer.ID, ModifyPropertyName = "EQ", ModifyValueMin = 1, ModifyValueMax = 10, ResultValueMin = -1, ResultValueMax = -1 };
                                MessageBus.SendCommand(recordEqValue);
                                // Treating the NPC adds 30 to 50 to LikePercent, far more than the
                                // coffee bar's 1 to 10. The money is deducted and billed after the
                                // dialog is queued.
                                npc.LikePercent += FixedRandom.Range(30, 50);
                                SaveNpcData();
                                DialogFactory.Dialog(EnumDialogType.OnlyChoose, EnumDialogStyle.Normal, EnumActivitiesType.go_coffeebar, EnumAnimType.OnlyDialog).SetTitle(PanelDialogTitle)
                                .AddText(string.Format(Loc.GS("[Bar.ChooseRightDrink]"), drink.Name,thirdStr))
                                .Show();
                                LifePlayer.SelfPlayer.MoneyModifyEvent(-drinkPrice);
                                Life.CurrentLife.RecordBill(EnumBillEntry.Recharge, -drinkPrice);
                            });
                        }
                        else
                        {
                            dialog.AddOption(name, () =>
                            {
                                DialogFactory.Dialog(EnumDialogType.OnlyChoose, EnumDialogStyle.Normal, EnumActivitiesType.go_coffeebar, EnumAnimType.OnlyDialog).SetTitle(PanelDialogTitle)
                                .AddText(string.Format(Loc.GS("[Bar.ChooseWrongDrink]"), drink.Name,thirdStr))
                                .Show();
                                Life.CurrentLife.TriggerBehavior(CurrentActivity + "_" + npcFullName);
                            });
                        }
                    }
                    dialog.AddOption(Constant.LocStr.LetMeThink).Show();
                }
            }
            else
            {
                // The notice text depends on the venue and is formatted with the NPC's full name.
                DialogFactory.Dialog(EnumDialogType.OnlyChoose, EnumDialogStyle.Normal, CurrentActivity, EnumAnimType.OnlyDialog).SetTitle(PanelDialogTitle)
                    .AddText(string.Format(CurrentActivity == EnumActivitiesType.go_coffeebar ? Loc.GS("[BookStore.HadCharWithFormat]") : Loc.GS("[Bar.HadDrinksWithFormat]"), npcFullName))
                    .Show();
                return;
            }
        }

        /// <summary>
        /// 要求留号点击
        /// </summary>
        /// <param name="npc"></param>
        private void OnAskNumberClick(SpecificStrangerData npc)
        {
            // One request per NPC, keyed activity_fullname_Number. The flag is set before the roll
            // so a refusal cannot be retried, and it is also the flag that unlocks the ad-friend
            // option in the NPC dialog.
            string npcFullName = npc.GetFullName();
            if (!Life.CurrentLife.IsBehaviorTriggered(CurrentActivity + "_" + npcFullName + "_Number"))
            {
                Life.CurrentLife.TriggerBehavior(CurrentActivity + "_" + npcFullName + "_Number");
                // The roll uses the NPC's LikePercent. The friend path is also taken whenever
                // CustomHelper.DebugClose is false.
                if (CustomHelper.SatisfyProbility(npc.LikePercent) || !CustomHelper.DebugClose)
                {
                    // The new friendship gets a value of 40 to 60, then RemoveNpc takes the NPC
                    // off the panel and out of the saved list.
                    CatLib.App.Make<Influence>().BecomeFriend(npc.data, EnumAppellation.Private, FixedRandom.Range(40, 60));
                    RemoveNpc(npc);
                }
                else
                {
                    DialogFactory.Dialog(EnumDialogType.OnlyChoose, EnumDialogStyle.Normal, EnumActivitiesType.go_coffeebar, EnumAnimType.OnlyDialog).SetTitle(PanelDialogTitle)
                        .AddText(string.Format(Loc.GS("[BookStore.RefuseNumberFormat]"), npcFullName))
                        .Show();
                }
            }
            else
            {
                DialogFactory.Dialog(EnumDialogType.OnlyChoose, EnumDialogStyle.Normal, EnumActivitiesType.go_coffeebar, EnumAnimType.OnlyDialog).SetTitle(PanelDialogTitle)
                    .AddText(Loc.GS("[BookStore.HadAskNumber]"))
                    .Show();
            }
        }

        /// <summary>
        /// 推荐的商品购买操作
        /// </summary>
        /// <param name="item"></param>
        /// <param name="price"></param>
        private void BuyRecomendItem(Item item, int price, int index)
        {
            // When BuyItem returns true, the slot flag is set, a success dialog is shown and the
            // same formatted text is added to history. When it returns false, this method does
            // nothing more.
            if (Life.CurrentLife.BuyItem(item.Name, item, price))
            {
                Life.CurrentLife.TriggerBehavior(CurrentActivity + $"_Buy{index}");
                DialogFactory.Dialog(EnumDialogType.OnlyChoose, EnumDialogStyle.Normal, EnumActivitiesType.go_coffeebar, EnumAnimType.OnlyDialog).SetTitle(PanelDialogTitle)
                    .AddText(string.Format(Loc.GS("[BookStoreCoffeeBar.BuyRecomendItemSuccessFormat]"), item.Name, CustomHelper.MoneyFormat(price)))
                    .Show();
                Life.CurrentLife.HistoryRecordAdd(string.Format(Loc.GS("[BookStoreCoffeeBar.BuyRecomendItemSuccessFormat]"), item.Name, CustomHelper.MoneyFormat(price)));
            }
        }

        /// <summary>
        /// Finds the serialized fields by fixed paths under the form root. UpdateUpItemUI and
        /// LoadNpcUI both build into m_ScrollScrollRect.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            m_TitleLabelTextMeshProUGUI = Transform.Find("Root/Title/TitleLabel").GetComponent<TextMeshProUGUI>();
            m_ScrollScrollRect = Transform.Find("Root/Scroll").GetComponent<ScrollRect>();
            m_LineImage = Transform.Find("Root/Scroll/Line").GetComponent<Image>();
            m_ReturnButton = Transform.Find("Return").GetComponent<Button>();
        }

        /// <summary>
        /// These sub-UI group overrides only forward to the base class.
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

        /// <summary>
        /// These fields come from serialization or from InstallField, and they must be set before
        /// OnOpen uses the title label and the scroll view.
        /// </summary>
        [SerializeField]
        TextMeshProUGUI m_TitleLabelTextMeshProUGUI;
        [SerializeField]
        ScrollRect m_ScrollScrollRect;
        [SerializeField]
        Image m_LineImage;
        [SerializeField]
        Button m_ReturnButton;
    }
}
