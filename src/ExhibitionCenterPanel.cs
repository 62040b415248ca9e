/*
 * Shows this year's exhibitions for the player's current city and lets the player attend one,
 * paying the ticket, plus one more through an ad option. On open, CheckYearDatas either generates
 * the list and stores it on the GetExhibitionData behavior or reads the stored list back.
 * LoadExhibitions, assigned to BeforeTask before base.OnOpen runs, builds one ticket card per
 * exhibition and keys it by TemplateGUID in referenceDic. A click goes through OnExhibitionClick,
 * which picks the dialog, and then ParticipateExhibition, which charges the player, applies the
 * template results, sets HadIn, saves the list and greys out that card.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeCustomTip;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeEvent;
using SecondLife.Game.LifeExhibitionCenter;
using SecondLife.Helper;
using SecondLife.UI;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.UI;
using WingjoyEventSource.Runtime.API;

namespace HotFixUIForm
{
    [UIPrefabName(nameof(GeneralActivityUIForm))]
    public class ExhibitionCenterPanel : GeneralActivityUIForm
    {
        /// <summary>
        /// This year's list. SaveExhibitionData stores this same list object on the behavior, so
        /// HadIn flags set on its items are what later clicks and reopenings see.
        /// </summary>
        private List<Exhibition> exhibitions = new List<Exhibition>();
        private GameObject exhibitionPredictItem;
        private GameObject exhibitionArtItem;
        private ExhibitionCenterDatabase exhibitionCenterDatabase;
        
        /// <summary>
        /// Maps TemplateGUID to the card built for it, so ParticipateExhibition can grey out the
        /// right card. It is cleared on every open, and Add throws if two exhibitions share a GUID.
        /// </summary>
        public Dictionary<string, Transform> referenceDic = new Dictionary<string, Transform>();

        /// <summary>
        /// The city's short name followed by the localized title text.
        /// </summary>
        private string PanelTitle => LifePlayer.SelfPlayer.CurrentCityDefinition.ShortName + CoreMain.Loc.GS("[ExhibitionCenter.Title]");

        /// <summary>
        /// Resolved from the CatLib container on every access.
        /// </summary>
        private IFixedRandom FixedRandom => CatLib.App.Make<IFixedRandom>();
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            exhibitionCenterDatabase = DatabaseSet.GetDatabase<ExhibitionCenterDatabase>();
            exhibitionPredictItem = DatabaseSet.GetAsset<GameObject>("ExhibitionPredictItem");
            exhibitionArtItem = DatabaseSet.GetAsset<GameObject>("ExhibitionAbilityItem");
        }

        /// <summary>
        /// Order matters here. The data is loaded before any cards are built, and the scroll and
        /// referenceDic are cleared before the rebuild. The return button stays disabled until
        /// LoadExhibitions finishes and turns it back on.
        /// </summary>
        public override void OnOpen(object userData)
        {
            m_TitleLabelTextMeshProUGUI.text = PanelTitle;
            CheckYearDatas();
            ClearScroll();
            referenceDic.Clear();
            m_ReturnButton.enabled = false;
            RefreshLabels();
            BeforeTask = LoadExhibitions();
            
            base.OnOpen(userData);
            // Pulls the scroll view's right edge 62.5 units in from its anchor.
            m_ScrollScrollRect.GetComponent<RectTransform>().offsetMax = new Vector2(-62.5f, 0);
        }

        public override void OnClose(object userData, Action closeComplete)
        {
            base.OnClose(userData, closeComplete);
            CustomHelper.ClearAssetsInPlace(this);
        }

        private void CheckYearDatas()
        {
            // The behavior works as a generated-this-year flag. The first open generates and saves
            // the list, and later opens reuse it. If the stored list is empty, the panel still
            // opens with no ticket cards and shows the closed-until-next-year dialog.
            if (!Life.CurrentLife.IsBehaviorTriggered(Constant.YearBehavior.GetExhibitionData))
            {
                // 生成数据
                exhibitions = DatabaseSet.GetDatabase<ExhibitionCenterDatabase>().GetExhibitions(LifePlayer.SelfPlayer);
                // 保存数据
                SaveExhibitionData();
            }
            else
            {
                // The cast depends on SaveExhibitionData having stored a List<Exhibition> as the
                // user data.
                this.exhibitions = (List<Exhibition>)Life.CurrentLife.GetTriggerBehaviorUserData(Constant.YearBehavior.GetExhibitionData);
                if (this.exhibitions.Count == 0)
                {
                    DialogFactory.Dialog()
                        .SetTitle(PanelTitle)
                        .AddText(CoreMain.Loc.GS("[ExhibitionCenter.CloseNextYear]"))
                        .Show(priorityType: EnumDialogPriorityType.Exhibition);
                }
            }
        }
        // 刷新能力
        private void RefreshLabels()
        {
            var player = LifePlayer.SelfPlayer;
            // The card is looked up by name so repeated refreshes reuse one instance. The name is
            // reset after Instantiate because Unity appends "(Clone)" to it, which would make
            // later lookups fail.
            var ins = m_ScrollScrollRect.content.Find("ExhibitionAbilityItem");
            if (ins == null)
            {
                ins = Instantiate(exhibitionArtItem, m_ScrollScrollRect.content).transform;
                ins.name = "ExhibitionAbilityItem";
            }

            var art = ins.Find("ArtAbility").GetComponent<TextMeshProUGUI>();
            art.text = $"当前艺术能力 {player.ArtAbility.Value}";
            var ration = ins.Find("RationalAbility").GetComponent<TextMeshProUGUI>();
            ration.text = $"当前理性能力 {player.RationalAbility.Value}";
        }

        /// <summary>
        /// Starts every ticket prefab load at once and awaits them together. UniTask.WhenAll
        /// returns results in input order, so list[i] belongs to exhibitions[i]. It then builds the
        /// cards, releases the loaded prefabs and appends the next-year prediction card.
        /// </summary>
        private async UniTask LoadExhibitions()
        {
            var temp = new UniTask<GameObject>[exhibitions.Count];
            for (var i = 0; i < exhibitions.Count; i++)
            {
                temp[i] = CustomHelper.LoadGameObject(exhibitionCenterDatabase.GetTicketPrefab(exhibitions[i].EnumExhibition,
                    exhibitions[i].TicketPrefabIndex));
            }
            var list = await UniTask.WhenAll(temp);
            var list1 = new List<GameObject>();
            for (var i = 0; i < this.exhibitions.Count; i++)
            {
                var e = exhibitions[i];
                var g = list[i];

                var ins = Instantiate(g, m_ScrollScrollRect.content).transform;
                // A duplicate TemplateGUID throws here and stops the rest of the build.
                referenceDic.Add(e.TemplateGUID, ins);
                // Collects each distinct prefab object only once, so the release loop below runs
                // once per object even when several exhibitions share a prefab.
                if(!list1.Contains(g))list1.Add(g);
                var name = ins.Find("Name").GetComponent<TextMeshProUGUI>();
                name.text = e.Title;
                var desc = ins.Find("Desc").GetComponent<TextMeshProUGUI>();
                desc.text = e.Desc;
                // 背景图
                GameObject freeBg = ins.Find("FreeBg").gameObject;
                GameObject costBg = ins.Find("NeedCost").gameObject;
                // 是否有入场费
                freeBg.gameObject.SetActive(e.TicketPrice == 0);
                costBg.gameObject.SetActive(e.TicketPrice > 0);
                if (e.TicketPrice > 0)
                {
                    var price = costBg.transform.Find("PriceRoot/Price").GetComponent<TextMeshProUGUI>();
                    price.text = string.Format(CoreMain.Loc.GS("[SelectPaywayUIGroupLogic.feeFormat]"), e.TicketPrice.MoneyFormat());
                }

                // Attended cards get no listener. The per-iteration local e lets each button's
                // closure hold its own exhibition.
                if (e.HadIn)
                {
                    SetHadInState(ins);
                }
                else
                {
                    ins.GetComponent<Button>().AddListenerWithAudio(() =>
                    {
                        OnExhibitionClick(e);
                    });
                }
            }

            // The loaded assets are released only after every card has been instantiated from
            // them.
            foreach (var go in list1)
                Addressables.Release(go);

            #region 预估下载展会数量
            // The prediction is fixed the first time it is needed. A value from
            // FixedRandom.Range(1, 3) is stored as a string, and later opens parse it back, so
            // reopening the panel shows the same number.
            int num;
            if (!Life.CurrentLife.IsBehaviorTriggered(Constant.YearBehavior.PredictExhibitionNum))
            {
                num = FixedRandom.Range(1, 3);
                Life.CurrentLife.TriggerBehavior(Constant.YearBehavior.PredictExhibitionNum, num.ToString());
            }
            else
            {
                num = int.Parse((string)Life.CurrentLife.GetTriggerBehaviorUserData(Constant.YearBehavior.PredictExhibitionNum));
            }
            
            // Instantiated after all ticket cards, so it sits last in the scroll content.
            var ins2 = Instantiate(exhibitionPredictItem, m_ScrollScrollRect.content).transform;
            var num1 = ins2.Find("Label").GetComponent<TextMeshProUGUI>();
            num1.text = "预计明年有" + num.ArabToChinese() + "个会展";
            #endregion

            m_ReturnButton.enabled = true;
        }

        /// <summary>
        /// Stores the list as the behavior's user data. This also triggers the behavior, which is
        /// what makes CheckYearDatas reuse the list instead of generating a new one.
        /// </summary>
        private void SaveExhibitionData()
        {
            Life.CurrentLife.TriggerBehavior(Constant.YearBehavior.GetExhibitionData, exhibitions);
        }

        /// <summary>
        /// There are three cases. If no exhibition has HadIn set, a confirm dialog shows the ticket
        /// cost or the free text. If one has been attended and GetExhibitionDataPlayAd is not yet
        /// triggered, an ad option offers a free second visit and then triggers that behavior.
        /// After that, the join-out message is shown.
        /// </summary>
        private void OnExhibitionClick(Exhibition exhibition)
        {
            if (!Life.CurrentLife.IsBehaviorTriggered("GetExhibitionDataPlayAd"))
            {
                if (exhibitions.Find(o => o.HadIn) != null)
                {
                    DialogFactory.Dialog()
                        .SetTitle(PanelTitle)
                        .AddText("要再参加一场会展吗？")
                        .AddAdOption("再去一次", "看会展", ()=> {
                            ParticipateExhibition(exhibition, true);
                            Life.CurrentLife.TriggerBehavior("GetExhibitionDataPlayAd");
                        })
                        .AddOption(Constant.LocStr.LetMeThink)
                        .Show(priorityType: EnumDialogPriorityType.Exhibition);
                    return;
                }
            }
            
            if (exhibitions.Find(o => o.HadIn) != null)
            {
                DialogFactory.Dialog()
                    .SetTitle(PanelTitle)
                    .AddText(CoreMain.Loc.GS("[ExhibitionCenter.JoinOut]"))
                    .Show(priorityType: EnumDialogPriorityType.Exhibition);
                return;
            }
            var str = CoreMain.Loc.GS("[Exhibition.IsJoin]") + exhibition.Title + "\n";
            str += exhibition.TicketPrice > 0 ? string.Format(CoreMain.Loc.GS("[Exhibition.TicketCost]"), exhibition.TicketPrice.MoneyFormat()) : CoreMain.Loc.GS("[Exhibition.NoBuyTiket]");
            DialogFactory.Dialog()
                .SetTitle(PanelTitle)
                .AddText(str)
                .AddOption(Constant.LocStr.OK, ()=> {
                    ParticipateExhibition(exhibition);
                })
                .AddOption(Constant.LocStr.LetMeThink)
                .Show(priorityType: EnumDialogPriorityType.Exhibition);
        }

        private void ParticipateExhibition(Exhibition exhibition, bool isPlayAd = false)
        {
            // A price equal to the player's money is allowed. The ad path skips the check
            // entirely.
            if (exhibition.TicketPrice > 0 && exhibition.TicketPrice > LifePlayer.SelfPlayer.Money.Value && !isPlayAd)
            {
                DialogFactory.Dialog()
                    .SetTitle(PanelTitle)
                    .AddText(CoreMain.Loc.GS("[ExhibitionCenter.MoneyNoe]"))
                    .Show(priorityType: EnumDialogPriorityType.Exhibition);
                return;
            }
            var player = LifePlayer.SelfPlayer;
            // Career experience is granted only while the player has a current job.
            if (player.CareerPathData != null && player.CareerPathData.CurrentJobData != null)
            {
                LifePlayer.CareerExp(player, exhibition.ExtraCareerComprehension);
            }
            // The ad path neither deducts money nor records a bill.
            if (exhibition.TicketPrice > 0 && !isPlayAd)
            {
                player.MoneyModifyEvent(-exhibition.TicketPrice);
                Life.CurrentLife.RecordBill(EnumBillEntry.BuyExhibitionTicket, -exhibition.TicketPrice, false);
            }

            // Assumes a template with this TemplateGUID exists, because temp is used without a
            // null check.
            var temp = exhibitionCenterDatabase.ExhibitionCenterTemplates.Find(o => o.GUID == exhibition.TemplateGUID);
            // Sets the player on LifeCondition before Influence applies the template's results.
            CatLib.App.Make<LifeCondition>().InitCurrentPlayer(player);
            CatLib.App.Make<Influence>().GetResult(temp.Results);
            // HadIn is set before saving, so the stored list, the click checks and later
            // reopenings all see this exhibition as attended.
            exhibition.HadIn = true;
            SaveExhibitionData();
            SetHadInState(referenceDic[exhibition.TemplateGUID]);
            // A random feedback line from the template is formatted with the title as {0}. The
            // same text is used for the tip and the history record.
            var tip = string.Format(temp.FeedbackList.GetRandomElement(), exhibition.Title);
            CustomTipFactory.Show<LifeVisitExhibition>(new KeyValuePair<string, string>(exhibition.Title, tip));
            RefreshLabels();

            Life.CurrentLife.HistoryRecordAdd(tip);
        }

        /// <summary>
        /// Used both when building cards for exhibitions already attended and right after attending
        /// one. It swaps the price backgrounds for the attended overlays and disables the Button so
        /// the card no longer takes clicks.
        /// </summary>
        private void SetHadInState(Transform ins)
        {
            ins.Find("HadIn").gameObject.SetActive(true);
            ins.Find("FreeBg").gameObject.gameObject.SetActive(false);
            ins.Find("NeedCost").gameObject.SetActive(false);
            ins.Find("HadInBg").gameObject.SetActive(true);
            ins.GetComponent<Button>().enabled = false;
        }
    }
}
