/*
 * Shows one market pet's details inside the pet market panel and lets the player adopt or buy it.
 * Opening expects a KeyValuePair of MarketPetInfo and PetModelData as userData. LoadInfoUI then
 * renders the pet model into a raw image, fills the text and gender-specific sprites, subscribes
 * to this pet's favorability and mood messages, and sets the action button up for adoption or
 * purchase. Both acquisition paths create the pet through LifePlayer.GetPet, add a history record,
 * show a result dialog, and close the info root and the whole market panel. Closing clears the
 * image, unregisters the per-pet messages and releases the model camera.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix.UI;
using UnityEngine.U2D;
using SecondLife.Helper;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Data.AchievementTask;
using SecondLife.UI;
using SecondLife.Game.LifeDialog;
using WingjoyEventSource.Runtime.API;
using SecondLife.Model3D;
using SecondLife.Game.LifePet;
using SecondLife.Data;
using Wingjoy.Framework.Runtime.HotFix;
using SecondLife.Game.LifeAudio;
using SecondLife.API;
using SecondLife.Game.LifeDatabase;
using CatLib;

namespace HotFixUIForm.PetMarketPanelNS
{
    public class PetInfoRootUIGroup : UIGroupBase
    {
        //------------------------自动生成------------------------//
        [SerializeField] private PetMarketPanel m_Parent;
        /// <summary>
        /// Each widget field is also reassigned in InstallField by child path. m_Parent is the
        /// exception and is set only by serialization or BindParent.
        /// </summary>
        [SerializeField] private RawImage m_PetRawRawImage;
        [SerializeField] private RectTransform m_PetRawRectTransform;
        [SerializeField] private RectTransform m_PetInfoRectTransform;
        [SerializeField] private Image m_TopInfoImage;
        [SerializeField] private TextMeshProUGUI m_PetNameLabelTextMeshProUGUI;
        [SerializeField] private Image m_GenderIconImage;
        [SerializeField] private TextMeshProUGUI m_PetAgeTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI m_PetBreedNameTextMeshProUGUI;
        [SerializeField] private Image m_FavorValueImage;
        [SerializeField] private TextMeshProUGUI m_PetMoodLabelTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI m_PetMoodTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI m_PetHealthLabelTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI m_PetHealthTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI m_PetIQLabelTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI m_PetIQTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI m_PetLooksLabelTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI m_PetLooksTextMeshProUGUI;
        [SerializeField] private Button m_GetPetButton;
        [SerializeField] private TextMeshProUGUI m_GetPetLabelTextMeshProUGUI;
        //------------------------END------------------------//

        private string PanelDialogTitle => Constant.LocStr.PetMarket;

        /// <summary>
        /// The pet currently shown, replaced on every open and read by every click handler and
        /// message receiver.
        /// </summary>
        private MarketPetInfo curPetInfo;
        private PetModelData curModelData;
        /// <summary>
        /// Loaded once in OnInit. Sprite lookups build their names from the pet's Gender, so the
        /// atlas must hold a variant for each gender value.
        /// </summary>
        private SpriteAtlas iconAtlas;
        /// <summary>
        /// Accumulates actions with +=. OnClose invokes it and then sets it to null, so each camera
        /// is recycled once and a later open does not re-run a stale recycle.
        /// </summary>
        private Action recycleCamCallback;

        public override void OnInit(object userData)
        {
            base.OnInit(userData);

            // Runs before any OnOpen, so iconAtlas is ready when LoadInfoUI asks it for sprites.
            InitResourceCache();
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // The cast throws if userData is any other type, and unboxing a null userData also
            // throws.
            KeyValuePair<MarketPetInfo, PetModelData> marketData = (KeyValuePair<MarketPetInfo, PetModelData>)userData;
            curPetInfo = marketData.Key;
            curModelData = marketData.Value;

            LoadInfoUI();
        }

        public override void OnClose(object userData)
        {
            base.OnClose(userData);

            // Detaches the render texture from the image before the camera below is recycled.
            m_PetRawRawImage.texture = null;
            // Message names are built from curPetInfo.GUID, so unregistering must happen before
            // the next open replaces curPetInfo.
            RemovePetMsg();

            recycleCamCallback?.Invoke();
            recycleCamCallback = null;
        }

        private void LoadInfoUI()
        {
            // Binds the model's PetInfo camera output to the raw image. The matching RecycleCamera
            // call is queued on the next line and runs in OnClose.
            CustomHelper.SetCameraRT(curModelData, EnumPetModelCamera.PetInfo, m_PetRawRawImage);
            recycleCamCallback += () => curModelData.RecycleCamera(EnumPetModelCamera.PetInfo);

            m_PetNameLabelTextMeshProUGUI.text = curPetInfo.Name;
            // The sprite name embeds however Gender formats as a string. For example, if Gender
            // formats as "Male", the lookup is "Gender_MaleIcon".
            m_GenderIconImage.sprite = iconAtlas.GetSprite($"Gender_{curPetInfo.Gender}Icon");
            m_GenderIconImage.SetNativeSize();
            m_PetAgeTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[Property.AgeFormat]"), curPetInfo.Age);
            m_PetBreedNameTextMeshProUGUI.text = curPetInfo.GetBreedData().Name;
            // Scales favorability to a 0..1 fill. Multiplying by 1.0f forces float division, so 45
            // gives 0.45 instead of truncating to 0.
            UIComponetHelper.SetFavorFill(m_FavorValueImage, curPetInfo.Favorbility * 1.0f / 100.0f);
            // Initial stat values are written as plain numbers. Only mood and favorability are
            // refreshed later by the message receivers.
            m_PetMoodTextMeshProUGUI.text = curPetInfo.Mood.ToString();
            m_PetHealthTextMeshProUGUI.text = curPetInfo.Health.ToString();
            m_PetIQTextMeshProUGUI.text = curPetInfo.IQ.ToString();
            m_PetLooksTextMeshProUGUI.text = curPetInfo.Looks.ToString();

            m_TopInfoImage.sprite = iconAtlas.GetSprite($"Img_PetInfoNameBg{curPetInfo.Gender}");
            m_FavorValueImage.sprite = iconAtlas.GetSprite($"Img_PetInfo_SliderFill{curPetInfo.Gender}");

            RegistryCurPetUIMsg();

            // Clears listeners from earlier opens so one click doesn't run both the adopt and buy
            // handlers, or a handler bound to a previous pet.
            m_GetPetButton.onClick.RemoveAllListeners();
            // IsAdopt chooses the button mode. Adoption shows the sibling AdIconRoot, pads the
            // layout 60 on the left to make room for it, and left-aligns the label. Purchase hides
            // the icon, removes the padding and centers the label.
            if (curPetInfo.IsAdopt)//领养
            {
                m_GetPetLabelTextMeshProUGUI.text = CoreMain.Loc.GS("[PetInteractionPanel.Adopt]");
                CustomHelper.AddListenerWithAudio(m_GetPetButton, OnAdoptPetClick);
                m_GetPetLabelTextMeshProUGUI.transform.parent.Find("AdIconRoot").gameObject.SetActive(true);
                var layoutGroup = m_GetPetLabelTextMeshProUGUI.transform.parent.GetComponent<HorizontalLayoutGroup>();
                layoutGroup.padding.left = 60;
                m_GetPetLabelTextMeshProUGUI.alignment = TextAlignmentOptions.Left;
            }
            else//购买
            {
                // The label reads as the localized buy text, a space, the formatted SellPrice,
                // then the yuan character.
                m_GetPetLabelTextMeshProUGUI.text = CoreMain.Loc.GS("[PharmacyPanel.buy]") + " " + CustomHelper.MoneyFormat(curPetInfo.SellPrice) + "元";
                CustomHelper.AddListenerWithAudio(m_GetPetButton, OnBuyPetClick);
                m_GetPetLabelTextMeshProUGUI.transform.parent.Find("AdIconRoot").gameObject.SetActive(false);
                var layoutGroup = m_GetPetLabelTextMeshProUGUI.transform.parent.GetComponent<HorizontalLayoutGroup>();
                layoutGroup.padding.left = 0;
                m_GetPetLabelTextMeshProUGUI.alignment = TextAlignmentOptions.Center;
            }
        }

        private void RegistryCurPetUIMsg()
        {
            // Embedding the GUID in the message name means this view only hears changes for the
            // pet it displays.
            RegisterUIMessageReceiver(string.Format(Constant.UIMsg.MarketPetFavorbilityChangeFormat, curPetInfo.GUID), MarketPetFavorbilityChangeReceiver);
            RegisterUIMessageReceiver(string.Format(Constant.UIMsg.MarketPetMoodChangeFormat, curPetInfo.GUID), MarketPetMoodChangeReceiver);
        }

        private void RemovePetMsg()
        {
            // Skips unregistering when the group closes without ever having been opened with a
            // pet.
            if (null == curPetInfo) { return; }
            RemoveUIMessageReceiver(string.Format(Constant.UIMsg.MarketPetFavorbilityChangeFormat, curPetInfo.GUID), MarketPetFavorbilityChangeReceiver);
            RemoveUIMessageReceiver(string.Format(Constant.UIMsg.MarketPetMoodChangeFormat, curPetInfo.GUID), MarketPetMoodChangeReceiver);
        }

        private void InitResourceCache()
        {
            iconAtlas = DatabaseSet.GetAsset<SpriteAtlas>("IconAtlas");
        }

        /// <summary>
        /// 领养宠物
        /// </summary>
        private void OnAdoptPetClick()
        {
            // The free-slot check only runs when CustomHelper.DebugClose is true. A remaining
            // litter count of zero or less blocks adoption with a one-button dialog.
            if (CustomHelper.DebugClose && LifePlayer.SelfPlayer.CalLeftPetLitterNum() <= 0)
            {
                DialogFactory.Dialog(EnumDialogType.OneButton)
                    .SetTitle(PanelDialogTitle)
                    .AddText(CoreMain.Loc.GS("[Pet.LackOfSpace]"))
                    .Show();
                return;
            }

            // Offers three choices. The ad option leads to OnAdopt, the purchase option reuses
            // OnBuyPetClick with its own money and space checks, and cancel passes a null action.
            DialogFactory.Dialog(EnumDialogType.ThreeButton)
                .SetTitle(PanelDialogTitle)
                .AddText(string.Format("你可以选择选择领养或是花费{0}元购买{1}  ", CustomHelper.MoneyFormat(curPetInfo.SellPrice), curPetInfo.Name))
                .AddAdOption(string.Format("领养{0}", curPetInfo.Name), "宠物领养", OnAdopt)
                .AddOption(string.Format("花费{0}元购买", CustomHelper.MoneyFormat(curPetInfo.SellPrice)), OnBuyPetClick)
                .AddOption(Constant.LocStr.Cancel, null)
                .Show();
        }

        /// <summary>
        /// Grants the pet for free. The argument that the purchase path fills with SellPrice is 0
        /// here, and the last argument is a random 15 to 20 from IFixedRandom instead of 0.
        /// Lifetime is drawn from the breed's LifetimeRange in both paths.
        /// </summary>
        private void OnAdopt()
        {
            PetBreed breedData = curPetInfo.GetBreedData();
            LifePlayer.GetPet(LifePlayer.SelfPlayer,
                curPetInfo.SpeciesId,
                breedData.GUID,
                curPetInfo.Name,
                curPetInfo.Gender,
                curPetInfo.GUID,
                curPetInfo.Age,
                curPetInfo.Favorbility,
                curPetInfo.Mood,
                curPetInfo.IQ,
                curPetInfo.Health,
                curPetInfo.Looks,
                CustomHelper.RandomInRange(breedData.LifetimeRange),
                0,
                App.Make<IFixedRandom>().Range(15, 20)//亲密度随机
                );
            // Here the achievement check runs after GetPet. The purchase path runs it before
            // GetPet.
            App.Make<AchivementTaskCenter>().TaskCheck(EnumTaskJudge.GetPet, EnumGetPetWay.Adopt);

            // The same localized text is used for the life history entry and the confirmation
            // dialog.
            string str = string.Format(CoreMain.Loc.GS("[Pet.Adopt]"), breedData.Name);
            SecondLife.Data.Life.CurrentLife.HistoryRecordAdd(str, EnumDecsribeStyle.Event);
            DialogFactory.Dialog(EnumDialogType.OneButton)
                .SetTitle(PanelDialogTitle)
                .AddText(str)
                .Show();

            // Closes the info root through the parent first, then closes the whole market panel.
            // This requires BindParent to have run.
            m_Parent.ClosePetInfoRoot();
            CoreHotFix.UI.Close<PetMarketPanel>();
        }

        /// <summary>
        /// 购买宠物
        /// </summary>
        private void OnBuyPetClick()
        {
            // Affordability uses >=, so exactly enough money passes. For example, with 500 money
            // and a price of 500, the purchase proceeds.
            if (LifePlayer.SelfPlayer.Money.Value >= curPetInfo.SellPrice)
            {
                // As with adoption, the slot check only applies when DebugClose is true. On
                // failure it returns before any achievement or pet change.
                if (CustomHelper.DebugClose && LifePlayer.SelfPlayer.CalLeftPetLitterNum() <= 0)
                {
                    DialogFactory.Dialog(EnumDialogType.OneButton)
                    .SetTitle(PanelDialogTitle)
                    .AddText(CoreMain.Loc.GS("[Pet.LackOfSpace]"))
                    .Show();
                    return;
                }

                App.Make<AchivementTaskCenter>().TaskCheck(EnumTaskJudge.GetPet, EnumGetPetWay.Buy);
                PetBreed breedData = curPetInfo.GetBreedData();
                // Passes the same stats as adoption, except SellPrice in the price position and 0
                // for the final argument.
                LifePlayer.GetPet(LifePlayer.SelfPlayer,
                    curPetInfo.SpeciesId,
                    breedData.GUID,
                    curPetInfo.Name,
                    curPetInfo.Gender,
                    curPetInfo.GUID,
                    curPetInfo.Age,
                    curPetInfo.Favorbility,
                    curPetInfo.Mood,
                    curPetInfo.IQ,
                    curPetInfo.Health,
                    curPetInfo.Looks,
                    CustomHelper.RandomInRange(breedData.LifetimeRange),
                    curPetInfo.SellPrice,
                    0
                    );
                string str = string.Format(CoreMain.Loc.GS("[Pet.BuyPet]"), CustomHelper.MoneyFormat(curPetInfo.SellPrice), breedData.Name);
                SecondLife.Data.Life.CurrentLife.HistoryRecordAdd(str, EnumDecsribeStyle.Event);
                DialogFactory.Dialog(EnumDialogType.OneButton)
                    .SetTitle(PanelDialogTitle)
                    .AddText(str)
                    .Show();

                m_Parent.ClosePetInfoRoot();
                CoreHotFix.UI.Close<PetMarketPanel>();
                // Returning here keeps the not-enough-money dialog below from appearing after a
                // successful purchase.
                return;
            }
            // Reached only when money is below SellPrice. Nothing is granted or recorded.
            DialogFactory.Dialog(EnumDialogType.OneButton)
                .SetTitle(PanelDialogTitle)
                .AddText(CoreMain.Loc.GS("[PetInteractionPanel.MoneyNotEnough]"))
                .Show();
        }

        /// <summary>
        /// Both receivers ignore the payload and re-read curPetInfo, so the shown values follow
        /// whatever the pet object currently holds.
        /// </summary>
        private void MarketPetFavorbilityChangeReceiver(System.Object data)
        {
            UIComponetHelper.SetFavorFill(m_FavorValueImage, curPetInfo.Favorbility * 1.0f / 100.0f);
        }

        private void MarketPetMoodChangeReceiver(System.Object data)
        {
            // After a change, mood is shown through the localized MoodFormat rather than as the
            // bare number set in LoadInfoUI.
            m_PetMoodTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[Property.MoodFormat]"), curPetInfo.Mood);
        }

        public override void InstallField()
        {
            base.InstallField();
            // Each widget is found by a hierarchy path under Transform. If a child in the prefab
            // is renamed or moved, Find returns null and the GetComponent call throws.
            m_PetRawRawImage = Transform.Find("PetModelArea/PetRaw").GetComponent<RawImage>();
            m_PetRawRectTransform = Transform.Find("PetModelArea/PetRaw").GetComponent<RectTransform>();
            m_PetInfoRectTransform = Transform.Find("PetInfo").GetComponent<RectTransform>();
            m_TopInfoImage = Transform.Find("PetInfo/TopInfo").GetComponent<Image>();
            m_PetNameLabelTextMeshProUGUI = Transform.Find("PetInfo/TopInfo/PetNameLabel").GetComponent<TextMeshProUGUI>();
            m_GenderIconImage = Transform.Find("PetInfo/TopInfo/GenderIcon").GetComponent<Image>();
            m_PetAgeTextMeshProUGUI = Transform.Find("PetInfo/TopInfo/PetAge").GetComponent<TextMeshProUGUI>();
            m_PetBreedNameTextMeshProUGUI = Transform.Find("PetInfo/TopInfo/PetBreedName").GetComponent<TextMeshProUGUI>();
            m_FavorValueImage = Transform.Find("PetInfo/Progress/FavorValue").GetComponent<Image>();
            m_PetMoodLabelTextMeshProUGUI = Transform.Find("PetInfo/PetMoodLabel").GetComponent<TextMeshProUGUI>();
            m_PetMoodTextMeshProUGUI = Transform.Find("PetInfo/PetMood").GetComponent<TextMeshProUGUI>();
            m_PetHealthLabelTextMeshProUGUI = Transform.Find("PetInfo/PetHealthLabel").GetComponent<TextMeshProUGUI>();
            m_PetHealthTextMeshProUGUI = Transform.Find("PetInfo/PetHealth").GetComponent<TextMeshProUGUI>();
            m_PetIQLabelTextMeshProUGUI = Transform.Find("PetInfo/PetIQLabel").GetComponent<TextMeshProUGUI>();
            m_PetIQTextMeshProUGUI = Transform.Find("PetInfo/PetIQ").GetComponent<TextMeshProUGUI>();
            m_PetLooksLabelTextMeshProUGUI = Transform.Find("PetInfo/PetLooksLabel").GetComponent<TextMeshProUGUI>();
            m_PetLooksTextMeshProUGUI = Transform.Find("PetInfo/PetLooks").GetComponent<TextMeshProUGUI>();
            m_GetPetButton = Transform.Find("GetPet").GetComponent<Button>();
            m_GetPetLabelTextMeshProUGUI = Transform.Find("GetPet/GetPetLabel").GetComponent<TextMeshProUGUI>();
        }

        /// <summary>
        /// This override and the three below only forward to the base class and add no behavior of
        /// their own.
        /// </summary>
        public override void InitSubUIGroup(System.Object userData)
        {
            base.InitSubUIGroup(userData);
        }

        public override void UpdateSubUIGroup()
        {
            base.UpdateSubUIGroup();
        }

        public override void OpenSubUIGroup(System.Object userData)
        {
            base.OpenSubUIGroup(userData);
        }

        public override void DisposeSubUIGroup()
        {
            base.DisposeSubUIGroup();
        }

        /// <summary>
        /// Must be called before an adopt or buy can finish, since both paths call
        /// m_Parent.ClosePetInfoRoot.
        /// </summary>
        public virtual void BindParent(PetMarketPanel parent)
        {
            this.m_Parent = parent;
        }
    }
}
