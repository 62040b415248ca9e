/*
 * Shows the player's held items as a grid of buttons, filtered by seven category toggles, and
 * opens per-item dialogs that equip, unequip, use, sell, discard or move items into and out of a
 * strong box. OnInit loads prefabs and localized strings, wires the toggles and registers a
 * "BagRefresh" UI message. OnOpen and that message both go through TogRefresh, which finds the
 * toggle that is on and calls BagRefresh. BagRefresh updates the three equip slots, rebuilds the
 * group containers, orders items into the static sortedItemData list and creates one cell per held
 * item and per strong-box item. Each cell opens ItemInfoDialog, whose actions change
 * Life.CurrentLife and then call TogRefresh, so the grid is always rebuilt from current game
 * state.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using System.Collections.Generic;
using SecondLife;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeEvent;
using SecondLife.Game.LifeItem;
using SecondLife.Helper;
using SecondLife.UI;
using WingjoyUtility.Runtime;
using WingjoyEventSource.Runtime.API;
using UnityEngine.U2D;
using SecondLife.Definition;
using UnityEngine.AddressableAssets;
using Cysharp.Threading.Tasks;

namespace HotFixUIForm
{
    /// <summary>
    /// A UI form whose widget fields are filled by InstallField from fixed child paths. All
    /// rebuilding goes through BagRefresh, and every item action ends in TogRefresh.
    /// </summary>
    public class BagPanel : UIFormBase
    {
        private string               UseItemTitle   = CoreMain.Loc.GS("[ItemInfo.Use]");
        private string               BuySuccessTitle = CoreMain.Loc.GS("[BuyItem.BuySuccess]");
        /// <summary>
        /// Used both as the label of the sell option and as the header of the sell-count dialog.
        /// Like the strings around it, it is localized once, when the instance is created.
        /// </summary>
        private string               SellInfoTitle  = CoreMain.Loc.GS("[SellItem.SellTitle]");
        private string               EquipTitle     = CoreMain.Loc.GS("[EquipItem.EquipTitle]");
        private DescriptionDatabase  descriptionDatabase;
        private SpriteAtlas          iconAtlas;
        /// <summary>
        /// togs and togsName are parallel lists. Index i of togs gets its label text from
        /// togsName[i], so AddCompents and the togsName initializer in OnInit must list the
        /// categories in the same order (All, Medicine, Book, Cloth, Equip, Food, Sundry).
        /// </summary>
        private List<Toggle>         togs = new List<Toggle>();
        private List<string>         togsName = new List<string>();
        private GameObject           bagItem;
        private GameObject           bagClothItem;
        private GameObject           bagItemGroup;
        private GameObject           bagTitleItem;
        /// <summary>
        /// Maps each backpack kind to the container its item cells are parented to. OnInit presets
        /// eight keys with null. An entry stays null until BagItemGroupRefresh (All view) or
        /// BagRefresh (filtered view, common group only) instantiates a group for it.
        /// </summary>
        private Dictionary<EnumBackpack, GameObject> bagContent;

        /// <summary>
        /// Header objects that match bagContent key for key. Each header's "tmp" child text shows a
        /// used/capacity count.
        /// </summary>
        private Dictionary<EnumBackpack, GameObject> bagTitle;

        private string               bagDesN        = string.Empty;
        private string               bagDesS        = string.Empty;
        private static int capacity = 0;
        /// <summary>
        /// Static, so shared by every BagPanel instance. It holds each cell created by the last
        /// BagRefresh so the next call can destroy them before building new ones.
        /// </summary>
        private static List<GameObject> bagItems = new List<GameObject>();
        /// <summary>
        /// Static list that SortBagItem clears and SortItem refills in display order. BagRefresh
        /// reads it right after sorting.
        /// </summary>
        private static List<ItemData> sortedItemData = new List<ItemData>();

        /// <summary>
        /// Resolved from the service container on each access instead of being cached in a field.
        /// </summary>
        private IFixedRandom FixedRandom { get { return CatLib.App.Make<IFixedRandom>(); } }
        private IMessageBus MessageBus{ get { return CatLib.App.Make<IMessageBus>(); } }

        /// <summary>
        /// Filled by the out parameter of AddItemInfoCountControl each time a count dialog is
        /// built. Confirm callbacks read countCont.Value.text when pressed, so they see the control
        /// of whichever count dialog was built last.
        /// </summary>
        CountControl countCont = null;

        /// <summary>
        /// Prefabs, atlas and localized strings must be loaded before any refresh runs, because
        /// BagRefresh and the label coloring read them. Toggle listeners and the UI message are
        /// registered last, once those fields exist.
        /// </summary>
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            bagItemGroup = DatabaseSet.GetAsset<GameObject>("bagItemGroup");
            bagItem      = DatabaseSet.GetAsset<GameObject>("BagItem");
            bagTitleItem = DatabaseSet.GetAsset<GameObject>("bagTitleItem");
            bagClothItem = DatabaseSet.GetAsset<GameObject>("BagClothItem");
            bagDesN      = CoreMain.Loc.GS("[BagDes.CommonCount]");
            bagDesS      = CoreMain.Loc.GS("[BagDes.SpecialCount]");
            iconAtlas    = DatabaseSet.GetAsset<SpriteAtlas>("IconAtlas");
            // The eight keys are preset so that the destroy loops and the bagContent[...] lookups
            // in BagRefresh find an entry for each of these kinds, even before any group has been
            // instantiated.
            bagContent = new Dictionary<EnumBackpack, GameObject>
            {
                {EnumBackpack.CommonNum,null},
                {EnumBackpack.Books,null},
                {EnumBackpack.Cloths,null},
                {EnumBackpack.Equip,null},
                {EnumBackpack.Food,null},
                {EnumBackpack.Medicine,null},
                {EnumBackpack.Sundry,null},
                {EnumBackpack.StrongBox,null},
            };
            bagTitle = new Dictionary<EnumBackpack, GameObject>
            {
                {EnumBackpack.CommonNum,null},
                {EnumBackpack.Books,null},
                {EnumBackpack.Cloths,null},
                {EnumBackpack.Equip,null},
                {EnumBackpack.Food,null},
                {EnumBackpack.Medicine,null},
                {EnumBackpack.Sundry,null},
                {EnumBackpack.StrongBox,null},
            };
            // The order must match AddCompents: ChangeTogLabelColor uses the same index into togs
            // and togsName, and TogRefresh passes indices 0 to 6 in this order.
            togsName = new List<string>()
            { 
              CoreMain.Loc.GS("[BagDes.All]"),
              CoreMain.Loc.GS("[BagItem.Medicine]"),
              CoreMain.Loc.GS("[BagItem.Book]"),
              CoreMain.Loc.GS("[BagItem.Cloth]"),
              CoreMain.Loc.GS("[BagItem.Euiqment]"),
              CoreMain.Loc.GS("[BagItem.Food]"),
              CoreMain.Loc.GS("[BagItem.Sundry]"),
            };
            descriptionDatabase = DatabaseSet.GetDatabase<DescriptionDatabase>();
            AddCompents();
            AddAllListener();
            RegistryUIMsg();
        }

        /// <summary>
        /// TogRefresh starts BagRefresh, which is async void, so the fade begins without waiting
        /// for the grid rebuild. The BagReward event with false is raised only after the fade has
        /// finished.
        /// </summary>
        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);
            TogRefresh();
            await UIAnim.ShowFade(GameObject);
            CustomHelper.LifeEventDispatcherRaiseEvent(Constant.UIMsg.BagReward, false);
         }

        public override void OnClose(object userData, Action closeComplete)
        {
            // ClearAssetsInPlace receives this panel, which is the same owner argument passed to
            // every CustomHelper.LoadSprite call in this class.
            base.OnClose(userData, closeComplete);
            CustomHelper.ClearAssetsInPlace(this);
        }

        /// <summary>
        /// 道具根据可用性分类(按装备道具表优先排序)
        /// </summary>
        private void SortBagItem()
        {
            // The list is shared and static, so it is cleared first; otherwise each refresh would
            // append duplicates of the previous order.
            sortedItemData.Clear();
            List<ItemData> data = new List<ItemData>();
            // A prisoner sees prison items first, each group sorted by category. Example: held [A
            // non-prison food, B prison medicine] becomes [B, A]. A non-prisoner gets one
            // category-sorted pass over all held items.
            if (LifePlayer.SelfPlayer.IsPrisoner())
            {
                data.AddRange(Life.CurrentLife.HoldItems.FindAll(o => o.IsPrison));
                SortItem(data);
                data.Clear();
                data.AddRange(Life.CurrentLife.HoldItems.FindAll(o => !o.IsPrison));
                SortItem(data);
            }
            else
            {
                data.AddRange(Life.CurrentLife.HoldItems);
                SortItem(data);
            }
        }
        
        /// <summary>
        /// Appends items from lis in ten independent passes: equipped digital products, medicine,
        /// books, cloths, unequipped digital products, unequipped strong boxes, bags, lucky data of
        /// Equip type, food, sundry. Each pass keeps the input order. An item matching several
        /// conditions is appended once per matching pass. An item matching none is not appended and
        /// gets no cell in the held-item part of the grid.
        /// </summary>
        public void SortItem(List<ItemData> lis)
        {
            for(int i=0;i<lis.Count;i++)
            {
                if (lis[i] is DigitalProductItemData && (lis[i] as DigitalProductItemData).IsEquip)
                {
                    sortedItemData.Add(lis[i]);

                }
            }
            for (int i = 0; i < lis.Count; i++)
            {
                if (lis[i].backpackItemType == EnumBackpackItemType.Medicine)
                {
                    sortedItemData.Add(lis[i]);

                }
            }
            for (int i = 0; i < lis.Count; i++)
            {
                if (lis[i].backpackItemType == EnumBackpackItemType.Books)
                {
                    sortedItemData.Add(lis[i]);

                }
            }
            for (int i = 0; i < lis.Count; i++)
            {
                if (lis[i].backpackItemType == EnumBackpackItemType.Cloths)
                {
                    sortedItemData.Add(lis[i]);

                }
            }
            for (int i = 0; i < lis.Count; i++)
            {
                if (lis[i] is DigitalProductItemData && !(lis[i] as DigitalProductItemData).IsEquip)
                {
                    sortedItemData.Add(lis[i]);

                }
            }
            for (int i = 0; i < lis.Count; i++)
            {
                // An equipped StrongBoxData is not added by this pass. A pattern variable named
                // data is legal here because each for body is its own scope.
                if (lis[i] is StrongBoxData data && !data.IsEquip)
                {
                    sortedItemData.Add(lis[i]);
                }
            }
            for (int i = 0; i < lis.Count; i++)
            {
                // Bags are added whether equipped or not. BagRefresh later destroys the cell of an
                // equipped bag, because the bag appears in the equip slot instead.
                if (lis[i] is BagData )
                {
                    sortedItemData.Add(lis[i]);

                }
            }
            for (int i = 0; i < lis.Count; i++)
            {
                // Only LuckyData whose backpackItemType is Equip is placed in this position. Other
                // LuckyData is placed by the food or sundry passes, if its type matches them.
                if (lis[i] is LuckyData data && data.backpackItemType == EnumBackpackItemType.Equip)
                {
                    sortedItemData.Add(lis[i]);

                }
            }
            for (int i = 0; i < lis.Count; i++)
            {
                if (lis[i].backpackItemType == EnumBackpackItemType.Food)
                {
                    sortedItemData.Add(lis[i]);
                }
            }
            for (int i = 0; i < lis.Count; i++)
            {
                if (lis[i].backpackItemType == EnumBackpackItemType.Sundry)
                {
                    sortedItemData.Add(lis[i]);
                }
            }
        }

        /// <summary>
        /// 背包物品组刷新
        /// </summary>
        private void BagItemGroupRefresh()
        {
            // Rebuilds the All view's headers and groups. The common header and group are created
            // first so they sit at the top of the content. Then a header and group are created for
            // each deposit kind that has positive capacity, except Bag. The code assumes every key
            // in bagDeposits also exists in PlayerCapacity.
            Dictionary<EnumBackpack, int> num = Life.CurrentLife.PlayerCapacity;
            foreach (var kv in bagContent)
                UnityEngine.Object.Destroy(kv.Value);
            foreach (var kv in bagTitle)
                UnityEngine.Object.Destroy(kv.Value);
            // Common capacity is the sum of the Bag and CommonNum capacities. That sum, x, is the
            // denominator of the common header.
            bagTitle[EnumBackpack.CommonNum] = UnityEngine.Object.Instantiate(bagTitleItem, m_ContentRectTransform);
            bagContent[EnumBackpack.CommonNum] = UnityEngine.Object.Instantiate(bagItemGroup, m_ContentRectTransform);
            int x = (num[EnumBackpack.Bag] + num[EnumBackpack.CommonNum]);
            Life.CurrentLife.RefreshBagDeposits();
            // userCount counts held entries that end up in the common area: all held items minus
            // those deposited into special groups. StrongBox deposits are skipped because box
            // items are counted separately. Example: 10 held, deposits Books 2, Equip 1, StrongBox
            // 3 gives 10 - 2 - 1 = 7.
            int userCount = Life.CurrentLife.HoldItems.Count;
            foreach (var kv in Life.CurrentLife.bagDeposits)
            {
                if (kv.Key != EnumBackpack.StrongBox)
                    userCount -= kv.Value;
            }
            // 背包装备占用格子
            if (Life.CurrentLife.EquipBag != null)
            {
                // An equipped bag takes one unit from the Equip deposit if there is any, otherwise
                // one from the common count. Continuing the example: Equip 1 becomes 0 and
                // userCount stays 7.
                if (Life.CurrentLife.bagDeposits[EnumBackpack.Equip] > 0)
                    Life.CurrentLife.bagDeposits[EnumBackpack.Equip] -= 1;
                else
                    userCount -= 1;
            }
            // 放在保险柜内道具
            Life.CurrentLife.bagDeposits[EnumBackpack.StrongBox] = Life.CurrentLife.HoldBoxItem.Count;
            // 保险柜装备占用格子
            if (Life.CurrentLife.EquipBox != null)
            {
                // The equipped strong box follows the same rule. In the example the Equip deposit
                // is now 0, so userCount drops to 6. The StrongBox deposit was just overwritten
                // with the box item count, after the subtraction loop that ignored it.
                if (Life.CurrentLife.bagDeposits[EnumBackpack.Equip] > 0)
                    Life.CurrentLife.bagDeposits[EnumBackpack.Equip] -= 1;
                else
                    userCount -= 1;
            }
            // The size 50 bold markup enlarges the used/capacity part of the header.
            bagTitle[EnumBackpack.CommonNum].transform.Find("tmp").GetComponent<TextMeshProUGUI>().text = $"{CoreMain.Loc.GS("[BagItem.ComnomCapacity]")}   <b><size=50>{userCount}/{x}</b>";
            // kv.Value is the number of items deposited in that kind. The header shows it over
            // that kind's capacity, for example "2/3".
            foreach (var kv in Life.CurrentLife.bagDeposits)
            {
                if (num[kv.Key] > 0 && kv.Key != EnumBackpack.Bag)
                {
                    bagTitle[kv.Key] = UnityEngine.Object.Instantiate(bagTitleItem, m_ContentRectTransform);
                    bagContent[kv.Key] = UnityEngine.Object.Instantiate(bagItemGroup, m_ContentRectTransform);
                    TextMeshProUGUI tmp = bagTitle[kv.Key].transform.Find("tmp").GetComponent<TextMeshProUGUI>();
                    string xcount = $"{kv.Value}/{num[kv.Key]}";
                    if (kv.Key == EnumBackpack.Equip)
                    {
                        // The count of Equip-type items excludes the equipped bag and box, which
                        // sit in their own slots.
                        int equipCount = Life.CurrentLife.GetEnumBackpackItemTypeCount(EnumBackpackItemType.Equip);
                        if (Life.CurrentLife.EquipBag != null)
                            equipCount -= 1;
                        if (Life.CurrentLife.EquipBox != null)
                            equipCount -= 1;
                        // When equip items reach or exceed the Equip capacity, the Equip header
                        // shows full ("3/3") and the common header is lowered by the unused Equip
                        // slots. Example: capacity 3, deposit 1, equipCount 4 gives "3/3", and the
                        // common count becomes userCount - (3 - 1).
                        if (equipCount >= num[kv.Key])
                        {
                            xcount = $"{num[kv.Key]}/{num[kv.Key]}";
                            bagTitle[EnumBackpack.CommonNum].transform.Find("tmp").GetComponent<TextMeshProUGUI>().text = $"{CoreMain.Loc.GS("[BagItem.ComnomCapacity]")}   <b><size=50>{userCount-(num[kv.Key] - kv.Value)}/{x}</b>";
                        }
                    }
                    // Each special header formats SpecialCapacity with that category's localized
                    // name. A kind without a case keeps the prefab's text.
                    switch (kv.Key)
                    {
                        case EnumBackpack.Books:
                            tmp.text = string.Format(CoreMain.Loc.GS("[BagItem.SpecialCapacity]"), CoreMain.Loc.GS("[BagItem.Book]")) + $"   <b><size=50>{xcount}</b>"; break;
                        case EnumBackpack.Cloths:
                            tmp.text = string.Format(CoreMain.Loc.GS("[BagItem.SpecialCapacity]"), CoreMain.Loc.GS("[BagItem.Cloth]")) + $"   <b><size=50>{xcount}</b>"; break;
                        case EnumBackpack.Equip:
                            tmp.text = string.Format(CoreMain.Loc.GS("[BagItem.SpecialCapacity]"), CoreMain.Loc.GS("[BagItem.Euiqment]")) + $"   <b><size=50>{xcount}</b>"; break;
                        case EnumBackpack.Food:
                            tmp.text = string.Format(CoreMain.Loc.GS("[BagItem.SpecialCapacity]"), CoreMain.Loc.GS("[BagItem.Food]")) + $"   <b><size=50>{xcount}</b>"; break;
                        case EnumBackpack.Medicine:
                            tmp.text = string.Format(CoreMain.Loc.GS("[BagItem.SpecialCapacity]"), CoreMain.Loc.GS("[BagItem.Medicine]")) + $"   <b><size=50>{xcount}</b>"; break;
                        case EnumBackpack.Sundry:
                            tmp.text = string.Format(CoreMain.Loc.GS("[BagItem.SpecialCapacity]"), CoreMain.Loc.GS("[BagItem.Sundry]")) + $"   <b><size=50>{xcount}</b>"; break;
                        case EnumBackpack.StrongBox:
                            tmp.text = string.Format(CoreMain.Loc.GS("[BagItem.SpecialCapacity]"), CoreMain.Loc.GS("[BagPanelnPanel.StrongBoxT]")) + $"   <b><size=50>{xcount}</b>"; break;
                    }
                }
            }
        }

        public async UniTask BagEquipRefresh()
        {
            // Both slot buttons start hidden with their placeholder icons shown. A button replaces
            // its placeholder only when an item is equipped and its icon has loaded. The cloth
            // slot is reset to its placeholder here and no later branch in this method changes it.
            m_bagBtnButton.gameObject.SetActive(false);
            m_clothBtnButton.gameObject.SetActive(false);
            m_boxBtnButton.gameObject.SetActive(false);
            m_bagiconImage.gameObject.SetActive(true);
            m_clothiconImage.gameObject.SetActive(true);
            m_boxiconImage.gameObject.SetActive(true);

            // 背包装备
            if (Life.CurrentLife.EquipBag != null)
            {
                // The equipped bag's icon is looked up in the item database by its type and GUID,
                // then loaded into the button's own Image at 200x200.
                var temp = DatabaseSet.GetDatabase<ItemDatabase>().
                GetItemWithTypeAndID(Life.CurrentLife.EquipBag.ItemType, Life.CurrentLife.EquipBag.GUID);
                var village = m_bagBtnButton.gameObject.GetComponent<Image>();
                await CustomHelper.LoadSprite(temp.Icon, village, new Vector2(200f, 200f),
                    (sp) =>
                    {
                        m_bagiconImage.gameObject.SetActive(false);
                        m_bagBtnButton.gameObject.SetActive(true);
                        // Existing listeners are removed before a new one is added; without this,
                        // every refresh would stack another click handler on the same button. The
                        // handler reads EquipBag when clicked, not the value at refresh time.
                        m_bagBtnButton.onClick.RemoveAllListeners();
                        m_bagBtnButton.interactable = true;
                        CustomHelper.AddListenerWithAudio(m_bagBtnButton, () =>
                        {
                            ItemInfoDialog(Life.CurrentLife.EquipBag);
                        });
                        // A prisoner can see the equipped slot but cannot open its dialog.
                        if(LifePlayer.SelfPlayer.IsPrisoner())
                            m_bagBtnButton.interactable = false;
                    }, default, this);
            }
            // 保险柜装备
            if (Life.CurrentLife.EquipBox != null)
            {
                var temp = DatabaseSet.GetDatabase<ItemDatabase>().
                GetItemWithTypeAndID(Life.CurrentLife.EquipBox.ItemType, Life.CurrentLife.EquipBox.GUID);
                var village = m_boxBtnButton.gameObject.GetComponent<Image>();
                // Awaited after the bag icon, so the strong box slot is filled only once the bag
                // icon load has completed.
                await CustomHelper.LoadSprite(temp.Icon, village, new Vector2(200f, 200f),
                    (sp) =>
                    {
                        m_boxiconImage.gameObject.SetActive(false);
                        m_boxBtnButton.gameObject.SetActive(true);
                        m_boxBtnButton.onClick.RemoveAllListeners();
                        m_boxBtnButton.interactable = true;
                        CustomHelper.AddListenerWithAudio(m_boxBtnButton, () =>
                        {
                            ItemInfoDialog(Life.CurrentLife.EquipBox);
                        });
                        if (LifePlayer.SelfPlayer.IsPrisoner())
                            m_boxBtnButton.interactable = false;
                    }, default, this);
            }
        }

        /// <summary>
        /// Awaits the equip slots first, then rebuilds the grid. IsALl selects the grouped All
        /// view. Otherwise only items whose backpackItemType equals the argument are shown, in a
        /// single common group without headers. The default argument is Books.
        /// </summary>
        public async void BagRefresh(EnumBackpackItemType backpackItemType = EnumBackpackItemType.Books,bool IsALl=false)
        {
            await BagEquipRefresh();
            if (IsALl)
            {
                // The All view gets per-kind headers and groups through BagItemGroupRefresh.
                BagItemGroupRefresh();
            }
            else
            {
                // The filtered view destroys every header and group and recreates only the common
                // container. The other bagContent entries still reference destroyed objects, which
                // the placement test below never uses because it also requires IsALl.
                foreach (var kv in bagContent)
                    UnityEngine.Object.Destroy(kv.Value);
                foreach (var kv in bagTitle)
                    UnityEngine.Object.Destroy(kv.Value);
                bagContent[EnumBackpack.CommonNum] = UnityEngine.Object.Instantiate(bagItemGroup, m_ContentRectTransform);
            }
            // Sorting must come after the groups exist and before cells are created, since
            // placement walks sortedItemData in order.
            SortBagItem();
            for(int i = 0; i < bagItems.Count; i++)
            {
                // Old cells are destroyed immediately, and the shared list is then emptied so it
                // holds only this pass's cells.
                UnityEngine.Object.DestroyImmediate(bagItems[i]);
            }
            bagItems.Clear();
            for (int i = 0; i < sortedItemData.Count; i++)
            {
                if (IsALl||sortedItemData[i].backpackItemType == backpackItemType)
                {
                    ItemData temp1 = sortedItemData[i];
                    GameObject newItem = null;
                    // In the All view an item goes to its own kind's group while that group has
                    // fewer children than the kind's capacity, and otherwise overflows into the
                    // common group. Example: Books capacity 2 and three books puts the first two
                    // in Books and the third in common. The filtered view always uses the common
                    // group.
                    if (bagContent[temp1.Backpack] != null & IsALl && bagContent[temp1.Backpack].GetComponent<RectTransform>().childCount < Life.CurrentLife.PlayerCapacity[temp1.Backpack])
                    {
                        // Cloth items use a separate prefab that has an extra ClothImage child for
                        // the cloth's own picture.
                        if (temp1 is ClothBagData)
                        {
                            newItem = UnityEngine.Object.Instantiate(bagClothItem, bagContent[temp1.Backpack].GetComponent<RectTransform>());
                        }
                        else
                        {
                            newItem = UnityEngine.Object.Instantiate(bagItem, bagContent[temp1.Backpack].GetComponent<RectTransform>());
                        }
                    }
                    else
                    {
                        if (temp1 is ClothBagData)
                        {
                            newItem = UnityEngine.Object.Instantiate(bagClothItem, bagContent[EnumBackpack.CommonNum].GetComponent<RectTransform>());
                        }
                        else
                        {
                            newItem = UnityEngine.Object.Instantiate(bagItem, bagContent[EnumBackpack.CommonNum].GetComponent<RectTransform>());
                        }
                    }
                    newItem.SetActive(true);
                    bagItems.Add(newItem);
                    // The cell prefab must have an "itemCount" child and an "ItemTextp/itemName"
                    // child, or Find returns null and GetComponent throws.
                    var itemCount = newItem.transform.Find("itemCount").GetComponent<TextMeshProUGUI>();
                    var itemName = newItem.transform.Find("ItemTextp").Find("itemName").GetComponent<TextMeshProUGUI>();
                    // While imprisoned, non-prison items are shown masked and cannot be clicked,
                    // though they still take a grid position.
                    if (LifePlayer.SelfPlayer.IsPrisoner() && !temp1.IsPrison)
                    {
                        newItem.transform.Find("Mask").gameObject.SetActive(true);
                        newItem.GetComponent<Button>().interactable = false;
                    }
                    // Cells whose GUID equals this literal get the lottery name and an atlas
                    // sprite instead of a database icon. continue skips the database lookup and
                    // the equip markers.
                    if (temp1.GUID == "caipiao")
                    {
                        itemName.text = CoreMain.Loc.GS("[ItemInfo.LotteryName]");
                        itemCount.text = sortedItemData[i].HoldCount.ToString();
                        newItem.transform.Find("Image").GetComponent<Image>().sprite = iconAtlas.GetSprite("icon_Goods_Lottery");
                        var btn = newItem.GetComponent<Button>();
                        btn.onClick.RemoveAllListeners();
                        CustomHelper.AddListenerWithAudio(btn, () =>
                        {
                            ItemInfoDialog(temp1);
                        });
                        continue;
                    }
                    // Card items also take an atlas sprite and skip the database lookup, since the
                    // dialog builds their Item itself.
                    if(temp1.ItemType == EnumItemType.Card)
                    {
                        itemName.text = temp1.Name;
                        itemCount.text = sortedItemData[i].HoldCount.ToString();
                        newItem.transform.Find("Image").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_CardPackIcon");
                        var btn = newItem.GetComponent<Button>();
                        btn.onClick.RemoveAllListeners();
                        CustomHelper.AddListenerWithAudio(btn, () =>
                        {
                            ItemInfoDialog(temp1);
                        });
                        continue;
                    }
                    // Every other item needs an ItemDatabase entry for its type and GUID; dev.Icon
                    // is read without a null check.
                    Item dev = DatabaseSet.GetDatabase<ItemDatabase>().GetItemWithTypeAndID(temp1.ItemType, temp1.GUID);
                    ClothBagData data = temp1 as ClothBagData;
                    if (data != null)
                    {
                        // Sprite loads are not awaited (Forget), so names, counts and listeners
                        // are set while the images are still loading.
                        CustomHelper.LoadSprite(Life.CurrentLife.GetAdClothVersionIcon(data.Cloth), newItem.transform.Find("ClothImage").GetComponent<Image>(), new Vector2(180.3f, 180.3f), null, default, this).Forget();
                    }
                    CustomHelper.LoadSprite(dev.Icon, newItem.transform.Find("Image").GetComponent<Image>(), new Vector2(180.3f, 180.3f), null, default, this).Forget();
                    var btn1 = newItem.GetComponent<Button>();
                    btn1.onClick.RemoveAllListeners();
                    CustomHelper.AddListenerWithAudio(btn1, () =>
                    {
                        ItemInfoDialog(temp1);
                    });
                    itemName.text = temp1.Name;
                    itemCount.text = sortedItemData[i].HoldCount.ToString();
                    // The held count is shown for every item. An equipped digital product shows
                    // the EquipIcon badge and a worn cloth shows ClothIcon.
                    if (sortedItemData[i] is DigitalProductItemData equipMent)
                    {
                        if (equipMent.IsEquip)
                        {
                            newItem.transform.Find("EquipIcon").gameObject.SetActive(true);
                        }
                    }
                    else if (sortedItemData[i] is BagData bag)
                    {
                        // An equipped bag's cell is destroyed because the bag is shown in the
                        // equip slot. Destroy is deferred to the end of the frame, so the cell
                        // still counts toward childCount in later capacity checks of this same
                        // pass.
                        if (bag.IsEquip)
                            UnityEngine.Object.Destroy(newItem);
                    }
                    else if (sortedItemData[i] is StrongBoxData box)
                    {
                        if (box.IsEquip)
                            UnityEngine.Object.Destroy(newItem);
                    }
                    else if(sortedItemData[i] is ClothBagData cloth)
                    {
                        if (cloth.IsEquip)
                            newItem.transform.Find("ClothIcon").gameObject.SetActive(true);
                    }
                }
            }
            // Strong-box items come from HoldBoxItem, not from sortedItemData. They are appended
            // after all held items in their stored order and show BoxHoldCount instead of
            // HoldCount.
            for(int i = 0; i < Life.CurrentLife.HoldBoxItem.Count; i++)
            {
                ItemData item = Life.CurrentLife.HoldBoxItem[i];
                if (IsALl || item.backpackItemType == backpackItemType)
                {
                    ItemData temp1 = item;
                    GameObject newItem = null;
                    // In the All view a box item goes to the StrongBox group whenever that group
                    // exists, with no capacity check. Otherwise it tries its own kind's group
                    // under the capacity rule, and then falls back to the common group.
                    if (bagContent[EnumBackpack.StrongBox] != null & IsALl)
                    {
                        if (temp1 is ClothBagData)
                        {
                            newItem = UnityEngine.Object.Instantiate(bagClothItem, bagContent[EnumBackpack.StrongBox].GetComponent<RectTransform>());
                        }
                        else
                        {
                            newItem = UnityEngine.Object.Instantiate(bagItem, bagContent[EnumBackpack.StrongBox].GetComponent<RectTransform>());
                        }
                    }
                    else if (bagContent[temp1.Backpack] != null & IsALl && bagContent[temp1.Backpack].GetComponent<RectTransform>().childCount < Life.CurrentLife.PlayerCapacity[temp1.Backpack])
                    {
                        if (temp1 is ClothBagData)
                        {
                            newItem = UnityEngine.Object.Instantiate(bagClothItem, bagContent[temp1.Backpack].GetComponent<RectTransform>());
                        }
                        else
                        {
                            newItem = UnityEngine.Object.Instantiate(bagItem, bagContent[temp1.Backpack].GetComponent<RectTransform>());
                        }
                    }
                    else
                    {
                        if (temp1 is ClothBagData)
                        {
                            newItem = UnityEngine.Object.Instantiate(bagClothItem, bagContent[EnumBackpack.CommonNum].GetComponent<RectTransform>());
                        }
                        else
                        {
                            newItem = UnityEngine.Object.Instantiate(bagItem, bagContent[EnumBackpack.CommonNum].GetComponent<RectTransform>());
                        }
                    }
                    newItem.SetActive(true);
                    bagItems.Add(newItem);
                    var itemCount = newItem.transform.Find("itemCount").GetComponent<TextMeshProUGUI>();
                    var itemName = newItem.transform.Find("ItemTextp").Find("itemName").GetComponent<TextMeshProUGUI>();
                    // The BoxIcon badge marks cells that come from the strong box.
                    newItem.transform.Find("BoxIcon").gameObject.SetActive(true);
                    if (LifePlayer.SelfPlayer.IsPrisoner() && !temp1.IsPrison)
                    {
                        newItem.transform.Find("Mask").gameObject.SetActive(true);
                        newItem.GetComponent<Button>().interactable = false;
                    }
                    if (temp1.GUID == "caipiao")
                    {
                        itemName.text = CoreMain.Loc.GS("[ItemInfo.LotteryName]");
                        itemCount.text = item.BoxHoldCount.ToString();
                        newItem.transform.Find("Image").GetComponent<Image>().sprite = iconAtlas.GetSprite("icon_Goods_Lottery");
                        var btn = newItem.GetComponent<Button>();
                        btn.onClick.RemoveAllListeners();
                        CustomHelper.AddListenerWithAudio(btn, () =>
                        {
                            ItemInfoDialog(temp1);
                        });
                        continue;
                    }
                    if (temp1.ItemType == EnumItemType.Card)
                    {
                        itemName.text = temp1.Name;
                        itemCount.text = item.BoxHoldCount.ToString();
                        newItem.transform.Find("Image").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_CardPackIcon");
                        var btn = newItem.GetComponent<Button>();
                        btn.onClick.RemoveAllListeners();
                        CustomHelper.AddListenerWithAudio(btn, () =>
                        {
                            ItemInfoDialog(temp1);
                        });
                        continue;
                    }
                    Item dev = DatabaseSet.GetDatabase<ItemDatabase>().GetItemWithTypeAndID(temp1.ItemType, temp1.GUID);
                    ClothBagData data = temp1 as ClothBagData;
                    if (data != null)
                    {
                        CustomHelper.LoadSprite(Life.CurrentLife.GetAdClothVersionIcon(data.Cloth), newItem.transform.Find("ClothImage").GetComponent<Image>(), new Vector2(180.3f, 180.3f), null, default, this).Forget();
                    }
                    CustomHelper.LoadSprite(dev.Icon, newItem.transform.Find("Image").GetComponent<Image>(), new Vector2(180.3f, 180.3f), null, default, this).Forget();
                    var btn1 = newItem.GetComponent<Button>();
                    btn1.onClick.RemoveAllListeners();
                    CustomHelper.AddListenerWithAudio(btn1, () =>
                    {
                        // Passing true makes the dialog use BoxHoldCount and offer only the
                        // take-out action.
                        ItemInfoDialog(temp1,true);
                    });
                    itemName.text = temp1.Name;
                    itemCount.text = item.BoxHoldCount.ToString();
                }
            }
        }

        /// <summary>
        /// The add order defines the index each toggle has in ChangeTogLabelColor and must match
        /// togsName.
        /// </summary>
        private void AddCompents()
        {
            togs.Add(m_ToggleAllToggle);
            togs.Add(m_ToggleMedicineToggle);
            togs.Add(m_ToggleBookToggle);
            togs.Add(m_ToggleClothToggle);
            togs.Add(m_ToggleEquipToggle);
            togs.Add(m_ToggleFoodToggle);
            togs.Add(m_ToggleSundriesToggle);
        }

        private void RegistryUIMsg()
        {
            // Any sender of the "BagRefresh" UI message rebuilds the grid for whichever category
            // is currently selected.
            RegisterUIMessageReceiver("BagRefresh", (o) =>
            {
                TogRefresh();
            });
        }

        /// <summary>
        /// The first toggle found on decides the view, checked in the same order as togs. If none
        /// is on, nothing is rebuilt. Unlike the toggle listeners, this path plays no sound.
        /// </summary>
        private void TogRefresh()
        {
            if (m_ToggleAllToggle.isOn)
            {
                BagRefresh(IsALl: true);
                ChangeTogLabelColor(0);
            }
            else if (m_ToggleMedicineToggle.isOn)
            {
                BagRefresh(EnumBackpackItemType.Medicine);
                ChangeTogLabelColor(1);
            }
            else if (m_ToggleBookToggle.isOn)
            {
                BagRefresh(EnumBackpackItemType.Books);
                ChangeTogLabelColor(2);
            }
            else if (m_ToggleClothToggle.isOn)
            {
                BagRefresh(EnumBackpackItemType.Cloths);
                ChangeTogLabelColor(3);
            }
            else if (m_ToggleEquipToggle.isOn)
            {
                BagRefresh(EnumBackpackItemType.Equip);
                ChangeTogLabelColor(4);
            }
            else if (m_ToggleFoodToggle.isOn)
            {
                BagRefresh(EnumBackpackItemType.Food);
                ChangeTogLabelColor(5);
            }
            else if (m_ToggleSundriesToggle.isOn)
            {
                BagRefresh(EnumBackpackItemType.Sundry);
                ChangeTogLabelColor(6);
            }
        }

        private void AddDialogOption(DialogObject dia, ItemData data ,Item info,string itemName,int ItemCount,int sellPrice,bool isOutTime,bool isBox = false)
        {
            // flag decides whether Use is offered, changeE whether Sell is offered, and unequip
            // whether Put-in-box is offered. Type branches below clear them; for example, any
            // equipped item clears unequip.
            bool flag = true;
            bool changeE = true;
            bool unequip = true;
            // A prisoner cannot sell a prison item.
            if (LifePlayer.SelfPlayer.IsPrisoner()&& data.IsPrison)
            {
                changeE = false;
            }
            // Box view returns early with only Take out and Cancel, so none of the equip, use,
            // sell or put-in-box options apply to box items.
            if(isBox)
            {
                changeE = false;
                flag = false;
                // 从保险柜取出物品
                dia.AddOption(CoreMain.Loc.GS("[BagPanelnPanel.TakeFStrongBox]"), () =>
                {
                    // A single item is taken out at once. A larger count opens a second dialog
                    // with a count control whose text starts at "1" and is parsed when confirmed.
                    if (ItemCount == 1)
                    {
                        OnBtnUnPutBox(data, info, 1);
                    }
                    else
                    {
                        DialogObject UseItemDia = DialogFactory.Dialog(EnumDialogType.Normal, EnumDialogStyle.MaxWindow);
                        UseItemDia.HeaderLabel.text = CoreMain.Loc.GS("[BagPanelnPanel.StrongBoxT]");
                        UseItemDia.SetTitle(itemName);
                        if (data is ClothBagData d)
                        {
                            UseItemDia.AddClothImageReferenceAfterTitle(info.Icon, Life.CurrentLife.GetAdClothVersionIcon(d.Cloth));
                        }
                        else
                        {
                            UseItemDia.AddImageReferenceAfterTitle(info.Icon);
                        }
                        UseItemDia.AddText(CoreMain.Loc.GS("[ItemInfo.Count]") + "：" + ItemCount);
                        if (ItemCount == 1)
                        {
                            UseItemDia.AddOption(CoreMain.Loc.GS("[BagPanelnPanel.TakeFStrongBox]"), () =>
                            {
                                OnBtnUnPutBox(data, info, 1);
                            });
                        }
                        else
                        {
                            DialogObjectExtensions.AddOption(UseItemDia.AddItemInfoCountControl(1,1, ItemCount,(n)=> { }, out countCont), CoreMain.Loc.GS("[BagPanelnPanel.TakeFStrongBox]"), () =>
                            {
                                OnBtnUnPutBox(data, info,int.Parse(countCont.Value.text));
                            });
                            // The text is set after AddOption has filled countCont, so the control
                            // shows 1 before the user changes it.
                            countCont.Value.text = "1";
                        }
                        UseItemDia.AddOption(Constant.LocStr.Cancel, null).Show();
                    }
                });
                dia.AddOption(Constant.LocStr.Cancel, null);
                return;
            }
            // An expired item gets a Discard option instead of Use or Sell. Discarding goes
            // through OnBtnSell with price 0, so the item is removed without payment.
            if (isOutTime&&!isBox)
            {
                changeE = false;
                flag = false;
                // 抛弃过期物品
                dia.AddOption(CoreMain.Loc.GS("[BagPanelnPanel.DiscardT]"), () =>
                {
                    if (ItemCount == 1)
                    {
                        OnBtnSell(data, info, 0, 1);
                    }
                    else
                    {
                        DialogObject abandonedItemDia = DialogFactory.Dialog(EnumDialogType.Normal, EnumDialogStyle.MaxWindow);
                        abandonedItemDia.SetHeader(CoreMain.Loc.GS("[BagPanelnPanel.DiscardT]"));
                        abandonedItemDia.SetTitle(itemName).AddImageReferenceAfterTitle(info.Icon);
                        abandonedItemDia.AddText(CoreMain.Loc.GS("[ItemInfo.Count]") + "：" + ItemCount);
                        if (ItemCount == 1)
                        {
                            abandonedItemDia.AddOption(CoreMain.Loc.GS("[BagPanelnPanel.DiscardT]"), () =>
                            {
                                OnBtnSell(data, info, 0, 1);
                            });
                        }
                        else
                        {
                            DialogObjectExtensions.AddOption(abandonedItemDia.AddItemInfoCountControl(1,1, ItemCount,(n) => { }, out countCont), CoreMain.Loc.GS("[BagPanelnPanel.DiscardT]"), () =>
                            {
                                OnBtnSell(data, info, 0, int.Parse(countCont.Value.text));
                            });
                            countCont.Value.text = "1";
                        }
                        abandonedItemDia.AddOption(Constant.LocStr.Cancel, null).Show();
                    }
                });
            }
            // Digital products toggle between Equip and Unequip. Equipped ones cannot be put in
            // the box, and none of them reach the Use option.
            if(data is DigitalProductItemData d1)
            {
                if (d1.IsEquip)
                {
                    dia.AddOption(CoreMain.Loc.GS("[ItemInfo.UnEquip]"), () =>
                    {
                        OnBtnUnEquip(data);
                    });
                    unequip = false;
                }
                else
                {
                    dia.AddOption(CoreMain.Loc.GS("[ItemInfo.Equip]"), () =>
                    {
                        OnBtnEquip(data);
                    });
                }
                flag = false;
            }
            else if (data is BagData d2)
            {
                // Bags offer Equip or Unequip. An equipped bag can be neither sold nor put in the
                // box.
                if (!isBox)
                {
                    if (d2.IsEquip)
                    {
                        dia.AddOption(CoreMain.Loc.GS("[ItemInfo.UnEquip]"), () =>
                        {
                            OnBtnUnEquip(data);
                        });
                        unequip = false;
                        changeE = false;
                    }
                    else
                    {
                        dia.AddOption(CoreMain.Loc.GS("[ItemInfo.Equip]"), () =>
                        {
                            OnBtnEquip(data);
                        });
                    }
                }
                flag = false;
            }
            else if (data is LuckyData)
            {

            }
            else if (data is ClothBagData d3)
            {
                // Cloths offer Wear or Take off, using their own localized labels.
                if (!isBox)
                {
                    if (d3.IsEquip)
                    {
                        dia.AddOption(CoreMain.Loc.GS("[BagPanelnPanel.TakeoffT]"), () =>
                        {
                            OnBtnUnEquip(data);
                        });
                        unequip = false;
                    }
                    else
                    {
                        dia.AddOption(CoreMain.Loc.GS("[BagPanelnPanel.ClothingT]"), () =>
                        {
                            OnBtnEquip(data);
                        });
                        // A non-career cloth whose gender or life stage differs from the player's
                        // makes the dialog's first option non-interactable.
                        if (!d3.Cloth.IsCareerCloth)
                        {
                            if (d3.Cloth.Gender != LifePlayer.SelfPlayer.Gender || d3.Cloth.LifeStage != LifePlayer.SelfPlayer.LifeStage)
                            {
                                dia.Options[0].interactable = false;
                            }
                        }
                    }
                }
                flag = false;
                // Career cloths can never be put in the box or sold, whether worn or not.
                if (d3.Cloth.IsCareerCloth)
                {
                    unequip = false;
                    changeE = false;
                }
            }
            else if (data is StrongBoxData d4)
            {
                // Strong boxes follow the bag rules. An equipped box can be neither sold nor put
                // in the box.
                if (!isBox)
                {
                    if (d4.IsEquip)
                    {
                        dia.AddOption(CoreMain.Loc.GS("[ItemInfo.UnEquip]"), () =>
                        {
                            OnBtnUnEquip(data);
                        });
                        unequip = false;
                        changeE = false;
                    }
                    else
                    {
                        dia.AddOption(CoreMain.Loc.GS("[ItemInfo.Equip]"), () =>
                        {
                            OnBtnEquip(data);
                        });
                    }
                }
                flag = false;
            }
            else if (data is CardItemData)
            {
                if (!isBox)
                {
                    dia.AddOption(CoreMain.Loc.GS("[BagPanelnPanel.CardOpenT]"), () =>
                    {
                        // Opening is refused when more than 25 game cards are held (26 or more).
                        // The refusal dialog offers to open GameCardCollectPanel instead.
                        if (Life.CurrentLife.HoldGameCardItems.Count > 25)
                        {
                            DialogFactory.Dialog(EnumDialogType.Normal, EnumDialogStyle.Options).SetTitle(CoreMain.Loc.GS("[BagPanelnPanel.CardOpenBagT]")).AddText(CoreMain.Loc.GS("[BagPanelnPanel.CardBagNotCapacity]")).AddOption(CoreMain.Loc.GS("[BagPanelnPanel.GotoCardBagT]"), () =>
                            {
                                CoreHotFix.UI.Open<GameCardCollectPanel>(OpenMode.TopSwitch);
                            }).AddOption(Constant.LocStr.ISee, null).Show();
                            return;
                        }
                        // The card pack panel receives the whole held count of this card item.
                        CoreHotFix.UI.Open<OpenCardPackPanel>(OpenMode.TopSwitch, data.HoldCount);
                    });
                }
                flag = false;
            }
            // Only items that no type branch handled reach Use, including LuckyData, whose branch
            // is empty. Lucky and supermarket items need a non-empty Results list, and books need
            // the player's age inside the book's UsageRange.
            if(flag)
            {
                if(info is LuckyItem luckyItem)
                {
                    if (luckyItem.Results == null || luckyItem.Results.Count == 0)
                    {
                        flag = false;
                    }
                }
                else if(info is SupermarketItem supermarketItem)
                {
                    if (supermarketItem.Results == null || supermarketItem.Results.Count == 0)
                    {
                        flag = false;
                    }
                }
                else if(data is BookData book)
                {
                    // info is cast to BookItem without a check; this assumes a BookData always
                    // resolves to a BookItem entry.
                    flag = (info as BookItem).UsageRange.IsInRange(LifePlayer.SelfPlayer.Age.Value);
                }
                if (flag)
                {
                    dia.AddOption(CoreMain.Loc.GS("[ItemInfo.Use]"), () =>
                    {
                        if (ItemCount == 1)
                        {
                            OnBtnUse(data, info, 1);
                        }
                        else
                        {
                            DialogObject UseItemDia = DialogFactory.Dialog(EnumDialogType.Normal, EnumDialogStyle.MaxWindow);
                            UseItemDia.HeaderLabel.text = CoreMain.Loc.GS("[ItemInfo.Use]");
                            UseItemDia.SetTitle(itemName).AddImageReferenceAfterTitle(info.Icon);
                            UseItemDia.AddText(CoreMain.Loc.GS("[ItemInfo.Count]") + "：" + ItemCount);
                            if (ItemCount == 1)
                            {
                                UseItemDia.AddOption(CoreMain.Loc.GS("[ItemInfo.Use]"), () =>
                                {
                                    OnBtnUse(data, info, 1);
                                });
                            }
                            else
                            {
                                // The Use count control is built with arguments 1, 0 and
                                // ItemCount, while the take-out, discard, put-in-box and sell
                                // controls use 1, 1 and ItemCount.
                                DialogObjectExtensions.AddOption(UseItemDia.AddItemInfoCountControl(1,0, ItemCount,(n)=> { }, out countCont), CoreMain.Loc.GS("[ItemInfo.Use]"), () =>
                                {
                                    OnBtnUse(data, info, int.Parse(countCont.Value.text));
                                });
                                countCont.Value.text = "1";
                            }
                            UseItemDia.AddOption(Constant.LocStr.Cancel, null).Show();
                        }
                    });
                }
            }
            // Put-in-box is offered only while a strong box is equipped and the item is not
            // equipped, worn or a career cloth. Box view never gets here because of the early
            // return.
            if (Life.CurrentLife.EquipBox != null && !isBox && unequip)
            {
                dia.AddOption(CoreMain.Loc.GS("[BagPanelnPanel.PutToStrongBoxT]"), () =>{
                    if (ItemCount == 1)
                    {

                        OnBtnPutBox(data, info, 1);
                    }
                    else
                    {
                        DialogObject UseItemDia = DialogFactory.Dialog(EnumDialogType.Normal, EnumDialogStyle.MaxWindow);
                        UseItemDia.HeaderLabel.text = CoreMain.Loc.GS("[BagPanelnPanel.StrongBoxT]");
                        UseItemDia.SetTitle(itemName);
                        if (data is ClothBagData d)
                        {
                            UseItemDia.AddClothImageReferenceAfterTitle(info.Icon, Life.CurrentLife.GetAdClothVersionIcon(d.Cloth));
                        }
                        else
                        {
                            UseItemDia.AddImageReferenceAfterTitle(info.Icon);
                        }
                        UseItemDia.AddText(CoreMain.Loc.GS("[ItemInfo.Count]") + "：" + ItemCount);
                        if (ItemCount == 1)
                        {
                            UseItemDia.AddOption(CoreMain.Loc.GS("[BagPanelnPanel.PutToStrongBoxT]"), () =>
                            {
                                OnBtnPutBox(data, info, 1);
                            });
                        }
                        else
                        {
                            DialogObjectExtensions.AddOption(UseItemDia.AddItemInfoCountControl(1,1, ItemCount,(n) => { }, out countCont), CoreMain.Loc.GS("[BagPanelnPanel.PutToStrongBoxT]"), () =>
                            {
                                OnBtnPutBox(data, info, int.Parse(countCont.Value.text));
                            });
                            countCont.Value.text = "1";
                        }
                        UseItemDia.AddOption(Constant.LocStr.Cancel, null).Show();
                    }
                });
            }
            // Sell uses the price worked out in ItemInfoDialog, which is already 0 for a prisoner.
            if (changeE)
            {
                dia.AddOption(SellInfoTitle, () =>
                {
                    if (ItemCount == 1)
                    {
                        OnBtnSell(data, info, sellPrice, 1);
                    }
                    else
                    {
                        DialogObject SellDia = DialogFactory.Dialog(EnumDialogType.Normal, EnumDialogStyle.MaxWindow);
                        SellDia.HeaderLabel.text = SellInfoTitle;
                        SellDia.SetTitle(itemName);
                        if (data is ClothBagData d)
                        {
                            SellDia.AddClothImageReferenceAfterTitle(info.Icon, Life.CurrentLife.GetAdClothVersionIcon(d.Cloth));
                        }
                        else
                        {
                            SellDia.AddImageReferenceAfterTitle(info.Icon);
                        }
                        SellDia.AddText(CoreMain.Loc.GS("[ItemInfo.Count]") + "：" + ItemCount);
                        if (ItemCount == 1)
                        {
                            SellDia.AddOption(SellInfoTitle, () =>
                            {
                                OnBtnSell(data, info, sellPrice, 1);
                            });
                        }
                        else
                        {
                            DialogObjectExtensions.AddOption(SellDia.AddItemInfoCountControl(1,1, ItemCount,(n) => { }, out countCont), SellInfoTitle, () =>
                            {
                                OnBtnSell(data, info, sellPrice, int.Parse(countCont.Value.text));
                            });
                            countCont.Value.text = "1";
                        }
                        SellDia.AddOption(Constant.LocStr.Cancel, null).Show();
                    }
                });
            }
            // Cancel is always the last option. The caller calls Show only after this method
            // returns, so all options exist when the dialog appears.
            dia.AddOption(Constant.LocStr.Cancel, null);
        }

        private void ItemInfoDialog(ItemData data, bool isBox = false)
        {
            // Lottery and card data are not looked up in the database. They get freshly built Item
            // objects, so setting info.Desc later changes only this dialog's copy.
            Item info;
            if(data is LotteryData)
            {
                info = new LotteryItem();
            }
            else if(data is CardItemData)
            {
                info = new CardItem
                {
                    Exotic = false,
                    IsPresent = true
                };
            }
            else
            {
                info = DatabaseSet.GetDatabase<ItemDatabase>().GetItemWithTypeAndID(data.ItemType, data.GUID);
            }

            bool outTimeFlag = false;
            // Expiry, type, favor, sell price and description text all come from Life.CurrentLife,
            // based on the data and info pair.
            string outTime = Life.CurrentLife.GetItemInfoOutTime(data, info);
            string iType = Life.CurrentLife.GetItemInfoType(data, info);
            string itemFavor = Life.CurrentLife.GetItemInfoFavor(data, info);
            int sellPrice = Life.CurrentLife.GetItemInfoSellPrice(data, info);
            if (LifePlayer.SelfPlayer.IsPrisoner())
            {
                sellPrice = 0;
            }
            string desc = Life.CurrentLife.GetItemInfoDes(data, info);
            string itemName = data.Name;
            int ItemCount = data.HoldCount;
            // In box view the dialog counts what is stored in the box, not what is held.
            if (isBox)
            {
                ItemCount = data.BoxHoldCount;
            }
            DialogObject itemInfoDia = DialogFactory.Dialog(EnumDialogType.Normal, EnumDialogStyle.MaxWindow);
            // Lotteries get a dialog of their own and return early. The price is forced to 0, and
            // the favor line shows expired, waiting for draw, or the prize text. Sell then removes
            // the whole shown count for nothing.
            if (data is LotteryData lottery)
            {
                itemName = CoreMain.Loc.GS("[ItemInfo.LotteryName]");
                if (lottery.IsLuckyNum) itemName += "(" + CoreMain.Loc.GS("[ItemInfo.LotteryNum]") + ")";
                itemInfoDia.SetTitle(itemName);
                // The type line reuses the Sundry label, so lotteries are shown as the sundry
                // type.
                iType = string.Format(CoreMain.Loc.GS("[ItemInfo.ItemType]") + "：" + CoreMain.Loc.GS("[ItemInfo.Sundry]"));//彩票类型与杂物一致
                sellPrice = 0;
                info.Desc = CoreMain.Loc.GS("[ItemInfo.LotteryNum]") + "：" + lottery.IspNumber;//彩票描述 显示编号信息
                if (lottery.ExpireTime < 0)
                {
                    itemFavor = CoreMain.Loc.GS("[ItemInfo.ExpTimeOut]");
                }
                else if (lottery.LotteryPrize == EnumLotteryPrize.None)
                {
                    itemFavor = CoreMain.Loc.GS("[ItemInfo.LotteryWaitCrash]");
                }
                else
                {
                    itemFavor = LotteryCrashItem.GetPriceInfo(lottery.LotteryPrize).Item2;
                }
                itemInfoDia.AddImageAfterTitle(iconAtlas.GetSprite("icon_Goods_Lottery")).AddText(CoreMain.Loc.GS("[ItemInfo.Count]") + "：" + ItemCount).AddItemInfoBox(out TextMeshProUGUI desMax);
                desMax.text = iType + "\r\n" + itemFavor + "\r\n" + CoreMain.Loc.GS("[ItemInfo.SellPrice]") + "：" + CustomHelper.MoneyFormat(sellPrice);
                // Options are chained on the dialog and Show comes last, after every option has
                // been added.
                itemInfoDia.AddText(info.Desc).AddOption(SellInfoTitle, () =>
                {
                    OnBtnSell(data, info, sellPrice, ItemCount);
                }).AddOption(Constant.LocStr.Cancel, null).Show();
                return;
            }
            // The title and image come before the count line and the info box, matching the order
            // in which DialogObject lays them out.
            itemInfoDia.SetTitle(itemName);
            if (data is ClothBagData d)
            {
                itemInfoDia.AddClothImageReferenceAfterTitle(info.Icon, Life.CurrentLife.GetAdClothVersionIcon(d.Cloth));
            }
            else if(data is CardItemData)
            {
                itemInfoDia.AddImageAfterTitle(iconAtlas.GetSprite("Img_CardPackIcon"));
            }
            else
            {
                itemInfoDia.AddImageReferenceAfterTitle(info.Icon);
            }
            // The count line is left out when the count is zero or negative.
            if (ItemCount > 0)
            {
                itemInfoDia.AddText(CoreMain.Loc.GS("[ItemInfo.Count]") + "：" + ItemCount);
            }
            // The info box collects type, favor, a sell price line only when positive, and the
            // expiry text, each ending in CRLF as built here or by Life.
            itemInfoDia.AddItemInfoBox(out TextMeshProUGUI dec);
            dec.text = $"{iType}";
            if (itemFavor != null)
            {
                dec.text += itemFavor + "\r\n";
            }
            if (sellPrice > 0)
            {
                dec.text += CoreMain.Loc.GS("[ItemInfo.SellPrice]") + "：" + CustomHelper.MoneyFormat(sellPrice)+"\r\n";
            }
            if (outTime != null)
            {
                dec.text += outTime;
            }
            // Expiry is detected by exact string equality with the localized expired text plus
            // CRLF. If GetItemInfoOutTime formats it differently, outTimeFlag stays false and
            // Discard is not offered.
            if(outTime == CoreMain.Loc.GS("[ItemInfo.ExpTimeOut]")+"\r\n")
            {
                outTimeFlag = true;
            }
            itemInfoDia.AddText(desc);
            AddDialogOption(itemInfoDia, data, info, itemName, ItemCount,sellPrice, outTimeFlag, isBox);
            itemInfoDia.Show();
        }

        /// <summary>
        /// Every action handler changes Life.CurrentLife first and then calls TogRefresh, so the
        /// grid and counts redraw from the new state. This one also handles discard when called
        /// with price 0.
        /// </summary>
        private void OnBtnSell(ItemData data,Item info,int sellPrice,int count)
        {
            Life.CurrentLife.SellItem(info, sellPrice, count, data);
            TogRefresh();
        }

        private void OnBtnUse(ItemData data,Item info,int count)
        {
            Life.CurrentLife.UseItem(info, count, data);
            TogRefresh();
        }

        private void OnBtnEquip(ItemData data)
        {
            // A career cloth at Young life stage or later asks for confirmation before it is worn.
            // The return stops the direct equip below, which younger players and all other items
            // go through.
            if(data is ClothBagData cloth)
            {
                if (cloth.Cloth.IsCareerCloth)
                {
                    if (LifePlayer.SelfPlayer.LifeStage >= EnumLifeStage.Young)
                    {
                        DialogFactory.Dialog(EnumDialogType.Normal, EnumDialogStyle.Options).SetTitle(CoreMain.Loc.GS("[BagPanelnPanel.ChangeClothT]")).AddText(CoreMain.Loc.GS("[BagPanelnPanel.ChangeJobClothTip]")).AddOption(Constant.LocStr.OK, () =>
                        {
                            Life.CurrentLife.EquipItem(data);
                            TogRefresh();
                        }).AddOption(Constant.LocStr.Cancel, null).Show();
                        return;
                    }       
                }
            }
            Life.CurrentLife.EquipItem(data);
            TogRefresh();
        }
        private void OnBtnUnEquip(ItemData data)
        {
            // Unequip uses the same EquipItem call with false, so equipping and unequipping share
            // one path in Life.
            Life.CurrentLife.EquipItem(data, false);
            TogRefresh();
        }

        private void OnBtnPutBox(ItemData data, Item info, int count)
        {
            // Putting an item in the box and taking it out use the same ItemPutBox call; the false
            // argument in OnBtnUnPutBox reverses the direction.
            Life.CurrentLife.ItemPutBox(info, count, data);
            TogRefresh();
        }

        private void OnBtnUnPutBox(ItemData data, Item info, int count)
        {
            Life.CurrentLife.ItemPutBox(info, count, data, false);
            TogRefresh();
        }

        #region UI按钮
        private void AddAllListener()
        {
            // The close button closes this form through the hot-fix UI manager. The panel's
            // GameObject is passed to the return-listener helper as well.
            CustomHelper.AddReturnListenerWithAudio(m_btnCloseButton, () => {
                CoreHotFix.UI.Close(this);
            }, GameObject);
            // Each toggle rebuilds only on its isOn == true notification, so a toggle being
            // switched off does nothing. Each also recolors its label and plays the
            // EnumSfxAudio.抽屉 sound. The index passed to ChangeTogLabelColor must match the
            // toggle's position in togs.
            m_ToggleAllToggle.onValueChanged.AddListener(delegate (bool isOn)
            {
                if (isOn)
                {
                    BagRefresh(IsALl: true);
                    ChangeTogLabelColor(0);
                    CatLib.App.Make<AudioManager>().Play(EnumSfxAudio.抽屉);
                }
            });
            m_ToggleMedicineToggle.onValueChanged.AddListener(delegate (bool isOn)
            {
                if (isOn)
                {
                    BagRefresh(EnumBackpackItemType.Medicine);
                    ChangeTogLabelColor(1);
                    CatLib.App.Make<AudioManager>().Play(EnumSfxAudio.抽屉);
                }
            });
            m_ToggleBookToggle.onValueChanged.AddListener(delegate (bool isOn)
            {
                if (isOn)
                {
                    BagRefresh(EnumBackpackItemType.Books);
                    ChangeTogLabelColor(2);
                    CatLib.App.Make<AudioManager>().Play(EnumSfxAudio.抽屉);
                }
            });
            m_ToggleClothToggle.onValueChanged.AddListener(delegate (bool isOn)
            {
                if (isOn)
                {
                    BagRefresh(EnumBackpackItemType.Cloths);
                    ChangeTogLabelColor(3);
                    CatLib.App.Make<AudioManager>().Play(EnumSfxAudio.抽屉);
                }
            });
            m_ToggleEquipToggle.onValueChanged.AddListener(delegate (bool isOn)
            {
                if (isOn)
                {
                    BagRefresh(EnumBackpackItemType.Equip);
                    ChangeTogLabelColor(4);
                    CatLib.App.Make<AudioManager>().Play(EnumSfxAudio.抽屉);
                }
            });
            m_ToggleFoodToggle.onValueChanged.AddListener(delegate (bool isOn)
            {
                if (isOn)
                {
                    BagRefresh(EnumBackpackItemType.Food);
                    ChangeTogLabelColor(5);
                    CatLib.App.Make<AudioManager>().Play(EnumSfxAudio.抽屉);
                }
            });
            m_ToggleSundriesToggle.onValueChanged.AddListener(delegate (bool isOn)
            {
                if (isOn)
                {
                    BagRefresh(EnumBackpackItemType.Sundry);
                    ChangeTogLabelColor(6);
                    CatLib.App.Make<AudioManager>().Play(EnumSfxAudio.抽屉);
                }
            });
        }
        #endregion

        /// <summary>
        /// Every label is rewritten with its togsName entry in the unselected color, then the label
        /// at num is rewritten in the selected color. num must be between 0 and 6, or the togs
        /// index throws.
        /// </summary>
        private void ChangeTogLabelColor(int num)
        {
            for (int i = 0; i < togs.Count; i++)
            {
                int X = i;
                togs[X].transform.Find("Label").GetComponent<TextMeshProUGUI>().text = "<color=#b49583>" + togsName[X] + "</color>";
            }
            togs[num].transform.Find("Label").GetComponent<TextMeshProUGUI>().text = "<color=#987166>" + togsName[num] + "</color>";
        }


        /// <summary>
        /// Marked serializable but also reassigned by InstallField, so the hierarchy paths there
        /// decide which widgets are used.
        /// </summary>
        [SerializeField]
        private UnityEngine.UI.Image m_bagiconImage = null;

        [SerializeField]
        private UnityEngine.UI.Button m_bagBtnButton = null;

        [SerializeField]
        private UnityEngine.UI.Image m_clothiconImage = null;

        [SerializeField]
        private UnityEngine.UI.Button m_clothBtnButton = null;

        [SerializeField]
        private UnityEngine.UI.Image m_boxiconImage = null;

        [SerializeField]
        private UnityEngine.UI.Button m_boxBtnButton = null;

        /// <summary>
        /// Parent of every header and group that BagItemGroupRefresh and BagRefresh instantiate.
        /// </summary>
        [SerializeField]
        private UnityEngine.RectTransform m_ContentRectTransform = null;

        [SerializeField]
        private UnityEngine.UI.Button m_btnCloseButton = null;

        [SerializeField]
        private UnityEngine.UI.Toggle m_ToggleAllToggle = null;

        [SerializeField]
        private UnityEngine.UI.Toggle m_ToggleMedicineToggle = null;

        [SerializeField]
        private UnityEngine.UI.Toggle m_ToggleBookToggle = null;

        [SerializeField]
        private UnityEngine.UI.Toggle m_ToggleClothToggle = null;

        [SerializeField]
        private UnityEngine.UI.Toggle m_ToggleEquipToggle = null;

        [SerializeField]
        private UnityEngine.UI.Toggle m_ToggleFoodToggle = null;

        [SerializeField]
        private UnityEngine.UI.Toggle m_ToggleSundriesToggle = null;

        public override void InstallField()
        {
            base.InstallField();
            // Paths must match the prefab hierarchy exactly. The closet paths include a space
            // after "closetGrid", so renaming any node makes Find return null and GetComponent
            // throw.
            m_bagiconImage = this.Transform.Find("bagEquipArea/bagGrid/bagicon").GetComponent<UnityEngine.UI.Image>();
            m_bagBtnButton = this.Transform.Find("bagEquipArea/bagGrid/bagBtn").GetComponent<UnityEngine.UI.Button>();
            m_clothiconImage = this.Transform.Find("bagEquipArea/closetGrid /clothicon").GetComponent<UnityEngine.UI.Image>();
            m_clothBtnButton = this.Transform.Find("bagEquipArea/closetGrid /clothBtn").GetComponent<UnityEngine.UI.Button>();
            m_boxiconImage = this.Transform.Find("bagEquipArea/strongboxGrid/boxicon").GetComponent<UnityEngine.UI.Image>();
            m_boxBtnButton = this.Transform.Find("bagEquipArea/strongboxGrid/boxBtn").GetComponent<UnityEngine.UI.Button>();
            m_ContentRectTransform = this.Transform.Find("scroBg/Scroll View/Viewport/Content").GetComponent<UnityEngine.RectTransform>();
            m_btnCloseButton = this.Transform.Find("scroBg/btnClose").GetComponent<UnityEngine.UI.Button>();
            m_ToggleAllToggle = this.Transform.Find("scroBg/midArea/ToggleAll").GetComponent<UnityEngine.UI.Toggle>();
            m_ToggleMedicineToggle = this.Transform.Find("scroBg/midArea/ToggleMedicine").GetComponent<UnityEngine.UI.Toggle>();
            m_ToggleBookToggle = this.Transform.Find("scroBg/midArea/ToggleBook").GetComponent<UnityEngine.UI.Toggle>();
            m_ToggleClothToggle = this.Transform.Find("scroBg/midArea/ToggleCloth").GetComponent<UnityEngine.UI.Toggle>();
            m_ToggleEquipToggle = this.Transform.Find("scroBg/midArea/ToggleEquip").GetComponent<UnityEngine.UI.Toggle>();
            m_ToggleFoodToggle = this.Transform.Find("scroBg/midArea/ToggleFood").GetComponent<UnityEngine.UI.Toggle>();
            m_ToggleSundriesToggle = this.Transform.Find("scroBg/midArea/ToggleSundries").GetComponent<UnityEngine.UI.Toggle>();
        }
        /// <summary>
        /// These sub-UI group hooks only forward to the base class and add no behavior.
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
