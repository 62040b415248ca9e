/*
 * Shows a dress-up window for the current pet with two tabs, built from one shared row prefab: the
 * bag tab lists the dress-up items the player owns, and the shop tab lists items offered for the
 * pet's species and breed, with prices. OnInit caches databases and assets, wires the close button
 * and both toggles, and subscribes to owned-item and price-change messages. OnOpen slides the
 * window in and builds the list the first time only, until ResetLoadState clears the loaded flag.
 * Bag clicks branch on who is wearing the item, and shop clicks check money before confirming a
 * purchase. m_Parent supplies the current pet and the price table, so it must be bound before the
 * window opens.
 */
namespace HotFixUIForm.PetInteractionPanelNS
{
    using Cysharp.Threading.Tasks;
    using DG.Tweening;
    using SecondLife.API;
    using static SecondLife.Data.Life;
    using static SecondLife.Data.LifePlayer;
    using SecondLife.Definition.ConstantVariable;
    using SecondLife.Game.LifeAudio;
    using SecondLife.Game.LifeDatabase;
    using SecondLife.Game.LifeDialog;
    using SecondLife.Game.LifeEvent;
    using SecondLife.Game.LifePet;
    using SecondLife.Helper;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using TMPro;
    using UnityEngine;
    using UnityEngine.AddressableAssets;
    using UnityEngine.UI;
    using UnityEngine.U2D;
    using Wingjoy.Framework.Runtime;
    using Wingjoy.Framework.Runtime.HotFix.UI;
    using WingjoyEventSource.Runtime.Abstract;
    using Color = UnityEngine.Color;

    public class DressUpWindowUIGroup : UIGroupBase
    {
        [SerializeField] private PetInteractionPanel m_Parent;
        [SerializeField] private Image m_DressUpWindowImage;
        [SerializeField] private RectTransform m_DressUpRootRectTransform;
        [SerializeField] private Toggle m_DressUpBagToggle;
        [SerializeField] private Toggle m_DressUpShopToggle;
        [SerializeField] private ScrollRect m_PetDressUpRootScrollRect;
        [SerializeField] private Image m_DressUpEmptyImage;
        [SerializeField] private Button m_CloseDressUpWindowButton;

        /// <summary>
        /// The three outcomes of GetDressUpState; each bag row stores one, and OnItemClick switches
        /// on it.
        /// </summary>
        private enum DressState
        {
            CanWear,
            CurPetWear,
            OtherPetWear
        }

        private PetDressUpDatabase petDressUpDatabase;
        private PetDatabase petDatabase;
        private GameObject petInteractGennericItem;
        /// <summary>
        /// The shop list LoadUI computes for the current pet; LoadShopDressUps builds one row per
        /// entry.
        /// </summary>
        private List<PetDressUp> curPetDressUps;
        /// <summary>
        /// Stops OnOpen from rebuilding the rows every time the window opens; only ResetLoadState
        /// sets it back to false.
        /// </summary>
        private bool loaded;
        /// <summary>
        /// Maps a dress-up GUID to the price label of its current shop row, so a price-change
        /// message can rewrite the text without rebuilding the rows.
        /// </summary>
        private Dictionary<string, TextMeshProUGUI> dressUpPriceTextDic;
        private SpriteAtlas iconAtlas;

        #region 生命周期
        /// <summary>
        /// Resources are cached first because the price-change handler registered in RegistryUIMsg
        /// iterates dressUpPriceTextDic, which InitResourceCache creates.
        /// </summary>
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            InitResourceCache();
            BindBtns();
            RegistryUIMsg();
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // Dims the backdrop to alpha 160/255; CloseWithAnim sets it back to 0.
            m_DressUpWindowImage.SetColorAlpha(160 / 255f);
            // Slides the root to y = 441 over 0.25 s; CloseWithAnim slides it back down to y =
            // -480.
            m_DressUpRootRectTransform.DOAnchorPosY(441f, .25f).SetEase(Ease.Linear);
            // Item-change events call LoadUI directly whatever this flag says, so only plain
            // reopening is skipped.
            if (!loaded)
            {
                LoadUI();
                loaded = true;
            }
        }
        #endregion

        public void ResetLoadState()
        {
            loaded = false;
        }

        public void LoadUI()
        {
            // Resolves the pet's species and breed GUIDs from its numeric ids, then passes them to
            // GetAvaliableDressUps together with the GUIDs of the player's owned dress-up items.
            string speciesGuid = petDatabase.FindSpecies(m_Parent.CurPet.SpeciesId).GUID;
            string breedGuid = petDatabase.FindPetBreed(m_Parent.CurPet.SpeciesId, m_Parent.CurPet.BreedId).GUID;
            curPetDressUps = petDressUpDatabase.GetAvaliableDressUps(speciesGuid, breedGuid, 
                SelfPlayer.GetMyPetInteractItems(EnumPetItem.PetDressUp).Select(o => o.ItemGUID).ToList());

            // The shop list is recomputed even when the bag tab is showing; only the visible tab
            // gets its rows rebuilt.
            if (m_DressUpBagToggle.isOn)
            {
                LoadDressUps();
            }
            else
            {
                LoadShopDressUps();
            }
        }

        /// <summary>
        /// Rebuilds only the bag tab, and only while it is showing; the shop list and its price
        /// labels are left as they are.
        /// </summary>
        public void CheckRefreshMyDressups()
        {
            if (m_DressUpBagToggle.isOn)
            {
                LoadDressUps();
            }
        }

        public void LoadDressUps()
        {
            // Destroys the old rows first, so calling this repeatedly never stacks duplicates.
            m_PetDressUpRootScrollRect.content.ClearChilds();
            var myPetInteractItems = SelfPlayer.GetMyPetInteractItems(EnumPetItem.PetDressUp);
            m_DressUpEmptyImage.gameObject.SetActive(myPetInteractItems.Count == 0);
            foreach (var item in myPetInteractItems)
            {
                var interaction = petDressUpDatabase.FindDressUp(item.ItemGUID);
                Button interactionButton = Instantiate(petInteractGennericItem, m_PetDressUpRootScrollRect.content).GetComponent<Button>();
                interactionButton.transform.Find("Bg").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_PetDressItemBg");
                // The will frame is set only when the pet currently has a will; otherwise the
                // frame keeps whatever state the prefab gives it.
                if (m_Parent.CurPet.CheckWill())
                {
                    // Highlights a row only when the will is of the change-dress kind and names
                    // exactly this item's GUID.
                    bool isCurWillItem = m_Parent.CurPet.GetWillType() == EnumPetWill.CanChangeDress && item.ItemGUID == m_Parent.CurPet.GetWillItemGuid();
                    interactionButton.transform.Find("WillKuang").gameObject.SetActive(isCurWillItem);
                }
                // Loads the icon asynchronously at 263×185 and does not await it, so the row
                // appears before its icon arrives.
                interaction.Icon.LoadSprite(interactionButton.transform.Find("Icon").GetComponent<Image>(), new(263, 185), default, default, m_Parent).Forget();
                TextMeshProUGUI name = interactionButton.transform.Find("Name").GetComponent<TextMeshProUGUI>();
                name.color = new Color32(139, 95, 106, 255);
                name.text = interaction.Name;
                // Bag rows hide the price and show the wear-state label in its place.
                interactionButton.transform.Find("Price").gameObject.SetActive(false);
                TextMeshProUGUI stateLabel = interactionButton.transform.Find("StateLabel").GetComponent<TextMeshProUGUI>();
                stateLabel.gameObject.SetActive(true);
                // The state is computed once here and captured by the click closure, so the rows
                // must be rebuilt after any wear change for clicks to stay accurate.
                var (stateStr, dressState, otherPetname) = GetDressUpState(item);
                stateLabel.text = stateStr;
                interactionButton.onClick.RemoveAllListeners();
                interactionButton.AddListenerWithAudio(() => OnItemClick(interaction, stateStr, dressState, otherPetname));
            }
        }

        /// <summary>
        /// The current pet's own outfit is checked first. After that, the living pets held by the
        /// player, the father (only when FatherID is non-zero) and the mother are searched in that
        /// order. Example: if a pet of the mother's is wearing the item, the result is the
        /// formatted "other pet dressing" text, OtherPetWear and that pet's name. If no pet is
        /// wearing it, the result is CanWear with an empty name.
        /// </summary>
        private (string, DressState, string) GetDressUpState(PetInteractItem item)
        {
            var curPetDress = m_Parent.CurPet.CurDress;
            if (curPetDress != null && curPetDress.Guid == item.ItemGUID)
            {
                //显示已穿戴
                return (CoreMain.Loc.GS("[PetDressUp.HadOn]"), DressState.CurPetWear, "");
            }

            //检查自己和父母身上的宠物的穿戴装扮
            List<PetData> ownerAndParentPets = new(SelfPlayer.HoldPets.ToArray());
            if (SelfPlayer.FatherID != 0)
            {
                ownerAndParentPets.AddRange(SelfPlayer.Father.HoldPets);
            }
            if (SelfPlayer.MotherID != 0)
            {
                ownerAndParentPets.AddRange(SelfPlayer.Mother.HoldPets);
            }
            // Dead pets are skipped; the current pet is excluded by reference comparison.
            foreach (var pet in ownerAndParentPets.FindAll(o => !o.isDead))
            {
                //排除当前宠物
                if (pet != m_Parent.CurPet)
                {
                    if (pet.CurDress != null)
                    {
                        if (pet.CurDress.Guid == item.ItemGUID)
                        {
                            return (string.Format(CoreMain.Loc.GS("[PetDressUp.OtherPetDressingFormat]"), pet.Name), DressState.OtherPetWear, pet.Name);
                        }
                    }
                }
            }
            return (CoreMain.Loc.GS("[PetDressUp.CanDressUp]"), DressState.CanWear, "");
        }

        private void LoadShopDressUps()
        {
            // The map is cleared before the rows are destroyed, so the price handler never writes
            // to labels from old rows.
            dressUpPriceTextDic.Clear();
            m_PetDressUpRootScrollRect.content.ClearChilds();
            m_DressUpEmptyImage.gameObject.SetActive(curPetDressUps.Count == 0);
            foreach (var dressUp in curPetDressUps)
            {
                Button interactionButton = Instantiate(petInteractGennericItem, m_PetDressUpRootScrollRect.content).GetComponent<Button>();

                interactionButton.transform.Find("Bg").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_PetDressItemBg");
                if (m_Parent.CurPet.CheckWill())
                {
                    bool isCurWillItem = m_Parent.CurPet.GetWillType() == EnumPetWill.CanChangeDress && dressUp.GUID == m_Parent.CurPet.GetWillItemGuid();
                    interactionButton.transform.Find("WillKuang").gameObject.SetActive(isCurWillItem);
                }
                dressUp.Icon.LoadSprite(interactionButton.transform.Find("Icon").GetComponent<Image>(), new(263, 185), default, default, m_Parent).Forget();
                TextMeshProUGUI name = interactionButton.transform.Find("Name").GetComponent<TextMeshProUGUI>();
                name.color = new Color32(139, 95, 106, 255);
                name.text = dressUp.Name;
                // The indexer throws KeyNotFoundException if the parent's price table has no entry
                // for this GUID.
                int price = m_Parent.InteractionPriceDic[dressUp.GUID];
                TextMeshProUGUI price_text = interactionButton.transform.Find("Price").GetComponent<TextMeshProUGUI>();
                // A price of 0 or less shows the localized "free" text; for example, 1200 shows as
                // MoneyFormat(1200) followed by "元".
                price_text.text = price > 0 ? CustomHelper.MoneyFormat(price) + "元" : CoreMain.Loc.GS("[ExhibitionCenter.Free]");
                price_text.color = new Color32(255, 245, 251, 255);
                // Dictionary.Add throws if the same GUID appears twice in curPetDressUps.
                dressUpPriceTextDic.Add(dressUp.GUID, price_text);

                interactionButton.onClick.RemoveAllListeners();
                interactionButton.AddListenerWithAudio(() => OnInteractionClick(dressUp, price));
            }
        }

        /// <summary>
        /// Hides the backdrop at once, slides the root to y = -480 over 0.1 s, then calls Close
        /// from the sequence callback, so Close runs only after the slide finishes.
        /// </summary>
        private void CloseWithAnim()
        {
            m_DressUpWindowImage.SetColorAlpha(0);
            Sequence seq = DOTween.Sequence();
            seq.SetAutoKill(true);
            seq.Append(m_DressUpRootRectTransform.DOAnchorPosY(-480f, .1f).SetEase(Ease.Linear));
            seq.AppendCallback(() => Close());
        }

        #region 初始化
        private void InitResourceCache()
        {
            petDressUpDatabase = DatabaseSet.GetDatabase<PetDressUpDatabase>();
            petDatabase = DatabaseSet.GetDatabase<PetDatabase>();
            petInteractGennericItem = DatabaseSet.GetAsset<GameObject>("PetInteractGennericItem");
            curPetDressUps = new();
            dressUpPriceTextDic = new();
            iconAtlas = DatabaseSet.GetAsset<SpriteAtlas>("IconAtlas");
        }

        /// <summary>
        /// The item-change event name includes the player ID and the dress-up item type, so only
        /// changes to this player's dress-up items trigger a reload.
        /// </summary>
        private void RegistryUIMsg()
        {
            //监听宠物装扮变化
            CustomHelper.LifeEventDispatcherRegiter(string.Format(Constant.UIMsg.PetInteractItemChangeFormat, SelfPlayer.ID, EnumPetItem.PetDressUp),
                OnMyPetInteractItemChanged, true);
            //监听宠物装扮价格发生变化
            RegisterUIMessageReceiver(Constant.UIMsg.PetInteractionPriceChanged, _ =>
            {
                // Only labels from the most recent shop build are in the map, so bag rows are
                // never touched here.
                foreach (var kvp in dressUpPriceTextDic)
                {
                    int price = m_Parent.InteractionPriceDic[kvp.Key];
                    kvp.Value.text = price > 0 ? CustomHelper.MoneyFormat(price) + "元" : CoreMain.Loc.GS("[ExhibitionCenter.Free]");
                }
            });
        }

        /// <summary>
        /// Listeners are cleared first so that rebinding never adds duplicate handlers.
        /// </summary>
        private void BindBtns()
        {
            m_CloseDressUpWindowButton.onClick.RemoveAllListeners();
            m_CloseDressUpWindowButton.AddListenerWithAudio(() => CloseWithAnim());
            m_DressUpBagToggle.onValueChanged.RemoveAllListeners();
            // Each toggle handler acts only when its toggle turns on; turning a tab off does
            // nothing.
            m_DressUpBagToggle.onValueChanged.AddListener(OnBagToggleChanged);
            m_DressUpShopToggle.onValueChanged.RemoveAllListeners();
            m_DressUpShopToggle.onValueChanged.AddListener(OnShopToggleChanged);
        }
        #endregion

        #region 回调
        /// <summary>
        /// Any change to the owned dress-up items recomputes the shop list and rebuilds the visible
        /// tab.
        /// </summary>
        private void OnMyPetInteractItemChanged(object sender, EventArgs eventArgs)
        {
            LoadUI();
        }

        /// <summary>
        /// The state and name were captured when the row was built, so they reflect wear status at
        /// that moment.
        /// </summary>
        private void OnItemClick(PetDressUp petDressUp, string stateStr, DressState dressState, string otherPetName)
        {
            switch (dressState)
            {
                case DressState.CanWear:
                    WearDressUp(petDressUp);
                    break;
                case DressState.CurPetWear:
                    //提示穿戴
                    DialogFactory.Dialog()
                        .SetTitle(Constant.LocStr.PetDressUp)
                        .AddText(string.Format(CoreMain.Loc.GS("[PetDressUp.ChooseCurPetNewDress]"),
                            m_Parent.CurPet.GetFullName(), petDressUp.Name)).Show();
                    break;
                case DressState.OtherPetWear:
                    //提示其他宠物正在装扮,点击后穿戴交接
                    DialogFactory.Dialog(EnumDialogType.YesOrNoDialog)
                        .SetTitle(Constant.LocStr.PetDressUp)
                        .AddText(string.Format(CoreMain.Loc.GS("[PetDressUp.TakeOffOtherPetAndDressFormat]"), petDressUp.Name, otherPetName, m_Parent.CurPet.GetFullName()))
                        .AddOption(Constant.LocStr.OK, () => WearDressUp(petDressUp))
                        .AddOption(Constant.LocStr.LetMeThink)
                        .Show();
                    break;
                default:
                    // Reached only if DressState gains a value this switch does not handle.
                    Debug.LogError("拓展枚举");
                    break;
            }
        }

        /// <summary>
        /// Applies the item to the current pet, then fills a randomly chosen description template
        /// with the pet's name and the outfit name. That text is shown in a dialog and added to the
        /// life history.
        /// </summary>
        private void WearDressUp(PetDressUp petDressUp)
        {
            SelfPlayer.UsePetInteractItem(petDressUp.GUID, EnumPetItem.PetDressUp, m_Parent.CurPet);
            string dec = string.Format(DatabaseSet.GetDatabase<DescriptionDatabase>()
                .PetDescConfig.DressUpPetDescription.GetRandomElement(), m_Parent.CurPet.Name, petDressUp.Name);
            DialogFactory.Dialog()
                .SetTitle(Constant.LocStr.PetDressUp)
                .AddText(dec).Show();
            CurrentLife.HistoryRecordAdd(dec);
            // Starts the parent's sleep countdown without awaiting it, then slides the window
            // closed.
            m_Parent.StartCountDownForSleep().Forget();
            CloseWithAnim();

            // Rebuilds the bag rows so every wear state and click closure matches the new wearer.
            LoadDressUps();
        }

        private void OnInteractionClick(PetDressUp petDressUp, int price)
        {
            // Free items skip the money check; for example, a price of 500 with 300 money shows
            // the not-enough-money dialog.
            if (price > 0 && price > SelfPlayer.Money.Value)
            {
                DialogFactory.Dialog()
                    .SetTitle(Constant.LocStr.PetDressUp)
                    .AddText(string.Format(CoreMain.Loc.GS("[PetInteraction.NotEnoughMoneyBuyFormat]"), petDressUp.Name)).Show();
            }
            else
            {
                // The purchase happens only when OK is chosen, passing the price this row was
                // built with; the extra text tells the player the item can be used from the bag.
                DialogFactory.Dialog(EnumDialogType.YesOrNoDialog)
                    .SetTitle(Constant.LocStr.PetDressUp).AddImageReferenceAfterTitle(petDressUp.Icon)
                    .AddText(string.Format(CoreMain.Loc.GS("[BuyConfirmFormat]"),petDressUp.Name, CustomHelper.MoneyFormat(price)))
                    .AddText(CoreMain.Loc.GS("[Pet.DressUpItemCanUseInBag]"))
                    .AddOption(Constant.LocStr.OK, () => SelfPlayer.GetPetInteractItem(petDressUp.GUID, EnumPetItem.PetDressUp, price))
                    .AddOption(Constant.LocStr.LetMeThink)
                    .Show();
            }
        }

        private void OnBagToggleChanged(bool b)
        {
            if (b)
            {
                LoadDressUps();
            }
        }

        private void OnShopToggleChanged(bool b)
        {
            if (b)
            {
                LoadShopDressUps();
            }
        }
        #endregion

        /// <summary>
        /// Resolves every serialized widget by its path under this transform; renaming or moving
        /// these nodes makes Find return null and GetComponent throw. m_Parent is not set here.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            m_DressUpWindowImage = Transform.GetComponent<Image>();
            m_DressUpRootRectTransform = Transform.Find("DressUpRoot").GetComponent<RectTransform>();
            m_DressUpBagToggle = Transform.Find("DressUpRoot/DressUpToggleRoot/DressUpBag").GetComponent<Toggle>();
            m_DressUpShopToggle = Transform.Find("DressUpRoot/DressUpToggleRoot/DressUpShop").GetComponent<Toggle>();
            m_PetDressUpRootScrollRect = Transform.Find("DressUpRoot/PetDressUpRoot").GetComponent<ScrollRect>();
            m_DressUpEmptyImage = Transform.Find("DressUpRoot/PetDressUpRoot/Viewport/DressUpEmpty").GetComponent<Image>();
            m_CloseDressUpWindowButton = Transform.Find("DressUpRoot/CloseDressUpWindow").GetComponent<Button>();
        }

        /// <summary>
        /// These overrides only forward to the base class.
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
        /// Must be called before OnOpen or LoadUI, because both dereference m_Parent.CurPet.
        /// </summary>
        public virtual void BindParent(PetInteractionPanel parent)
        {
            m_Parent = parent;
        }
    }
}
