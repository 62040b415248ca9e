/*
 * Runs the park matchmaking-corner panel. It lists a small set of generated opposite-gender
 * strangers for the current year and lets the player try to befriend them or submit personal data
 * to get one matched stranger. On open it reads a bool from userData and sets the title.
 * GetCornerNpcThisYear then either generates the year's strangers and stores them as user data on
 * a yearly behavior, or reuses the in-memory or stored list, and LoadUI builds one button per
 * stranger. Befriending a stranger goes through RemoveNpc, which destroys its button, drops its
 * model and saves the list again. Closing returns the Tile cameras of the stranger portraits that
 * were loaded.
 */
namespace HotFixUIForm
{
    using System.Collections.Generic;
    using SecondLife.API;
    using SecondLife.Data;
    using SecondLife.Data.AchievementTask;
    using SecondLife.Definition;
    using SecondLife.Definition.ConstantVariable;
    using SecondLife.Game.LifeDatabase;
    using SecondLife.Game.LifeDialog;
    using SecondLife.Game.LifeEvent;
    using SecondLife.Game.LifeModel;
    using SecondLife.Helper;
    using SecondLife.Model3D;
    using UnityEngine;
    using UnityEngine.UI;
    using UI = SecondLife.UI;
    using WingjoyEventSource.Runtime.API;
    using Wingjoy.Framework.Runtime;
    using Wingjoy.Framework.Runtime.UI;

    /// <summary>
    /// 公园相亲角
    /// </summary>
    [UIPrefabName(nameof(GeneralActivityUIForm))]
    public class MatchmakingCornerPanel : GeneralActivityUIForm
    {
        /// <summary>
        /// Strangers shown this year; after generation it is passed to TriggerBehavior as user
        /// data, and RemoveNpc edits it and then saves it again.
        /// </summary>
        private List<SpecificStrangerData> cornoerNpcThisYear;
        private GameObject npcButton;
        /// <summary>
        /// Maps each listed stranger to its button so RemoveNpc can destroy the right one; emptied
        /// and refilled on every LoadUI.
        /// </summary>
        private Dictionary<SpecificStrangerData, GameObject> npcBtnDic;
        /// <summary>
        /// Keyed by stranger GUID, four flags choosing which optional details the stranger dialog
        /// shows; never cleared here, so one stranger shows the same details for as long as this
        /// panel instance lives.
        /// </summary>
        private Dictionary<string, bool[]> npcShowWayDic = new Dictionary<string, bool[]>();

        /// <summary>
        /// Passed to CustomHelper.AsyncLoadStranger for each portrait; RecycaleCam returns each
        /// entry's Tile camera on close, and RemoveNpc drops the entry of a befriended stranger.
        /// </summary>
        private Dictionary<SpecificStrangerData, ModelData> recycleModels = new Dictionary<SpecificStrangerData, ModelData>();

        protected GameObject submissionDataButton;

        string PanelDialogTitle
        {
            get => Constant.LocStr.ParkMatchmakingCorner;
        }

        /// <summary>
        /// Resolved from the CatLib container on every access rather than cached.
        /// </summary>
        IFixedRandom FixedRandom => CatLib.App.Make<IFixedRandom>();

        /// <summary>
        /// True for the park corner, false for the village office entry; set on every open and
        /// decides both the title and whether the submit-data button is built.
        /// </summary>
        bool isCorner = false;

        public override void OnInit(object userData)
        {
            base.OnInit(userData);

            cornoerNpcThisYear = new List<SpecificStrangerData>();
            npcBtnDic = new Dictionary<SpecificStrangerData, GameObject>();

            // Button templates are loaded once per panel instance and cloned by LoadUI into the
            // scroll content.
            npcButton = DatabaseSet.GetAsset<GameObject>("NpcButton");
            submissionDataButton = DatabaseSet.GetAsset<GameObject>("SubmissionDataButton");
        }

        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);

            // userData must be a boxed bool; any other value makes this cast throw before the
            // title is set.
            isCorner = (bool)userData;

            if (isCorner)
            {
                m_TitleLabelTextMeshProUGUI.text = PanelDialogTitle;
            }
            else
            {
                m_TitleLabelTextMeshProUGUI.text = CoreMain.Loc.GS(CommonLocKey.VillageOfficePanelHelpToFindLover);
            }

            // The stranger list is generated or restored, and its buttons built, while the panel
            // fades in.
            await UIAnim.ShowFade(GameObject, GetCornerNpcThisYear());
        }

        public override void OnClose(object userData, System.Action closeComplete)
        {
            base.OnClose(userData, closeComplete);

            // Returning the cameras here means the next opening starts with an empty
            // recycleModels.
            RecycaleCam();
        }

        void RecycaleCam()
        {
            foreach (var item in recycleModels)
            {
                item.Value.RecycleCamera(EnumPlayerModelCamera.Tile);
            }
            recycleModels.Clear();
        }

        async Cysharp.Threading.Tasks.UniTask LoadUI()
        {
            // Clearing first makes each call rebuild the whole list; without clearing npcBtnDic,
            // the Add below would throw for a stranger kept from an earlier opening.
            ClearScrollAndCache();
            npcBtnDic.Clear();

            ///提交资料
            if (isCorner)
            {
                //提交资料按钮
                var submitDataBtn = Object.Instantiate(submissionDataButton, m_ScrollScrollRect.content).GetComponent<Button>();
                CacheItems.Add(CoreMain.Loc.GS(CommonLocKey.MatchmakingCornerSubmitData), submitDataBtn);

                submitDataBtn.transform.Find("Lable").GetComponent<TMPro.TextMeshProUGUI>().text = CoreMain.Loc.GS(CommonLocKey.MatchmakingCornerSubmitData);
                submitDataBtn.onClick.RemoveAllListeners();
                submitDataBtn.AddListenerWithAudio(() =>
                {
                    OnSubmitDataClick();
                });
            }

            foreach (var npc in cornoerNpcThisYear)
            {
                //npc按钮
                var npcBtn = Object.Instantiate(npcButton, m_ScrollScrollRect.content).GetComponent<Button>();
                // The stranger's full name plus a localized suffix; the same string is reused as
                // the dialog title.
                var npcFullName = npc.GetFullName() + CoreMain.Loc.GS(CommonLocKey.ParkPanelDeData);
                npcBtn.transform.Find("Name").GetComponent<TMPro.TextMeshProUGUI>().text = npcFullName;

                // The portrait loads asynchronously into the button's RawImage, and recycleModels
                // is handed along so its camera can be returned on close.
                CustomHelper.AsyncLoadStranger(npc, npcBtn.transform.Find("Icon/RawImage").GetComponent<RawImage>(), recycleModels);
                npcBtnDic.Add(npc, npcBtn.gameObject);

                npcBtn.onClick.RemoveAllListeners();
                npcBtn.AddListenerWithAudio(() =>
                {
                    // The dialog is built fresh on each click; only the choice of optional details
                    // is remembered between clicks.
                    var dialog = DialogFactory.Dialog(
                        EnumDialogType.Normal,
                        EnumDialogStyle.Normal,
                        EnumActivitiesType.Park,
                        EnumAnimType.Enter,
                        0,
                        null
                    )
                    .SetTitle(npcFullName)
                    .AddStrangerHeadRawImageAfterTitle(npc, EnumPlayerModelCamera.Tile)
                    .AddText(string.Format(Constant.LocStr.AgeFormat, npc.Age));

                    //随机决定展示哪些资料
                    if (!npcShowWayDic.TryGetValue(npc.GUID, out var showWay))
                    {
                        // On the first view of this stranger, four random flags are drawn and
                        // stored by GUID for later clicks. Index 0 gates the job line, 1 the
                        // salary, 2 the family conditions and 3 the health value.
                        showWay = CustomHelper.GetRandomBox(4, 2);
                        npcShowWayDic.Add(npc.GUID, showWay);
                    }

                    if (showWay[0])
                        dialog.AddText(string.Format(CoreMain.Loc.GS("[InfoUIGroupLogic.jobFormat]"), npc.data.JobName));
                    if (showWay[1])
                        dialog.AddText(string.Format(CoreMain.Loc.GS("[JobSalaryFormat]"), CustomHelper.MoneyFormat(npc.data.Salary)));
                    if (showWay[2])
                        dialog.AddText(string.Format(CoreMain.Loc.GS("[ParkPanel.FamilyConditions]"), CustomHelper.GetFamilyConditionDesc(npc.FamilyCondition)));
                    // Looks are shown for every stranger whatever the flags say.
                    dialog.AddText(string.Format(CoreMain.Loc.GS("[ParkPanel.LookValue]"), CustomHelper.MoneyFormat(npc.data.Looks.x)));
                    if (showWay[3])
                        dialog.AddText(string.Format(CoreMain.Loc.GS("[ParkPanel.HealthValue]"), CustomHelper.MoneyFormat(npc.data.Health.x)));

                    // This per-name behavior means the player already greeted this stranger this
                    // year. In that case the greeting becomes an ad option whose callback
                    // befriends the stranger with no probability roll; otherwise the normal option
                    // runs the roll in OnRecognizeClick.
                    if (Life.CurrentLife.IsBehaviorTriggered(string.Format(Constant.YearBehavior.ParkMatchmakingTryRecognizeFormat, npc.GetFullName())))
                    {
                        System.Action condition = () =>
                        {
                            CatLib.App.Make<Influence>().BecomeFriend(npc.data, EnumAppellation.Friend, calNPCFavor());
                            Life.CurrentLife.HistoryRecordAdd(string.Format(CoreMain.Loc.GS(CommonLocKey.HistoryMatchmakingCornaerHaveFriendFormat), npc.GetFullName()), EnumDecsribeStyle.Default);
                            RemoveNpc(npc);
                        };
                        dialog.AddAdOption(CoreMain.Loc.GS("[Marriage.Hello]"), "相亲角交友", condition, EnumEventType.NPC);
                    }
                    else
                    {
                        dialog.AddOption(CoreMain.Loc.GS("[Marriage.Hello]"), () => OnRecognizeClick(npc), EnumEventType.NPC);
                    }

                    // The dismiss option has no callback and only closes the dialog.
                    dialog.AddOption(Constant.LocStr.FoegetIt)
                    .Show(priorityType: UI.EnumDialogPriorityType.Attribute);
                });
            }
        }
        async Cysharp.Threading.Tasks.UniTask GetCornerNpcThisYear()
        {
            // Strangers are generated once per year: the first call in a year creates them and
            // marks the yearly behavior, and later calls reuse them.
            if (!Life.CurrentLife.IsBehaviorTriggered(Constant.YearBehavior.ParkMatchMakingCornerGenerateNpc))
            {
                cornoerNpcThisYear.Clear();
                int npcCount = FixedRandom.Range(3, 5);

                // A male player gets female candidates, and any other gender gets male ones.
                var targetGender = LifePlayer.SelfPlayer.Gender == EnumGender.Male ? EnumGender.Female : EnumGender.Male;
                for (int i = 0; i < npcCount; i++)
                {
                    var data = CustomHelper.GetBlindDataNpcData(LifePlayer.SelfPlayer, targetGender);
                    cornoerNpcThisYear.Add(data);
                }
                // Saving right after generation marks the behavior as triggered, which stops the
                // list from being generated again on the next open this year.
                SaveNpcData();

                await LoadUI();
            }
            else
            {
                // An empty in-memory list, as in a freshly created panel instance, is restored
                // from the behavior's user data, which must be a List<SpecificStrangerData> for
                // this cast to succeed.
                if (cornoerNpcThisYear.Count == 0)
                {
                    cornoerNpcThisYear = (List<SpecificStrangerData>)Life.CurrentLife.GetTriggerBehaviorUserData(Constant.YearBehavior.ParkMatchMakingCornerGenerateNpc);
                }
                await LoadUI();
            }
        }

        void SaveNpcData()
        {
            // Triggering again with the current list keeps the stored user data in step with the
            // visible strangers; RemoveNpc relies on this after each removal.
            Life.CurrentLife.TriggerBehavior(Constant.YearBehavior.ParkMatchMakingCornerGenerateNpc, cornoerNpcThisYear);

        }

        void RemoveNpc(SpecificStrangerData npc)
        {
            // Requires a button for npc in npcBtnDic, which LoadUI adds for every listed stranger;
            // the indexer throws otherwise.
            Object.Destroy(npcBtnDic[npc]);
            npcBtnDic.Remove(npc);

            // The stranger's model, its place in the yearly list and its camera-recycle entry are
            // all dropped, so RecycaleCam no longer touches it and a reopened panel won't list it.
            ModelFactory.RemoveStrangerModel(npc);
            cornoerNpcThisYear.Remove(npc);
            recycleModels.Remove(npc);

            SaveNpcData();
        }

        int GetTryRecognizeTimes()
        {
            // Counts greeting attempts this year across all strangers; OnRecognizeClick feeds this
            // count into the friendship rate.
            return Life.CurrentLife.GetTriggerBehaviorCount(Constant.YearBehavior.ParkMatchmakingTryRecognizeTag);
        }

        void RecordRecognizeTime()
        {
            Life.CurrentLife.TriggerBehavior(Constant.YearBehavior.ParkMatchmakingTryRecognizeTag);
        }

        /// <summary>
        /// Starting favor for a new friend rises with the player's looks in three bands: looks 55
        /// draws from Range(40, 50), 70 from Range(50, 60) and 85 from Range(60, 70). The values 60
        /// and 80 fall into the lower band.
        /// </summary>
        int calNPCFavor()
        {
            int favor;
            if (LifePlayer.SelfPlayer.Looks.Value <= 60)
                favor = FixedRandom.Range(40, 50);
            else if (LifePlayer.SelfPlayer.Looks.Value <= 80)
                favor = FixedRandom.Range(50, 60);
            else
                favor = FixedRandom.Range(60, 70);
            return favor;
        }

        void OnRecognizeClick(SpecificStrangerData npc)
        {
            // Each stranger can be greeted once per year; a repeat click only shows the
            // already-tried message.
            if (!Life.CurrentLife.IsBehaviorTriggered(string.Format(Constant.YearBehavior.ParkMatchmakingTryRecognizeFormat, npc.GetFullName())))
            {
                // The rate uses both characters and the number of attempts already made this year,
                // so earlier attempts on other strangers also affect this one.
                if (CustomHelper.SatisfyProbility((float)AlgorithmHelper.GetMakeFriendRate(LifePlayer.SelfPlayer, npc.data, GetTryRecognizeTimes())))
                {
                    //成功率与男女双方颜值和当前选择的活动喜好相关，颜值越高，成功率越大
                    CatLib.App.Make<Influence>().BecomeFriend(npc.data, EnumAppellation.Friend, calNPCFavor());
                    Life.CurrentLife.HistoryRecordAdd(string.Format(CoreMain.Loc.GS(CommonLocKey.HistoryMatchmakingCornaerHaveFriendFormat), npc.GetFullName()), EnumDecsribeStyle.Default);
                    RemoveNpc(npc);
                }
                else
                    DialogFactory.Dialog(
                        EnumDialogType.Multi,
                        EnumDialogStyle.Normal,
                        EnumActivitiesType.Default,
                        EnumAnimType.Enter,
                        0,
                        null
                    )
                    .SetTitle(PanelDialogTitle)
                    .AddText(string.Format(CoreMain.Loc.GS(CommonLocKey.MatchmakingCornerRefuseRecognizeFormat), npc.GetFullName()))
                    .Show(priorityType: UI.EnumDialogPriorityType.Attribute);

                // Both the attempt count and the per-name flag are recorded whether the roll
                // succeeded or failed; the flag is what later turns this stranger's greeting into
                // the ad option.
                RecordRecognizeTime();
                Life.CurrentLife.TriggerBehavior(string.Format(Constant.YearBehavior.ParkMatchmakingTryRecognizeFormat, npc.GetFullName()));
            }
            else
                DialogFactory.Dialog(
                    EnumDialogType.Multi,
                    EnumDialogStyle.Normal,
                    EnumActivitiesType.Default,
                    EnumAnimType.Enter,
                    0,
                    null
                )
                .SetTitle(PanelDialogTitle)
                .AddText(string.Format(CoreMain.Loc.GS(CommonLocKey.MatchmakingHadTryRecognizeFormat), npc.GetFullName()))
                .Show(priorityType: UI.EnumDialogPriorityType.Attribute);
        }

        void OnSubmitDataClick()
        {
            // Data can be submitted once per year; the behavior is triggered at the end whatever
            // the outcome.
            if (!Life.CurrentLife.IsBehaviorTriggered(Constant.YearBehavior.ParkMatchmakingSubmitData))
            {
                // 相亲用户行为-交登记费
                CatLib.App.Make<AchivementTaskCenter>().TaskCheck(EnumTaskJudge.MarraigeEnrolTime);

                var self = LifePlayer.SelfPlayer;
                //提交资料成功率为60+/100，颜值60以上从0到40
                int rate = 60;
                // Example: looks of 75 give 60 plus a draw from Range(0, 40), say 25, for 85;
                // looks of 60 or less stay at 60.
                if (self.Looks.Value > 60)
                    rate += FixedRandom.Range(0, 40);
                // Whenever CustomHelper.DebugClose is false, the computed rate is discarded and
                // 100 is used.
                if (!CustomHelper.DebugClose)
                {
                    rate = 100;
                }
                if (CustomHelper.SatisfyProbility((float)rate))
                {
                    int economyAbility = self.GetEconomicAbility();
                    var targetGender = self.Gender == EnumGender.Male ? EnumGender.Female : EnumGender.Male;
                    // The age is the player's age plus or minus three with even odds, then
                    // corrected, so a player aged 30 gets 33 or 27. An age failing the
                    // marriage-age check for the target gender is replaced by that gender's limit
                    // age, and anything above 45 is capped at 45.
                    int age = CustomHelper.SatisfyProbility(50) ? self.Age.Value + 3 : self.Age.Value - 3;
                    if (CustomHelper.NotSatisfyMarrigeAge(targetGender, age))
                    {
                        age = CustomHelper.GetLimitMarrigeAge(targetGender);
                    }
                    if (age > 45)
                    {
                        age = 45;
                    }

                    //计算npc与玩家相亲活动的喜好值
                    int likePercent = AlgorithmHelper.CalLikePercent(targetGender, EnumActivitiesType.CornerMatchmaking);
                    // The matched stranger's looks are random and do not depend on the player's.
                    int looksValue = FixedRandom.Range(25, 90);
                    //useTemplate false useTemplateIdx 1 useNamIdx 1 useLastName true
                    var haveFriendNpc = CustomHelper.GetSpecificStrangerData(age, targetGender, likePercent, string.Empty, looksValue, false, true, false, 1, 1, true, LifePlayer.SelfPlayer);

                    // Unlike the corner strangers, this match is not added to the yearly list;
                    // accepting befriends it with favor from Range(50, 60) and logs a history
                    // entry, while refusing does nothing.
                    DialogFactory.Dialog(
                        EnumDialogType.Normal,
                        EnumDialogStyle.Normal,
                        EnumActivitiesType.Default,
                        EnumAnimType.Enter,
                        0,
                        null
                    )
                    .SetTitle(CoreMain.Loc.GS(CommonLocKey.MatchmakingRecognizeTitle))
                    .AddStrangerHeadRawImageAfterTitle(haveFriendNpc, EnumPlayerModelCamera.Tile)
                    .AddText(haveFriendNpc.GetFullName())
                    .AddText(string.Format(Constant.LocStr.AgeFormat, haveFriendNpc.Age))
                    .AddOption(Constant.LocStr.Accept, () =>
                    {
                        CatLib.App.Make<Influence>().BecomeFriend(haveFriendNpc.data, EnumAppellation.Friend, FixedRandom.Range(50, 60));
                        Life.CurrentLife.HistoryRecordAdd(string.Format(CoreMain.Loc.GS(CommonLocKey.HistoryMatchmakingCornaerHaveFriendBySubmitDataFormat), haveFriendNpc.GetFullName()), EnumDecsribeStyle.Default);
                    }, EnumEventType.NPC)
                    .AddOption(Constant.LocStr.Refuse)
                    .Show(priorityType: UI.EnumDialogPriorityType.Attribute);
                }
                else
                {
                    DialogFactory.Dialog(
                        EnumDialogType.Multi,
                        EnumDialogStyle.Normal,
                        EnumActivitiesType.Default,
                        EnumAnimType.Enter,
                        0,
                        null
                    )
                    .SetTitle(PanelDialogTitle)
                    .AddText("你的魅力太低了，暂时没有异性愿意与你交流哦")
                    .Show(priorityType: UI.EnumDialogPriorityType.Attribute);
                }

                // Marked after either outcome, so a failed submission also uses up this year's
                // chance.
                Life.CurrentLife.TriggerBehavior(Constant.YearBehavior.ParkMatchmakingSubmitData);
            }
            else
            {
                DialogFactory.Dialog(
                    EnumDialogType.Multi,
                    EnumDialogStyle.Normal,
                    EnumActivitiesType.Default,
                    EnumAnimType.Enter,
                    0,
                    null
                )
                .SetTitle(PanelDialogTitle)
                .AddText(CoreMain.Loc.GS(CommonLocKey.MatchmakingHadSubmitData))
                .Show(priorityType: UI.EnumDialogPriorityType.Attribute);
            }
        }
    }
}
