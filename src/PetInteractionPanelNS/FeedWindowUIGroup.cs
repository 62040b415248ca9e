/*
 * Shows a feed window listing the foods available for the current pet's species and breed, sorted
 * by price, and lets the player buy or freely give one. The parent panel supplies the current pet
 * and a shared GUID-to-price dictionary, and both the list and the price-change message read from
 * it. OnInit must run first: it registers the price-change handler, caches the databases, the item
 * prefab and the label dictionary, and wires the close button. Picking a food opens a dialog, and
 * confirming it feeds the pet, plays the model animation, records the behavior and closes with a
 * slide-out.
 */
namespace HotFixUIForm.PetInteractionPanelNS
{
    using System;
    using System.Collections.Generic;
    using Cysharp.Threading.Tasks;
    using DG.Tweening;
    using SecondLife.API;
    using SecondLife.Data;
    using SecondLife.Definition.ConstantVariable;
    using SecondLife.Game.LifeAudio;
    using SecondLife.Game.LifeDatabase;
    using SecondLife.Game.LifeDialog;
    using SecondLife.Game.LifeEvent;
    using SecondLife.Game.LifeModel;
    using SecondLife.Game.LifePet;
    using SecondLife.Helper;
    using SecondLife.UI;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;
    using Wingjoy.Framework.Runtime;
    using Wingjoy.Framework.Runtime.HotFix.UI;
    using Constant = SecondLife.Definition.ConstantVariable.Constant;

    public class FeedWindowUIGroup : UIGroupBase
    {
        [SerializeField] private PetInteractionPanel m_Parent;
        [SerializeField] private Image m_FeedWindowImage;
        [SerializeField] private RectTransform m_FeedRootRectTransform;
        [SerializeField] private ScrollRect m_PetFoodRootScrollRect;
        [SerializeField] private Button m_CloseFeedWindowButton;

        private PetDatabase petDatabase;
        private PetFoodDatabase petFoodDatabase;
        /// <summary>
        /// Prefab instantiated once per food row; its children "Icon", "Name" and "Price" are
        /// looked up by name.
        /// </summary>
        private GameObject petInteractGennericItem;


        /// <summary>
        /// Maps each listed food GUID to its price label so that price changes can relabel the rows
        /// without rebuilding the list.
        /// </summary>
        private Dictionary<string, TextMeshProUGUI> foodPriceTextDic;

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            RegistryUIMsg();
            InitResourceCache();
            m_CloseFeedWindowButton.onClick.RemoveAllListeners();
            m_CloseFeedWindowButton.AddListenerWithAudio(CloseWithAnim, false);
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            RefreshFoods();
            m_FeedWindowImage.SetColorAlpha(0.627451f);
            // Slides the food root up to its open position over 0.25 seconds.
            m_FeedRootRectTransform.DOAnchorPosY(441f, 0.25f).SetEase(Ease.Linear);
        }

        /// <summary>
        /// Rebuilds every row from scratch, so calling it again never duplicates rows or labels.
        /// </summary>
        public void RefreshFoods()
        {
            // Clearing both the rows and the dictionary keeps the price handler from writing to
            // destroyed labels.
            foodPriceTextDic.Clear();
            m_PetFoodRootScrollRect.content.ClearChilds();
            var speciesGUID = petDatabase.FindSpecies(m_Parent.CurPet.SpeciesId).GUID;
            var breedGUID = petDatabase.FindPetBreed(m_Parent.CurPet.SpeciesId, m_Parent.CurPet.BreedId).GUID;
            var foodList = petFoodDatabase.GetAvaliableFoods(speciesGUID, breedGUID);
            // Sorts ascending by the parent's price, e.g. prices 30, 0 and 12 become 0, 12, 30.
            // Each available food needs an entry in the dictionary, or the indexer throws.
            foodList.Sort((PetFood f1, PetFood f2) =>
                m_Parent.InteractionPriceDic[f1.GUID].CompareTo(m_Parent.InteractionPriceDic[f2.GUID]));
            foreach (var food in foodList)
            {
                var button = GameObject.Instantiate(petInteractGennericItem, m_PetFoodRootScrollRect.content)
                    .GetComponent<Button>();
                var iconSRef = food.Icon;
                var icon = button.transform.Find("Icon").GetComponent<Image>();
                CustomHelper.LoadSprite(iconSRef, icon, new Vector2(263, 185), null, default, m_Parent).Forget();
                button.transform.Find("Name").GetComponent<TextMeshProUGUI>().text = food.Name;
                var price = m_Parent.InteractionPriceDic[food.GUID];
                var priceText = button.transform.Find("Price").GetComponent<TextMeshProUGUI>();
                // Any price of zero or less is shown as the localized free label.
                priceText.text = price > 0
                    ? CustomHelper.MoneyFormat(price) + "元"
                    : CoreMain.Loc.GS("[ExhibitionCenter.Free]");
                foodPriceTextDic.Add(food.GUID, priceText);
                // Drops any listeners the prefab carried, so a click reaches only OnFoodClick.
                button.onClick.RemoveAllListeners();
                button.AddListenerWithAudio(() => OnFoodClick(food));
            }
        }

        /// <summary>
        /// The overlay turns transparent at once; the root then slides down to -480 over 0.1
        /// seconds, and Close runs only after that tween ends.
        /// </summary>
        private void CloseWithAnim()
        {
            m_FeedWindowImage.SetColorAlpha(0);
            var seq = DOTween.Sequence();
            seq.SetAutoKill();
            seq.Append(m_FeedRootRectTransform.DOAnchorPosY(-480f, 0.1f).SetEase(Ease.Linear));
            seq.AppendCallback(() => { Close(null, null); });
        }

        private void RegistryUIMsg()
        {
            // Relabels only the rows in the current list, using the same free-or-formatted rule as
            // RefreshFoods.
            RegisterUIMessageReceiver(Constant.UIMsg.PetInteractionPriceChanged, (object data) =>
            {
                foreach (var pair in foodPriceTextDic)
                {
                    var price = m_Parent.InteractionPriceDic[pair.Key];
                    var priceText = pair.Value;
                    priceText.text = price > 0
                        ? CustomHelper.MoneyFormat(price) + "元"
                        : CoreMain.Loc.GS("[ExhibitionCenter.Free]");
                }
            });
        }

        /// <summary>
        /// Must run before RefreshFoods, which clears and fills the dictionary created here.
        /// </summary>
        private void InitResourceCache()
        {
            petDatabase = DatabaseSet.GetDatabase<PetDatabase>();
            petFoodDatabase = DatabaseSet.GetDatabase<PetFoodDatabase>();
            petInteractGennericItem = DatabaseSet.GetAsset<GameObject>("PetInteractGennericItem");
            foodPriceTextDic = new Dictionary<string, TextMeshProUGUI>();
        }

        /// <summary>
        /// Chooses one of three dialogs from the price. With money 50, a price of 80 shows only a
        /// not-enough-money notice, a price of 30 asks to confirm the spend, and a price of 0 asks
        /// to confirm a free feed.
        /// </summary>
        private void OnFoodClick(PetFood petFood)
        {
            var price = m_Parent.InteractionPriceDic[petFood.GUID];
            // Free foods skip the money check, so a player with no money can still feed them.
            if (price > 0 && price > LifePlayer.SelfPlayer.Money.Value)
            {
                DialogFactory.Dialog()
                    .SetTitle(Constant.LocStr.PetFeed)
                    .AddText(string.Format(CoreMain.Loc.GS("[PetInteraction.NotEnoughMoneyBuyFormat]"), petFood.Name))
                    .Show(priorityType: EnumDialogPriorityType.Top, sfxAudio: EnumSfxAudio.SFX_UI_Tips_Open);
                return;
            }

            if (price > 0)
            {
                DialogFactory.Dialog(EnumDialogType.Warning)
                    .SetTitle(Constant.LocStr.PetFeed)
                    .AddText(string.Format(CoreMain.Loc.GS("[PetInteraction.BuyPetFoodAndFeedFormat]"), petFood.Name,
                        CustomHelper.MoneyFormat(price))).AddImageReferenceAfterTitle(petFood.Icon)
                    .AddOption(string.Format(Constant.LocStr.OKWithSpend, CustomHelper.MoneyFormat(price)),
                        () => { OnConfirmFood(petFood, price); })
                    .AddOption(Constant.LocStr.LetMeThink).Show(priorityType: EnumDialogPriorityType.Top,
                        sfxAudio: EnumSfxAudio.SFX_UI_Tips_Open);
                return;
            }

            DialogFactory.Dialog(EnumDialogType.Warning)
                .SetTitle(Constant.LocStr.PetFeed)
                .AddText(string.Format(CoreMain.Loc.GS("[PetInteraction.PetFoodNoCostFormat]"), m_Parent.CurPet.Name,
                    petFood.Name))
                .AddImageReferenceAfterTitle(petFood.Icon)
                .AddOption(Constant.LocStr.OK,
                    () => { OnConfirmFood(petFood, price); })
                .AddOption(Constant.LocStr.LetMeThink).Show(priorityType: EnumDialogPriorityType.Top,
                    sfxAudio: EnumSfxAudio.SFX_UI_Tips_Open);
        }

        /// <summary>
        /// The feed is applied before the await, so the window stays open until the UI model is
        /// returned and only then closes.
        /// </summary>
        private async void OnConfirmFood(PetFood petFood, int price)
        {
            LifePlayer.FeedPet(LifePlayer.SelfPlayer, m_Parent.CurPet, petFood, price);
            var petModel = await PetModelFactory.GetUIModel(m_Parent.CurPet);
            // The animation is not awaited, so the window closes while it plays.
            petModel.PlayAnim(petFood).Forget();
            // Formats the pet's Id into the feed behavior key so that the behavior is tied to this
            // pet.
            SecondLife.Data.Life.CurrentLife.TriggerBehavior(
                string.Format(Constant.YearBehavior.FeedPet, m_Parent.CurPet.Id));
            m_Parent.StartCountDownForSleep().Forget();
            CloseWithAnim();
        }

        /// <summary>
        /// Looks up the fields by child path under this group's transform, replacing any serialized
        /// references.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            m_FeedWindowImage = Transform.GetComponent<Image>();
            m_FeedRootRectTransform = Transform.Find("FeedRoot").GetComponent<RectTransform>();
            m_PetFoodRootScrollRect =
                Transform.Find("FeedRoot/PetFoodRoot").GetComponent<ScrollRect>();
            m_CloseFeedWindowButton =
                Transform.Find("FeedRoot/CloseFeedWindow").GetComponent<Button>();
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
        /// The parent is not found in InstallField, so it must be bound (or serialized) before
        /// OnOpen reads CurPet and the price dictionary.
        /// </summary>
        public virtual void BindParent(PetInteractionPanel parent)
        {
            m_Parent = parent;
        }
    }
}
