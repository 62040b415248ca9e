/*
 * Shows the seven daily sign-in rewards and lets the player claim the ones that are available.
 * Days 1 to 6 are cloned from the template under "temp" into the "Six" container, while day 7
 * fills the fixed big slot. Each day's state comes from DailySignCenter.DayRewardGetStateDic: an
 * absent day gets a disabled button and no markers, a claimed day (true) shows the mask and
 * ignores clicks, and an unclaimed day (false) shows the get marker and claims on click. RefreshUI
 * runs as the task given to ShowFade on open. Closing clears the cached "SignDayUnion" assets and
 * sets Main.HandleDailySignDone.
 */
using CatLib;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using WingjoyEventSource.Runtime;
using WingjoyEventSource.Runtime.Abstract;
using SecondLife.CatlibBridge;
using SecondLife.Data.DailySign;
using SecondLife.Definition;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifePlayerTalent;
using SecondLife.Helper;
using SecondLife.UI;
using TMPro;
using UnityExtension;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.UI;
using Random = UnityEngine.Random;

namespace HotFixUIForm
{
    [UIPrefabName(Name = "SignPanel")]
    public class SignPanel : Wingjoy.Framework.Runtime.HotFix.UI.UIFormBase
    {
        [SerializeField] private RectTransform m_RootRectTransform = null;

        [SerializeField] private RectTransform m_SixRectTransform = null;

        [SerializeField] private Button m_BigButton = null;

        [SerializeField] private TextMeshProUGUI m_DayIdxTextMeshProUGUI = null;

        [SerializeField] private Image m_BigIconImage = null;

        [SerializeField] private TextMeshProUGUI m_BigLabelTextMeshProUGUI = null;

        [SerializeField] private Image m_BigGetImage = null;

        [SerializeField] private Image m_BigMaskImage = null;

        [SerializeField] private Button m_ReturnButton = null;

        [SerializeField] private Button m_SmallTemplateButton = null;

        public override void InstallField()
        {
            base.InstallField();

            m_RootRectTransform = Transform.Find("Root").GetComponent<RectTransform>();
            m_SixRectTransform = Transform.Find("Root/Six").GetComponent<RectTransform>();
            m_BigButton = Transform.Find("Root/Big").GetComponent<Button>();
            m_DayIdxTextMeshProUGUI = Transform.Find("Root/Big/DayIdx").GetComponent<TextMeshProUGUI>();
            m_BigIconImage = Transform.Find("Root/Big/BigIcon").GetComponent<Image>();
            m_BigLabelTextMeshProUGUI = Transform.Find("Root/Big/BigLabel").GetComponent<TextMeshProUGUI>();
            m_BigGetImage = Transform.Find("Root/Big/BigGet").GetComponent<Image>();
            m_BigMaskImage = Transform.Find("Root/Big/BigMask").GetComponent<Image>();
            m_ReturnButton = Transform.Find("Return").GetComponent<Button>();
            m_SmallTemplateButton = Transform.Find("temp/SmallTemplate").GetComponent<Button>();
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

        public override void OnInit(object userData)
        {
            base.OnInit(userData);

            // The return button only closes the form; it claims nothing.
            CustomHelper.AddReturnListenerWithAudio(m_ReturnButton, () => { CoreHotFix.UI.Close(this); },
                GameObject);
        }

        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);

            // RefreshUI is passed to ShowFade, which awaits it as part of the fade.
            await GameObject.ShowFade(RefreshUI(), false);
        }

        public override void OnClose(object userData, System.Action closeComplete)
        {
            base.OnClose(userData, closeComplete);

            CustomHelper.ClearAssetsInPlace("SignDayUnion");
            // The flag is set on every close, whether or not a reward was claimed.
            Main.HandleDailySignDone = true;
        }

        private async UniTask RefreshUI()
        {
            // Only the day 1 to 6 cards are cloned and need clearing; the big slot is reused and
            // overwritten.
            CustomHelper.ClearChilds(m_SixRectTransform);
            var signCenter = App.Make<DailySignCenter>();
            var database = DatabaseSet.GetDatabase<SignDatabase>();
            var dic = signCenter.DayRewardGetStateDic;
            //遍历一周7天做数据处理，确定该奖励是否被领取
            for (var i = 1; i < 8; i++)
            {
                // A day with no union of that ID is skipped entirely: it gets no card, and for day
                // 7 the big slot keeps its earlier contents.
                var union = database.SignDayUnions.Find(o => o.ID == i);
                if (union != null)
                {
                    // Sprites are awaited one at a time, so the cards are added in day order.
                    var sprite = await union.GetSprite();
                    // A copy is needed because a for loop shares i across iterations; a click
                    // handler that captured i would read 8 after the loop.
                    var idx = i;

                    GameObject getObj;
                    GameObject maskObj;
                    Button button;

                    if (idx <= 6)
                    {
                        var gameObject = Object.Instantiate(m_SmallTemplateButton, m_SixRectTransform);
                        gameObject.transform.Find("DayIdx").GetComponent<TextMeshProUGUI>().text =
                            $"第{idx.ArabToChinese()}天";
                        gameObject.transform.Find("Label").GetComponent<TextMeshProUGUI>().text = union.Desc;
                        // The sprite is fitted into a 284 by 325 area, the same size used for the
                        // big icon.
                        gameObject.transform.Find("Image").GetComponent<Image>().UseSpriteAndAdaptSize(sprite, 284,
                            325);

                        getObj = gameObject.transform.Find("Get").gameObject;
                        maskObj = gameObject.transform.Find("Mask").gameObject;

                        // Only the first sign effect is checked, so the list must have at least
                        // one entry. A talent reward also shows its talent background and the
                        // talent's description.
                        if (union.SignEffectValues[0].Para is CustomSignEffTalent para)
                        {
                            gameObject.transform.Find("talentBg").gameObject.SetActive(true);
                            var talentLabel = gameObject.transform.Find("TalentLabel").GetComponent<TextMeshProUGUI>();
                            talentLabel.gameObject.SetActive(true);
                            talentLabel.text = DatabaseSet.GetDatabase<TalentDatabase>()
                                .GetBaseTalentConfig(para.IsBigTalent, para.TalentGuid).Desc;
                        }

                        button = gameObject;
                    }
                    else
                    {
                        m_DayIdxTextMeshProUGUI.text = $"第{idx.ArabToChinese()}天";
                        m_BigLabelTextMeshProUGUI.text = union.Desc;
                        m_BigIconImage.UseSpriteAndAdaptSize(sprite, 284, 325);


                        getObj = m_BigGetImage.gameObject;
                        maskObj = m_BigMaskImage.gameObject;

                        button = m_BigButton;
                    }

                    // Both markers are reset first, so a day with no state entry shows neither
                    // marker.
                    getObj.SetActive(false);
                    maskObj.SetActive(false);

                    // Example: with {1: true, 2: false}, day 1 is enabled, shows the mask and is
                    // not interactable; day 2 shows the get marker and claims on click; day 3 is
                    // absent, so its Button component is disabled.
                    button.enabled = dic.ContainsKey(idx);
                    if (button.enabled)
                    {
                        var value = dic[idx];
                        getObj.SetActive(!value);
                        maskObj.SetActive(value);

                        button.interactable = !value;
                        if (button.interactable)
                        {
                            // The big button survives across opens, so its old listeners are
                            // removed before the new one is added.
                            button.onClick.RemoveAllListeners();
                            button.onClick.AddListener(() =>
                            {
                                // Claiming the reward closes the panel, so at most one reward is
                                // claimed per open.
                                signCenter.GetSignReward(idx);
                                CoreHotFix.UI.Close(this);
                            });
                        }
                    }
                }
            }
        }
    }
}
