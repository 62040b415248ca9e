/*
 * Runs a card-pack opening screen: a slide gesture on the guide triggers OnSlideFinish, which
 * preloads the collection panel, draws one pack's cards, plays the opening animation, then lays
 * the cards out in a horizontal scroll view. Begin- and end-drag listeners share startVal and
 * endVal so each drag snaps to a card, and RefreshDirImg shows the name, rarity, price and page
 * dot for the card at the scrollbar position. The skip button repeats the cycle through
 * EndProcedure and StartProcedure until packNum packs are opened, then shows one summary dialog
 * for all cards collected.
 */
using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using SecondLife.Helper;
using SecondLife.API;
using TMPro;
using Cysharp.Threading.Tasks.Triggers;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime.UI;
using SecondLife.Data;
using SecondLife.Game.LifeItem;
using static SecondLife.Definition.ConstantVariable.Constant;
using SecondLife.Game.LifeEvent;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeAudio;
using SecondLife.UI;
using System.Threading;
using UnityExtension;

namespace HotFixUIForm
{
    public partial class OpenCardPackPanel
    {
        /// <summary>
        /// Each async loop or tween owns its own source; starting one cancels the previous instance
        /// so at most one of each runs, and EndProcedure cancels all four.
        /// </summary>
        private CancellationTokenSource autoSetHoriPosSource;
        private CancellationTokenSource startDragListenSource;
        private CancellationTokenSource endDragListenSource;
        private CancellationTokenSource loadCardsSource;

        /// <summary>
        /// allcards accumulates every card drawn since OnOpen across all packs and feeds the final
        /// summary, while cards holds only the current pack and is indexed by RefreshDirImg.
        /// </summary>
        private List<GameCardItemData> allcards;
        private List<GameCardItemData> cards;
        /// <summary>
        /// Packs still to open; decremented on each skip.
        /// </summary>
        private int packNum;

        /// <summary>
        /// Scrollbar values captured at drag start and drag end; their difference decides the snap
        /// direction in EndDragListen.
        /// </summary>
        private float startVal;
        private float endVal;

        /// <summary>
        /// These references are assigned by InstallField from child paths of the prefab.
        /// </summary>
        [SerializeField]
        private RectTransform m_PackBgRectTransform = null;

        [SerializeField]
        private Animator m_PackBgAnimator = null;

        [SerializeField]
        private Animator m_LineDaiAnimator = null;

        [SerializeField]
        private RectTransform m_WhiteLightRectTransform = null;

        [SerializeField]
        private RectTransform m_GoldLightRectTransform = null;

        [SerializeField]
        private RectTransform m_DisplayRectTransform = null;

        [SerializeField]
        private Image m_LeftImage = null;

        [SerializeField]
        private Image m_RightImage = null;

        [SerializeField]
        private TextMeshProUGUI m_NameTextMeshProUGUI = null;

        [SerializeField]
        private TextMeshProUGUI m_RarityDescTextMeshProUGUI = null;

        [SerializeField]
        private RectTransform m_IndexRootRectTransform = null;

        [SerializeField]
        private TextMeshProUGUI m_PriceLabelTextMeshProUGUI = null;

        [SerializeField]
        private RectTransform m_ScrollRectTransform = null;

        [SerializeField]
        private ScrollRect m_ScrollScrollRect = null;

        [SerializeField]
        private Button m_SkipButton = null;

        [SerializeField]
        private Image m_GuideImage = null;

        [SerializeField]
        private Image m_ArrowImage = null;

        [SerializeField]
        private OpenCardPackSlideCtrl m_SlideAreaOpenCardPackSlideCtrl = null;

        [SerializeField]
        private Image m_SlideAreaImage = null;

        [SerializeField]
        private RectTransform m_TouchRectTransform = null;

        [SerializeField]
        private Image m_TouchImage = null;

        [SerializeField]
        private Button m_ReturnButton = null;

        [SerializeField]
        private RectTransform m_ContainerRectTransform = null;

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            //返回按钮
            m_ReturnButton.onClick.RemoveAllListeners();
            // Listeners are cleared first so repeated initialisation does not stack close
            // handlers.
            m_ReturnButton.onClick.AddListener(() =>
            {
                CoreHotFix.UI.Close(this);
            });
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // userData must be a boxed int giving the number of packs to open; any other type
            // throws on this cast.
            packNum = ((int)userData);
            // Reset here only, not per pack, so the summary covers every pack opened in this
            // session.
            allcards = new List<GameCardItemData>();
            StartProcedure();
        }

        public override void OnClose(object userData, Action closeComplete)
        {
            base.OnClose(userData, closeComplete);
            // Cancels pending waits and listeners so none of them keeps driving the panel after it
            // closes.
            EndProcedure();
        }

        private void StartProcedure()
        {
            ResetUI();
            ActiveSlideCtrl();
        }

        private void EndProcedure()
        {
            autoSetHoriPosSource?.SafeCancel();
            startDragListenSource?.SafeCancel();
            endDragListenSource?.SafeCancel();
            loadCardsSource?.SafeCancel();
            m_SlideAreaOpenCardPackSlideCtrl.StopAllAsyncProcedure();
            // Removes the previous pack's card instances and rewinds the scroll so the next pack
            // starts at its first card.
            m_ScrollScrollRect.content.ClearChilds();
            m_ScrollScrollRect.horizontalScrollbar.value = 0;
            m_ScrollScrollRect.content.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        }

        private void ResetUI()
        {
            m_WhiteLightRectTransform.gameObject.SetActive(false);
            m_GoldLightRectTransform.gameObject.SetActive(false);
            m_PackBgRectTransform.gameObject.SetActive(true);
            m_SkipButton.gameObject.SetActive(false);
            m_GuideImage.gameObject.SetActive(false);
            m_DisplayRectTransform.gameObject.SetActive(false);
            m_ArrowImage.gameObject.SetActive(true);
            // Restores the guide arrow and touch handle to their starting layout before the next
            // slide gesture.
            m_ArrowImage.rectTransform.sizeDelta = new Vector2(747f, 96f);
            m_TouchImage.gameObject.SetActive(true);
            m_TouchImage.SetColorAlpha(1f);
            m_TouchRectTransform.anchoredPosition = new Vector2(-35f, 0f);
        }

        private void ActiveSlideCtrl()
        {
            m_GuideImage.gameObject.SetActive(true);
            // The slide controller calls OnSlideFinish once the gesture completes; card loading
            // starts from there.
            m_SlideAreaOpenCardPackSlideCtrl.InitFinishCB(OnSlideFinish);
        }

        private void OnSlideFinish()
        {
            LoadCardsUI().Forget();
        }

        private async UniTask LoadCardsUI()
        {
            var panelLoaded = false;
            // Replaces any earlier load so a second slide does not run two loads at once.
            loadCardsSource?.SafeCancel();
            loadCardsSource = new CancellationTokenSource();
            var loadToken = loadCardsSource.Token;

            // 为了预加载资源 - 存储界面
            CoreHotFix.UI.Load<GameCardCollectPanel>(null, null);
            CoreHotFix.UI.Close<GameCardCollectPanel>(null, () =>
            {
                panelLoaded = true;
            });

            await UniTask.WaitUntil(() => panelLoaded, cancellationToken: loadToken);

            // 生成卡片数据
            cards = Life.CurrentLife.OpenCardPack(1);
            allcards.AddRange(cards);
            // Gold light appears when any card is of Limit rarity, white light otherwise.
            var needWhite = cards.Find(o => o.CardRarity == EnumCardRarity.Limit) == null;
            m_WhiteLightRectTransform.gameObject.SetActive(needWhite);
            m_GoldLightRectTransform.gameObject.SetActive(!needWhite);
            // Both animations restart from time zero on layer 0, so each pack replays them from
            // the beginning; the 2.5 s delay lets them play before the display is shown.
            m_PackBgAnimator.Play("CardPackOpen", 0, 0);
            m_LineDaiAnimator.Play("CardPackLineOpen", 0, 0);
            await UniTask.Delay(2500, cancellationToken: loadToken);
            m_PackBgRectTransform.gameObject.SetActive(false);
            m_DisplayRectTransform.gameObject.SetActive(true);
            // Can run before the cards are instantiated because it reads only the scrollbar value
            // and the cards list.
            RefreshDirImg();

            for (int i = 0; i < cards.Count; i++)
            {
                // Clones the template container into the scroll content, one child per card, so
                // content.childCount tracks cards.Count for the snap math.
                var gamecardcontainer = GameObject.Instantiate(m_ContainerRectTransform, m_ScrollScrollRect.content);
                CustomHelper.LoadGameCardUI(cards[i], gamecardcontainer, new Vector3(3f, 3f, 1f), new Vector2(0f, 255f));
            }

            // Listeners start only after the cards exist; both are fire-and-forget and stop when
            // their sources are cancelled.
            StartDragListen().Forget();
            EndDragListen().Forget();

            m_SkipButton.gameObject.SetActive(true);
            // Cleared first because this runs once per pack and would otherwise add a handler each
            // time.
            m_SkipButton.onClick.RemoveAllListeners();
            m_SkipButton.onClick.AddListener(OnSkipClick);
        }

        private void OnSkipClick()
        {
            // With packs remaining, the panel is torn down and the guide shown again for the next
            // pack; only the last skip reaches the summary.
            packNum--;
            if (packNum > 0)
            {
                EndProcedure();
                StartProcedure();
                return;
            }

            CoreHotFix.UI.Close(this);
            var allNormal = allcards.FindAll(o => o.CardRarity == EnumCardRarity.Normal);
            var str = "本次开包你获得了";

            // Items are joined with a separator except after the element equal to the last one;
            // normal cards show their name only, others are prefixed with their rarity text.
            var lastItem = allcards[allcards.Count - 1];
            foreach (var one in allcards)
            {
                var isLast = (one == lastItem);
                if (one.CardRarity == EnumCardRarity.Normal)
                {
                    str += one.CardName + (isLast ? "" : "、");
                }
                else
                {
                    str += one.CardRarity.GetEnumTextName() + one.CardName + (isLast ? "" : "、");
                }
            }

            var dialog = DialogFactory.Dialog().SetTitle("卡牌开包").AddText(str);
            if (allNormal.Count > 0)
            {
                // The sell option is offered only when at least one normal card was drawn, and
                // sells exactly those cards for the summed price.
                long totalprice = 0;
                foreach (var one in allNormal)
                {
                    totalprice += one.SellPrice;
                }

                dialog.AddOption($"出售所有普通卡 {totalprice.MoneyFormat()}元", () =>
                {
                    Life.CurrentLife.SellGameCard(allNormal);
                });
            }

            dialog.AddOption("前往卡册查看", () =>
            {
                // Clears the asset red point before opening the collection panel preloaded in
                // LoadCardsUI.
                CustomHelper.LifeEventDispatcherRaiseEvent("ShowAssetRedPoint", false);
                CoreHotFix.UI.Open<GameCardCollectPanel>(OpenMode.TopSwitch, true);
            }).AddOption(LocStr.ISee, null).Show(EnumDialogPriorityType.IMPORTANT, sfxAudio: EnumSfxAudio.STAR_CARD);
        }

        private async UniTask EndDragListen()
        {
            endDragListenSource?.SafeCancel();
            endDragListenSource = new CancellationTokenSource();
            var canceltken = endDragListenSource.Token;
            var trigger = m_ScrollScrollRect.GetAsyncEndDragTrigger();

            // Loops until the source is cancelled, awaiting one end-drag event per iteration.
            while (endDragListenSource.CheckRuning())
            {
                await trigger.OnEndDragAsync(canceltken);
                endVal = m_ScrollScrollRect.horizontalScrollbar.value;
                var horibar = m_ScrollScrollRect.horizontalScrollbar;
                // Snapping is skipped at either end, where the view already rests on the first or
                // last card.
                if (horibar.value > 0 && horibar.value < 1)
                {
                    var offsetVal = endVal - startVal;

                    //总物体数
                    var conut = m_ScrollScrollRect.content.childCount;
                    // Splits the scrollbar range into count - 1 equal segments with card positions
                    // at the boundaries; with 5 cards splitVal is 0.25, giving positions 0, 0.25,
                    // 0.5, 0.75 and 1.
                    var splitVal = 1f / ((conut - 1) * 1f);
                    Vector2 outVal;
                    var nowVal = m_ScrollScrollRect.horizontalScrollbar.value;

                    for (int i = 0; i < conut; i++)
                    {
                        outVal = new Vector2(splitVal * (i), splitVal * (i + 1));
                        if (CustomHelper.SatisfyRegion(nowVal, outVal))
                        {
                            //偏移量大 对应的方向
                            if (Mathf.Abs(offsetVal) > 0.03f)
                            {
                                if (offsetVal < 0)
                                {
                                    AutoSetHoriPos(nowVal, outVal.x).Forget();
                                    break;
                                }
                                AutoSetHoriPos(nowVal, outVal.y).Forget();
                                break;
                            }
                            else//偏移量不大 
                            {
                                // Small drags snap to the nearer boundary: at 0.3 the distances
                                // are 0.05 and 0.2, so the view goes to 0.25.
                                if (nowVal - outVal.x > outVal.y - nowVal)
                                {
                                    AutoSetHoriPos(nowVal, outVal.y).Forget();
                                    break;
                                }

                                AutoSetHoriPos(nowVal, outVal.x).Forget();
                                break;
                            }
                        }
                    }
                }
            }

        }
        private async UniTask StartDragListen()
        {
            startDragListenSource?.SafeCancel();
            startDragListenSource = new CancellationTokenSource();
            var canceltken = startDragListenSource.Token;
            var trigger = m_ScrollScrollRect.GetAsyncBeginDragTrigger();
            while (startDragListenSource.CheckRuning())
            {
                await trigger.OnBeginDragAsync(canceltken);
                startVal = m_ScrollScrollRect.horizontalScrollbar.value;
                // Stops any running snap tween so it does not fight the new drag.
                autoSetHoriPosSource?.SafeCancel();
            }
        }
        private async UniTask AutoSetHoriPos(float stVal, float val)
        {
            autoSetHoriPosSource?.SafeCancel();
            autoSetHoriPosSource = new CancellationTokenSource();
            var autocanceltken = autoSetHoriPosSource.Token;
            // A 0.1 s linear tween drives the scrollbar value directly; cancelling the token kills
            // the tween.
            await DOTween.To((value) => m_ScrollScrollRect.horizontalScrollbar.value = value, stVal, val, 0.1f).SetEase(Ease.Linear).ToUniTask(TweenCancelBehaviour.Kill, autocanceltken);

            //自动纠正
            RefreshDirImg();
        }
        private void RefreshDirImg()
        {
            var val = m_ScrollScrollRect.horizontalScrollbar.value;
            // Arrows hide at the ends, and the index steps every 0.25, which fits five cards: 0.6
            // gives index 2 and 1.0 gives index 4, so cards needs at least five entries.
            m_RightImage.gameObject.SetActive(val < 1);
            m_LeftImage.gameObject.SetActive(val > 0);
            var idx = (int)(val / 0.25f);
            var carditem = cards[idx];
            //名称 描述 价格
            m_NameTextMeshProUGUI.text = carditem.CardName;
            m_RarityDescTextMeshProUGUI.text = carditem.CardRarity.GetEnumTextName();
            m_PriceLabelTextMeshProUGUI.text = $"当前出售价：{carditem.SellPrice.MoneyFormat()}元";
            // Each child of the index root has a marker as its first child, shown only for the
            // current card.
            for (int i = 0; i < m_IndexRootRectTransform.childCount; i++)
            {
                m_IndexRootRectTransform.GetChild(i).GetChild(0).gameObject.SetActive(i == idx);
            }

        }

    }
}
