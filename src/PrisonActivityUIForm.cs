/*
 * Builds a prison activity screen for one of five areas: office, labour, playground, multimedia
 * room and market. The area is picked by the value passed to OnOpen, and the screen is filled with
 * buttons cloned from hidden templates. RefreshAllInfo clears the content and rebuilds it from the
 * self player's InPrisonData plus per-area state. That state is kept as named behaviors on
 * Life.CurrentLife, several of which hold JSON snapshots of the area's offer list and the player's
 * choice. Click handlers change score, prison time, sickness or stock and write the changed state
 * back to those behaviors. Most then call RefreshAllInfo, so the redrawn list comes from stored
 * state rather than from the old buttons.
 */
using CatLib;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SecondLife;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Evnets;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeEvent;
using SecondLife.Game.LifeInPrison;
using SecondLife.Game.LifeItem;
using SecondLife.Helper;
using SecondLife.UI;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.U2D;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime.UI;
using WingjoyEventSource.Runtime;
using WingjoyEventSource.Runtime.API;
using WingjoyEventSource.Runtime.Facotries;
using WingjoyEventSource.Runtime.Helper;

namespace HotFixUIForm
{
    /// <summary>
    /// One form instance serves every prison area. Databases, the player and the atlas are cached
    /// once in OnInit, and the area shown is decided again at each OnOpen.
    /// </summary>
    [UIPrefabName(Name = "PrisonActivityUIForm")]
    public class PrisonActivityUIForm : UIFormBase
    {

        /// <summary>
        /// 可用的玩家信息
        /// </summary>
        List<LifePlayer> lifePlayers;
        /// <summary>
        /// Set only in OnInit, to LifePlayer.SelfPlayer. Its InPrisonData is cached in
        /// playerInPrisonData, so both fields refer to the same self player while the form lives.
        /// </summary>
        LifePlayer player;
        /// <summary>
        /// 监狱数据 
        /// </summary>
        InPrisonData playerInPrisonData;

        /// <summary>
        /// Area chosen by the latest OnOpen, switched on by RefreshAllInfo. Values outside the five
        /// handled cases leave the content empty apart from the score label.
        /// </summary>
        EnumPrisonActivitiesType prisonActivitiesType;

        /// <summary>
        /// 图标图集
        /// </summary>
        protected SpriteAtlas iconAtlas;

        /// <summary>
        /// Source of office dialog texts, labour and multimedia arrangements, playground activities
        /// and market stock. It is fetched once in OnInit.
        /// </summary>
        PrisonDatabase prisonDatabase;
        /// <summary>
        /// Used only to turn stored market entries (type plus GUID) back into item definitions.
        /// </summary>
        ItemDatabase itemDatabase;
        
        /// <summary>
        /// Supplies the unit word for each item type, used by both OnItem and BuyItems when no
        /// special unit is set.
        /// </summary>
        public DescriptionDatabase descriptionDatabase;

        [SerializeField]
        private TextMeshProUGUI m_TitleLabelTextMeshProUGUI;
        [SerializeField]
        private RectTransform m_ScoreBgRectTransform;
        [SerializeField]
        private TextMeshProUGUI m_ScoreTitleLabelTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_ScoreLabelTextMeshProUGUI;
        /// <summary>
        /// Item buttons are parented to this scroll's content, while playground and work buttons go
        /// to m_ContentRectTransform.
        /// </summary>
        [SerializeField]
        private ScrollRect m_ScrollScrollRect;
        [SerializeField]
        private RectTransform m_ContentRectTransform;
        /// <summary>
        /// Hidden templates bound in InstallField under MainBg/temp. Every list entry is cloned
        /// from one of these, and their shared parent also holds the AdRefreshBenefit template.
        /// </summary>
        [SerializeField]
        private Button m_ItemBtnButton;
        [SerializeField]
        private Button m_WorkBtnButton;
        [SerializeField]
        private Button m_PlaygroundBtnButton;
        [SerializeField]
        private Button m_ReturnButton;

        /// <summary>
        /// Runs once per form instance, before any OnOpen. It caches databases, the self player,
        /// its prison data and the icon atlas, and wires the return button to close this form.
        /// </summary>
        public override void OnInit(object userData)
        {
            base.OnInit(userData);

            lifePlayers = new List<LifePlayer>();
            // Relatives from the group named by Constant.LocStr.Relative, minus father, mother and
            // dead players. The list is filled here only and is not refreshed on later opens.
            lifePlayers.AddRange(GetAvaliablePlayers(Constant.LocStr.Relative));
            prisonDatabase = DatabaseSet.GetDatabase<PrisonDatabase>();
            itemDatabase = DatabaseSet.GetDatabase<ItemDatabase>();
            descriptionDatabase = DatabaseSet.GetDatabase<DescriptionDatabase>();
            player = LifePlayer.SelfPlayer;
            playerInPrisonData = player.InPrisonData;
            iconAtlas = DatabaseSet.GetAsset<SpriteAtlas>("IconAtlas");
            m_ReturnButton.AddReturnListenerWithAudio(() =>
            {
                CoreHotFix.UI.Close(this);
            });
        }

        /// <summary>
        /// Each open re-reads the area and redraws it.
        /// </summary>
        public async override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // userData must be a boxed EnumPrisonActivitiesType. A null or a boxed value of an
            // unrelated type throws on this unboxing cast before anything is drawn.
            prisonActivitiesType = (EnumPrisonActivitiesType)userData;
            RefreshAllInfo();

        }

        public override void OnClose(object userData, Action closeComplete)
        {
            base.OnClose(userData, closeComplete);
        }

        /// <summary>
        /// Single redraw entry point used after most actions. The content is cleared first so
        /// repeated calls do not stack duplicate buttons, then the area's builder recreates them
        /// from stored state.
        /// </summary>
        private void RefreshAllInfo()
        {

            // Score is refreshed on every rebuild so changes made by a handler show up
            // immediately.
            m_ScoreLabelTextMeshProUGUI.text = this.playerInPrisonData.Score.ToString();
            m_ContentRectTransform.ClearChilds();
            switch (prisonActivitiesType)
            {
                case EnumPrisonActivitiesType.Office:
                    //监狱办公室
                    RefreshPrisonOffice();
                    break;
                case EnumPrisonActivitiesType.Work:
                    //监狱劳动
                    RefreshPrisonWork();
                    break;
                case EnumPrisonActivitiesType.Playground:
                    //监狱操场
                    RefreshPrisonplayground();
                    break;
                case EnumPrisonActivitiesType.MultiMedia:
                    //监狱多媒体教室
                    RefreshPrisonMultiMedia();
                    break;
                case EnumPrisonActivitiesType.Market:
                    //监狱超市
                    RefreshPrisonMarket();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 监狱办公室
        /// </summary>
        private void RefreshPrisonOffice()
        {
            // Office area shows three fixed buttons with atlas icons: commutation, phone call and
            // hospital visit. None is masked, so every gate is checked on click rather than when
            // drawn.
            m_TitleLabelTextMeshProUGUI.text = "监狱办公室";
            LoadPlaygroundBtn("申请减刑", null, () =>
            {
                // Commutation needs a remaining term above 1 and at least 30 points. For example,
                // a term of 1 or a score of 29 falls through to the refusal dialog below.
                if (playerInPrisonData.CurPrisonterm > 1 && playerInPrisonData.Score >= 30)
                {
                    // This behavior flag allows one commutation request while it stays set. The
                    // dialog text speaks of the current year, and nothing in this form clears the
                    // flag.
                    if (Life.CurrentLife.IsBehaviorTriggered("YearApplyForCommutation"))
                    {
                        DialogFactory.Dialog(EnumDialogType.Information, EnumDialogStyle.Small)
                        .SetTitle("申请减刑")
                        //增加文本
                        .AddText("今年已经申请减刑了", false, false)
                        //显示对话框
                        .Show();
                        return;
                    }
                    DialogFactory.Dialog(EnumDialogType.Option, EnumDialogStyle.Small)
                        .SetTitle("申请减刑")
                        //增加文本
                        .AddText("是否消耗30点监狱分数申请减刑？", false, false)
                        //增加选项
                        .AddOption(Constant.LocStr.OK, () =>
                        {
                            // The 30 points are taken before the roll, so a failed request still
                            // costs them.
                            player.EventPrisonScore(-30);
                            // For example, a remaining term of 7 gives an 85% chance and a
                            // reduction of FixedRandom.Range(1, 2) years; see GetCommutationYaer
                            // for all tiers.
                            var (RateWeight, yearCommut) = this.GetCommutationYaer();
                            if (CustomHelper.SatisfyProbility(RateWeight))
                            {
                                // The success text is a random format string from the database,
                                // with the granted years as its {0} argument.
                                DialogFactory.Dialog(EnumDialogType.Information, EnumDialogStyle.Small)
                                .SetTitle("申请减刑")
                                //增加文本
                                .AddText(string.Format(prisonDatabase.CommuteSuccessDescriptions.GetRandomElement(), yearCommut), false, true)
                                //显示对话框
                                .Show();
                                //减刑
                                player.EventPrisonTime(-yearCommut);
                            }
                            else
                            {
                                DialogFactory.Dialog(EnumDialogType.Information, EnumDialogStyle.Small)
                                 .SetTitle("申请减刑")
                                 //增加文本
                                 .AddText(prisonDatabase.CommuteFailDescriptions.GetRandomElement(), false, false)
                                 //显示对话框
                                 .Show();
                            }
                            // The label is set directly because this handler does not call
                            // RefreshAllInfo.
                            m_ScoreLabelTextMeshProUGUI.text = this.playerInPrisonData.Score.ToString();
                            // The flag is set after either outcome, so only accepting the dialog
                            // uses up the request. Choosing LetMeThink leaves it unset.
                            Life.CurrentLife.TriggerBehavior("YearApplyForCommutation");

                        }).AddOption(Constant.LocStr.LetMeThink, null)
                        //显示对话框
                        .Show();
                    return;
                }
                // The refusal reason defaults to low score. It is replaced by the term-ending text
                // whenever the term is 1 or less, even if the score is also short.
                string prosStr = "你目前的分数不足";
                if (playerInPrisonData.CurPrisonterm <= 1)
                {
                    prosStr = "刑期将要结束";
                }
                DialogFactory.Dialog(EnumDialogType.Information, EnumDialogStyle.Small)
                    .SetTitle("申请减刑")
                    //增加文本
                    .AddText($"{prosStr}，你无法减刑", false, false)
                    //显示对话框
                    .Show();
            }, false, iconAtlas.GetSprite("Img_Prisoh_Commutation"));
            LoadPlaygroundBtn("申请通话", null, () =>
            {
                // The call limit flag is checked before the score.
                if (Life.CurrentLife.IsBehaviorTriggered("YearPrisonRequestCall"))
                {
                    DialogFactory.Dialog(EnumDialogType.Information, EnumDialogStyle.Small)
                       .SetTitle("申请通话")
                       //增加文本
                       .AddText("今年已经申请通话了", false, false)
                        //显示对话框
                        .Show();
                    return;
                }
                // A call needs at least 10 points, but none are spent here; a score of 9 is
                // refused.
                if (LifePlayer.SelfPlayer.InPrisonData.Score < 10)
                {
                    DialogFactory.Dialog(EnumDialogType.Information, EnumDialogStyle.Small)
                      .SetTitle("申请通话")
                      //增加文本
                      .AddText($"你无法申请通话！因为分数不足！", false, false)
                       //显示对话框
                       .Show();
                    return;
                }
                // Marks a pending prison call on InPrisonData, then opens RelationshipPanel in
                // TopSwitch mode.
                LifePlayer.SelfPlayer.InPrisonData.IsPrisonCall = true;
                CoreHotFix.UI.Open<RelationshipPanel>(OpenMode.TopSwitch);
            }, false, iconAtlas.GetSprite("Img_Prison_Call"));
            LoadPlaygroundBtn("申请前往监狱医院就医", null, () =>
            {
                // The hospital flag is set only after a disease is actually picked and CureInfo
                // runs, so declining any dialog leaves the request open.
                if (Life.CurrentLife.IsBehaviorTriggered("InPrsonLookSick"))
                {
                    DialogFactory.Dialog(EnumDialogType.Information, EnumDialogStyle.Small)
                     .SetTitle("申请前往监狱医院就医")
                     //增加文本
                     .AddText("今年已经申请前往监狱医院就医了", false, false)
                      //显示对话框
                      .Show();
                    return;
                }
                SickDatabase sickDatabase = DatabaseSet.GetDatabase<SickDatabase>();
                // Uncured player sicknesses are mapped by name to their database entries, and only
                // those of Harmless type are kept.
                List<SecondLife.Game.LifeSick.Sick> sicks = player.Sicks.FindAll(sickData => { return !sickData.IsCured; }).ConvertAll(sickData => { return sickDatabase.GetSick(sickData.Name); }).FindAll(sick => { return sick.SickType == EnumSickType.Harmless; });
                string content = string.Empty;
                // Each name is followed by a full-width comma. For example, A and B give "A，B，",
                // and the message text continues right after it.
                for (int i = 0; i < sicks.Count; i++)
                {
                    content += sicks[i].Name + "，";
                }
                if (sicks != null && sicks.Count > 0)
                {


                    // The first dialog only confirms. Accepting opens a second dialog with one
                    // option per kept sickness plus LetMeThink.
                    DialogFactory.Dialog(EnumDialogType.Option, EnumDialogStyle.Small)
                   .SetTitle("申请前往监狱医院就医")
                   //增加文本
                   .AddText($"经检查，你患有{content}治疗申请成功，是否前往就医？", false, false)
                   //增加选项
                   .AddOption(Constant.LocStr.OK, () =>
                   {

                       var builder = DialogFactory.Dialog(EnumDialogType.Option, EnumDialogStyle.Small)
                                            .SetTitle("申请前往监狱医院就医")
                                            .AddText("请选择治疗哪种疾病", false, false)
                                            .Show();
                       foreach (var sick in sicks)
                       {

                           // Each option captures its own sick through the foreach variable, so
                           // choosing it cures that disease and then sets the hospital flag.
                           builder.AddOption(sick.Name, () =>
                           {
                               CureInfo(sick);
                               Life.CurrentLife.TriggerBehavior("InPrsonLookSick");
                           });
                       }
                       builder.AddOption(Constant.LocStr.LetMeThink, null);

                   }).AddOption(Constant.LocStr.LetMeThink, null)
                   .Show();
                    return;
                }
                // Reached when no uncured Harmless sickness exists. No flag is set, so the request
                // can be made again.
                DialogFactory.Dialog(EnumDialogType.Information, EnumDialogStyle.Small)
                      .SetTitle("申请前往监狱医院就医")
                      //增加文本
                      .AddText($"经检查，你并未得病，治疗申请被拒绝", false, false)
                       //显示对话框
                       .Show();
            }, false, iconAtlas.GetSprite("Img_Prison_Hospital"));
        }
        /// <summary>
        /// 获取模块中的玩家信息
        /// </summary>
        List<LifePlayer> GetAvaliablePlayers(string moduleName)
        {
            // Fetches the appellation group by name, takes the self player's players in that
            // group, then drops father, mother and dead players.
            var group = DatabaseSet.GetDatabase<FamilyDatabase>().GetAppellationGroupByName(moduleName);
            return LifePlayer.SelfPlayer.GetPlayers(group).FindAll(o => o.Appellation != SecondLife.API.EnumAppellation.SelfFather
                                                                          && o.Appellation != EnumAppellation.SelfMother && !o.IsDead);
        }
        /// <summary>
        /// Rolls one cure attempt for a sickness, applies it on success and shows the result. The
        /// result text is appended to the life history in both cases.
        /// </summary>
        private void CureInfo(SecondLife.Game.LifeSick.Sick sick)
        {
            LifePlayer lifePlayer = LifePlayer.SelfPlayer;
            int Probability = sick.CureProbability;

            var Data = "";
            // Succeeds when the roll is at or below CureProbability. For example, a
            // CureProbability of 40 succeeds on rolls from 0 up to 40.
            if (App.Make<IFixedRandom>().Range(0, 100) <= Probability)
            {
                Data = $"{sick.Name}治疗成功";
                // On success the sickness is marked cured, a sick event is filled with the name
                // and false, and the player handles the sick change. The event is then appended to
                // the cached list.
                lifePlayer.SickCured(sick);

                var events = WingjoyEventCache.GetEventList();
                //记录治疗
                var eventPlayerSick = WingjoyEventsFactory.CreateEvent<EventPlayerSick>(lifePlayer.ID);
                //事件信息抽象
                eventPlayerSick.FillData(sick.Name, false);
                //处理生病
                lifePlayer.HandleSick(sick.Name, false, true);
                //记录治疗
                events.Add(eventPlayerSick);
                // Saving comes after the add so the stored list includes the new treatment event.
                App.Make<IEventStore>().Save(events);

                DialogFactory.Dialog(EnumDialogType.Information, EnumDialogStyle.Small)
                    .SetTitle(CoreMain.Loc.GS("[HospitalPanel.CureSuccess]"))
                    //增加文本
                    .AddText(Data, false, false)
                    //显示对话框
                    .Show();
            }
            else
            {
                Data = $"{sick.Name}治疗失败";

                DialogFactory.Dialog(EnumDialogType.Information, EnumDialogStyle.Small)
                    .SetTitle(CoreMain.Loc.GS("[HospitalPanel.cureFail]"))
                    //增加文本
                    .AddText(Data, false, false)
                    //显示对话框
                    .Show();
            }
            // Runs for both outcomes, so failed treatments are recorded too.
            Life.CurrentLife.HistoryRecordAdd(Data);
        }
        /// <summary>
        /// 监狱劳动
        /// </summary>
        void RefreshPrisonWork()
        {
            // Labour area: the offered arrangements and the chosen entry are kept as JSON in the
            // YearPrisonWorkResData behavior. Reopening the form therefore shows the same offers
            // and result.
            m_TitleLabelTextMeshProUGUI.text = "劳动改造";

            var triggerData = Life.CurrentLife.GetTriggerBehaviorUserData("YearPrisonWorkResData");
            YearPrisonWorkResData resArrangeData;
            if (triggerData != null)
            {
                // The stored value is cast to string, so the behavior data must hold the JSON text
                // written below.
                resArrangeData = JsonConvert.DeserializeObject<YearPrisonWorkResData>((string)triggerData);
            }
            else
            {
                // On the first visit, an empty ChooseGuid means nothing has been chosen yet. The
                // new arrangement is stored immediately so later rebuilds reuse it instead of
                // rolling again.
                resArrangeData = new YearPrisonWorkResData { ChooseGuid = string.Empty, ResArranges = this.prisonDatabase.GetYearWorkData() };
                Life.CurrentLife.TriggerBehavior("YearPrisonWorkResData", JsonConvert.SerializeObject(resArrangeData));
            }

            for (int i = 0; i < resArrangeData.ResArranges.Count; i++)
            {
                var item = resArrangeData.ResArranges[i];
                // Each stored arrangement is matched to its Reforms config by Guid. The stored
                // Rect value is the success percent passed on as rent.
                var prisonFoodData = this.prisonDatabase.Reforms.Find(o => o.Guid == item.Guid);
                LoadWorkBtn(prisonFoodData, resArrangeData, item.Rect);
            }
            // The refresh button is offered only after a labour attempt has set
            // AdYearPrisonWorkResData, and only until a refresh has set
            // LoadedAdYearPrisonWorkResData.
            if (!Life.CurrentLife.IsBehaviorTriggered("LoadedAdYearPrisonWorkResData") && Life.CurrentLife.IsBehaviorTriggered("AdYearPrisonWorkResData"))
            {
                // The button is cloned into the content from the template parent, so the next
                // ClearChilds removes it with the rest.
                UnityEngine.Object.Instantiate(this.m_ItemBtnButton.transform.parent.Find("AdRefreshBenefit"), m_ContentRectTransform).GetComponent<Button>().AddListenerWithAudio(() =>
                {
                    CustomHelper.ShowReward("监狱劳动改造", () =>
                    {
                        // The reward callback stores a new arrangement with no choice, marks the
                        // refresh as used and redraws the list.
                        Life.CurrentLife.TriggerBehavior("AdYearPrisonWorkResData");
                        resArrangeData = new YearPrisonWorkResData { ChooseGuid = string.Empty, ResArranges = prisonDatabase.GetYearWorkData() };
                        Life.CurrentLife.TriggerBehavior("YearPrisonWorkResData", (JsonConvert.SerializeObject(resArrangeData)));
                        Life.CurrentLife.TriggerBehavior("LoadedAdYearPrisonWorkResData");
                        RefreshAllInfo();
                    });
                });
            }
            // A non-empty ChooseGuid means an attempt was made. WorkEndRefresh then disables every
            // drawn entry that has a Mask child.
            if (resArrangeData.ChooseGuid != string.Empty)
            {
                WorkEndRefresh();
            }
        }

        /// <summary>
        /// 监狱操场
        /// </summary>
        private void RefreshPrisonplayground()
        {
            // Playground: one button per configured activity. All buttons are masked and
            // unclickable while DoPrisonPrisonplaygroundAc is set, so one activity can be done per
            // flag.
            m_TitleLabelTextMeshProUGUI.text = "监狱操场";
            for (int i = 0; i < prisonDatabase.Playgrounds.Count; i++)
            {
                var item = prisonDatabase.Playgrounds[i];
                LoadPlaygroundBtn(item.Name, item.Icon, () =>
                {

                    DialogFactory.Dialog(EnumDialogType.Information, EnumDialogStyle.Small)
                        .SetTitle(item.Name)
                        //增加文本
                        .AddText(item.Descriptions.GetRandomElement(), false, false)
                        //显示对话框
                        .Show();
                    //奖励
                    App.Make<Influence>().GetResult(item.SuccessResults);
                    // The reward is applied through Influence before the flag is set. The rebuild
                    // then masks every activity.
                    Life.CurrentLife.TriggerBehavior("DoPrisonPrisonplaygroundAc");
                    RefreshAllInfo();

                }, Life.CurrentLife.IsBehaviorTriggered("DoPrisonPrisonplaygroundAc"));
            }
            // The refresh appears after an activity, and only until it has been used once. Using
            // it clears the activity flag and sets AdDoPrisonPrisonplaygroundAc, so a second
            // activity gets no further refresh.
            if (Life.CurrentLife.IsBehaviorTriggered("DoPrisonPrisonplaygroundAc") && !Life.CurrentLife.IsBehaviorTriggered("AdDoPrisonPrisonplaygroundAc"))
            {
                UnityEngine.Object.Instantiate(this.m_ItemBtnButton.transform.parent.Find("AdRefreshBenefit"), m_ContentRectTransform).GetComponent<Button>().AddListenerWithAudio(() =>
                {
                    CustomHelper.ShowReward("监狱操场", () =>
                    {
                        Life.CurrentLife.ClearTirggerBehavior("DoPrisonPrisonplaygroundAc");
                        Life.CurrentLife.TriggerBehavior("AdDoPrisonPrisonplaygroundAc");
                        RefreshAllInfo();
                    });
                });
            }
        }

        /// <summary>
        /// 多媒体教室
        /// </summary>
        private void RefreshPrisonMultiMedia()
        {
            // Multimedia room: the JSON under DoPrisonPrisonMultiMediaAc holds the offered classes
            // and one shared IsDone flag. After one class is attended, every button is masked.
            m_TitleLabelTextMeshProUGUI.text = "多媒体教室";

            var triggerData = Life.CurrentLife.GetTriggerBehaviorUserData("DoPrisonPrisonMultiMediaAc");
            YearPrisonMulMediaResData mulMedData;
            if (triggerData != null)
            {
                mulMedData = JsonConvert.DeserializeObject<YearPrisonMulMediaResData>((string)triggerData);
            }
            else
            {
                mulMedData = prisonDatabase.GetYearMulMediaData();
                Life.CurrentLife.TriggerBehavior("DoPrisonPrisonMultiMediaAc", JsonConvert.SerializeObject(mulMedData));
            }
            for (int i = 0; i < mulMedData.ResArranges.Count; i++)
            {
                var item = mulMedData.ResArranges[i];
                // Config is matched by GUID and supplies the icon, descriptions and results. The
                // stored item supplies the displayed name.
                var dataCfg = prisonDatabase.Multimedias.Find(o => o.GUID == item.Guid);
                LoadPlaygroundBtn(item.Name, dataCfg.Icon, () =>
                {
                    // Guards against a second run. IsDone is written back to the stored JSON so
                    // rebuilds and reopens mask the buttons.
                    if (!mulMedData.IsDone)
                    {
                        DialogFactory.Dialog(EnumDialogType.Information, EnumDialogStyle.Small)
                          .SetTitle(item.Name)
                          //增加文本
                          .AddText(string.Format(dataCfg.Descriptions.GetRandomElement(), item.Name), false, true)
                          //显示对话框
                          .Show();
                        //奖励
                        App.Make<Influence>().GetResult(dataCfg.SuccessResults);
                        mulMedData.IsDone = true;
                        // Marks that the refresh button may be offered on the next rebuild.
                        Life.CurrentLife.TriggerBehavior("AdDoPrisonMultiMediaAc");
                        Life.CurrentLife.TriggerBehavior("DoPrisonPrisonMultiMediaAc", (JsonConvert.SerializeObject(mulMedData)));
                        RefreshAllInfo();
                    }

                }, mulMedData.IsDone);
            }

            // The refresh is offered once after attendance. Its callback stores new data from
            // GetYearMulMediaData and sets LoadedAdDoPrisonMultiMediaAc.
            if (!Life.CurrentLife.IsBehaviorTriggered("LoadedAdDoPrisonMultiMediaAc") && Life.CurrentLife.IsBehaviorTriggered("AdDoPrisonMultiMediaAc"))
            {

                UnityEngine.Object.Instantiate(this.m_ItemBtnButton.transform.parent.Find("AdRefreshBenefit"), m_ContentRectTransform).GetComponent<Button>().AddListenerWithAudio(() =>
                {
                    CustomHelper.ShowReward("监狱多媒体教室", () =>
                    {
                        mulMedData = prisonDatabase.GetYearMulMediaData();
                        Life.CurrentLife.TriggerBehavior("DoPrisonPrisonMultiMediaAc", (JsonConvert.SerializeObject(mulMedData)));
                        Life.CurrentLife.TriggerBehavior("LoadedAdDoPrisonMultiMediaAc");
                        RefreshAllInfo();
                    });
                });
            }
        }

        /// <summary>
        /// 监狱超市
        /// </summary>
        private void RefreshPrisonMarket()
        {
            // Market: the stock list, with remaining counts (SurNumber) and point prices, is
            // stored as JSON under YearsPrisonMarket. It is rewritten after each purchase.
            m_TitleLabelTextMeshProUGUI.text = "监狱超市";

            var triggerData = Life.CurrentLife.GetTriggerBehaviorUserData("YearsPrisonMarket");
            YearPrisonItemData prisonItemData;
            if (triggerData != null)
            {
                prisonItemData = JsonConvert.DeserializeObject<YearPrisonItemData>((string)triggerData);
            }
            else
            {
                prisonItemData = prisonDatabase.GetYearPrisonItem();
                Life.CurrentLife.TriggerBehavior("YearsPrisonMarket", JsonConvert.SerializeObject(prisonItemData));
            }
            for (int i = 0; i < prisonItemData.ResArranges.Count; i++)
            {
                var item = prisonItemData.ResArranges[i];
                // Item definitions are fetched by type and GUID. Tags come only from snack and
                // book items.
                var itemD = itemDatabase.GetItemWithTypeAndID(item.ItemType, item.ItemGuid);
                List<string> tags = new List<string>();
                if (itemD is SnacksItem)
                {
                    tags = (itemD as SnacksItem).TagContent;
                }
                else if (itemD is BookItem)
                {
                    tags = (itemD as BookItem).TagContent;
                }
                else if (itemD is BagItem)
                {
                    tags = null;
                }
                else if (itemD is SupermarketItem)
                {
                    tags = null;
                }
                // An empty tag list becomes null, so LoadItemtButton uses the plain TagBg0 layout.
                // Item types not listed above also end here, because their fresh list has count 0.
                if (tags != null && tags.Count == 0)
                {
                    tags = null;
                }
                // The callback passed here is empty. The real click handler is added right after,
                // so both run on click.
                var btn = LoadItemtButton(itemD.Icon, itemD.Name, item.Score, () =>
                {
                }, tags);
                btn.AddListenerWithAudio(() =>
                {
                    // The item's minimum Price is passed on as the money price for BuyItem,
                    // separate from the point cost item.Score.
                    OnItem(itemD, item.SurNumber, btn,item.Score, prisonItemData, itemD.Price.Min);
                });
                // A stored count of 0 draws the card sold out: listeners are removed and disabled
                // sprites are applied, the same styling BuyItems uses when a purchase empties the
                // stock.
                if(item.SurNumber==0)
                {
                    btn.onClick.RemoveAllListeners();
                    btn.GetComponent<Image>().sprite = iconAtlas.GetSprite("Store_Commodity_Disable");
                    btn.transform.Find("TagBg0").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_Store_PeculiarityOne2");
                    btn.transform.Find("TagBg2").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_Store_PeculiarityThree2");
                    btn.transform.Find("TagBg3").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_Store_PeculiarityFour2");
                    // Called without tags, GetTagBgName returns TagBg0, so the grey colour markup
                    // wraps the price text under TagBg0.
                    string TagBg = GetTagBgName();
                    btn.transform.Find(TagBg + "/Price").GetComponent<TextMeshProUGUI>().text = "<color=#565656>" + btn.transform.Find(TagBg + "/Price").GetComponent<TextMeshProUGUI>().text + "</color>";
                    btn.transform.Find("Icon/tag1").gameObject.SetActive(false);
                    btn.transform.Find("Icon/tag2").gameObject.SetActive(true);
                    btn.transition = Selectable.Transition.None;
                }
            }
        }
        /// <summary>
        /// Clones the playground template with a label and an icon. An addressable sprite is loaded
        /// at 111x111 and takes precedence over a direct sprite.
        /// </summary>
        private void LoadPlaygroundBtn(string label, AssetReferenceSprite spR, System.Action action, bool isMask = false, Sprite sp = null)
        {
            var obj = UnityEngine.Object.Instantiate(this.m_PlaygroundBtnButton, this.m_ContentRectTransform);
            obj.transform.Find("Name").GetComponent<TextMeshProUGUI>().text = label;
            if (spR != null)
            {
                CustomHelper.LoadSprite(spR, obj.transform.Find("Icon").GetComponent<Image>(), new Vector2(111, 111)).Forget();
            }
            else if (sp != null)
            {
                obj.transform.Find("Icon").GetComponent<Image>().sprite = sp;
            }
            // When masked, the Mask child is shown, the button is disabled and the method returns
            // before any listener is added, so action never runs.
            if (isMask)
            {
                obj.transform.Find("Mask").gameObject.SetActive(isMask);
                obj.GetComponent<Button>().interactable = false;
                return;
            }
            obj.GetComponent<Button>().AddListenerWithAudio(() => { action?.Invoke(); });
        }
        /// <summary>
        /// 加载监狱劳动信息
        /// </summary>
        private void LoadWorkBtn(Labourreform data, YearPrisonWorkResData resData, int rent)
        {
            var obj = UnityEngine.Object.Instantiate(this.m_WorkBtnButton, this.m_ContentRectTransform);
            // For example, name X with rent 60 shows "X(60%)".
            obj.transform.Find("Name").GetComponent<TextMeshProUGUI>().text = data.Name + string.Format("({0}%)", rent);
            obj.transform.Find("Tip").GetComponent<TextMeshProUGUI>().text = data.Description;
            // The background child is picked by the difficulty's int value; a value of 2 activates
            // Bg2, and the icon is loaded under it at 203x176.
            Transform trans = obj.transform.Find(string.Format("Bg{0}", (int)data.Difficuty));
            trans.gameObject.SetActive(true);
            if (data.Icon != null)
            {
                CustomHelper.LoadSprite(data.Icon, trans.Find("Icon").GetComponent<Image>(), new Vector2(203, 176)).Forget();
            }
            //增加监听
            obj.GetComponent<Button>().AddListenerWithAudio(() => { this.DoPrisonWork(data, rent, resData, obj.gameObject); });
            //选过了就不能选，显示成功与否
            if (data.Guid == resData.ChooseGuid)
            {
                // Only the chosen entry shows Suc or Fail, from the stored isSuccess. The click
                // listener above is still attached; WorkEndRefresh disables entries that carry a
                // Mask child.
                if (resData.isSuccess)
                {
                    obj.transform.Find("Suc").gameObject.SetActive(true);
                }
                else
                {
                    obj.transform.Find("Fail").gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// 加载物品的按钮
        /// </summary>
        /// <param name="sprite">图片</param>
        /// <param name="name">名字</param>
        /// <param name="callback">回调</param>
        /// <param name="price">价格</param>
        /// <param name="tags">标签</param>
        public Button LoadItemtButton(AssetReferenceSprite sprite, string name, int price, Action callback, List<string> tags = null)
        {
            
            // Parents the clone to the scroll's content and loads the icon at 100x100, passing
            // this form to LoadSprite.
            var obj = UnityEngine.Object.Instantiate(this.m_ItemBtnButton, this.m_ScrollScrollRect.content);
            var btn = obj.GetComponent<Button>();
            CustomHelper.LoadSprite(sprite, obj.transform.Find("Icon").GetComponent<Image>(), new Vector2(100, 100), null, default, this).Forget();
            obj.transform.Find("Label").GetComponent<TextMeshProUGUI>().text = name;
            // Layout by tag count: null gives TagBg0, 2 gives TagBg2, 3 gives TagBg3, and 1 or 4
            // or more give TagBg0 with no tag text.
            string TagBg = string.Empty;
            if (tags == null)
            {
                TagBg = "TagBg0";
            }
            else if (tags.Count == 2)
            {
                TagBg = "TagBg2";
                obj.transform.Find(TagBg + "/tag1").GetComponent<TextMeshProUGUI>().text = tags[0];
                obj.transform.Find(TagBg + "/tag2").GetComponent<TextMeshProUGUI>().text = tags[1];
            }
            else if (tags.Count == 3)
            {
                TagBg = "TagBg3";
                obj.transform.Find(TagBg + "/tag1").GetComponent<TextMeshProUGUI>().text = tags[0];
                obj.transform.Find(TagBg + "/tag2").GetComponent<TextMeshProUGUI>().text = tags[1];
                obj.transform.Find(TagBg + "/tag3").GetComponent<TextMeshProUGUI>().text = tags[2];
            }
            else
            {
                TagBg = "TagBg0";
            }
            // Only the chosen layout child is activated. Its Price child gets the MoneyFormat text
            // followed by the points suffix.
            obj.transform.Find(TagBg).gameObject.SetActive(true);
            obj.transform.Find(TagBg+"/Price").GetComponent<TextMeshProUGUI>().text = price.MoneyFormat() + "分";
            btn.AddListenerWithAudio(() =>
            {
                callback?.Invoke();
            });
            return btn;
        }

        /// <summary>
        /// 完成劳动改造
        /// </summary>
        private void DoPrisonWork(Labourreform data, int rent, YearPrisonWorkResData resData, GameObject btn)
        {
            // rent is passed to SatisfyProbility as the success chance. On success, the reform's
            // SuccessResults are applied and data.Score points are added.
            if (CustomHelper.SatisfyProbility(rent))
            {
                //成功
                btn.transform.Find("Suc").gameObject.SetActive(true);
                //奖励
                App.Make<Influence>().GetResult(data.SuccessResults);
                player.EventPrisonScore(data.Score);
                DialogFactory.Dialog(EnumDialogType.Information, EnumDialogStyle.Small)
                    .SetTitle("劳动改造")
                    //增加文本
                    .AddText(string.Format(prisonDatabase.ReformSuccessDescriptions.GetRandomElement(), data.Score), false, true)
                    //显示对话框
                    .Show();
                resData.isSuccess = true;
            }
            else
            {
                //失败
                btn.transform.Find("Fail").gameObject.SetActive(true);
                DialogFactory.Dialog(EnumDialogType.Information, EnumDialogStyle.Small)
                    .SetTitle("劳动改造")
                    //增加文本
                    .AddText(string.Format(prisonDatabase.ReformFailDescriptions.GetRandomElement()), false, true)
                    //显示对话框
                    .Show();
                resData.isSuccess = false;
            }
            // The choice and result are recorded before saving so rebuilds show Suc or Fail and
            // mask the list. The marks set on btn above are replaced when RefreshAllInfo rebuilds
            // the content.
            resData.ChooseGuid = data.Guid;
            Life.CurrentLife.TriggerBehavior("YearPrisonWorkResData", JsonConvert.SerializeObject(resData));
            // Enables the one-time refresh button in RefreshPrisonWork.
            Life.CurrentLife.TriggerBehavior("AdYearPrisonWorkResData");
            this.m_ScoreLabelTextMeshProUGUI.text = this.playerInPrisonData.Score.ToString();
            RefreshAllInfo();
        }
        /// <summary>
        /// 刷新按钮
        /// </summary>
        private void WorkEndRefresh()
        {
            // Walks the children backwards. Any child with a Mask child gets it shown and its
            // Button disabled, so such children must carry a Button component.
            for (int i = m_ContentRectTransform.childCount - 1; i >= 0; i--)
            {
                Transform t = m_ContentRectTransform.GetChild(i);
                if (t.Find("Mask") != null)
                {
                    t.Find("Mask").gameObject.SetActive(true);
                    t.GetComponent<Button>().interactable = false;
                }
            }
        }
        /// <summary>
        /// Builds the purchase dialog with title, icon, description, unit point price and remaining
        /// stock. If stock remains, a count control from 0 to the stock updates the total text and
        /// disables Buy at 0.
        /// </summary>
        void OnItem(Item item, int count, Button button,int score, YearPrisonItemData prisonItemData, long itemPrice = 0)
        {
            string nameStr = item.Name;
            int singlePrice = score;
            TextMeshProUGUI cost = null;
            Button buy = null;
            // price is only the starting count of 1. num follows the control's current value and
            // is the quantity Buy uses.
            int price = 1;
            int num = price;
            int surplus = count;
            // The unit word comes from the item type's default unless the item defines a special
            // unit.
            string unit = descriptionDatabase.ItemUnit[item.ItemType];
            if (item.IsSpecialUnit)
            {
                unit = item.SpecialUnit;
            }
            var dialog = DialogFactory.Dialog(EnumDialogType.Option, EnumDialogStyle.Small)
                   .SetTitle(nameStr)
                   .AddImageReferenceAfterTitle(item.Icon, 280, true)
                   .AddText(item.Desc, false, false)
                   .AddText(string.Format("需要分数：{0}", singlePrice.MoneyFormat()), "ItemPriceBox", false)
                   .AddText(string.Format(CoreMain.Loc.GS("[BookStore.StockFormat]") + unit, surplus), false, false);
            if (surplus > 0)
            {
                dialog.AddItemInfoCountControl(price, 0, surplus, delegate (long a)
                   {
                       num = (int)a;
                       cost.text = string.Format("购买{0}{1}，需要分数：{2}", num, unit, (num * singlePrice).MoneyFormat());
                       if (buy != null)
                       {
                           buy.interactable = num > 0;
                       }
                   }, out var control)
                   .AddText(string.Format("需要分数：{0}", (num * singlePrice).MoneyFormat()), out var costText, false, TextAlignmentOptions.Center, 700)
                   .AddOption(Constant.LocStr.Buy, default(EnumEventType), out var buyButton, delegate
                   {
                       BuyItems(item, singlePrice, num, button, prisonItemData, itemPrice);
                   }, false, true).AddOption(Constant.LocStr.Cancel, null)
                   .Show();
                // cost and buy come back through out parameters only after the dialog is built.
                // The count callback reaches them through the captured locals, which is why it
                // checks buy for null.
                cost = costText;
                buy = buyButton;
                // For example, a count of 1 at a unit price of 15 shows a cost of 15 points.
                cost.text = string.Format("购买{0}{1}，需要分数：{2}", num, unit, (num * singlePrice).MoneyFormat());
            }
            else
            {
                dialog.AddText(CoreMain.Loc.GS("[BookStore.SoldOut]"), false, false)
                  .AddOption(Constant.LocStr.Cancel, null)
                  .Show();
            }
        }
        /// <summary>
        /// 购买
        /// </summary>
        public void BuyItems(Item bag, int singlePrice, int num, Button btn, YearPrisonItemData prisonItemData, long itemPrice = 0)
        {
            
            // For example, a unit price of 15 with num 2 gives 30, and a score of 20 is then
            // refused with nothing changed. A total of 0 skips the score check.
            int totalCost = singlePrice*num;
            if (playerInPrisonData.Score < totalCost && totalCost > 0)
            {
                DialogFactory.Dialog(EnumDialogType.Information, EnumDialogStyle.Small)
                      .SetTitle("监狱超市")
                      .AddText(string.Format("你的监狱分数不足以兑换{0}", bag.Name), false, false)
                       .Show();
             
            }
            else
            {
                string unit = descriptionDatabase.ItemUnit[bag.ItemType];
                if (bag.IsSpecialUnit)
                {
                    unit = bag.SpecialUnit;
                }
                //购买
                if (Life.CurrentLife.BuyItem(bag.Name, bag, (int)itemPrice, num, "", false, false, true))
                {
                    // Stock is reduced only when BuyItem reports success. For example, SurNumber 3
                    // minus num 3 reaches 0, and the card is greyed and loses its listeners.
                    prisonItemData.ResArranges.Find(o => o.ItemGuid == bag.GUID).SurNumber -= num;
                    if (prisonItemData.ResArranges.Find(o => o.ItemGuid == bag.GUID).SurNumber == 0)
                    {
                        btn.onClick.RemoveAllListeners();
                        btn.GetComponent<Image>().sprite = iconAtlas.GetSprite("Store_Commodity_Disable");
                        btn.transform.Find("TagBg0").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_Store_PeculiarityOne2");
                        btn.transform.Find("TagBg2").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_Store_PeculiarityThree2");
                        btn.transform.Find("TagBg3").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_Store_PeculiarityFour2");
                        string TagBg = GetTagBgName();
                        btn.transform.Find(TagBg + "/Price").GetComponent<TextMeshProUGUI>().text = "<color=#565656>" + btn.transform.Find(TagBg + "/Price").GetComponent<TextMeshProUGUI>().text + "</color>";
                        btn.transform.Find("Icon/tag1").gameObject.SetActive(false);
                        btn.transform.Find("Icon/tag2").gameObject.SetActive(true);
                        btn.transition = Selectable.Transition.None;
                    }
                    // Points are deducted after the stock change. The updated stock is then saved
                    // so rebuilds and reopens keep it.
                    player.EventPrisonScore(-singlePrice * num);
                    DialogFactory.Dialog(EnumDialogType.Information, EnumDialogStyle.Small)
                        .SetTitle("监狱超市")
                        //增加文本
                        .AddText($"你使用了{totalCost}点监狱分数兑换了{num}{unit}{bag.Name}", false, true)
                        //显示对话框
                        .Show();
                    Life.CurrentLife.TriggerBehavior("YearsPrisonMarket", JsonConvert.SerializeObject(prisonItemData));
                    this.m_ScoreLabelTextMeshProUGUI.text = this.playerInPrisonData.Score.ToString();
                }
            }
        }
        /// <summary>
        /// Maps a tag list to its layout child name with the same rules as LoadItemtButton. With no
        /// argument it returns TagBg0.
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
            return "TagBg0";
        }

        /// <summary>
        /// 获得减刑的随机年份
        /// </summary>
        /// <returns>返回减刑成功率和减刑年份</returns>
        private (int RateWeight, int yearCommut) GetCommutationYaer()
        {
            // Tiers by remaining term. Above 10 gives 100% and FixedRandom.Range(2, 3) years, 5 to
            // 10 gives 85% and Range(1, 2), above 1 and below 5 gives 70% and 1 year.
            int rateWeight = 0;
            int yearCommut = 0;
            if (this.player.InPrisonData.CurPrisonterm > 10)
            {
                rateWeight = 100;
                yearCommut = FixedRandom.Range(2, 3);
            }
            else if (this.player.InPrisonData.CurPrisonterm >= 5)
            {
                rateWeight = 85;
                yearCommut = FixedRandom.Range(1, 2);
            }
            else if (this.player.InPrisonData.CurPrisonterm > 1)
            {
                rateWeight = 70;
                yearCommut = 1;
            }
            // Terms of 1 or less skip every tier and return 0 and 0. The office handler already
            // refuses such terms before calling.
            if (playerInPrisonData.CurPrisonterm <= 1)
            {
                rateWeight = 0;
                yearCommut = 0;
            }
            return (rateWeight, yearCommut);
        }

        /// <summary>
        /// Binds the serialized fields by hierarchy path under this form's Transform. The templates
        /// under MainBg/temp are the sources for all list clones.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            m_TitleLabelTextMeshProUGUI = Transform.Find("MainBg/Title/TitleLabel").GetComponent<TextMeshProUGUI>();
            m_ScoreBgRectTransform = Transform.Find("MainBg/Title/ScoreBg").GetComponent<RectTransform>();
            m_ScoreTitleLabelTextMeshProUGUI = Transform.Find("MainBg/Title/ScoreBg/ScoreTitleLabel").GetComponent<TextMeshProUGUI>();
            m_ScoreLabelTextMeshProUGUI = Transform.Find("MainBg/Title/ScoreBg/ScoreLabel").GetComponent<TextMeshProUGUI>();
            m_ScrollScrollRect = Transform.Find("MainBg/Scroll").GetComponent<ScrollRect>();
            m_ContentRectTransform = Transform.Find("MainBg/Scroll/Viewport/Content").GetComponent<RectTransform>();
            m_ItemBtnButton = Transform.Find("MainBg/temp/ItemBtn").GetComponent<Button>();
            m_WorkBtnButton = Transform.Find("MainBg/temp/WorkBtn").GetComponent<Button>();
            m_PlaygroundBtnButton = Transform.Find("MainBg/temp/PlaygroundBtn").GetComponent<Button>();
            m_ReturnButton = Transform.Find("Return").GetComponent<Button>();
        }

        /// <summary>
        /// The sub-group hooks only forward to the base form.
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


        #region Properties
        /// <summary>
        /// Each access resolves the service from the CatLib container again; FixedRandom serves
        /// GetCommutationYaer.
        /// </summary>
        WingjoyEventSource.Runtime.API.IRepository Repository => CatLib.App.Make<WingjoyEventSource.Runtime.API.IRepository>();
        SecondLife.API.ILifeDashboard Dashboard => CatLib.App.Make<SecondLife.API.ILifeDashboard>();
        WingjoyEventSource.Runtime.API.IFixedRandom FixedRandom => CatLib.App.Make<WingjoyEventSource.Runtime.API.IFixedRandom>();
        WingjoyEventSource.Runtime.API.IMessageBus MessageBus => CatLib.App.Make<WingjoyEventSource.Runtime.API.IMessageBus>();
        #endregion

    }
}
