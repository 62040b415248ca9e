/*
 * Lets the player pick a cloth bag, name the purchase and buy it. OnInit caches the item database
 * and the entry prefab and wires the cancel and buy buttons. OnOpen rebuilds the bag list from
 * ItemDatabase.ClothBags, preselects the first bag and fills in a default name not used by any
 * held item. The buy handler checks the name, records the purchase through
 * LifeEventHelper.BuyCloth with the parent's dress-group cloth data and price, then closes the
 * shop panel. BindParent must run before OnOpen, because the refresh and the purchase both read
 * the parent's DressRootUIGroup.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime;
using UnityEngine.UI;
using TMPro;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeItem;
using SecondLife.Helper;
using SecondLife.Game.LifeAudio;
using SecondLife.UI;
using Wingjoy.Framework.Runtime.HotFix;
using static SecondLife.Definition.ConstantVariable.Constant;

namespace HotFixUIForm.ClothShopChoicePanelNS
{
    public class PackRootUIGroup : UIGroupBase
    {
        [SerializeField] private ClothShopChoicePanel m_Parent;

        [SerializeField] private TextMeshProUGUI m_Lable1TextMeshProUGUI;

        [SerializeField] private RectTransform m_ContentRectTransform;

        [SerializeField] private TextMeshProUGUI m_Lable2TextMeshProUGUI;

        [SerializeField] private TMP_InputField m_InputFieldTMP_InputField;

        [SerializeField] private TextMeshProUGUI m_CostLableTextMeshProUGUI;

        [SerializeField] private Button m_BuyButtonButton;

        [SerializeField] private Button m_CancleButtonButton;

        /// <summary>
        /// The database is fetched once in OnInit and read again on every refresh and click.
        /// </summary>
        private ItemDatabase itemDatabase;
        private GameObject clothPackItem;
        /// <summary>
        /// Holds the spawned bag entries in the same order as ClothBags.Values, so entry 0 is bag
        /// 0. ResetButtons uses it to clear the selection markers.
        /// </summary>
        private List<GameObject> dicClothPackItems;


        /// <summary>
        /// Set to the first bag on each refresh and replaced when an entry is clicked. If there are
        /// no bags, it keeps whatever value it held before.
        /// </summary>
        private Item selectItem;

        public override void InstallField()
        {
            base.InstallField();
            // Each child is found by its hierarchy path. If an object is renamed or moved in the
            // prefab, Find returns null and the GetComponent call throws.
            m_Lable1TextMeshProUGUI = Transform.Find("PackRootBg/ChosePackBg/Lable1").GetComponent<TextMeshProUGUI>();
            m_ContentRectTransform = Transform.Find("PackRootBg/ChosePackBg/PackItemRoot/Viewport/Content").GetComponent<RectTransform>();
            m_Lable2TextMeshProUGUI = Transform.Find("PackRootBg/ReNameBg/Lable2").GetComponent<TextMeshProUGUI>();
            m_InputFieldTMP_InputField = Transform.Find("PackRootBg/ReNameBg/InputField").GetComponent<TMP_InputField>();
            m_CostLableTextMeshProUGUI = Transform.Find("PackRootBg/CostLableBg/CostLable").GetComponent<TextMeshProUGUI>();
            m_BuyButtonButton = Transform.Find("PackRootBg/BuyButton").GetComponent<Button>();
            m_CancleButtonButton = Transform.Find("PackRootBg/CancleButton").GetComponent<Button>();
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

        public virtual void BindParent(ClothShopChoicePanel parent)
        {
            m_Parent = parent;
        }

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            itemDatabase = DatabaseSet.GetDatabase<ItemDatabase>();
            clothPackItem = DatabaseSet.GetAsset<GameObject>("ClothPackItem");
            dicClothPackItems = new List<GameObject>();
            // The buttons are wired here rather than in RefreshPanel, so reopening the group does
            // not stack extra handlers on them.
            m_CancleButtonButton.AddListenerWithAudio(() => { Close(); });
            OnBuyButton();
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            RefreshPanel();
        }

        private void RefreshPanel()
        {
            // The old entries are dropped before rebuilding. Otherwise the previous open's items
            // would stay in the list, and the list indices would no longer match ClothBags.Values.
            dicClothPackItems.Clear();
            m_ContentRectTransform.ClearChilds();
            // Shows the price of the year data chosen in the dress group, which is the price later
            // passed to BuyCloth.
            m_CostLableTextMeshProUGUI.text = string.Format(Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[ClothShopChoicePanel.ClothFeeTotalT]"), m_Parent.m_DressRootUIGroup.clothYearData.Price.MoneyFormat());
            for (int i = 0; i < itemDatabase.ClothBags.Values.Count; i++)
            {
                GameObject clothPackItemObj = Instantiate(clothPackItem, m_ContentRectTransform);
                dicClothPackItems.Add(clothPackItemObj);
                Button btn = clothPackItemObj.GetComponent<Button>();
                Image image = clothPackItemObj.transform.Find("Icon").GetComponent<Image>();
                itemDatabase.ClothBags.Values[i].Icon.LoadSprite(image, new Vector2(150, 150), null, default, m_Parent).Forget();
                // Copies the loop counter so each handler keeps its own index. Capturing i would
                // give every handler the final count, which is out of range.
                int index = i;
                btn.AddListenerWithAudio(() =>
                {
                    ResetButtons(btn);
                    selectItem = itemDatabase.ClothBags.Values[index];
                });
            }

            // Preselects the first bag and shows its Sign marker. The guard avoids indexing entry
            // 0 when there are no bags.
            if (itemDatabase.ClothBags.Values.Count > 0)
            {
                selectItem = itemDatabase.ClothBags.Values[0];
                dicClothPackItems[0].transform.Find("Sign").gameObject.SetActive(true);
            }

            m_InputFieldTMP_InputField.text = GetClothBagDefaultName();
        }

        /// <summary>
        /// Hides every entry's Sign and then shows the one on the clicked button, so exactly one
        /// entry is marked.
        /// </summary>
        private void ResetButtons(Button btn)
        {
            for (int i = 0; i < dicClothPackItems.Count; i++)
            {
                dicClothPackItems[i].transform.Find("Sign").gameObject.SetActive(false);
            }

            btn.transform.Find("Sign").gameObject.SetActive(true);
        }

        private void OnBuyButton()
        {
            m_BuyButtonButton.AddListenerWithAudio(() =>
            {
                // An empty name shows a prompt and stops the purchase before any other check runs.
                if (string.IsNullOrEmpty(m_InputFieldTMP_InputField.text))
                {
                    DialogFactory.Dialog(EnumDialogType.EDT_OK)
                        .SetTitle(Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[Constant.LocStr.ClothStore]")).AddText(Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[ClothShopChoicePanel.ReNameClothPlease]")).Show(EnumDialogPriorityType.EDPT_High, sfxAudio: EnumSfxAudio.CommonPop);
                    return;
                }

                // ChenckClothName returns true when it rejects the name, and it has already shown
                // the reason.
                if (ChenckClothName(m_InputFieldTMP_InputField.text)) return;
                SaveBuyCloth();
                // After the purchase the whole shop panel closes, and the three sub-groups are
                // closed as well.
                CoreHotFix.UI.Close<ClothShopChoicePanel>();
                ResetAllPanel();
            });
        }

        private void SaveBuyCloth()
        {
            // The gift path runs only when the parent flag is set and a target player exists. The
            // follow-up dialog appears only if BuyCloth returns true, and choosing OK opens
            // GiveGiftPanel for that player.
            if (m_Parent.isBuyClothGiveBaby && m_Parent.buyClothForPlayer != null)
            {
                if (LifeEventHelper.BuyCloth(m_Parent.m_DressRootUIGroup.modelData.ClothData, selectItem,
                        m_InputFieldTMP_InputField.text, m_Parent.m_DressRootUIGroup.clothYearData.Price, m_Parent.buyClothForPlayer))
                {
                    DialogFactory.Dialog(EnumDialogType.EDT_YesNo)
                        .SetTitle(Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[ClothShopChoicePanel.GiveClothT]")).AddText(Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[ClothShopChoicePanel.BuyAndGiveClothForKid]"))
                        .AddOption(Constant.LocStr.OK,()=>{ CoreHotFix.UI.Open<GiveGiftPanel>(OpenMode.TopSwitch, m_Parent.buyClothForPlayer); })
                        .AddOption(Constant.LocStr.Cancel)
                        .Show(EnumDialogPriorityType.EDPT_High, sfxAudio: EnumSfxAudio.CommonPop);
                }
            }
            else
            {
                // On the plain purchase path, BuyCloth is called without a target player and its
                // result is not used.
                LifeEventHelper.BuyCloth(m_Parent.m_DressRootUIGroup.modelData.ClothData, selectItem,
                    m_InputFieldTMP_InputField.text, m_Parent.m_DressRootUIGroup.clothYearData.Price);
            }
        }

        /// <summary>
        /// Appends a counter to the base name, not to the previous try, until no held item has that
        /// name. Example: with base "Coat" and held items "Coat" and "Coat1", it tries "Coat", then
        /// "Coat1", and returns "Coat2".
        /// </summary>
        private string GetClothBagDefaultName()
        {
            string str = m_Parent.m_DressRootUIGroup.clothYearData.ClothName;
            int i = 1;
            string name = str;
            while (Life.CurrentLife.HoldItems.Find(o => o.Name == name) != null)
            {
                name = $"{str}{i}";
                i++;
            }

            return name;
        }

        /// <summary>
        /// Returns true when the name is rejected, showing a dialog for the first failed check. The
        /// checks run in this order: the name is already held, it contains illegal characters, or
        /// the sensitive-word filter output contains '*'.
        /// </summary>
        private bool ChenckClothName(string name)
        {
            string title = Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[Constant.LocStr.ClothStore]");
            if (Life.CurrentLife.HoldItems.Find(o => o.Name == name) != null)
            {
                DialogFactory.Dialog(EnumDialogType.EDT_OK)
                    .SetTitle(title).AddText(Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[ClothShopChoicePanel.ExistenceSameNameCloth]"))
                    .Show(EnumDialogPriorityType.EDPT_High, sfxAudio: EnumSfxAudio.CommonPop);
                return true;
            }

            if (!CustomHelper.NoIllegalCharacterCheck(name))
            {
                DialogFactory.Dialog(EnumDialogType.EDT_OK)
                    .SetTitle(title).AddText(Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[Pet.ChangeNameInvild]"))
                    .Show(EnumDialogPriorityType.EDPT_Alert, sfxAudio: EnumSfxAudio.CommonPop);
                return true;
            }

            if (SensitiveWordFilterHelper.Filter(name).Contains("*"))
            {
                DialogFactory.Dialog(EnumDialogType.EDT_OK)
                    .SetTitle(title).AddText(Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[Pet.ChangeNameInvild]"))
                    .Show(EnumDialogPriorityType.EDPT_Alert, sfxAudio: EnumSfxAudio.CommonPop);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Closes the parent's choose, dress and pack sub-groups, including this group.
        /// </summary>
        private void ResetAllPanel()
        {
            m_Parent.m_ChooseClothRootUIGroup.Close();
            m_Parent.m_DressRootUIGroup.Close();
            m_Parent.m_PackRootUIGroup.Close();
        }
    }
}
