/*
 * Runs the play sub-window of a pet interaction panel, with a bag tab for play items the player
 * owns and a shop tab for play interactions available to the current pet. OnInit caches databases
 * and assets, wires the toggles and close button, and subscribes to item-change and price-change
 * messages. OnOpen slides the window in and builds the list once, until ResetLoadState clears the
 * flag. Using an item records history, closes the window and plays the pet animation, and may
 * schedule a follow-up dialog. Shop prices are read from the parent panel, and their labels are
 * kept so price changes can rewrite them in place.
 */
using System.Linq;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine.AddressableAssets;
using UnityEngine.Events;
using UnityEngine.U2D;
using WingjoyEventSource.Runtime.Abstract;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime.UI;
using SecondLife.API;
using SecondLife.Data;
using static SecondLife.Data.Life;
using static SecondLife.Data.LifePlayer;
using SecondLife.Definition;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeEvent;
using SecondLife.Game.LifeModel;
using SecondLife.Game.LifePet;
using SecondLife.Helper;
using SecondLife.UI;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using Object = UnityEngine.Object;

namespace HotFixUIForm.PetInteractionPanelNS
{
    public class PlayWindowUIGroup : UIGroupBase
    {
        private PetInteractionDatabase petInteractionDatabase;
        private PetDatabase petDatabase;
        private GameObject petInteractGennericItem;
        /// <summary>
        /// Shop entries computed by LoadUI; starts as an empty list from InitResourceCache, so the
        /// shop tab shows the empty placeholder until LoadUI runs.
        /// </summary>
        private List<PetInteraction> curPetInteractions;
        private bool loaded;
        /// <summary>
        /// Maps interaction GUID to its price label in the current shop list; filled by
        /// LoadShopInteractions and rewritten by the price-changed handler.
        /// </summary>
        private Dictionary<string, TextMeshProUGUI> interactionPriceTextDic;
        private SpriteAtlas iconAtlas;
        /// <summary>
        /// Set before the first await in OnItemClick and cleared after the pet animation ends, so
        /// only one play animation runs at a time.
        /// </summary>
        private bool isPlayingInterAnim;
        /// <summary>
        /// Interaction most recently used, read later by DelayShowDestroyDialog after its delay
        /// rather than captured at scheduling time.
        /// </summary>
        private PetInteraction delayPetInteraction;

        /// <summary>
        /// Supplies CurPet, InteractionPriceDic and the sleep countdown; assigned by BindParent and
        /// must be set before LoadUI runs.
        /// </summary>
        [SerializeField] private PetInteractionPanel m_Parent;
        [SerializeField] private Image m_PlayWindowImage;
        [SerializeField] private RectTransform m_PlayRootRectTransform;
        [SerializeField] private Toggle m_BagToggle;
        [SerializeField] private Toggle m_ShopToggle;
        [SerializeField] private ScrollRect m_PetPlayRootScrollRect;
        [SerializeField] private Image m_PlayEmptyImage;
        [SerializeField] private Button m_ClosePlayWindowButton;

        private string PanelDialogTitle => Constant.LocStr.PetPlay;

        #region ∑Ω∑®

        /// <summary>
        /// The order matters: InitResourceCache creates the databases and the price-label
        /// dictionary that later steps and the registered handlers read.
        /// </summary>
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            InitResourceCache();
            BindBtns();
            RegistryUIMsg();
            // Listeners are removed first so a repeated init does not stack a second close
            // handler.
            m_ClosePlayWindowButton.onClick.RemoveAllListeners();
            CustomHelper.AddListenerWithAudio(m_ClosePlayWindowButton, CloseWithAnim);
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // 160/255 is an alpha of about 0.63 for the dimmed backdrop; CloseWithAnim drops it to
            // 0.
            UIComponetHelper.SetColorAlpha(m_PlayWindowImage, 160f / 255f);
            // Slides the root up to y = 441 over 0.25 s, the reverse of the slide to -480 in
            // CloseWithAnim.
            m_PlayRootRectTransform.DOAnchorPosY(441, 0.25f).SetEase(Ease.Linear);

            // The list is rebuilt only on first open or after ResetLoadState; otherwise reopening
            // shows the previously built entries.
            if (!loaded)
            {
                LoadUI();
                loaded = true;
            }
        }

        /// <summary>
        /// Forces the next OnOpen to call LoadUI again.
        /// </summary>
        public void ResetLoadState()
        {
            loaded = false;
        }

        /// <summary>
        /// Resolves the current pet's species GUID and breed GUID, asks the interaction database
        /// for the shop list using them and the GUIDs of owned play items, then rebuilds whichever
        /// tab is on. Also runs whenever the owned play items change.
        /// </summary>
        public void LoadUI()
        {
            var speciesGuid = petDatabase.FindSpecies(m_Parent.CurPet.SpeciesId).GUID;
            var breedId = petDatabase.FindPetBreed(m_Parent.CurPet.SpeciesId, m_Parent.CurPet.BreedId).GUID;
            curPetInteractions = petInteractionDatabase.GetAvaliableInteractItems(speciesGuid, breedId,
                SelfPlayer.GetMyPetInteractItems(EnumPetItem.Play).Select(o => o.ItemGUID).ToList());
            if (m_BagToggle.isOn)
                LoadInteractItems();
            else
                LoadShopInteractions();
        }

        /// <summary>
        /// Rebuilds the bag tab: owned play items are kept only if their interaction's
        /// SuitableSpecies contains the pet's species GUID, and each gets a "Use" button.
        /// </summary>
        private void LoadInteractItems()
        {
            CustomHelper.ClearChilds(m_PetPlayRootScrollRect.content);
            var haveItem = SelfPlayer.GetMyPetInteractItems(EnumPetItem.Play);
            var speciesGuid = petDatabase.FindSpecies(m_Parent.CurPet.SpeciesId).GUID;
            haveItem = haveItem.FindAll(o =>
                petInteractionDatabase.FindPetInteraction(o.ItemGUID).SuitableSpecies.Contains(speciesGuid));
            // With no matching items the placeholder image shows and no buttons are created.
            m_PlayEmptyImage.gameObject.SetActive(haveItem.Count == 0);
            foreach (var t in haveItem)
            {
                var interaction = petInteractionDatabase.FindPetInteraction(t.ItemGUID);
                var item = Object.Instantiate(petInteractGennericItem, m_PetPlayRootScrollRect.content)
                    .GetComponent<Button>();
                item.transform.Find("Bg").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_PetPlayNormal");
                // The will frame is only toggled when the pet currently has a will; otherwise it
                // keeps the prefab's default state.
                if (m_Parent.CurPet.CheckWill())
                {
                    var isWillItem = m_Parent.CurPet.GetWillType() == EnumPetWill.PlayInteractItem &&
                                     t.ItemGUID == m_Parent.CurPet.GetWillItemGuid();
                    item.transform.Find("WillKuang").gameObject.SetActive(isWillItem);
                }

                var icon = interaction.Icon;
                var iconImage = item.transform.Find("Icon").GetComponent<Image>();
                CustomHelper.LoadSprite(icon, iconImage, new Vector2(0f, 184f), null,
                    default, m_Parent).Forget();
                var name = item.transform.Find("Name").GetComponent<TextMeshProUGUI>();
                name.color = new Color32(70, 101, 155, 255);
                name.text = interaction.Name;
                // Bag entries hide the price and show the use label instead.
                item.transform.Find("Price").gameObject.SetActive(false);
                var stateLabel = item.transform.Find("StateLabel").GetComponent<TextMeshProUGUI>();
                stateLabel.gameObject.SetActive(true);
                stateLabel.color = new Color32(245, 253, 255, 255);
                stateLabel.text = Constant.LocStr.Use;
                item.onClick.RemoveAllListeners();
                // Each iteration's interaction is captured separately, so every button uses its
                // own item.
                CustomHelper.AddListenerWithAudio(item, () => { OnItemClick(interaction); });
            }
        }

        /// <summary>
        /// Rebuilds the shop tab from curPetInteractions, which LoadUI must have filled.
        /// </summary>
        private void LoadShopInteractions()
        {
            // Cleared first so the map holds only the labels created below, and Add never meets a
            // key left from an earlier build.
            interactionPriceTextDic.Clear();
            CustomHelper.ClearChilds(m_PetPlayRootScrollRect.content);
            m_PlayEmptyImage.gameObject.SetActive(curPetInteractions.Count == 0);
            foreach (var interaction in curPetInteractions)
            {
                var item = Object.Instantiate(petInteractGennericItem, m_PetPlayRootScrollRect.content)
                    .GetComponent<Button>();
                item.transform.Find("Bg").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_PetPlayNormal");
                TextMeshProUGUI price;
                if (m_Parent.CurPet.CheckWill())
                {
                    var isWillItem = m_Parent.CurPet.GetWillType() == EnumPetWill.PlayInteractItem &&
                                     interaction.GUID == m_Parent.CurPet.GetWillItemGuid();
                    item.transform.Find("WillKuang").gameObject.SetActive(isWillItem);
                }

                var icon = interaction.Icon;
                var iconImage = item.transform.Find("Icon").GetComponent<Image>();
                CustomHelper.LoadSprite(icon, iconImage, new Vector2(0f, 184f), null,
                    default, m_Parent).Forget();
                var name = item.transform.Find("Name").GetComponent<TextMeshProUGUI>();
                name.text = interaction.Name;
                name.color = new Color32(70, 101, 155, 255);
                // The indexer throws if the parent has no price for this GUID.
                var interactionPrice = m_Parent.InteractionPriceDic[interaction.GUID];
                price = item.transform.Find("Price").GetComponent<TextMeshProUGUI>();
                // A positive price is formatted with the currency suffix, for example 1500 gives
                // MoneyFormat(1500) + "元"; zero or less shows the localized free text.
                price.text = interactionPrice > 0
                    ? CustomHelper.MoneyFormat(interactionPrice) + "元"
                    : CoreMain.Loc.GS("[ExhibitionCenter.Free]");
                price.color = new Color32(245, 253, 255, 255);
                // Add throws if curPetInteractions holds the same GUID twice.
                interactionPriceTextDic.Add(interaction.GUID, price);
                item.onClick.RemoveAllListeners();
                // The click uses the price read at build time; the price-changed handler only
                // rewrites the label text.
                CustomHelper.AddListenerWithAudio(item, () => { OnInteractionClick(interaction, interactionPrice); });
            }
        }

        /// <summary>
        /// Hides the backdrop at once, slides the root down to -480 over 0.1 s, and calls Close
        /// from the sequence callback so the group closes only after the slide finishes.
        /// </summary>
        private void CloseWithAnim()
        {
            UIComponetHelper.SetColorAlpha(m_PlayWindowImage, 0f);
            var seq = DOTween.Sequence();
            seq.SetAutoKill(true);
            seq.Append(m_PlayRootRectTransform.DOAnchorPosY(-480, 0.1f).SetEase(Ease.Linear));
            seq.AppendCallback(() =>
            {
                Close();
            });
        }

        #endregion

        #region ÁàË

        /// <summary>
        /// Looks up the databases, the item prefab and the icon atlas by name, and creates the
        /// collections the loaders and handlers use.
        /// </summary>
        private void InitResourceCache()
        {
            petInteractionDatabase = DatabaseSet.GetDatabase<PetInteractionDatabase>();
            petDatabase = DatabaseSet.GetDatabase<PetDatabase>();
            petInteractGennericItem = DatabaseSet.GetAsset<GameObject>("PetInteractGennericItem");
            curPetInteractions = new List<PetInteraction>();
            interactionPriceTextDic = new Dictionary<string, TextMeshProUGUI>();
            iconAtlas = DatabaseSet.GetAsset<SpriteAtlas>("IconAtlas");
        }

        private void RegistryUIMsg()
        {
            // The event name is built from the item-change format with the player ID and the Play
            // item type, so only this player's play items trigger LoadUI.
            CustomHelper.LifeEventDispatcherRegiter(
                string.Format(Constant.UIMsg.PetInteractItemChangeFormat, SelfPlayer.ID, EnumPetItem.Play),
                OnMyPetInteractItemChanged, true);
            // Rewrites every kept price label with the parent's current price, using the same
            // positive-or-free rule as LoadShopInteractions.
            RegisterUIMessageReceiver(Constant.UIMsg.PetInteractionPriceChanged, data =>
            {
                foreach (var keyValuePair in interactionPriceTextDic)
                {
                    var interactionPrice = m_Parent.InteractionPriceDic[keyValuePair.Key];
                    keyValuePair.Value.text = interactionPrice > 0
                        ? CustomHelper.MoneyFormat(interactionPrice) + "元"
                        : CoreMain.Loc.GS("[ExhibitionCenter.Free]");
                }
            });
        }

        /// <summary>
        /// A toggle fires for both on and off; each handler below rebuilds only when its tab turns
        /// on.
        /// </summary>
        private void BindBtns()
        {
            m_BagToggle.onValueChanged.RemoveAllListeners();
            m_BagToggle.onValueChanged.AddListener(OnBagToggleChanged);
            m_ShopToggle.onValueChanged.RemoveAllListeners();
            m_ShopToggle.onValueChanged.AddListener(OnShopToggleChanged);
        }

        private void OnMyPetInteractItemChanged(object sender, System.EventArgs eventArgs)
        {
            LoadUI();
        }

        /// <summary>
        /// Blocks a second use while an animation plays. Otherwise it consumes the item, shows and
        /// records a random description naming the pet, closes the window and awaits the pet's UI
        /// model animation, then starts the sleep countdown and clears the guard.
        /// </summary>
        private async void OnItemClick(PetInteraction petInteraction)
        {
            if (isPlayingInterAnim)
            {
                DialogFactory
                    .Dialog(EnumDialogType.Info)
                    .SetTitle("玩耍")
                    .AddText("当前宠物正在玩耍，快看它玩得多开心")
                    .Show(EnumDialogPriorityType.NORMAL, null, EnumSfxAudio.OpenDialog);
                return;
            }

            // Set before any await so a quick second click hits the guard above.
            isPlayingInterAnim = true;
            delayPetInteraction = petInteraction;
            // The returned flag marks whether using the item destroyed it.
            var destroy = SelfPlayer.UsePetInteractItem(petInteraction.GUID, EnumPetItem.Play,
                m_Parent.CurPet);
            var randomDesc = string.Format(CustomHelper
                .GetRandomElement(DatabaseSet.GetDatabase<DescriptionDatabase>().PetDescConfig
                    .PlayWithPetDescription), m_Parent.CurPet.Name);
            var dialog = DialogFactory
                .Dialog(EnumDialogType.Info)
                .SetTitle(PanelDialogTitle)
                .AddText(randomDesc);
            dialog.Show(EnumDialogPriorityType.NORMAL, null, EnumSfxAudio.OpenDialog);
            Life.CurrentLife.HistoryRecordAdd(randomDesc);
            if (destroy)
            {
                // Listens for the animation-done event keyed by the pet's model key; OnAnimPlay
                // then shows the destroy dialog after the delay it receives.
                CustomHelper.LifeEventDispatcherRegiter("Pet" + m_Parent.CurPet.GetPetModelKey() + "AnimPlayDoneTime", OnAnimPlay, false);
            }
            CloseWithAnim();
            // The first await obtains the UI model and the second plays the animation; suppressing
            // cancellation lets a cancelled animation still reach the lines below.
            await (await PetModelFactory.GetUIModel(m_Parent.CurPet)).PlayAnim(petInteraction).SuppressCancellationThrow();
            // The sleep countdown is started without awaiting it.
            m_Parent.StartCountDownForSleep().Forget();
            isPlayingInterAnim = false;
        }

        private void OnAnimPlay(object sender, System.EventArgs args)
        {
            // The event sender carries the delay in seconds; unboxing throws if it is not a float.
            var time = (float)sender;
            DelayShowDestroyDialog(time).Forget();
        }

        /// <summary>
        /// Waits the given seconds, then shows a single-option dialog with the toy's icon and a
        /// text naming the pet and the toy from delayPetInteraction.
        /// </summary>
        private async UniTask DelayShowDestroyDialog(float time)
        {
            await UniTask.Delay(System.TimeSpan.FromSeconds(time));
            DialogFactory
                .Dialog(EnumDialogType.Select)
                .SetTitle(CoreMain.Loc.GS("[PetInteractionPanel.DestroyToyTitle]"))
                .AddImageReferenceAfterTitle(delayPetInteraction.Icon, 280f, true)
                .AddText(string.Format(CoreMain.Loc.GS("[PetInteractionPanel.DestroyToy]"),
                    m_Parent.CurPet.Name, delayPetInteraction.Name), false, true)
                .AddOption(Constant.LocStr.OK)
                .Show(EnumDialogPriorityType.NORMAL, null, EnumSfxAudio.OpenDialog);
        }

        /// <summary>
        /// The affordability check applies only to positive prices, so free entries always reach
        /// the confirm dialog. For example, price 200 with 150 money shows the can't-pay dialog;
        /// with 250 money, OK buys the item at 200.
        /// </summary>
        private void OnInteractionClick(PetInteraction petInteraction, int price)
        {
            if (price > 0 && price > SelfPlayer.Money.Value)
            {
                DialogFactory
                    .Dialog(EnumDialogType.Info)
                    .SetTitle(PanelDialogTitle)
                    .AddText(string.Format(CoreMain.Loc.GS("[SnackStore.CantPay]"), petInteraction.Name))
                    .Show(EnumDialogPriorityType.NORMAL, null, EnumSfxAudio.OpenDialog);
                return;
            }

            DialogFactory
                .Dialog(EnumDialogType.Select)
                .SetTitle(PanelDialogTitle)
                .AddImageReferenceAfterTitle(petInteraction.Icon, 280f, true)
                .AddText(string.Format(CoreMain.Loc.GS("[Pay.Confirm]"), CustomHelper.MoneyFormat(price),
                    petInteraction.Name))
                .AddText(CoreMain.Loc.GS("[Pet.InteractItemCanUseInBag]"))
                .AddOption(Constant.LocStr.OK, () => { SelfPlayer.GetPetInteractItem(petInteraction.GUID, EnumPetItem.Play, price); })
                .AddOption(Constant.LocStr.LetMeThink)
                .Show(EnumDialogPriorityType.NORMAL, null, EnumSfxAudio.OpenDialog);
        }

        #endregion

        #region ◊§º˛

        private void OnBagToggleChanged(bool b)
        {
            if (b)
                LoadInteractItems();
        }

        private void OnShopToggleChanged(bool b)
        {
            if (b)
                LoadShopInteractions();
        }

        #endregion

        /// <summary>
        /// Resolves the serialized fields from fixed child paths under the group root, so renaming
        /// or moving those children breaks the lookups.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            m_PlayWindowImage = Transform.GetComponent<Image>();
            m_PlayRootRectTransform = Transform.Find("PlayRoot").GetComponent<RectTransform>();
            m_BagToggle = Transform.Find("PlayRoot/PlayToggleRoot/Bag").GetComponent<Toggle>();
            m_ShopToggle = Transform.Find("PlayRoot/PlayToggleRoot/Shop").GetComponent<Toggle>();
            m_PetPlayRootScrollRect = Transform.Find("PlayRoot/PetPlayRoot").GetComponent<ScrollRect>();
            m_PlayEmptyImage = Transform.Find("PlayRoot/PetPlayRoot/Viewport/PlayEmpty").GetComponent<Image>();
            m_ClosePlayWindowButton = Transform.Find("PlayRoot/ClosePlayWindow").GetComponent<Button>();
        }

        /// <summary>
        /// This override and the three below only forward to the base class.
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
        /// Must run before the first OnOpen, because LoadUI and the item loaders read the parent's
        /// current pet.
        /// </summary>
        public virtual void BindParent(PetInteractionPanel parent)
        {
            m_Parent = parent;
        }
    }
}
