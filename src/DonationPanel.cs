/*
 * Lets the player pick held items to donate and hands them over in one confirmed batch.
 * RefreshItem builds one entry per eligible held item, and tapping an entry opens a detail dialog.
 * That dialog's count control writes the chosen amount into the entry's tag and into the static
 * dicGiveItems map. The confirm button is enabled only while that map holds entries, and its
 * dialog runs GiveGiftOut, which processes every entry, raises commonweal and virtue, marks the
 * DonationThings behavior and rebuilds the list. The map is cleared after a donation and whenever
 * the panel closes.
 */
namespace HotFixUIForm
{
    using SecondLife.Data;
    using Wingjoy.Framework.Runtime.HotFix;
    using UnityEngine.UI;
    using TMPro;
    using UnityEngine;
    using System.Collections.Generic;
    using UnityEngine.U2D;
    using CatLib;
    using WingjoyEventSource.Runtime.API;
    using SecondLife.Definition.ConstantVariable;
    using SecondLife.Helper;
    using SecondLife.UI;
    using SecondLife.API;
    using SecondLife.Game.LifeAudio;
    using SecondLife.Game.LifeDatabase;
    using SecondLife.Game.LifeDialog;
    using SecondLife.Game.LifeItem;
    using SecondLife.Game.LifeTombstone;
    using System;
    using Wingjoy.Framework.Runtime.HotFix.UI;
    using Wingjoy.Framework.Runtime;
    using Cysharp.Threading.Tasks;

    /// <summary>
    /// 界面脚本 。
    /// </summary>
    public class DonationPanel : UIFormBase
    {
        [SerializeField] private Button m_btnDefineButton;
        [SerializeField] private Button m_btnCancleButton;
        [SerializeField] private RectTransform m_ContentRectTransform;
        [SerializeField] private TextMeshProUGUI m_tpSelectInfoTextMeshProUGUI;
        /// <summary>
        /// Prefab template loaded in OnInit: giftItem is used for ordinary items, while
        /// bagClothItem is used for ClothBagData entries, which also carry a ClothImage child.
        /// </summary>
        GameObject giftItem;
        /// <summary>
        /// Total units selected across all entries. It is recomputed in RegBtnCouldGive and read by
        /// the confirmation and result dialogs.
        /// </summary>
        int selectCount;
        GameObject bagClothItem;
        SpriteAtlas iconAtlas;
        /// <summary>
        /// Localized once, when the panel object is constructed, so it keeps the text of the
        /// language active at that moment.
        /// </summary>
        string DonatioTitle = CoreMain.Loc.GS("[DonationPanel.DonationT]");
        /// <summary>
        /// Entries created by the last RefreshItem, kept so the next refresh can destroy them
        /// before rebuilding.
        /// </summary>
        List<GameObject> bagItems = new List<GameObject>();

        public override void InstallField()
    {
            base.InstallField();
            // Each lookup depends on the exact hierarchy path under the panel; if a node is
            // renamed in the prefab, Find returns null and the GetComponent call throws.
            m_btnDefineButton = Transform.Find("mainBg/btnDefine").GetComponent<Button>();
            m_btnCancleButton = Transform.Find("mainBg/btnCancle").GetComponent<Button>();
            m_ContentRectTransform = Transform.Find("mainBg/ScrollBg/Scroll View/Viewport/Content").GetComponent<RectTransform>();
            m_tpSelectInfoTextMeshProUGUI = Transform.Find("mainBg/ScrollBg/DownBg/tpSelectInfo").GetComponent<TextMeshProUGUI>();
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
        /// Resolved from the App container on every access rather than cached.
        /// </summary>
        private IFixedRandom FixedRandom { get { return App.Make<IFixedRandom>(); } }
        /// <summary>
        /// Static, so the selection is shared by every instance of the panel and lasts until
        /// cleared. It maps each chosen ItemData to the count picked for it and holds only counts
        /// above zero.
        /// </summary>
        public static Dictionary<ItemData,int> dicGiveItems = new Dictionary<ItemData,int>();

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            CustomHelper.AddListenerWithAudio(m_btnCancleButton, RegCloseBtn);
            CustomHelper.AddListenerWithAudio(m_btnDefineButton,RegDefineBtn);

            // Loaded once at init and reused by every RefreshItem.
            iconAtlas = DatabaseSet.GetAsset<SpriteAtlas>("IconAtlas");
            giftItem = DatabaseSet.GetAsset<GameObject>("BagItem");
            bagClothItem = DatabaseSet.GetAsset<GameObject>("BagClothItem");
        }

        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // The list is built before the fade starts, so the panel appears with its entries
            // already in place.
            RefreshItem();
            await UIAnim.ShowFade(this.GameObject);
        }

        public override void OnClose(object userData, System.Action closeComplete)
        {
            base.OnClose(userData, closeComplete);
            // Clearing here means a reopened panel starts with no selection; RegCloseBtn clears
            // the map as well.
            dicGiveItems.Clear();
            CustomHelper.ClearAssetsInPlace(this);
        }

        private void RefreshItem()
        {
            // After a close or a donation the map is empty, so the confirm button starts disabled.
            // The label is reset to 0 without touching selectCount.
            m_btnDefineButton.interactable = dicGiveItems.Count > 0;
            m_tpSelectInfoTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[GiveGiftPanel.SelectCount]"), "<size=66>0</size>");

            foreach (var oldItem in bagItems)
            {
                // DestroyImmediate removes old entries at once, so they are gone before new ones
                // are parented to the same content.
                UnityEngine.Object.DestroyImmediate(oldItem);
            }
            bagItems.Clear();

            var holdItems = Life.CurrentLife.HoldItems;
            for (int index = 0; index < holdItems.Count; index++)
            {
                ItemData itemData = holdItems[index];
                Item item = DatabaseSet.GetDatabase<ItemDatabase>().GetItemWithTypeAndID(itemData.ItemType, itemData.GUID);
                // An entry is shown only if the item is giveable, its GUID is not caipiao and its
                // item definition is present; equipped bags, digital products and clothes are
                // skipped below.
                if (!itemData.IsCanGive || itemData.GUID == "caipiao" || !item.IsPresent)
                {
                    continue;
                }

                if (itemData is BagData bagData && bagData.IsEquip)
                {
                    continue;
                }
                if (itemData is DigitalProductItemData digitalData && digitalData.IsEquip)
                {
                    continue;
                }
                if (itemData is ClothBagData equippedCloth && equippedCloth.IsEquip)
                {
                    continue;
                }

                GameObject obj;
                // Clothes use their own prefab and also load the outfit picture into ClothImage.
                if (itemData is ClothBagData clothData)
                {
                    obj = UnityEngine.Object.Instantiate(bagClothItem, m_ContentRectTransform);
                    Image clothImage = obj.transform.Find("ClothImage").GetComponent<Image>();
                    CustomHelper.LoadSprite(Life.CurrentLife.GetAdClothVersionIcon(clothData.Cloth), clothImage, new Vector2(154.5f, 154.5f), null, default, this).Forget();
                }
                else
                {
                    obj = UnityEngine.Object.Instantiate(giftItem, m_ContentRectTransform);
                }

                obj.SetActive(true);
                bagItems.Add(obj);
                // tag1 holds the chosen count. It starts hidden, at 0, because a freshly built entry
                // shows no selection.
                obj.transform.Find("tag1").gameObject.SetActive(false);
                obj.transform.Find("tag1").GetComponentInChildren<TextMeshProUGUI>(true).text = "0";

                Image iconImage = obj.transform.Find("Image").GetComponent<Image>();
                CustomHelper.LoadSprite(item.Icon, iconImage, new Vector2(154.5f, 154.5f), null, default, this).Forget();
                // itemData and obj are declared inside the loop, so each button's lambda captures
                // its own entry.
                CustomHelper.AddListenerWithAudio(obj.GetComponent<Button>(), () => BtnSelectGiftDialog(itemData, obj));

                obj.transform.Find("ItemTextp/itemName").GetComponent<TextMeshProUGUI>().text = itemData.Name;
                obj.transform.Find("itemCount").GetComponent<TextMeshProUGUI>().text = holdItems[index].HoldCount.ToString();
            }
        }

        private void RegCloseBtn()
        {
            // The panel is closed first and the selection cleared after.
            CoreHotFix.UI.Close(this, null, null, false, false);
            dicGiveItems.Clear();
        }

        private void RegDefineBtn()
        {
            // Confirmation shows selectCount, and only OK runs GiveGiftOut; Cancel does nothing.
            DialogFactory.Dialog(EnumDialogType.Select, EnumDialogStyle.Normal, EnumActivitiesType.None, EnumAnimType.Scale, 0, null)
                .SetTitle(DonatioTitle)
                .AddText(string.Format(CoreMain.Loc.GS("[DonationPanel.DonationThingsSure]"), selectCount), false, false, null)
                .AddOption(Constant.LocStr.OK, () => GiveGiftOut(), EnumEventType.None, true, false, "")
                .AddOption(Constant.LocStr.Cancel, () => { }, EnumEventType.None, true, false, "")
                .Show(EnumDialogPriorityType.Normal, null, EnumSfxAudio.PopWindow, false);
        }

        private void BtnSelectGiftDialog(ItemData data, GameObject obj)
        {
            Item item = DatabaseSet.GetDatabase<ItemDatabase>().GetItemWithTypeAndID(data.ItemType, data.GUID);
            // No dialog opens for an item whose definition is not present.
            if (!item.IsPresent)
            {
                return;
            }

            string outTime = Life.CurrentLife.GetItemInfoOutTime(data, item);
            string infoType = Life.CurrentLife.GetItemInfoType(data, item);
            string favor = Life.CurrentLife.GetItemInfoFavor(data, item);
            int sellPrice = Life.CurrentLife.GetItemInfoSellPrice(data, item);
            string itemName = data.Name;
            int holdCount = data.HoldCount;

            DialogObject dialog = DialogFactory.Dialog(EnumDialogType.Select, EnumDialogStyle.ItemInfo, EnumActivitiesType.None, EnumAnimType.Scale, 0, null);
            dialog.SetTitle(itemName ?? "");
            if (data is ClothBagData clothData)
            {
                dialog.AddClothImageReferenceAfterTitle(item.Icon, Life.CurrentLife.GetAdClothVersionIcon(clothData.Cloth), 280f, true);
            }
            else
            {
                dialog.AddImageReferenceAfterTitle(item.Icon, 280f, true);
            }

            TextMeshProUGUI infoText;
            dialog.AddText(string.Format("{0}:{1}", CoreMain.Loc.GS("[ItemInfo.Count]"), holdCount), false, false, null)
                .AddItemInfoBox(out infoText);
            // The box text is built as the type, then the favor followed by a line break, then the
            // sell price, then the expiry text on its own line when present. A null type or favor
            // adds nothing.
            infoText.text = infoType ?? "";
            if (favor != null)
            {
                infoText.text += favor + "\r\n";
            }
            infoText.text += string.Format("{0}:{1}", CoreMain.Loc.GS("[ItemInfo.SellPrice]"), sellPrice);
            if (outTime != null)
            {
                infoText.text += "\r\n" + outTime;
            }
            dialog.AddText(item.Desc ?? "", false, false, null);

            // The count control starts from the number last written into the entry's tag1 label
            // and ranges from 0 to the held count. Its change callback does nothing, and the
            // chosen value is read from its text only when OK is pressed.
            int currentCount = int.Parse(obj.transform.Find("tag1").gameObject.GetComponentInChildren<TextMeshProUGUI>().text);
            CountControl countControl;
            dialog.AddItemInfoCountControl(currentCount, 0L, holdCount, value => { }, out countControl);
            dialog.AddOption(Constant.LocStr.OK, () => RegBtnCouldGive(data, obj, int.Parse(countControl.Value.text)), EnumEventType.None, true, false, "");
            dialog.AddOption(Constant.LocStr.Cancel, () => { }, EnumEventType.None, true, false, "")
                .Show(EnumDialogPriorityType.Normal, null, EnumSfxAudio.PopWindow, false);
        }

        private void RegBtnCouldGive(ItemData data, GameObject obj, int count)
        {
            // The tag shows the chosen count and is hidden when the count is zero.
            GameObject tag = obj.transform.Find("tag1").gameObject;
            tag.GetComponentInChildren<TextMeshProUGUI>().text = count.ToString();
            tag.SetActive(count != 0);

            // A zero count removes the item from the map and any other count adds or replaces it,
            // so the map never keeps zero counts.
            if (dicGiveItems.ContainsKey(data))
            {
                if (count == 0)
                {
                    dicGiveItems.Remove(data);
                }
                else
                {
                    dicGiveItems[data] = count;
                }
            }
            else if (count != 0)
            {
                dicGiveItems.Add(data, count);
            }

            // selectCount is the sum of units, not the number of distinct items: 2 of one item and
            // 3 of another give 5.
            selectCount = 0;
            foreach (var pair in dicGiveItems)
            {
                selectCount += pair.Value;
            }
            m_tpSelectInfoTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[GiveGiftPanel.SelectCount]"), string.Format("<size=66>{0}</size>", selectCount));
            m_btnDefineButton.interactable = dicGiveItems.Count > 0;
        }

        private void GiveGiftOut()
        {
            // Once DonationThings has been triggered, the donation is refused with a tip and the
            // selection is left as it is.
            if (Life.CurrentLife.IsBehaviorTriggered("DonationThings"))
            {
                DialogFactory.Dialog(EnumDialogType.Tips, EnumDialogStyle.Normal, EnumActivitiesType.None, EnumAnimType.Scale, 0, null)
                    .SetTitle(DonatioTitle)
                    .AddText(CoreMain.Loc.GS("[DonationPanel.DonationThingsOutYears]"), false, false, null)
                    .Show(EnumDialogPriorityType.Normal, null, EnumSfxAudio.PopWindow, false);
                return;
            }

            int virtue = 0;
            long commonweal = 0L;
            foreach (var pair in dicGiveItems)
            {
                Item item = DatabaseSet.GetDatabase<ItemDatabase>().GetItemWithTypeAndID(pair.Key.ItemType, pair.Key.GUID);
                // Price is divided by 1000 before multiplying, so the remainder is dropped per
                // unit. Price 2500 with 3 units gives 2 * 3 = 6 virtue, while price 800 gives 0 at
                // any count. Commonweal uses the full price: 2500 * 3 = 7500.
                int itemVirtue = pair.Key.Price / 1000 * pair.Value;
                commonweal += pair.Key.Price * pair.Value;
                virtue += itemVirtue;
                Life.CurrentLife.SellItem(item, 0, pair.Value, pair.Key, null, false);
            }
            LifeEventHelper.CommonwealValueModifyEvent(LifePlayer.SelfPlayer, commonweal, EnumTombstoneEvent.None);
            // Marking the behavior after processing is what makes the guard at the top block the
            // next donation.
            Life.CurrentLife.TriggerBehavior("DonationThings", null, false);

            // The virtue total is clamped to 3..10, so a selection worth 0 still grants 3 and one
            // worth 25 grants 10.
            if (virtue < 3)
            {
                virtue = 3;
            }
            if (virtue > 10)
            {
                virtue = 10;
            }
            LifeEventHelper.ModifyPropertyValueEvent(LifePlayer.SelfPlayer, "Virtue", virtue, virtue, -1, -1);
            dicGiveItems.Clear();

            // selectCount is not reset here, so the result dialog shows the total from the last
            // selection change.
            DialogFactory.Dialog(EnumDialogType.Tips, EnumDialogStyle.Normal, EnumActivitiesType.None, EnumAnimType.Scale, 0, null)
                .SetTitle(DonatioTitle)
                .AddText(string.Format(CoreMain.Loc.GS("[DonationPanel.DonationThingsCount]"), selectCount), false, false, null)
                .Show(EnumDialogPriorityType.Normal, null, EnumSfxAudio.PopWindow, false);
            // The list is rebuilt after the map is cleared, which hides every tag, resets the
            // label and disables the confirm button.
            RefreshItem();
        }
    }
}
