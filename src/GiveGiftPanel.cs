/*
 * Runs a gift-giving panel for a character passed in on open: it lists the current life's giveable
 * held items, lets the user pick counts through an item dialog, and on confirm sells those items
 * and turns their price, tag preferences and expiry into a favorability change for that character.
 * Picks live in the static dicGiveItems map, which RegBtnCouldGive fills and which GiveGiftOut,
 * OnClose and the cancel button clear. Per-character state is kept through the current life's
 * triggered behaviors: a running gift favor total, an outstanding demand list and that demand's
 * original price, each keyed by a prefix plus the character's full name. Preference tags are shown
 * with unlocked ones first, and favor thresholds or gifted tags unlock more of them.
 */
using CatLib;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Definition;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeHobbyKey;
using SecondLife.Game.LifeItem;
using SecondLife.Game.LifeModel;
using SecondLife.Helper;
using SecondLife.Model3D;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using WingjoyEventSource.Runtime.API;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime.UI;

namespace HotFixUIForm
{
    [UIPrefabName(Name = "GiveGiftPanel")]
    public class GiveGiftPanel : UIFormBase
    {
        /// <summary>
        /// The character receiving gifts, set from userData in OnOpen and read by nearly every
        /// other method, so none of them may run before OnOpen.
        /// </summary>
        private LifePlayer player;
        /// <summary>
        /// Localized title reused by the confirm, limit-reached and gift-finished dialogs.
        /// </summary>
        private string GiveGiftTitle = CoreMain.Loc.GS("[GiveGift.GiveTitle]");
        /// <summary>
        /// Selected gifts mapped to their chosen count. It is static, so every instance of the
        /// panel shares it, and it must be cleared whenever a selection ends. RegBtnCouldGive never
        /// leaves an entry with a count of zero.
        /// </summary>
        public static Dictionary<ItemData, int> dicGiveItems = new Dictionary<ItemData, int>();
        /// <summary>
        /// Running favor earned from gifts, keyed by character full name. It is replaced by the
        /// stored dictionary when a GiveGift behavior exists for the character, and otherwise
        /// seeded with 0 in GiveGiftOut.
        /// </summary>
        private Dictionary<string, int> npcFavorCount;
        /// <summary>
        /// Item rows spawned into the scroll content; RefreshItem destroys and rebuilds them.
        /// </summary>
        private List<GameObject> bagItems = new List<GameObject>();
        /// <summary>
        /// Tag badges under the tag root; RefreshTag destroys and rebuilds them.
        /// </summary>
        private List<GameObject> tagItems = new List<GameObject>();
        private GameObject giftItem;
        private GameObject favorTagItem;
        /// <summary>
        /// Preference tags flattened in Preferences order, rebuilt by FavorUnLockTag so each index
        /// lines up with PreferencesIsUnlock.
        /// </summary>
        private List<string> preferenceTags = new List<string>();
        /// <summary>
        /// Outstanding demand of the character; each entry's count.y is the number still wanted,
        /// and GiveGiftOut lowers it as matching gifts arrive.
        /// </summary>
        private List<HobbyKeyItem> demandItems = new List<HobbyKeyItem>();
        private HobbyKeyDataBase hobbyKeyDataBase;
        /// <summary>
        /// Sum of the counts in dicGiveItems, recomputed by RegBtnCouldGive and shown in the
        /// confirm dialog.
        /// </summary>
        private int selectCount;
        private GameObject bagClothItem;

        /// <summary>
        /// Resolved from the CatLib container on every access.
        /// </summary>
        private IFixedRandom FixedRandom => App.Make<IFixedRandom>();
        UnityEngine.U2D.SpriteAtlas iconAtlas;
        [SerializeField]
        Button m_btnDefineButton;//确认按钮;
        [SerializeField]
        Button m_btnCancleButton;//取消按钮;
        [SerializeField]
        UnityEngine.RectTransform m_ContentRectTransform;//任务按钮;
        [SerializeField]
        TMPro.TextMeshProUGUI m_tpSelectInfoTextMeshProUGUI;//选择个数;
        [SerializeField]
        Button m_btnBuyGiftButton;//购买按钮;
        [SerializeField]
        UnityEngine.UI.RawImage m_RawImageRawImage;//人物;
        [SerializeField]
        UnityEngine.RectTransform m_tagRootRectTransform;//标签父节点;
        [SerializeField]
        TMPro.TextMeshProUGUI m_tPCharaNameTextMeshProUGUI;//人物名字;
        [SerializeField]
        Button m_viewreQuirementsBtnButton;//ViewreQuirernents按钮;
        [SerializeField]
        UnityEngine.UI.Image m_ValueImage;//Value;
        [SerializeField]
        TMPro.TextMeshProUGUI m_ValueLabelTextMeshProUGUI;//ValueLabel;


        /// <summary>
        /// Wires the buttons and loads the shared prefabs, atlas and hobby-key database once; the
        /// refresh and demand methods reuse them on every open.
        /// </summary>
        public override void OnInit(object userData)
        {
            base.OnInit(userData);


            m_btnCancleButton.AddListenerWithAudio(RegCloseBtn);
            m_btnDefineButton.AddListenerWithAudio(RegDefineBtn);
            m_viewreQuirementsBtnButton.AddListenerWithAudio(OnDemand);
            // The buy button opens the city market when CurrentCityLevel is above 0, otherwise the
            // village market.
            m_btnBuyGiftButton.AddListenerWithAudio(() => { if (LifePlayer.SelfPlayer.CurrentCityLevel > 0) CoreHotFix.UI.Open<MaketPanel>(); else CoreHotFix.UI.Open<VillageMarketPanel>(); });

            npcFavorCount = new Dictionary<string, int>();

            iconAtlas = DatabaseSet.GetAsset<UnityEngine.U2D.SpriteAtlas>("IconAtlas");
            giftItem = DatabaseSet.GetAsset<GameObject>("BagItem");
            favorTagItem = DatabaseSet.GetAsset<GameObject>("GiftFavorTagItem");
            hobbyKeyDataBase = DatabaseSet.GetDatabase<HobbyKeyDataBase>();
            bagClothItem = DatabaseSet.GetAsset<GameObject>("BagClothItem");
        }

        /// <summary>
        /// userData must be the target LifePlayer. Characters aged 5 or more get a hobby key and a
        /// demand list and see the requirements button; younger ones have the button hidden and
        /// demandItems is left as it was.
        /// </summary>
        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);

            player = userData as LifePlayer;
            if (player.Age.Value >= 5)
            {
                RefreshPlayerHobbyKey();
                CheckDemandItem();
                m_viewreQuirementsBtnButton.gameObject.SetActive(true);
            }
            else
            {
                m_viewreQuirementsBtnButton.gameObject.SetActive(false);
            }

            // Unlocks run before RefreshTag so the badges already show tags earned at the current
            // favor.
            FavorUnLockTag();
            await RefreshTag();

            // The item list is built after the tags, and the fade-in is awaited last.
            RefreshItem();

            await UIAnim.ShowFade(GameObject);

        }

        public override void OnClose(object userData, Action closeComplete)
        {
            base.OnClose(userData, closeComplete);
            // Clearing the static selection here makes the next open start with nothing picked.
            dicGiveItems.Clear();
            CustomHelper.ClearAssetsInPlace(this);
        }
        /// <summary>
        /// Rebuilds the gift list from the current life's held items and resets the confirm button
        /// and count label. GiveGiftOut clears dicGiveItems before calling this, so the label's 0
        /// matches the empty selection.
        /// </summary>
        private void RefreshItem()
        {

            m_btnDefineButton.interactable = dicGiveItems.Count > 0;
            m_tpSelectInfoTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[GiveGiftPanel.SelectCount]"), "<size=66>0</size>");

            for (int i = 0; i < bagItems.Count; i++)
            {
                // DestroyImmediate removes the old rows at once rather than at frame end, so they
                // do not sit beside the new rows in the layout.
                UnityEngine.Object.DestroyImmediate(bagItems[i]);
            }
            bagItems.Clear();
           

            for (int i = 0; i < Life.CurrentLife.HoldItems.Count; i++)
            {
                var itemData = Life.CurrentLife.HoldItems[i];
                // A row appears only when the catalog entry found by type and GUID is present.
                var item = DatabaseSet.GetDatabase<ItemDatabase>().GetItemWithTypeAndID(itemData.ItemType, itemData.GUID);
                // Keeps giveable items with a catalog entry, except the caipiao GUID. The checks
                // below also skip equipped bags, equipped digital products, and clothing that is
                // equipped or a career cloth.
                if (itemData.IsCanGive && itemData.GUID != "caipiao" && item.IsPresent)
                {
                    if (itemData is BagData bag)
                    {
                        if (bag.IsEquip)
                        {
                            continue;
                        }
                    }
                    if (itemData is DigitalProductItemData digito)
                    {
                        if (digito.IsEquip)
                        {
                            continue;
                        }
                    }
                    if (itemData is ClothBagData clothBag)
                    {
                        if (clothBag.IsEquip || clothBag.Cloth.IsCareerCloth)
                        {
                            continue;
                        }
                    }
                    GameObject obj;
                    // Clothing uses the cloth prefab, whose extra ClothImage shows the icon chosen
                    // by GetAdClothVersionIcon; every other item uses the plain bag item prefab.
                    if (itemData is ClothBagData Clothdata) //是Clothdata
                    {
                        obj = GameObject.Instantiate(bagClothItem, m_ContentRectTransform);
                        var ClothImage = obj.transform.Find("ClothImage").GetComponent<UnityEngine.UI.Image>();
                        CustomHelper.LoadSprite(Life.CurrentLife.GetAdClothVersionIcon(Clothdata.Cloth), ClothImage, new Vector2(154.5f, 154.5f), null, default, this).Forget();
                    }
                    else//是其他
                        obj = GameObject.Instantiate(giftItem, m_ContentRectTransform);
                    obj.SetActive(true);
                    bagItems.Add(obj);

                    
                    // tag1 is the selected-count badge. Its text starts at "0" and
                    // BtnSelectGiftDialog parses it back as the starting count, so it must always
                    // hold an integer.
                    obj.transform.Find("tag1").gameObject.SetActive(false);
                    obj.transform.Find("tag1").gameObject.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = "0";
                    var iconImg = obj.transform.Find("Image").GetComponent<UnityEngine.UI.Image>();
                    CustomHelper.LoadSprite(item.Icon, iconImg, new Vector2(154.5f, 154.5f), null, default, this).Forget();
                    // The lambda captures this row's itemData and obj, so the dialog edits the
                    // matching badge and entry.
                    obj.GetComponent<Button>().AddListenerWithAudio(() => BtnSelectGiftDialog(itemData, obj));
                    obj.transform.Find("ItemTextp/itemName").GetComponent<TMPro.TextMeshProUGUI>().text = itemData.Name;
                    // The held count shown here is also the upper bound of the count control in
                    // BtnSelectGiftDialog.
                    obj.transform.Find("itemCount").GetComponent<TMPro.TextMeshProUGUI>().text = Life.CurrentLife.HoldItems[i].HoldCount.ToString();

                }
            }
        }
       
        /// <summary>
        /// Updates the portrait render, favor bar, name and tag badges. The bar fill is favor
        /// divided by 100, so a favor of 40 fills 0.4.
        /// </summary>
        private async UniTask RefreshTag()
        {
            #region RawImage
            var reqIcon = ModelFactory.GetUIModel(player);

            CustomHelper.SetCameraRT(await reqIcon, EnumPlayerModelCamera.AllDefault, m_RawImageRawImage);
            #endregion
            #region Favor
            UIComponetHelper.SetFavorFill(m_ValueImage, 1f * player.Favorability.Value / 100f);
            m_ValueLabelTextMeshProUGUI.text = player.Favorability.Value.ToString();
            #endregion


            #region nameText
            m_tPCharaNameTextMeshProUGUI.text = player.FullName;
            #endregion

            #region tag

            for (int i = 0; i < tagItems.Count; i++)
            {
                UnityEngine.Object.DestroyImmediate(tagItems[i]);
            }
            tagItems.Clear();
           
            // allIndex walks Preferences flattened in enumeration order and must line up with
            // PreferencesIsUnlock. With two keys holding 2 and 3 tags, the second key's tags use
            // indexes 2 to 4.
            int allIndex = 0;
            foreach (var temp in player.Preferences)
            {
                var temp1 = temp.Key;
                for (int j = 0; j < temp.Value.Count; j++)
                {
                    if (player.PreferencesIsUnlock[allIndex] == true)
                    {
                        // The badge prefab is chosen by name from the preference key, so each key
                        // needs a matching GiftTag asset.
                        var obj = GameObject.Instantiate(DatabaseSet.GetAsset<GameObject>($"GiftTag{temp1}"), m_tagRootRectTransform);
                        obj.transform.Find("tp").GetComponent<TMPro.TextMeshProUGUI>().text = temp.Value[j];
                        tagItems.Add(obj);
                    }
                    allIndex++;
                }
            }
            // A second pass repeats the same index walk and adds the locked tags as "?" badges, so
            // all unlocked badges come before all locked ones.
            allIndex = 0;
            foreach (var temp in player.Preferences)
            {
                var temp1 = temp.Key;
                for (int j = 0; j < temp.Value.Count; j++)
                {
                    if (player.PreferencesIsUnlock[allIndex] == false)
                    {
                        var obj = GameObject.Instantiate(DatabaseSet.GetAsset<GameObject>($"GiftTag{temp1}"), m_tagRootRectTransform);
                        obj.transform.Find("tp").GetComponent<TMPro.TextMeshProUGUI>().text = "?";
                        tagItems.Add(obj);
                    }
                    allIndex++;
                }
            }
            #endregion
        }

        #region closeMethod
        /// <summary>
        /// Closes the panel and clears the selection; OnClose clears it as well.
        /// </summary>
        private void RegCloseBtn()
        {
            CoreHotFix.UI.Close(this);
            dicGiveItems.Clear();
        }

        #endregion




        /// <summary>
        /// Shows selectCount in a confirm dialog; only the OK option runs GiveGiftOut, and Cancel
        /// does nothing.
        /// </summary>
        private void RegDefineBtn()
        {
            DialogFactory.Dialog().SetTitle(GiveGiftTitle).AddText(string.Format(CoreMain.Loc.GS("[GiveGift.GiveCheck]"), selectCount))
                                  .AddOption(Constant.LocStr.OK, () => GiveGiftOut()).AddOption(Constant.LocStr.Cancel, () => { }).Show();
        }
        #region ItemDescDialog_And_SelectBtn
        /// <summary>
        /// Opens an info dialog for one held item with a count control. Nothing happens when the
        /// catalog entry is missing.
        /// </summary>
        private void BtnSelectGiftDialog(ItemData data, GameObject obj)
        {
            var item = DatabaseSet.GetDatabase<ItemDatabase>().GetItemWithTypeAndID(data.ItemType, data.GUID);
            if (item.IsPresent)
            {
                string outTime = Life.CurrentLife.GetItemInfoOutTime(data, item);
                string typeInfo = Life.CurrentLife.GetItemInfoType(data, item);
                string favorInfo = Life.CurrentLife.GetItemInfoFavor(data, item);
                int sellPrice = Life.CurrentLife.GetItemInfoSellPrice(data, item);
                var dialog = DialogFactory.Dialog(default(EnumDialogType), EnumDialogStyle.ItemInfo, EnumActivitiesType.None, EnumAnimType.Npc0);
                dialog.SetTitle(data.Name ?? "");
                if (data is ClothBagData clothData)
                {
                    dialog.AddClothImageReferenceAfterTitle(item.Icon, Life.CurrentLife.GetAdClothVersionIcon(clothData.Cloth), 280f, true);
                }
                else
                {
                    dialog.AddImageReferenceAfterTitle(item.Icon, 280f, true);
                }
                // The info box is built in order: type info, favor info with a line break, sell
                // price, then the expiry line when one exists.
                dialog.AddText(string.Format("{0}:{1}", CoreMain.Loc.GS("[ItemInfo.Count]"), data.HoldCount)).AddItemInfoBox(out var infoText);
                infoText.text = typeInfo ?? "";
                if (favorInfo != null)
                {
                    infoText.text += favorInfo + "\r\n";
                }
                infoText.text += string.Format("{0}:{1}", CoreMain.Loc.GS("[ItemInfo.SellPrice]"), sellPrice);
                if (outTime != null)
                {
                    infoText.text += "\r\n" + outTime;
                }
                dialog.AddText(item.Desc ?? "");

                // The starting count comes from the row badge, so reopening the dialog shows the
                // count picked earlier; the control ranges from 0 to the held count.
                int count = int.Parse(obj.transform.Find("tag1").gameObject.GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
                dialog.AddItemInfoCountControl(count, 0, data.HoldCount, (long _) => { }, out var countControl);
                // The chosen number is parsed from the control's text only when OK is pressed;
                // Cancel leaves the selection as it was.
                dialog.AddOption(Constant.LocStr.OK, () => { RegBtnCouldGive(data, obj, int.Parse(countControl.Value.text)); });
                dialog.AddOption(Constant.LocStr.Cancel, () => { }).Show();
            }
        }


        #endregion

        #region selectBtnMethod
        /// <summary>
        /// Shows the count on the row badge (hidden at 0) and updates dicGiveItems: a count of 0
        /// removes the entry, any other count adds or overwrites it. The total is then summed
        /// again, so picking 2 of one item and 3 of another gives a selectCount of 5.
        /// </summary>
        private void RegBtnCouldGive(ItemData data, GameObject obj, int count)
        {
            obj.transform.Find("tag1").gameObject.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = count.ToString();
            if (count != 0) obj.transform.Find("tag1").gameObject.SetActive(true);
            else obj.transform.Find("tag1").gameObject.SetActive(false);
            if (dicGiveItems.ContainsKey(data) == true)
            {
                if (count == 0) dicGiveItems.Remove(data);
                else dicGiveItems[data] = count;
            }
            else
            {
                if (count != 0) dicGiveItems.Add(data, count);
            }
            selectCount = 0;
            foreach (var temp in dicGiveItems)
            {
                selectCount += temp.Value;
            }
            m_tpSelectInfoTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[GiveGiftPanel.SelectCount]"), string.Format("<size=66>{0}</size>", selectCount));
            m_btnDefineButton.interactable = dicGiveItems.Count > 0;
        }
        #endregion


        #region giveGiftMethod
        /// <summary>
        /// Gives every selected item: it sells each one, adds up favor from price, preferences and
        /// expiry, reduces the demand list, caps the banked gift favor at 25, saves the counter and
        /// demand, applies the favor and refreshes the panel.
        /// </summary>
        private void GiveGiftOut()
        {

            // Once the stored counter for this character is exactly 25, only the limit dialog is
            // shown and nothing is sold.
            if (Life.CurrentLife.IsBehaviorTriggered("GiveGift" + player.FullName))
            {
                npcFavorCount = (Dictionary<string, int>)Life.CurrentLife.GetTriggerBehaviorUserData("GiveGift" + player.FullName);
                if (npcFavorCount[player.FullName] == 25)
                {
                    DialogFactory.Dialog(EnumDialogType.Text, EnumDialogStyle.None, EnumActivitiesType.None, EnumAnimType.Npc0).SetTitle(GiveGiftTitle).AddText(string.Format(CoreMain.Loc.GS("[GiveGiftPanel.GiveGiftAway]"), player.FullName), playAudio: false).Show();
                    return;
                }

            }
            else
            {
                // First gift to this character: the counter starts at 0 in the field dictionary,
                // which is saved as behavior data further down.
                npcFavorCount[player.FullName] = 0;
            }

            bool demand = false;
            int favorCount = 0;
            List<HobbyKeyItem> currentDemand = new List<HobbyKeyItem>();
            List<ItemData> itemsNext = dicGiveItems.Keys.ToList();
            // Finds the last clothing key in dicGiveItems order. The loop below enumerates the
            // same order, so SellItem gets true only for that last clothing gift.
            ItemData clothNext = null;
            for (int i = itemsNext.Count - 1; i >= 0; i--)
            {
                if (itemsNext[i].ItemType == EnumItemType.Clothing)
                {
                    clothNext = itemsNext[i];
                    break;
                }
            }
            foreach (var item in dicGiveItems)
            {
                var check = DatabaseSet.GetDatabase<ItemDatabase>().GetItemWithTypeAndID(item.Key.ItemType, item.Key.GUID);

                // Built in the same shape as a demand entry, with count.y holding the gifted count
                // and item holding the catalog name, so the two can be compared.
                var currentDemand2 = new HobbyKeyItem()
                {
                    count = new Vector2Int(0, item.Value),
                    item = check.Name,
                    SelectItemDatabase = check.ItemType

                };
                currentDemand.Add(currentDemand2);
                List<string> currentDemandTag = new List<string>();
                // Integer division comes first: a price of 250 with 3 given yields 250/100*3 = 6,
                // and any price under 100 yields 0.
                int favorTemp = item.Key.Price / 100 * item.Value;
                // Books are matched against the 消遣 preferences, snacks against 减压 and desserts
                // against 甜品; medicine, bags and digital items get a null list and skip the
                // multiplier. Any other catalog type keeps the empty list and the 消遣 key, so its
                // favor is halved when the character has 消遣 preferences.
                EnumGoodsTag enumGoodsTag = EnumGoodsTag.消遣;
                if (check is BookItem book) { currentDemandTag = book.TagContent; enumGoodsTag = EnumGoodsTag.消遣; }
                else if (check is SnacksItem snacks) { currentDemandTag = snacks.TagContent; enumGoodsTag = EnumGoodsTag.减压; }
                else if (check is DessertItem dessert) { currentDemandTag = dessert.TagContent; enumGoodsTag = EnumGoodsTag.甜品; }
                else if (check is MedicineItem) { currentDemandTag = null; enumGoodsTag = EnumGoodsTag.无; }
                else if (check is BagItem) { currentDemandTag = null; enumGoodsTag = EnumGoodsTag.无; }//手提包
                else if (check is DigitalItem) { currentDemandTag = null; enumGoodsTag = EnumGoodsTag.无; }//电脑
                // A shared tag raises favor by half and no shared tag halves it, truncating: 6
                // becomes 9 or 3.
                if (currentDemandTag != null && player.Preferences.ContainsKey(enumGoodsTag))
                {
                    if (currentDemandTag.Intersect(player.Preferences[enumGoodsTag]).Count() > 0)
                        favorTemp = (int)(favorTemp * 1.5);
                    else favorTemp = (int)(0.5 * favorTemp);
                }
                // Only the entry just added to currentDemand for this gift is checked, so each
                // gift takes its count off the demand once.
                for (int i = currentDemand.Count - 1; i < currentDemand.Count; i++)
                {
                    for (int j = 0; j < demandItems.Count; j++)
                    {
                        // Demand entries are matched by catalog name. With 3 wanted and 2 given, 1
                        // remains; giving 3 or more removes the entry. Any match sets demand so
                        // the list is saved later.
                        if (currentDemand[i].item == demandItems[j].item)
                        {
                            var temp = demandItems[j].count.y - currentDemand[i].count.y;
                            if (temp <= 0) demandItems.Remove(demandItems[j]);
                            else demandItems[j].count.y = temp;
                            demand = true;
                        }
                    }
                }

                // Expired gifts other than digital products subtract their favor instead of adding
                // it.
                if (item.Key.IsExpired() && !(item.Key is DigitalProductItemData))//电脑
                {
                    favorTemp = -favorTemp;
                }
                favorCount += favorTemp;
                // Gifting a book, snack or dessert unlocks the character's preference tags that it
                // carries.
                LockPreferences(player, check);
                
                if (check.ItemType == EnumItemType.Clothing)
                {
                    // Clothing is sold with the receiver's ID. If SellItem returns false the whole
                    // method returns here, before the counter, demand save, favor change and
                    // refresh; gifts handled earlier in the loop have already been sold.
                    if (Life.CurrentLife.SellItem(check, 0, item.Value, item.Key, player.ID.ToString(), clothNext == item.Key))
                    {
                        continue;
                    }
                    return;
                }
                else
                {
                    // The result is ignored for every item type except clothing.
                    Life.CurrentLife.SellItem(check, 0, item.Value, item.Key, null, false);
                }
            }

            // Caps what gifts add at 25 per character in total. With 20 already banked and 12
            // earned, only 5 is applied and the counter becomes 25. Below the cap the counter
            // is raised by the amount earned.
            if (npcFavorCount[player.FullName] + favorCount > 25)
            {
                favorCount = 25 - npcFavorCount[player.FullName];
                npcFavorCount[player.FullName] = 25;
            }
            else
            {
                npcFavorCount[player.FullName] += favorCount;
            }
          
            // Set when FinishDemand shows its own dialog, so the generic thanks dialog is not
            // shown as well.
            var triggered = false;
            if (demand)
            {
                // Saves the reduced demand list. When it is empty, the 10 bonus favor is added
                // after the cap, so it is not counted in the banked total.
                Life.CurrentLife.TriggerBehavior("GiftDemand" + player.FullName, demandItems);
                if (demandItems == null || demandItems.Count == 0)
                {
                    favorCount += 10;
                    FinishDemand();
                    triggered = true;
                }
            }
            // Saves the counter dictionary so the cap holds across later openings of the panel.
            Life.CurrentLife.TriggerBehavior("GiveGift" + player.FullName, npcFavorCount);
            // Applies the gift favor, including any demand bonus, to the character.
            LifeEventHelper.ModifyPropertyValueEvent(player, "Favorability", favorCount, favorCount, -1, -1);
            dicGiveItems.Clear();
            // Clears the selection before RefreshItem so the rebuilt rows and count label start
            // empty and show the new held counts.
            RefreshItem();

            if (!triggered)
            {
                DialogFactory.Dialog(EnumDialogType.Text, EnumDialogStyle.None, EnumActivitiesType.None, EnumAnimType.Npc0).SetTitle(GiveGiftTitle).AddText(string.Format(CoreMain.Loc.GS("[GiveGift.GiveOver]"), player.FullName), playAudio: false).Show();

            }

            // The bar is refreshed again after the favor change; FavorUnLockTag then runs before
            // RefreshTag, which is not awaited, so the new unlocks appear in the badges.
            UIComponetHelper.SetFavorFill(m_ValueImage, 1f * player.Favorability.Value / 100f);
            m_ValueLabelTextMeshProUGUI.text = player.Favorability.Value.ToString();
            FavorUnLockTag();
            RefreshTag().Forget();
        }

        /// <summary>
        /// Despite its name, this unlocks tags: every preference tag of the character that the
        /// gifted book, snack or dessert carries is sent to PreferenceUnlockModifyEvent with true.
        /// Other item types return at once.
        /// </summary>
        private void LockPreferences(LifePlayer player, Item item)
        {
            List<string> unlockPreferences = new List<string>();
            if (item is BookItem bookItem)
            {
                unlockPreferences = bookItem.TagContent;
            }
            else if (item is SnacksItem snacksItem)
            {
                unlockPreferences = snacksItem.TagContent;
            }
            else if (item is DessertItem dessertItem)
            {
                unlockPreferences = dessertItem.TagContent;
            }
            else
            {
                return;
            }

            List<string> allPreferences = new List<string>();
            foreach (var tagKeyName in player.Preferences)
            {
                foreach (var tagName in tagKeyName.Value)
                {
                    allPreferences.Add(tagName);
                }
            }

            // Only the tag name is passed, so a name listed under two preference keys is sent once
            // per occurrence.
            for (int i = 0; i < allPreferences.Count; i++)
            {
                if (unlockPreferences.Contains(allPreferences[i]))
                {
                    int temp = i;
                    LifeEventHelper.PreferenceUnlockModifyEvent(player, allPreferences[temp], true);
                }
            }

            return;
        }

        /// <summary>
        /// Unlocks locked tags in flattened order until the count of unlocked tags reaches the
        /// quota for the favor band: 25 to 49 allows 1, 50 to 74 allows 2, 75 to 99 allows 3, and
        /// 100 or more allows 5. Below 25, or when the quota is already met, nothing changes.
        /// </summary>
        private void FavorUnLockTag()
        {
            bool checkFavor = true;
            preferenceTags.Clear();

            foreach (var temp in player.Preferences)
            {
                foreach (var item in temp.Value)
                {
                    preferenceTags.Add(item);
                    Debug.Log(item);
                }
            }

            // The existing unlocks count toward the quota, so at favor 60 with one tag already
            // open only one more is unlocked.
            int unLockCount = 0;
            for (int i = 0; i < player.PreferencesIsUnlock.Count; i++)
            {
                if (player.PreferencesIsUnlock[i] == true)
                {
                    unLockCount++;
                }
            }

            if (player.Favorability.Value >= 25 && player.Favorability.Value < 50 && unLockCount < 1)
            {
                for (int i = 0; i < preferenceTags.Count; i++)
                {
                    if (unLockCount >= 1)
                    {
                        break;
                    }
                    if (player.PreferencesIsUnlock[i] == false)
                    {
                        // checkFavor is true only for the first unlock in a call and false for any
                        // further ones.
                        LifeEventHelper.PreferenceUnlockModifyEvent(player, preferenceTags[i], checkFavor);
                        checkFavor = false;
                        unLockCount++;
                    }
                }
            }
            else if (player.Favorability.Value >= 50 && player.Favorability.Value < 75 && unLockCount < 2)
            {
                for (int i = 0; i < preferenceTags.Count; i++)
                {
                    if (unLockCount >= 2)
                    {
                        break;
                    }
                    if (player.PreferencesIsUnlock[i] == false)
                    {
                        LifeEventHelper.PreferenceUnlockModifyEvent(player, preferenceTags[i], checkFavor);
                        checkFavor = false;
                        unLockCount++;
                    }
                }
            }
            else if (player.Favorability.Value >= 75 && player.Favorability.Value < 100 && unLockCount < 3)
            {
                for (int i = 0; i < preferenceTags.Count; i++)
                {
                    if (unLockCount >= 3)
                    {
                        break;
                    }
                    if (player.PreferencesIsUnlock[i] == false)
                    {
                        LifeEventHelper.PreferenceUnlockModifyEvent(player, preferenceTags[i], checkFavor);
                        checkFavor = false;
                        unLockCount++;
                    }
                }
            }
            else if (player.Favorability.Value >= 100 && unLockCount < 5)
            {
                for (int i = 0; i < preferenceTags.Count; i++)
                {
                    if (unLockCount >= 5)
                    {
                        break;
                    }
                    if (player.PreferencesIsUnlock[i] == false)
                    {
                        LifeEventHelper.PreferenceUnlockModifyEvent(player, preferenceTags[i], checkFavor);
                        checkFavor = false;
                        unLockCount++;
                    }
                }
            }
            else
            {
                return;
            }
        }
        #endregion

        #region onDemandMethod
        /// <summary>
        /// Shows the outstanding demand, or a no-demand dialog when the list is null or empty.
        /// </summary>
        private void OnDemand()
        {
            if (demandItems == null || demandItems.Count == 0)
            {
                DialogFactory.Dialog(EnumDialogType.Text, EnumDialogStyle.ActText, EnumActivitiesType.None, EnumAnimType.Npc0).SetTitle(player.FullName + CoreMain.Loc.GS("[GiveGiftPanel.DeDemand]")).AddText(player.FullName + CoreMain.Loc.GS("[GiveGiftPanel.NoDemand]"), playAudio: false).Show();
                return;
            }
            // Rows reuse the gift item prefab inside the dialog's scroll content; entries whose
            // type-and-name lookup returns null or an empty name are skipped.
            var obj = DialogFactory.Dialog(default(EnumDialogType), EnumDialogStyle.ActText, EnumActivitiesType.None, EnumAnimType.Npc0)
                .SetTitle(player.FullName + CoreMain.Loc.GS("[GiveGiftPanel.DeDemand]"))
               .AddDemandScroVItem(out var comp);

            var scrollRect = comp.transform.Find("Viewport/Content");
            foreach (var item in demandItems)
            {
                var foundItem = DatabaseSet.GetDatabase<ItemDatabase>().GetItemWithTypeAndName(item.SelectItemDatabase, item.item);
                if (foundItem != null && !string.IsNullOrEmpty(foundItem.Name))
                {
                    var demandObj = GameObject.Instantiate(giftItem, scrollRect);
                    var iconImg = demandObj.transform.Find("Image").GetComponent<UnityEngine.UI.Image>();
                    CustomHelper.LoadSprite(foundItem.Icon, iconImg, new Vector2(154.5f, 154.5f), null, default, this).Forget();
                    demandObj.transform.Find("ItemTextp/itemName").GetComponent<TMPro.TextMeshProUGUI>().text = foundItem.Name;
                    // Shows count.y, the number still wanted after earlier gifts.
                    demandObj.transform.Find("itemCount").GetComponent<TMPro.TextMeshProUGUI>().text = item.count.y.ToString();
                }
            }
            obj.AddText(CoreMain.Loc.GS("[GiveGiftPanel.HappyYouGive]")).AddOption(Constant.LocStr.ISee).Show();

        }
        /// <summary>
        /// Loads the saved demand list for this character, or on the first visit builds one from
        /// the hobby-key database, saves it and stores its total region price as a string for
        /// FinishDemand to use as the reward.
        /// </summary>
        private void CheckDemandItem()
        {
            if (Life.CurrentLife.IsBehaviorTriggered("GiftDemand" + player.FullName))
            {
                demandItems = (List<HobbyKeyItem>)Life.CurrentLife.GetTriggerBehaviorUserData("GiftDemand" + player.FullName);
            }
            else
            {
                demandItems = hobbyKeyDataBase.GetHobbyKeyItems(player);
                Life.CurrentLife.TriggerBehavior("GiftDemand" + player.FullName, demandItems);
                int price = 0;
                foreach (var temp in demandItems)
                {
                    var item = DatabaseSet.GetDatabase<ItemDatabase>().GetItemWithTypeAndName(temp.SelectItemDatabase, temp.item);
                    if (item != null)
                        price += (int)(item.Price.GetRegionPrice() * temp.count.y);
                }
                Life.CurrentLife.TriggerBehavior("GiftDemandOriginal" + player.FullName, price.ToString());
            }
            return;
        }

        /// <summary>
        /// Thanks the user when the demand list is emptied and may offer the stored original price
        /// as money, which the user can accept or refuse.
        /// </summary>
        private void FinishDemand()
        {
            var handObj = DialogFactory.Dialog().SetTitle(CoreMain.Loc.GS("[GiveGiftPanel.Thank]")).AddPlayerHeadRawImageAfterTitle(player);
            long rewardMoney = 0;

                int satisfy = 0;
                // Favor of 61 sets satisfy to 10, 62 or more sets 25, and 60 or below leaves it at
                // 0.
                if (player.Favorability.Value > 60)
                {
                    satisfy = 10;
                }
                if (player.Favorability.Value > 61)
                {
                    satisfy = 25;
                }
                // The money offer is shown when the character is over 25 and the probability check
                // with satisfy passes, or whenever DebugClose is false.
                if ((player.Age.Value > 25 && CustomHelper.SatisfyProbility(satisfy)) || !CustomHelper.DebugClose)
                {

                    // The price string saved by CheckDemandItem is parsed back into the reward.
                    int price = int.Parse((string)Life.CurrentLife.GetTriggerBehaviorUserData("GiftDemandOriginal" + player.FullName));
                    rewardMoney = price;
                    handObj.AddText(CoreMain.Loc.GS("[GiveGiftPanel.ThankGiveMoney]"))
                        .AddOption(Constant.LocStr.OK, () =>
                    {
                        DialogFactory.Dialog(EnumDialogType.Text, EnumDialogStyle.None, EnumActivitiesType.None, EnumAnimType.Npc0).SetTitle(CoreMain.Loc.GS("[GiveGiftPanel.Thank]")).AddText(CoreMain.Loc.GS("[GiveGiftPanel.GetMoney]") + CustomHelper.MoneyFormat(rewardMoney) + "元", playAudio: false).Show();
                        // Accepting shows the amount and adds it to the player's own money.
                        LifePlayer.SelfPlayer.MoneyModifyEvent(rewardMoney);
                    }).AddOption(Constant.LocStr.Refuse, () =>
                    {
                        // Refusing gives the character 5 favor and the player a random EQ gain
                        // from FixedRandom.Range(3, 5).
                        LifeEventHelper.ModifyPropertyValueEvent(player, nameof(LifePlayer.Favorability), 5, 5);
                        int egRandom = FixedRandom.Range(3, 5);
                        LifeEventHelper.ModifyPropertyValueEvent(LifePlayer.SelfPlayer, "EQ", egRandom, egRandom);
                    }).Show();

                }
                else
                {
                    handObj.AddText(CoreMain.Loc.GS("[GiveGiftPanel.ThankYouGive]"))
                        .AddOption(Constant.LocStr.OK).Show();

                }

        }
        /// <summary>
        /// Makes sure the character has a hobby key stored as "stage name/key name" that fits their
        /// age stage. A missing key is chosen at random from the stage whose ageRange contains the
        /// age; a key from another stage is kept half the time when the new stage also lists it,
        /// and is otherwise redrawn.
        /// </summary>
        private void RefreshPlayerHobbyKey()
        {
            HobbyKeyAgeStageData tempHobbyKeyAgeStageData = null;
            if (player.AgestageHobbyKey == null || player.AgestageHobbyKey == string.Empty)
            {
                // No break here, so when several stages contain the age the last one wins.
                for (int i = 0; i < hobbyKeyDataBase.hobbyKeyAgeStageDatas.Count; i++)
                {
                    if (player.Age.Value >= hobbyKeyDataBase.hobbyKeyAgeStageDatas[i].ageRange.x && player.Age.Value <= hobbyKeyDataBase.hobbyKeyAgeStageDatas[i].ageRange.y)
                    {
                        tempHobbyKeyAgeStageData = hobbyKeyDataBase.hobbyKeyAgeStageDatas[i];
                    }
                }
                if (tempHobbyKeyAgeStageData != null)
                {
                    var tempKey = tempHobbyKeyAgeStageData.hobbyKeyDatas;

                    // After RealRandomList is applied to the stage's list, its first entry becomes
                    // the key.
                    CustomHelper.RealRandomList(tempKey);
                    if (tempKey != null && tempKey.Count > 0)
                    {
                        LifeEventHelper.AgestageHobbyKeyModifyEvent(player, tempHobbyKeyAgeStageData.ageStageName + "/" + tempKey[0].hobbyKeyName);
                        Debug.Log(player.FullName + CoreMain.Loc.GS("[GiveGiftPanel.TagKeyIs]") + tempHobbyKeyAgeStageData.ageStageName + "/" + tempKey[0].hobbyKeyName);
                    }
                }

                return;
            }
            // The stored key is split into its stage name (index 0) and key name (index 1).
            string[] ageStageTemp = player.AgestageHobbyKey.Split('/');
            for (int i = 0; i < hobbyKeyDataBase.hobbyKeyAgeStageDatas.Count; i++)
            {
                if (player.Age.Value >= hobbyKeyDataBase.hobbyKeyAgeStageDatas[i].ageRange.x && player.Age.Value <= hobbyKeyDataBase.hobbyKeyAgeStageDatas[i].ageRange.y)
                {

                    tempHobbyKeyAgeStageData = hobbyKeyDataBase.hobbyKeyAgeStageDatas[i];

                    // Only a stage change triggers a redraw; when the stored stage still matches
                    // the age, the key stays as it is.
                    if (tempHobbyKeyAgeStageData.ageStageName != ageStageTemp[0])
                    {
                        if (CustomHelper.SatisfyProbility(50f))
                        {
                            for (int j = 0; j < tempHobbyKeyAgeStageData.hobbyKeyDatas.Count; j++)
                            {
                                if (ageStageTemp[1] == tempHobbyKeyAgeStageData.hobbyKeyDatas[j].hobbyKeyName)
                                {
                                    return;
                                }
                            }
                        }
                        if (tempHobbyKeyAgeStageData != null)
                        {
                            var tempKey = tempHobbyKeyAgeStageData.hobbyKeyDatas;
                            CustomHelper.RealRandomList(tempKey);
                            if (tempKey != null && tempKey.Count > 0)
                            {
                                LifeEventHelper.AgestageHobbyKeyModifyEvent(player, tempHobbyKeyAgeStageData.ageStageName + "/" + tempKey[0].hobbyKeyName);
                                Debug.Log(player.FullName + CoreMain.Loc.GS("[GiveGiftPanel.TagKeyIs]") + tempHobbyKeyAgeStageData.ageStageName + "/" + tempKey[0].hobbyKeyName);
                                return;
                            }
                        }
                    }
                }
            }
            // Logs the key that was kept when no new one was assigned.
            Debug.Log(player.FullName + CoreMain.Loc.GS("[GiveGiftPanel.TagKeyIs]") + player.AgestageHobbyKey);
        }

        #endregion

        /// <summary>
        /// Binds each serialized field by its path under the panel's Transform. Find returns null
        /// for a missing path, so renaming or moving a node in the prefab makes the GetComponent
        /// call here throw.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            m_btnDefineButton = Transform.Find("mainBg/btnDefine").GetComponent<Button>();
            m_btnCancleButton = Transform.Find("mainBg/btnCancle").GetComponent<Button>();
            m_ContentRectTransform = Transform.Find("mainBg/ScrollBg/Scroll View/Viewport/Content").GetComponent<UnityEngine.RectTransform>();
            m_tpSelectInfoTextMeshProUGUI = Transform.Find("mainBg/ScrollBg/DownBg/tpSelectInfo").GetComponent<TMPro.TextMeshProUGUI>();
            m_btnBuyGiftButton = Transform.Find("mainBg/ScrollBg/DownBg/btnBuyGift").GetComponent<Button>();
            m_RawImageRawImage = Transform.Find("mainBg/characterBg/headIconBg/RawImage").GetComponent<UnityEngine.UI.RawImage>();
            m_tagRootRectTransform = Transform.Find("mainBg/characterBg/tagRoot").GetComponent<UnityEngine.RectTransform>();
            m_tPCharaNameTextMeshProUGUI = Transform.Find("mainBg/characterBg/nameBg/tPCharaName").GetComponent<TMPro.TextMeshProUGUI>();
            m_viewreQuirementsBtnButton = Transform.Find("mainBg/characterBg/viewreQuirementsBtn").GetComponent<Button>();
            m_ValueImage = Transform.Find("mainBg/characterBg/Favor/Progress/Value").GetComponent<UnityEngine.UI.Image>();
            m_ValueLabelTextMeshProUGUI = Transform.Find("mainBg/characterBg/Favor/ValueLabel").GetComponent<TMPro.TextMeshProUGUI>();
        }

        /// <summary>
        /// The sub-group hooks below only forward to the base form; this panel adds no sub-group
        /// behavior.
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
