/*
 * Shows a detail dialog for one game card out of a list and lets the player swipe sideways to step
 * to the neighbouring card. OnOpen takes the list and the starting card, starts looping listeners
 * for begin-drag, drag and end-drag on the window image, and builds the first dialog. Dragging
 * moves the current dialog along x only. On release the dialog either animates a switch to the
 * next or previous card or slides back to centre. Switch stops the listeners, slides the old and
 * new dialogs at the same time, destroys the old one and restarts listening.
 */
using Cysharp.Threading.Tasks;
using Cysharp.Threading.Tasks.Triggers;
using DG.Tweening;
using SecondLife;
using SecondLife.Data;
using SecondLife.Game;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeCardGame;
using SecondLife.Game.LifeItem;
using SecondLife.Helper;
using System;
using System.Collections.Generic;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityExtension;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix.UI;

namespace HotFixUIForm.GameCardCollectPanelNS
{
    /// <summary>
    /// UIGroup列表模版类
    /// </summary>
    public class GameCardInfoWindowUIGroup : UIGroupBase
    {
        #region Binder

        /// <summary>
        /// Owner panel; GenerateDialog takes the dialog prefab from it.
        /// </summary>
        [SerializeField] private GameCardCollectPanel m_Parent;
        //生成代码-脚本绑定组件
        [SerializeField] private RectTransform m_GameCardInfoWindowRectTransform;
        [SerializeField] private UnityEngine.UI.Image m_GameCardInfoWindowImage;

        #endregion Binder

        #region 属性

        /// <summary>
        /// Browsable cards, the card being shown and its dialog instance; curIns is null while
        /// Switch is animating.
        /// </summary>
        List<GameCardItemData> tempList;
        GameCardItemData curCard;
        RectTransform curIns;

        #endregion

        #region Binder API
        public override void InstallField()
        {
            base.InstallField();
            //生成代码-脚本绑定组件变量赋值
            m_GameCardInfoWindowRectTransform = Transform.GetComponent<RectTransform>();
            m_GameCardInfoWindowImage = Transform.GetComponent<UnityEngine.UI.Image>();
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
        public virtual void BindParent(GameCardCollectPanel parent)
        {
            m_Parent = parent;
        }
        #endregion

        #region Base

        public override void OnClose(object userData)
        {
            base.OnClose(userData);
            // Stops the listeners and any running switch, then removes the dialog instances left
            // under the window.
            StopAllDragListen();
            switchSource?.SafeCancel();
            CustomHelper.ClearChilds(m_GameCardInfoWindowRectTransform);
        }
        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // userData must be a boxed KeyValuePair of the card list and the card to show; any
            // other value makes this cast throw.
            var tempValue= (KeyValuePair <List < GameCardItemData >, GameCardItemData >)userData;
            tempList = tempValue.Key;
            curCard= tempValue.Value;
            // Listening starts before the dialog exists; the handlers check curIns for null, so
            // early events do nothing.
            ListenDrag();
            curIns = GenerateDialog(curCard);
        }

        #endregion

        #region Drag

        /// <summary>
        /// One token source per listener, and cancelling one ends its loop. Each listener method
        /// cancels its previous source before creating a new one, so calling ListenDrag again
        /// replaces the loops rather than adding more.
        /// </summary>
        CancellationTokenSource startDragListenSource;
        CancellationTokenSource endDragListenSource;
        CancellationTokenSource onDragListenSource;

        /// <summary>
        /// Last pointer event received by any of the three listeners.
        /// </summary>
        PointerEventData pointerEventData;

        /// <summary>
        /// Dialog x at the moment a drag began; together with beginGragPos it lets OnDragListen
        /// move the dialog by the pointer's offset.
        /// </summary>
        Vector2 dialogStartPos;

        Vector2 beginGragPos;
        Vector2 dragVec;
        Vector2 endGragPos;


        /// <summary>
        /// Lets a new drag or a new return stop a return slide that has not finished.
        /// </summary>
        CancellationTokenSource backOriginPosSource;

        /// <summary>
        /// Controls both slides of a switch; it is cancelled by the next Switch and by OnClose.
        /// </summary>
        CancellationTokenSource switchSource;
        private void StopAllDragListen()
        {
            startDragListenSource?.SafeCancel();
            endDragListenSource?.SafeCancel();
            onDragListenSource?.SafeCancel();

        }

        private void ListenDrag()
        {
            StartDragListen().Forget();
            EndDragListen().Forget();
            OnDragListen().Forget();
        }

        private async UniTask StartDragListen()
        {
            startDragListenSource?.SafeCancel();
            startDragListenSource = new CancellationTokenSource();
            var trigger = m_GameCardInfoWindowImage.GetAsyncBeginDragTrigger();
            while (startDragListenSource.CheckRuning())
            {
                var ctx = await trigger.OnBeginDragAsync(startDragListenSource.Token);
                pointerEventData = ctx;
                if (curIns != null)
                {
                    // Stops a return slide that is still running so it does not fight the drag.
                    backOriginPosSource?.SafeCancel();
                    dialogStartPos = curIns.anchoredPosition;
                    UpdateConvertPos(pointerEventData, out beginGragPos);
                }

            }
        }
        private async UniTask EndDragListen()
        {
            endDragListenSource?.SafeCancel();
            endDragListenSource = new CancellationTokenSource();
            var trigger = m_GameCardInfoWindowImage.GetAsyncEndDragTrigger();
            while (endDragListenSource.CheckRuning())
            {
                var ctx = await trigger.OnEndDragAsync(endDragListenSource.Token);
                pointerEventData = ctx;
                if (curIns != null)
                {
                    UpdateConvertPos(pointerEventData, out endGragPos);
                    // More than 30 units off centre counts as a swipe: a dialog released at x =
                    // -40 switches with left true, and one at x = 20 slides back.
                    if (Mathf.Abs(curIns.anchoredPosition.x) > 30)
                    {
                        Switch(curIns.anchoredPosition.x < 0).Forget();
                    }
                    else
                    {
                        BackOriginPos().Forget();
                    }
                }


            }
        }


        /// <summary>
        /// left means the dialog was pushed left, which moves to the next card (index plus one);
        /// otherwise it moves to the previous card.
        /// </summary>
        private async UniTask Switch(bool left)
        {
            int i = 0;
            bool res;
            // Finds the shown card using ==; if it is not found, i stays 0.
            for (int j = 0; j < tempList.Count; j++)
            {
                if (curCard == tempList[j])
                {
                    i = j;
                    break;
                }
            }

            if (left)
            {
                // Example with 5 cards: at index 4 a left swipe has no next card, and at index 0 a
                // right swipe has no previous one; both cases just slide back.
                res = i < tempList.Count - 1;
            }
            else
            {
                res = i > 0;
            }
            if (!res)
            {
                BackOriginPos().Forget();
                return;
            }
            // Listeners are stopped so no drag can change either dialog while they slide.
            StopAllDragListen();
            if (left)
            {
                i++;
            }
            else
            {
                i--;
            }

            switchSource?.SafeCancel();
            switchSource = new CancellationTokenSource();

            UniTask[] tasks = new UniTask[2];

            // The old dialog leaves toward the swipe side and the new one enters from the opposite
            // side, both over 0.5 seconds under one token. y stays at -193.9, the same value used
            // during drags.
            tasks[0] = curIns.DOAnchorPos(new Vector2(left ? -1195f : 1195, -193.9f), 0.5f).ToUniTask(TweenCancelBehaviour.Kill, switchSource.Token);
            var newCard = tempList[i];
            var newIns = GenerateDialog(newCard);
            newIns.anchoredPosition = new Vector2(left ? 1195 : -1195, -193.9f);
            tasks[1] = newIns.DOAnchorPos(new Vector2(0, -193.9f), 0.5f).ToUniTask(TweenCancelBehaviour.Kill, switchSource.Token);
            var tempHold = curIns;
            // While this is null, the drag handlers and BackOriginPos ignore both moving dialogs.
            curIns = null;
            await UniTask.WhenAll(tasks);

            // After both slides finish, the old dialog is destroyed, the new one becomes current
            // and listening restarts.
            GameObject.Destroy(tempHold.gameObject);
            curIns = newIns;
            curCard = newCard;
            ListenDrag();
        }

        private async UniTask OnDragListen()
        {
            onDragListenSource?.SafeCancel();
            onDragListenSource = new CancellationTokenSource();
            var trigger = m_GameCardInfoWindowImage.GetAsyncDragTrigger();
            while (onDragListenSource.CheckRuning())
            {
                var ctx = await trigger.OnDragAsync(onDragListenSource.Token);
                pointerEventData = ctx;
                if (curIns != null)
                {
                    UpdateConvertPos(pointerEventData, out dragVec);
                    // Only x follows the pointer. Example: start x 0, pointer began at 100 and is
                    // now at 60, so the dialog moves to x = -40.
                    curIns.anchoredPosition = new Vector2(dialogStartPos.x + dragVec.x - beginGragPos.x, -193.9f);
                }
            }
        }

        private void UpdateConvertPos(PointerEventData eventData, out Vector2 vector)
        {
            // Converts to the window image's local space using Camera.main, so the begin, drag and
            // end positions share one space and can be subtracted.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
           m_GameCardInfoWindowImage.rectTransform,
           eventData.position,
           Camera.main,
           out vector);
        }

        /// <summary>
        /// 生成图鉴卡牌显示UI
        /// </summary>
        RectTransform GenerateDialog(GameCardItemData gameCardItemData)
        {

            // Index lookup for the arrows; a card missing from the list counts as index 0.
            int curIndex = 0;
            for (int i = 0; i < tempList.Count; i++)
            {
                if (gameCardItemData == tempList[i])
                {
                    curIndex = i;
                    break;
                }
            }



            CardData cardConfig = gameCardItemData.CardConfig;
            var dialogIns = GameObject.Instantiate(m_Parent.DialogPrefabRectTransform, m_GameCardInfoWindowRectTransform);

            CustomHelper.LoadGameCardUI(gameCardItemData, dialogIns.Find("TopInfoRoot"), new Vector3(1.2f, 1.2f, 1), new Vector2(-263.9f, 0));
            dialogIns.Find("TopInfoRoot/CardName").GetComponent<TextMeshProUGUI>().text = "<b>卡名：</b>" + cardConfig.Name;
            dialogIns.Find("TopInfoRoot/CardType").GetComponent<TextMeshProUGUI>().text = "<b>类型：</b>" + gameCardItemData.CardType.GetEnumTextName();
            dialogIns.Find("TopInfoRoot/CardRarity").GetComponent<TextMeshProUGUI>().text = "<b>品质：</b>" + gameCardItemData.CardRarity.GetEnumTextName();
            dialogIns.Find("TopInfoRoot/Desc").GetComponent<TextMeshProUGUI>().text = "<b>卡牌简介：\n</b>" + cardConfig.Description;


            // Arrows show only where a neighbour exists, so the first card hides Left and the last
            // hides Right, matching the bounds Switch checks.
            dialogIns.Find("Left").gameObject.SetActive(curIndex > 0);
            dialogIns.Find("Right").gameObject.SetActive(curIndex < tempList.Count - 1);

            dialogIns.Find("BtnRoot/Sell/SellLabel").GetComponent<TextMeshProUGUI>().text = "出售卡牌 " + gameCardItemData.SellPrice.MoneyFormat() + "元";

            // Each dialog is a new instance, so its handlers are added only once. Selling goes
            // through Life.CurrentLife and then closes the window.
            CustomHelper.AddListenerWithAudio(dialogIns.Find("BtnRoot/Sell").GetComponent<Button>(), () =>
            {
                Life.CurrentLife.SellGameCard(gameCardItemData);
                Close();
            });
            CustomHelper.AddListenerWithAudio(dialogIns.Find("BtnRoot/Cancel").GetComponent<Button>(), () =>
            {
                Close();
            });
            return dialogIns;
        }

        private async UniTask BackOriginPos()
        {
            backOriginPosSource?.SafeCancel();
            // The cancel comes before the null check, so an old return slide is stopped even
            // during a switch.
            if (curIns == null)
                return;
            backOriginPosSource = new CancellationTokenSource();
            await curIns.DOAnchorPos(new Vector2(0, -193.9f), 0.5f).ToUniTask(TweenCancelBehaviour.Kill, backOriginPosSource.Token);
        }

        #endregion Drag

    }
}
