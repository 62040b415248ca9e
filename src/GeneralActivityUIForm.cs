/*
 * Fills a scroll view with generated entries: generic buttons, shop item buttons, job listings and
 * company cards, each instantiated from a prefab and parented to the scroll content. InstallField
 * binds the scene references (scroll, return button, title, tip) that the loaders and ShowTip
 * write to, and OnInit loads the prefabs and atlas the loaders need. Generic buttons can be
 * registered by label in CacheItems so that CheckActivityInCity can later find them and refresh
 * their label and state. Every loader routes its click handler through WarpOneTouchClick, which
 * uses the shared ButtonClicking flag to ignore a click while a wrapped callback is still
 * executing. OnOpen resets that flag and plays the fade-in, and OnClose hands the form to
 * CustomHelper.ClearAssetsInPlace.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using SecondLife.API;
using SecondLife.Data;
using static SecondLife.Data.Life;
using static SecondLife.Data.LifePlayer;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDatabase;
using SecondLife.Helper;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.U2D;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using WingjoyUtility.Runtime;
using DG.Tweening;
using UnityEngine.EventSystems;

namespace HotFixUIForm
{
    public class GeneralActivityUIForm : UIFormBase
    {
        /// <summary>
        /// Supplies the generic button backgrounds, looked up by the name
        /// "button_{background}_GeneralButton".
        /// </summary>
        protected SpriteAtlas iconAtlas;
        /// <summary>
        /// Prefab instantiated by both LoadGenericButton overloads.
        /// </summary>
        protected GameObject GenericButton;

        protected GameObject GenericProductButton;

        /// <summary>
        /// Prefab instantiated by LoadItemtButton.
        /// </summary>
        protected GameObject ItemButton;

        /// <summary>
        /// Prefab instantiated by LoadTalentMarketJob.
        /// </summary>
        protected GameObject TalentMarketJobItem;

        /// <summary>
        /// Maps a button label to its generic button. Dictionary.Add throws ArgumentException on a
        /// duplicate key, so cached labels must be unique until ClearCache runs. Destroying the
        /// scroll children does not remove entries.
        /// </summary>
        protected Dictionary<string, Button> CacheItems;
        public DescriptionDatabase descriptionDatabase;

        /// <summary>
        /// True only while a callback wrapped by WarpOneTouchClick is running; shared by all
        /// buttons on this form.
        /// </summary>
        private bool ButtonClicking;

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            iconAtlas = DatabaseSet.GetAsset<SpriteAtlas>("IconAtlas");
            GenericButton = DatabaseSet.GetAsset<GameObject>("GenericButton");
            GenericProductButton = DatabaseSet.GetAsset<GameObject>("GenericProductButton");
            TalentMarketJobItem = DatabaseSet.GetAsset<GameObject>("TalentMarketJobItem");
            ItemButton = DatabaseSet.GetAsset<GameObject>("ItemButton");
            descriptionDatabase =DatabaseSet.GetDatabase<DescriptionDatabase>();
            CacheItems = new Dictionary<string, Button>();
            // Clears any listeners already on the return button so the closing handler added below
            // is the only one.
            m_ReturnButton.onClick.RemoveAllListeners();
    

            CustomHelper.AddReturnListenerWithAudio(m_ReturnButton, () =>
            {
                CoreHotFix.UI.Close(this);
            }, GameObject);
        }

        /// <summary>
        /// Optional task handed to UIAnim.ShowFade on the next open; reset to null afterwards so it
        /// affects that one open only.
        /// </summary>
        public UniTask? BeforeTask = null;

        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // Reset before the await so buttons respond even while the fade is still playing.
            ButtonClicking = false;

            await UIAnim.ShowFade(GameObject,BeforeTask);
            BeforeTask = null;

        }

        public override void OnClose(object userData,Action closeComplete)
        {
            base.OnClose(userData,closeComplete);
            // Receives this form, the same owner object that every CustomHelper.LoadSprite call
            // here is given.
            CustomHelper.ClearAssetsInPlace(this);
        }

        /// <summary>
        /// Pushes the viewport's top edge down by 100 units to make room for the tip strip, then
        /// shows it with the given icon and text. Nothing here resets offsetMax, so the reduced
        /// viewport stays in place.
        /// </summary>
        public void ShowTip(Sprite sprite, string label)
        {
            m_ScrollScrollRect.viewport.offsetMax = new Vector2(0, -100);
            m_TipRectTransform.gameObject.SetActive(true);
            m_TipIconImage.sprite = sprite;
            // Resizes the icon to the sprite's own pixel size instead of a fixed box.
            m_TipIconImage.SetNativeSize();
            m_TipLabelTextMeshProUGUI.text = label;
        }

        protected void ClearCache()
        {
            CacheItems.Clear();
        }

        /// <summary>
        /// Destroys the entries but leaves CacheItems holding their buttons; use
        /// ClearScrollAndCache when rebuilding a list of cached buttons.
        /// </summary>
        protected void ClearScroll()
        {
            CustomHelper.ClearChilds(m_ScrollScrollRect.content);
        }
        
        protected void ClearScrollAndCache()
        {
            ClearScroll();
            ClearCache();
        }

        /// <summary>
        /// Wraps cb so a second click is dropped while the first is executing. The flag is cleared
        /// as soon as cb returns, so work that cb starts asynchronously is not covered by the
        /// guard.
        /// </summary>
        protected Action WarpOneTouchClick(Action cb)
        {
            return () =>
            {
                if (ButtonClicking == true)
                {
                    return;
                }
                ButtonClicking = true;
                
                cb?.Invoke();

                ButtonClicking = false;
            };
        }

        /// <summary>
        /// Icon box used for item buttons in LoadItemtButton.
        /// </summary>
        private Vector2 productSize = new(100, 100);

        /// <summary>
        /// Async-sprite overload: always caches the button under its label, so a repeated label
        /// throws. The sprite loads in the background (Forget), so the button is returned before
        /// its icon appears.
        /// </summary>
        public Button LoadGenericButton(AssetReferenceSprite sprite, string label, Action callback, Vector2 iconSize,
            EnumGenericButtonBg genericButtonBg = EnumGenericButtonBg.Brown1,bool isHidePanel = false)
        {
            Button newButton = Instantiate(GenericButton, m_ScrollScrollRect.content).GetComponent<Button>();
            CacheItems.Add(label, newButton);
            // For example, the default Brown1 background selects "button_Brown1_GeneralButton".
            newButton.GetComponent<Image>().sprite = iconAtlas.GetSprite($"button_{genericButtonBg}_GeneralButton");
            Image iconImage = newButton.transform.Find("Icon").GetComponent<Image>();

            
            CustomHelper.LoadSprite(sprite, iconImage,iconSize,null,default,this).Forget();

            TextMeshProUGUI label1 = newButton.transform.Find("Label").GetComponent<TextMeshProUGUI>();
            label1.text = label;
            
            newButton.onClick.RemoveAllListeners();

            // With isHidePanel the click goes through AddOpenPanelButtonListener with this form's
            // GameObject; otherwise a plain listener with click audio is added.
            if (isHidePanel)
            {
                CustomHelper.AddOpenPanelButtonListener(newButton, WarpOneTouchClick(callback),GameObject);
            }
            else
            {
                CustomHelper.AddListenerWithAudio(newButton, WarpOneTouchClick(callback));
            }

            return newButton;
        }

        /// <summary>
        /// Sprite overload: the icon is set at once at native size, caching is optional, and the
        /// label's width, font size and alignment can be set. With isInActivity the click also
        /// raises Life.EnteredActivity before running callback.
        /// </summary>
        public Button LoadGenericButton(Sprite sprite, string label, Action callback,
            EnumGenericButtonBg genericButtonBg = EnumGenericButtonBg.Brown1, bool needCache = true,
            float customWeight = 470, int customSize = 60, TextAlignmentOptions alignment =
                TextAlignmentOptions.Left, bool isInActivity = true,bool isHidePanel = false,EnumSfxAudio sfxAudio= EnumSfxAudio.SFX_Common_Click)
        {
            Button newButton = Instantiate(GenericButton, m_ScrollScrollRect.content).GetComponent<Button>();
            if (needCache)
            {
                CacheItems.Add(label, newButton);
            }

            newButton.GetComponent<Image>().sprite = iconAtlas.GetSprite($"button_{genericButtonBg}_GeneralButton");
            Image iconImage = newButton.transform.Find("Icon").GetComponent<Image>();
            iconImage.sprite = sprite;
            iconImage.SetNativeSize();
            TextMeshProUGUI label1 = newButton.transform.Find("Label").GetComponent<TextMeshProUGUI>();
            // Width comes from customWeight (470 by default); the height is fixed at 78.5.
            label1.transform.RectTransform().sizeDelta = new Vector2(customWeight, 78.5f);
            label1.text = label;
            label1.alignment = alignment;
            label1.fontSize = customSize;
            newButton.onClick.RemoveAllListeners();

            if (isHidePanel)
            {
                CustomHelper.AddOpenPanelButtonListener(newButton, WarpOneTouchClick(() =>
                {
                    // Runs inside the one-touch guard, so the behavior trigger and callback
                    // together count as one click.
                    if (isInActivity)
                    {
                        Life.CurrentLife.TriggerBehavior(Life.EnteredActivity, false);
                    }
                    callback?.Invoke();
                }),GameObject,sfxAudio);
            }
            else
            {
                CustomHelper.AddListenerWithAudio(newButton, WarpOneTouchClick(() =>
                {
                    if (isInActivity)
                    {
                        Life.CurrentLife.TriggerBehavior(Life.EnteredActivity, false);
                    }
                    callback?.Invoke();
                }));
            }

            return newButton;
        }

        /// <summary>
        /// Builds a shop entry; it is never added to CacheItems. The tag count picks the
        /// background: exactly 2 tags use TagBg2, exactly 3 use TagBg3, and null or any other count
        /// (for example 1 or 4) uses TagBg0 and shows no tag text.
        /// </summary>
        public Button LoadItemtButton(AssetReferenceSprite sprite, string name, int price, Action callback = null,
            bool IsSpecialOffer = false, List<string> tags = null)
        {
            Button newButton = Instantiate(ItemButton, m_ScrollScrollRect.content).GetComponent<Button>();
            Image iconImage = newButton.transform.Find("Icon").GetComponent<Image>();

            CustomHelper.LoadSprite(sprite, iconImage,productSize,null,default,this).Forget();

            TextMeshProUGUI label1 = newButton.transform.Find("Label").GetComponent<TextMeshProUGUI>();
            label1.text = name;

            string tagBgName = string.Empty;
            if (tags == null)
            {
                tagBgName = "TagBg0";
            }
            else if (tags.Count == 2)
            {
                tagBgName = "TagBg2";
                TextMeshProUGUI tag1 = newButton.transform.Find($"{tagBgName}/tag1").GetComponent<TextMeshProUGUI>();
                TextMeshProUGUI tag2 = newButton.transform.Find($"{tagBgName}/tag2").GetComponent<TextMeshProUGUI>();
                tag1.text = tags[0];
                tag2.text = tags[1];
            }
            else if (tags.Count == 3)
            {
                tagBgName = "TagBg3";
                TextMeshProUGUI tag1 = newButton.transform.Find($"{tagBgName}/tag1").GetComponent<TextMeshProUGUI>();
                TextMeshProUGUI tag2 = newButton.transform.Find($"{tagBgName}/tag2").GetComponent<TextMeshProUGUI>();
                TextMeshProUGUI tag3 = newButton.transform.Find($"{tagBgName}/tag3").GetComponent<TextMeshProUGUI>();
                tag1.text = tags[0];
                tag2.text = tags[1];
                tag3.text = tags[2];
            }
            else
            {
                tagBgName = "TagBg0";
            }

            // Price is looked up under the chosen background, so each TagBg variant needs its own
            // Price child.
            newButton.transform.Find($"{tagBgName}").gameObject.SetActive(true);
            // Positive prices are money-formatted into the localized price format (e.g. 1500
            // passes CustomHelper.MoneyFormat(1500) to it); zero or a negative price shows the
            // localized "free" text.
            if (price > 0)
            {
                TextMeshProUGUI priceText =
                    newButton.transform.Find($"{tagBgName}/Price").GetComponent<TextMeshProUGUI>();
                priceText.text = string.Format(CoreMain.Loc.GS("[ExhibitionCenter.PriceFormat]"),CustomHelper.MoneyFormat(price));
            }
            else
            {
                TextMeshProUGUI priceText =
                    newButton.transform.Find($"{tagBgName}/Price").GetComponent<TextMeshProUGUI>();
                priceText.text = CoreMain.Loc.GS("[ExhibitionCenter.Free]");
            }

            // Shows or hides the special-offer marker on the icon explicitly in both cases, so the
            // prefab's default state does not matter.
            if (IsSpecialOffer)
            {
                newButton.transform.Find($"Icon/tag1").gameObject.SetActive(true);
            }
            else
            {
                newButton.transform.Find($"Icon/tag1").gameObject.SetActive(false);
            }

            newButton.onClick.RemoveAllListeners();
            CustomHelper.AddListenerWithAudio(newButton, WarpOneTouchClick(callback));
            return newButton;
        }

        /// <summary>
        /// Builds a job listing; it is not cached and nothing is returned. The salary uses the
        /// localized salary format with CustomHelper.MoneyFormat.
        /// </summary>
        public void LoadTalentMarketJob(FindJobInfo findJobInfo, Action<FindJobInfo> callback, bool isShowCompany)
        {
            Button newButton = Instantiate(TalentMarketJobItem, m_ScrollScrollRect.content).GetComponent<Button>();
            Image iconImage = newButton.transform.Find("WorkCard/JobIcon").GetComponent<Image>();
            // Passes default for the size, unlike the item and generic loaders, which pass an
            // explicit size.
            CustomHelper.LoadSprite(findJobInfo.Job.Icon, iconImage,default,null,default,this).Forget();

            TextMeshProUGUI title = newButton.transform.Find($"PositionTitle").GetComponent<TextMeshProUGUI>();
            title.text = findJobInfo.Job.Name;
            TextMeshProUGUI salary = newButton.transform.Find($"Salary").GetComponent<TextMeshProUGUI>();
            salary.text = string.Format(CoreMain.Loc.GS("[TalentMarketPanel.JobSalaryFormat]"), CustomHelper.MoneyFormat(findJobInfo.Salary));
            var companyTransform = newButton.transform.Find($"Company");
            if (isShowCompany)
            {
                TextMeshProUGUI company = companyTransform.GetComponent<TextMeshProUGUI>();
                company.text = findJobInfo.Company;
            }
            else
            {
                // Without isShowCompany the company text is hidden instead of being left blank.
                companyTransform.gameObject.SetActive(false);
            }

            // A null or empty major hides the requirement line; otherwise it is filled from the
            // localized format.
            if (string.IsNullOrEmpty(findJobInfo.Job.Major))
            {
                newButton.transform.Find($"MajorRequest").gameObject.SetActive(false);
            }
            else
            {
                TextMeshProUGUI majorRequest =
                    newButton.transform.Find($"MajorRequest").GetComponent<TextMeshProUGUI>();
                majorRequest.text =
                    string.Format(CoreMain.Loc.GS("[TalentMarketPanel.MajorRequestFormat]"), findJobInfo.Job.Major);
            }

            newButton.onClick.RemoveAllListeners();
            // The closure captures this listing, so the callback receives the FindJobInfo of the
            // entry that was clicked.
            CustomHelper.AddListenerWithAudio(newButton, WarpOneTouchClick(() => { callback?.Invoke(findJobInfo); }));
        }

        public Button LoadTalentMarketCompany(Sprite sprite, string label, Action callback) 
        {
            // The company prefab is fetched from DatabaseSet on each call instead of being kept
            // from OnInit.
            Button newButton = Instantiate(DatabaseSet.GetAsset<GameObject>("TalentMarketCompanyItem"), m_ScrollScrollRect.content).GetComponent<Button>(); 
            TextMeshProUGUI companyName = newButton.transform.Find($"CompanyName").GetComponent<TextMeshProUGUI>();
            companyName.text = label;
            Image iconImage = newButton.transform.Find("WorkCard/JobIcon").GetComponent<Image>();
            // A null sprite hides the icon entirely rather than showing an empty image.
            iconImage.gameObject.SetActive(sprite != null);
            if (sprite != null)
            {
                iconImage.sprite = sprite;
            }
            CustomHelper.AddListenerWithAudio(newButton, WarpOneTouchClick(callback));

            return newButton;
        }

        /// <summary>
        /// Updates a generic button that was cached earlier under activityKeyName, then reports the
        /// result to callBack as (canEnter, bRealInCity, key). The indexer throws
        /// KeyNotFoundException if the button was created with needCache false or the cache was
        /// cleared.
        /// </summary>
        public void CheckActivityInCity(string activityKeyName, string btnLabel,
            List<EnumActivitiesType> activiesInActivity = null, bool isOnlyContain = false,
            Action<bool, bool, string> callBack = null)
        {
            Button newButton = CacheItems[activityKeyName];
            TextMeshProUGUI onceLabel = newButton.transform.Find($"Label").GetComponent<TextMeshProUGUI>();
            onceLabel.text = btnLabel;
            // When DebugClose is false, isOnlyContain is forced to true, so the caller's value
            // only takes effect when DebugClose is true.
            if (!(bool)(CustomHelper.DebugClose))
            {
                isOnlyContain = true;
            }

            var (canEnter, bRealInCity) = CustomHelper.SetActivityButtonState(newButton, activiesInActivity,isOnlyContain);
     
            
            callBack?.Invoke(canEnter, bRealInCity, activityKeyName);
        }

        /// <summary>
        /// Uses the same tag-count rule as LoadItemtButton: 2 gives TagBg2, 3 gives TagBg3,
        /// anything else gives TagBg0.
        /// </summary>
        public string GetTagBgName(List<string> tags = null)
        {
            if (tags == null)
            {
                return "TagBg0";
            }
            else if (tags.Count == 2)
            {
                return "TagBg2";
            }
            else if (tags.Count == 3)
            {
                return "TagBg3";
            }
            else
            {
                return "TagBg0";
            }
        }
        /// <summary>
        /// Binds the references by hierarchy path; the tip sits inside Root/Scroll, which is why
        /// ShowTip shrinks the viewport to uncover it.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            m_ScrollScrollRect = Transform.Find("Root/Scroll").GetComponent<ScrollRect>();
            m_ReturnButton = Transform.Find("Return").GetComponent<Button>();
            m_TitleLabelTextMeshProUGUI = Transform.Find("Root/Title/TitleLabel").GetComponent<TextMeshProUGUI>();
            m_TipRectTransform = Transform.Find("Root/Scroll/Tip").GetComponent<RectTransform>();
            m_TipLabelTextMeshProUGUI = Transform.Find("Root/Scroll/Tip/TipLabel").GetComponent<TextMeshProUGUI>();
            m_TipIconImage = Transform.Find("Root/Scroll/Tip/TipIcon").GetComponent<Image>();
        }

        /// <summary>
        /// This override and the three after it only call the base implementation.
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
        /// Assigned by InstallField from fixed child paths, replacing any serialized values.
        /// </summary>
        [SerializeField] public ScrollRect m_ScrollScrollRect = null;
        [SerializeField] public Button m_ReturnButton = null;
        [SerializeField] public TextMeshProUGUI m_TitleLabelTextMeshProUGUI = null;
        [SerializeField] public RectTransform m_TipRectTransform = null;
        [SerializeField] public TextMeshProUGUI m_TipLabelTextMeshProUGUI = null;
        [SerializeField] public Image m_TipIconImage = null;
    }
}
