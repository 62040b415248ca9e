/*
 * Drives a racing-career panel: on open it fills the player's card, contract, salary, points, car
 * and yearly match summaries from the player's race data, and its buttons open sub-pages for
 * signing up to matches, yearly fleet resource arrangements and car upgrades. OnInit must run
 * before OnOpen, because it builds the three row pools, caches the player and race database,
 * creates every car-management row and header once and binds the fixed buttons; later refreshes
 * rewrite those pooled rows in place. RefreshAll is the shared redraw that opening, returning from
 * a sub-page and finishing a resource arrangement all call. Limits on repeated actions are kept as
 * named behavior flags on the current life, and the yearly resource offer is stored there as JSON
 * so it survives reopening. Research and repair payments all go through ShowPayDia, which splits a
 * cost between the race budget and personal money before running the caller's action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CatLib;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Newtonsoft.Json;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeCareer;
using SecondLife.Game.LifeCarRace;
using SecondLife.Game.LifeCarRace.Config;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeEvent;
using SecondLife.Helper;
using SecondLife.UI;
using WingjoyEventSource.Runtime.API;
using TMPro;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime.UI;
using UnityEngine;
using UnityEngine.UI;
using WingjoyUtility.Runtime;
using static SecondLife.Game.LifeAudio.EnumSfxAudio;
using static Wingjoy.Framework.Runtime.CoreMain;
using static UnityEngine.Object;

namespace HotFixUIForm
{
    public partial class RacingCareerPanel : UIFormBase
    {
        /// <summary>
        /// Cached in OnInit from the self player; most refreshes read race state through it, though
        /// RefreshBussinessCard and the resignation handler read LifePlayer.SelfPlayer again.
        /// </summary>
        LifePlayer player;
        /// <summary>
        /// Source of match, resource-arrangement, map, module, frame-upgrade and quality
        /// configuration; cached once in OnInit.
        /// </summary>
        CarRaceDatabase carRaceDatabase;
        /// <summary>
        /// Car-management rows by section. Key 0 holds the repair row at index 0, the frame upgrade
        /// row at index 1 and the first module's tip rows from index 2; keys 1 and 2 hold the
        /// second and third modules' tip rows in configuration order. The refresh methods address
        /// rows by these positions, so the creation order in InitCarMgrItem must stay as it is.
        /// </summary>
        Dictionary<int, List<GameObject>> carItempool;

        /// <summary>
        /// Match rows keyed by the match level's int value; replaced on every RefreshYearMatch.
        /// IsShowMatch reads element 0 of a key, so a level can only be toggled when it got at
        /// least one row.
        /// </summary>
        Dictionary<int, List<GameObject>> matchItempool;

        /// <summary>
        /// Module configurations: index 0 feeds the main rows, 1 the navigation header and its
        /// rows, 2 the spray header and its rows. InitCarMgrItem and RefreshAllCarResearchItems
        /// read all three indexes.
        /// </summary>
        List<CarModuleConfigure> carModuleConfigures;

        /// <summary>
        /// Header item cloned once in InitCarMgrItem and kept so RefreshCarSystemUILevelInfo can
        /// rewrite its level texts; it is deactivated at the end of each
        /// RefreshAllCarResearchItems.
        /// </summary>
        GameObject carSystemNavigation;
        /// <summary>
        /// Spray header; IsShowItems(2) swaps its BtnIcon0/BtnIcon1 children to mirror whether its
        /// rows are open.
        /// </summary>
        GameObject carSystemSpray;
        /// <summary>
        /// Level title items in the order RefreshYearMatch creates them (World, High, Mid, Di,
        /// skipping a level with no match this year); CheckCanJoinMatch indexes it with 3 minus the
        /// level's int value.
        /// </summary>
        List<GameObject> matchTitleBtn;

        //记录上次列表长度，添加滑动向下滑动流畅度
        float lastMatchContentLength;
#region Template method Generated from UIForm
        /// <summary>
        /// The four sub-group hooks in this region only forward to the base class.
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
        /// Called when [initialize].
        /// </summary>
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            // The pools must exist before InitCarMgrItem, because CreateCarItem appends each new
            // row to carItempool by key; player and database are cached before it as well, since
            // row texts read the car's performance and the module configuration.
            carItempool = new Dictionary<int, List<GameObject>>()
            {
                {0,new List<GameObject>()},
                {1,new List<GameObject>()},
                {2,new List<GameObject>()},
            };
            player = LifePlayer.SelfPlayer;
            carRaceDatabase = DatabaseSet.GetDatabase<CarRaceDatabase>();
            carModuleConfigures = carRaceDatabase.carBodyConfigure.carModuleConfigures;
            // Rows are created here once; every later open only rewrites them, so reopening does
            // not duplicate rows.
            InitCarMgrItem();
            BindBtns();
        }

        /// <summary>
        /// Called when [open].
        /// </summary>
        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // Every visible summary is redrawn synchronously before the fade starts.
            RefreshAll();
            // The card refresh is started but not awaited here; the pending task is handed to
            // UIAnim.ShowFade together with the panel's GameObject.
            UniTask refreshTask = RefreshBussinessCard();
            await UIAnim.ShowFade(GameObject,refreshTask);
        }

        /// <summary>
        /// Called when [close].
        /// </summary>
        public override void OnClose(object userData,System.Action closeComplete)
        {
            base.OnClose(userData,closeComplete);
        }

#endregion
        
        /// <summary>
        /// Fills the contact card from the star-career business card, then awaits the idle ID
        /// photo. All text fields are written before the await, so they are already filled while
        /// the photo is pending.
        /// </summary>
        private async UniTask RefreshBussinessCard()
        {
            LifePlayer player = LifePlayer.SelfPlayer;
            m_NameTextMeshProUGUI.text = player.FullName;

            StarCareer starState = player.StarCore.Contract;

            m_CareerNameTextMeshProUGUI.text = player.carRaceCore.FleetName+Loc.GS("[LifePlayerCarRace.CarRaceJobT]");



            BusinessCard businessCard = player.StarCore.BusinessCard;
            m_PhoneNumTextMeshProUGUI.text = $"{Loc.GS("[Store3CPanel.Phone]")}：{businessCard.PhoneNumber}";
            m_JuXinTextMeshProUGUI.text = string.Format(Loc.GS("[ProfessionPanel.BusinessCard.JuXinNumFormat]"), businessCard.JuXinNumber);
            m_MailNumTextMeshProUGUI.text = string.Format(Loc.GS("[ProfessionPanel.BusinessCard.EmailFormat]"), businessCard.MailAddress);
            // The photo comes through the service container; the RawImage null check runs after
            // the await, so an image destroyed meanwhile (Unity's overloaded null comparison) is
            // skipped instead of written.
            var tex = await App.Make<PhotoHelper>().GetIDPhoto(EnumIDPhotoType.Idle);
            if (m_HeadPhotoRawImage != null)
            {
                m_HeadPhotoRawImage.texture = tex;
            }
        }

        /// <summary>
        /// Writes points with the world-rank description, the salary and the points bar.
        /// </summary>
        private void RefreshInfo()
        {
            m_HeatTextMeshProUGUI.text = Loc.GS("[RacingCareerPanel.CurIntegral]") + $"：{CustomHelper.MoneyFormat(player.carRaceCore.Integral.Value)}({player.carRaceCore.GetWorldRankDes()})";
            m_SalaryTextMeshProUGUI.text = Loc.GS("[RacingCareerPanel.CurSalary]") + $"：{CustomHelper.MoneyFormat(player.carRaceCore.Contract.Salary.Value)}{Loc.GS("[Constant.LocStr.Yuan]")}";
            // Multiplying by 1.0f makes the division float, e.g. 450 of 1000 fills 0.45; integer
            // division would give 0 for any value below Max.
            m_ComprehensionFillImage.fillAmount = player.carRaceCore.Integral.Value * 1.0f / player.carRaceCore.Integral.Max;
            m_RankNumTextMeshProUGUI.text = player.carRaceCore.GetWorldRankDes();
        }

        /// <summary>
        /// Redraws the work section: budget, car level, car name with its type in smaller text and
        /// the top-three rate as a percentage, then durability bars, the signed-match summary and
        /// the research state line. That last call also rewrites the system headers and can promote
        /// car quality, so merely opening the panel may change the car level.
        /// </summary>
        void RefreshWork()
        {
            m_CarBudgetTextMeshProUGUI.text = Loc.GS("[RacingCareerPanel.RaceBudget]") + $"：{CustomHelper.MoneyFormat(player.carRaceCore.Contract.RaceBudget.Value)}{Loc.GS("[Constant.LocStr.Yuan]")}";
            m_LevelLabelTextMeshProUGUI.text = string.Format(Loc.GS("[RacingCareerPanel.CarLevel]"),player.carRaceCore.RaceCarInfo.carLevel);
            m_CarTName1TextMeshProUGUI.text = player.GetRaceCarInfo().CarName+"<size=26>("+player.GetRaceCarInfo().CarTypeName+")</size>";
            // TopThreeRates is shown with a percent sign appended after the smaller localized
            // prefix.
            m_RankNameTextMeshProUGUI.text = $"<size=26>{Loc.GS("[RacingCareerPanel.TopThreeRent]")}</size>"+string.Format("{0}%" ,player.carRaceCore.TopThreeRates());
            SetDurability();
            RefreshMatchInfo();
            RefreshCarResearchStateLabel();
        }

        /// <summary>
        /// Builds one text block from this year's signed matches: the first entry replaces the
        /// placeholder using the long format, later entries are appended with the short format;
        /// with no signed matches the placeholder text stays.
        /// </summary>
        void RefreshMatchInfo()
        {
            m_InfoLabel1TextMeshProUGUI.text = Loc.GS("[RacingCareerPanel.SignCarMatchNull]");

            List<CarRaceMatch> data = player.carRaceCore.CarRaceMatchData.YearsMatch;
            for (int i = 0; i < data.Count; i++)
            {
                var carMatchData = data[i];
                string state = Loc.GS("[RacingCareerPanel.RaceMatchStateNoStart]");
                // Any state other than Finish is shown as not started.
                if (carMatchData.MatchState == EnumCarRaceMatchState.Finish)
                {
                    state = Loc.GS("[RacingCareerPanel.RaceMatchStateFinish]");
                }
                // The level's enum name is shown as it is, except World, which uses a fixed
                // literal.
                string matchLevel = carMatchData.RacingMatchLevel.ToString();
                if (carMatchData.RacingMatchLevel == EnumRacingMatchLevel.World)
                {
                    matchLevel = "世界";
                }
                if (i == 0)
                {
                    m_InfoLabel1TextMeshProUGUI.text = string.Format(Loc.GS("[RacingCareerPanel.MatchInfoStateL]"), carMatchData.Name, matchLevel, state);
                }
                else
                {
                    m_InfoLabel1TextMeshProUGUI.text += string.Format(Loc.GS("[RacingCareerPanel.MatchInfoStateS]"), carMatchData.Name, matchLevel, state);
                }
            }

        }

        /// <summary>
        /// Attaches all fixed button listeners, once, from OnInit; listeners for generated rows are
        /// attached where those rows are built.
        /// </summary>
        void BindBtns()
        {
            CustomHelper.AddReturnListenerWithAudio(m_ReturnButton, () =>
            {
                CoreHotFix.UI.Close(this);
            },GameObject);
            // Resigning first shows a red select dialog with the contract's rescind payment; only
            // its OK option changes anything, the second option just closes.
            CustomHelper.AddListenerWithAudio(m_QuitBtnButton, () =>
            {
                DialogFactory.Dialog(EnumDialogType.SelectDialog, EnumDialogStyle.Red).SetTitle(Loc.GS("[TombstonePanel.Dismiss]"))
                    .AddText(string.Format(Loc.GS("[RacingCareerPanel.ContractInfo]"),CustomHelper.MoneyFormat(player.carRaceCore.Contract.RescindPayment)))
                    .AddOption(Constant.LocStr.OK, () =>
                    {
                        //离职
                        LifePlayer.ChangeCarRaceCareer(LifePlayer.SelfPlayer, EnumCarRacerState.CultivateFollowFleet);
                        // Runs after the career change, so the identity button and the main canvas
                        // that replaces this panel see the new state; the notice about leaving the
                        // fleet comes last.
                        CoreHotFix.UI.SendUIMessage("RefreshIdentityButton");
                        CoreHotFix.UI.Open<MainCanvasPanel>(OpenMode.TopSwitch);
                        //对话
                        DialogFactory.Dialog(EnumDialogType.NoticeDialog, EnumDialogStyle.Red).SetTitle(Loc.GS("[TombstonePanel.Dismiss]")).AddText(Loc.GS("[RacingCareerPanel.ResignationFleet]"), false, true).Show(priorityType: EnumDialogPriorityType.Important, callback: AkEng.MainPlayNotify);

                    }).AddOption(Constant.LocStr.LetMeThink).Show(priorityType: EnumDialogPriorityType.Important, callback: AkEng.MainPlayNotify);
            });

            // Salary requests are limited by the CarRaceUpSalary behavior flag: while it is set
            // the button only shows a notice, and both outcomes of a request set it.
            CustomHelper.AddListenerWithAudio(m_SalaryBtnButton,() =>
            {
                if (Life.CurrentLife.IsBehaviorTriggered("CarRaceUpSalary"))
                {
                    DialogFactory.Dialog(EnumDialogType.NoticeDialog, EnumDialogStyle.Red).SetTitle(Loc.GS("[RacingCareerPanel.UpSalaryTitle]")).AddText(Loc.GS("[RacingCareerPanel.UpSalary]")).Show(priorityType: EnumDialogPriorityType.Important, callback: AkEng.MainPlayNotify);
                    return;

                }
                // A raise needs room under the salary cap and a passed chance roll with argument
                // 20 + 5 × the score level's int value, e.g. 35 at value 3.
                if (player.carRaceCore.Contract.Salary.Value < player.carRaceCore.Contract.Salary.Max
                    && CustomHelper.SatisfyProbility(20 + 5 * (int)player.carRaceCore.RacingScoreLevel))
                {
                    int baseSalary = player.carRaceCore.Contract.Salary.Value;
                    // The raise is a value from Range(2, 5) divided by 100, times the current
                    // salary, rounded; e.g. a draw of 3 on 10000 gives 300.
                    int addSalary = CustomHelper.Round(App.Make<IFixedRandom>().Range(2, 5) / 100.0F * baseSalary);
                    int newSalary = baseSalary + addSalary;
                    // Caps the figure shown in the dialog at the maximum, e.g. base 9900, max
                    // 10000 and a raise of 300 shows 10000.
                    if (newSalary > player.carRaceCore.Contract.Salary.Max)
                    {
                        newSalary = player.carRaceCore.Contract.Salary.Max;
                    }
                    DialogFactory.Dialog(EnumDialogType.NoticeDialog, EnumDialogStyle.Red).SetTitle(Loc.GS("[RacingCareerPanel.UpSalaryTitle]")).AddText(string.Format(Loc.GS("[RacingCareerPanel.AgreeUpSalary]"), CustomHelper.MoneyFormat(newSalary)), false, true).Show(priorityType: EnumDialogPriorityType.Important, callback: AkEng.MainPlayNotify);
                    Life.CurrentLife.TriggerBehavior("CarRaceUpSalary");
                    LifePlayer.ChangeCarRaceSalary(player, addSalary);
                    // Only the salary label is redrawn after the change, not the whole panel.
                    m_SalaryTextMeshProUGUI.text = Loc.GS("[RacingCareerPanel.CurSalary]") + $"：{CustomHelper.MoneyFormat(player.carRaceCore.Contract.Salary.Value)}{Loc.GS("[Constant.LocStr.Yuan]")}";

                }
                else
                {
                    DialogFactory.Dialog(EnumDialogType.NoticeDialog, EnumDialogStyle.Red).SetTitle(Loc.GS("[RacingCareerPanel.UpSalaryTitle]")).AddText(Loc.GS("[RacingCareerPanel.UpSalaryFleetReject]")).Show(priorityType: EnumDialogPriorityType.Important, callback: AkEng.MainPlayNotify);
                    Life.CurrentLife.TriggerBehavior("CarRaceUpSalary");
                }


            });

            CustomHelper.AddListenerWithAudio(m_ArrangeResButton,() =>
            {
                // Contract details are filled before the contract root is shown, then the resource
                // list is rebuilt inside it.
                RefreshContractInfo();
                m_CarRaceContractRootRectTransform.gameObject.SetActive(true);
                RefreshCarRaceResYear();
            });
            CustomHelper.AddListenerWithAudio(m_MatchBtnButton,async () =>
            {
                // Each sub-page opener hands its show task to UIAnim.ShowFade; the task refreshes
                // content and then waits 200 ms.
                await UIAnim.ShowFade(GameObject,ShowCarMatchMgrPanel());
            });
            CustomHelper.AddListenerWithAudio(m_CarMgrBtnButton,async () =>
            {
                await UIAnim.ShowFade(GameObject,ShowCarMgrPanel());
            });
            CustomHelper.AddReturnListenerWithAudio(m_ContractReturnButton,()=>
            {
                // Closing the contract page only hides its root; nothing is redrawn here because
                // the resource handlers already call RefreshAll.
                m_CarRaceContractRootRectTransform.gameObject.SetActive(false);
            },null);
            CustomHelper.AddReturnListenerWithAudio(m_JoinMatchReturnButton, () =>
            {
                // Leaving a sub-page redraws the main summary, since sign-ups and upgrades change
                // it, then restores the main return bar that the sub-page openers hid.
                RefreshAll();
                m_ReturnButton.transform.parent.gameObject.SetActive(true);
                m_JoinMatchRootRectTransform.gameObject.SetActive(false);
            }, null);
            CustomHelper.AddReturnListenerWithAudio(m_CarPerformanceReturnButton, () =>
            {
                RefreshAll();
                // Same return path for the performance page as for the match page.
                m_ReturnButton.transform.parent.gameObject.SetActive(true);
                m_CarPerformanceRootRectTransform.gameObject.SetActive(false);
            }, null);


            //问号点击
            m_QueBtnButton.onClick.RemoveAllListeners();
            // Listeners are cleared before adding, so this plain onClick binding keeps a single
            // handler.
            m_QueBtnButton.onClick.AddListener(() =>
            {
                DialogFactory.Dialog(EnumDialogType.SelectDialog).SetTitle(Loc.GS("[RacingCareerPanel.CarCareerRuleT]"))
                    .AddStarInfo(Loc.GS("[RacingCareerPanel.CarCareerRule]"), "<color=#32323E>")
                    .AddOption(Constant.LocStr.ISee).Show(priorityType: EnumDialogPriorityType.Important, callback: AkEng.MainPlayNotify);
            });
            m_MatchInfoRootButton.onClick.RemoveAllListeners();
            // The match detail overlay closes when its own root is clicked; ShowMatchInfo reopens
            // it.
            m_MatchInfoRootButton.onClick.AddListener(() =>
            {
                m_MatchInfoRootButton.gameObject.SetActive(false);
            });
        }

        /// <summary>
        /// Maps a score level to its localized label; an unlisted value falls back to the Di label.
        /// </summary>
        private string GetCarScoreLevelDes(EnumRacingScoreLevel enumRacingScoreLevel)
        {
            switch (enumRacingScoreLevel)
            {
                case EnumRacingScoreLevel.Di:
                    return Loc.GS("[LifePlayerCarRace.CarMatchDi]");
                case EnumRacingScoreLevel.Mid:
                    return Loc.GS("[LifePlayerCarRace.CarMatchMid]");
                case EnumRacingScoreLevel.High:
                    return Loc.GS("[LifePlayerCarRace.CarMatchHight]");
                case EnumRacingScoreLevel.World:
                    return Loc.GS("[LifePlayerCarRace.CarMatchWorld]");
                default:
                    return Loc.GS("[LifePlayerCarRace.CarMatchDi]");
            }
        }

        //设置耐久度
        void SetDurability()
        {
            // The work page bars and the performance page bars (P-prefixed) get the same HP ratio
            // and Value/Max text, e.g. 60/100 fills 0.6 and reads 60/100.
            var durability = player.GetRaceCarHp();
            m_ComprehensionFill1Image.fillAmount = durability.Value * 1.0f / durability.Max;
            m_ProgressLableTextMeshProUGUI.text = string.Format("{0}/{1}", durability.Value, durability.Max);
            m_PComprehensionFillImage.fillAmount = durability.Value * 1.0f / durability.Max;
            m_PProgressLableTextMeshProUGUI.text = string.Format("{0}/{1}", durability.Value, durability.Max);

        }

        /// <summary>
        /// Shared redraw. The red dot on the arrange button stays visible until GetYearsCarRaceRes
        /// is set by either outcome of a resource arrangement.
        /// </summary>
        void RefreshAll()
        {
            m_ArrangeResButton.transform.Find("Point").gameObject.SetActive(!Life.CurrentLife.IsBehaviorTriggered("GetYearsCarRaceRes"));
            RefreshInfo();
            RefreshWork();
            // RefreshYearMatch runs before CheckCanJoinMatch because the latter indexes the title
            // items the former has just created.
            RefreshYearMatch();
            CheckCanJoinMatch();
            RefreshUpIcon();
        }

        /// <summary>
        /// Fills the contract page: name, total and remaining years, base salary, base budget and
        /// rescind payment.
        /// </summary>
        void RefreshContractInfo()
        {
            var Contract = player.carRaceCore.Contract;
            m_ContractTiteLabelTextMeshProUGUI.text = player.carRaceCore.Contract.ContractName;
            m_ContractTimeLabelTextMeshProUGUI.text = string.Format(Loc.GS("[RacingCareerPanel.ContinuedAndSurplus]"), Contract.TotalYears, Contract.SurplusYears);
            m_cSalaryLabelTextMeshProUGUI.text = Loc.GS("[RacingCareerPanel.BaseSalary]") + $":{CustomHelper.MoneyFormat(Contract.Salary.Value)}{Loc.GS("[Constant.LocStr.Yuan]")}";
            m_cBudgetLabelTextMeshProUGUI.text = Loc.GS("[RacingCareerPanel.BaseBudget]") + $":{CustomHelper.MoneyFormat(Contract.RaceBudget.Value)}{Loc.GS("[Constant.LocStr.Yuan]")}";
            m_cRescindLabelTextMeshProUGUI.text = Loc.GS("[RacingCareerPanel.Rescind]") + $":{CustomHelper.MoneyFormat(Contract.RescindPayment)}{Loc.GS("[Constant.LocStr.Yuan]")}";


        }

        /// <summary>
        /// Rebuilds the yearly fleet resource list. The offer is cached as JSON in the
        /// GetCarRaceResYear behavior's user data: the first call draws it from the database and
        /// stores it, later calls deserialize the same offer, so reopening shows unchanged choices
        /// and rates until that flag is cleared.
        /// </summary>
        void RefreshCarRaceResYear()
        {
            YearCarRaceResData yearCarRaceResData;
            // Existing rows are destroyed first, because each choice and each ad refresh calls
            // this method again.
            CustomHelper.ClearChilds(m_ContractContentRectTransform);
            object dataJson = Life.CurrentLife.GetTriggerBehaviorUserData("GetCarRaceResYear");
            if (dataJson != null)
            {
                yearCarRaceResData = JsonConvert.DeserializeObject<YearCarRaceResData>((string)dataJson);
            }
            else
            {
                yearCarRaceResData = carRaceDatabase.GetYearCarRaceResData();
                Life.CurrentLife.TriggerBehavior("GetCarRaceResYear", JsonConvert.SerializeObject(yearCarRaceResData));


            }


            for (int i = 0; i < yearCarRaceResData.ResArranges.Count; i++)
            {
                // idx is a per-iteration copy, so each click handler refers to its own arrangement
                // rather than the loop variable's final value.
                int idx = i;
                GameObject contractItem = Instantiate(m_ContractItemRectTransform.gameObject, m_ContractContentRectTransform);
                contractItem.transform.Find("NameLabel").GetComponent<TextMeshProUGUI>().text = yearCarRaceResData.ResArranges[idx].Name;
                contractItem.transform.Find("RentLabel").GetComponent<TextMeshProUGUI>().text = string.Format(Loc.GS("[RacingCareerPanel.CurSuccessRent]"), yearCarRaceResData.ResArranges[idx].SuccessRate) + "%";
                var btn = contractItem.GetComponent<Button>();
                // Rows only get click handlers while no arrangement has been chosen; after a
                // choice the chosen row shows its outcome sign and every other row is blacked out
                // without a listener.
                if (string.IsNullOrEmpty(yearCarRaceResData.ChooseGuid))
                {
                    CustomHelper.AddListenerWithAudio(contractItem.GetComponent<Button>(), () =>
                    {
                        // The arrangement's SuccessRate is the chance argument, the same figure
                        // shown in the rent label.
                        if (CustomHelper.SatisfyProbility(yearCarRaceResData.ResArranges[idx].SuccessRate))
                        {
                            yearCarRaceResData.isSuccess = true;
                            List<RacingCompanyResourceTemplate> templates = carRaceDatabase.RacingResTemplates;
                            // The matching template is found by GUID; its general Results are
                            // applied through Influence, then each race result applies one value
                            // drawn from its range.
                            RacingCompanyResourceTemplate template = templates.Find((o) => { return o.GUID == yearCarRaceResData.ResArranges[idx].Guid; });
                            App.Make<Influence>().GetResult(template.Results);

                            DialogFactory.Dialog(EnumDialogType.NoticeDialog, EnumDialogStyle.Red).SetTitle(Loc.GS("[RacingCareerPanel.FleetRes]")).AddText(yearCarRaceResData.ResArranges[idx].Desc, false, true).Show(priorityType: EnumDialogPriorityType.Important, callback: AkEng.MainPlayNotify);
                            if (template.RaceResults != null)
                            {
                                for (int j = 0; j < template.RaceResults.Count; j++)
                                {

                                    LifePlayer.MakeCarRaceInfluce(player, template.RaceResults[j].enumRaceResult, template.RaceResults[j].values.RandomInRange());
                                }
                            }
                            // Setting the flag first lets the dot line below read the new state
                            // before the whole panel is redrawn.
                            Life.CurrentLife.TriggerBehavior("GetYearsCarRaceRes");
                            m_ArrangeResButton.transform.Find("Point").gameObject.SetActive(!Life.CurrentLife.IsBehaviorTriggered("GetYearsCarRaceRes"));
                            RefreshAll();

                        }
                        else
                        {
                            // A failed arrangement also sets the flag, so the dot disappears
                            // whether or not the roll passed.
                            Life.CurrentLife.TriggerBehavior("GetYearsCarRaceRes");
                            m_ArrangeResButton.transform.Find("Point").gameObject.SetActive(!Life.CurrentLife.IsBehaviorTriggered("GetYearsCarRaceRes"));
                            yearCarRaceResData.isSuccess = false;
                            DialogFactory.Dialog(EnumDialogType.NoticeDialog, EnumDialogStyle.Red).SetTitle(Loc.GS("[RacingCareerPanel.FleetRes]")).AddText(yearCarRaceResData.ResArranges[idx].FailDesc).Show(priorityType: EnumDialogPriorityType.Important, callback: AkEng.MainPlayNotify);
                        }

                        // The choice and its outcome are written back into the cached JSON, so the
                        // rebuilt list and later openings show the result instead of live buttons.
                        yearCarRaceResData.ChooseGuid = yearCarRaceResData.ResArranges[idx].Guid;
                        Life.CurrentLife.TriggerBehavior("GetCarRaceResYear", JsonConvert.SerializeObject(yearCarRaceResData));
                        // A choice offers the ad refresh item by setting LoadAdRefreshBenefit,
                        // unless LoadAdRefreshBenefitOnce shows it has already been used.
                        if (!Life.CurrentLife.IsBehaviorTriggered("LoadAdRefreshBenefitOnce"))
                        {
                            Life.CurrentLife.TriggerBehavior("LoadAdRefreshBenefit");
                        }
                        // Rebuilds this list from the updated cache and redraws the main panel; on
                        // success RefreshAll has already run once above.
                        RefreshCarRaceResYear();
                        RefreshAll();
                    });
                }
                else if (yearCarRaceResData.ChooseGuid == yearCarRaceResData.ResArranges[idx].Guid)
                {
                    // isSuccess comes from the cached JSON, so the sign matches the stored outcome
                    // on every rebuild.
                    if (yearCarRaceResData.isSuccess)
                    {
                        contractItem.transform.Find("FinishSign").gameObject.SetActive(true);
                    }
                    else
                    {
                        contractItem.transform.Find("FailSign").gameObject.SetActive(true);
                    }
                }
                else
                {
                    contractItem.transform.Find("Black").gameObject.SetActive(true);
                }
            }


            // While LoadAdRefreshBenefit is set, an ad item cloned from a sibling of the row
            // template is appended after the arrangement rows.
            if (Life.CurrentLife.IsBehaviorTriggered("LoadAdRefreshBenefit"))
            {
                GameObject adrefresh = Instantiate(
                    m_ContractItemRectTransform.parent.Find("AdRefreshBenefit").gameObject, m_ContractContentRectTransform);
                CustomHelper.AddListenerWithAudio(adrefresh.GetComponent<Button>(), () =>
                {
                    //看广告刷新合同
                    CustomHelper.ShowReward("赛车手职业资源", () =>
                    {
                        // After the reward, clearing both flags makes the next rebuild draw a
                        // fresh offer and drop this item; the Once flag keeps a later choice from
                        // offering it again.
                        Life.CurrentLife.ClearTirggerBehavior("LoadAdRefreshBenefit");
                        Life.CurrentLife.ClearTirggerBehavior("GetCarRaceResYear");
                        //避免广告意外领取，报错停止 再锁上
                        Life.CurrentLife.TriggerBehavior("LoadAdRefreshBenefitOnce");
                        RefreshCarRaceResYear();

                    });
                });
            }
        }

        /// <summary>
        /// Rebuilds the year's match list grouped by level, highest first, with one title item per
        /// level followed by its match rows. matchTitleBtn and matchItempool are recreated, so
        /// references to rows from earlier builds are dropped.
        /// </summary>
        void RefreshYearMatch()
        {
            matchTitleBtn = new List<GameObject>();
            matchItempool = new Dictionary<int, List<GameObject>>();
            // The car level's int value is compared below with match level values to decide
            // eligibility.
            var carL = player.carRaceCore.RaceCarInfo.carLevel;
            m_CurIntegralTextMeshProUGUI.text = $"{Loc.GS("[RacingCareerPanel.CurIntegral]")}：{player.carRaceCore.Integral.Value}";
            m_CanJoinMatchTextMeshProUGUI.text = string.Format(Loc.GS("[RacingCareerPanel.CanJoinMatchLevel]"), carL);
            // A world rank of 12 or better replaces the eligible-level text with the world level.
            if (player.carRaceCore.WorldRanK <= 12)
            {
                m_CanJoinMatchTextMeshProUGUI.text = string.Format(Loc.GS("[RacingCareerPanel.CanJoinMatchLevel]"), Loc.GS("[LifePlayerCarRace.CarMatchWorldT]"));
            }

            CustomHelper.ClearChilds(m_JoinMatchContentRectTransform);
            var data = carRaceDatabase.GetYearMatchData();
            List<EnumRacingMatchLevel> addedLevels = new List<EnumRacingMatchLevel>();
            // Levels are walked from World down to Di and the full data list is scanned for each,
            // so rows come out grouped by level, in data order inside a group.
            List<EnumRacingMatchLevel> levels = new List<EnumRacingMatchLevel> { EnumRacingMatchLevel.World, EnumRacingMatchLevel.High, EnumRacingMatchLevel.Mid, EnumRacingMatchLevel.Di };
            for (int i = 0; i < levels.Count; i++)
            {
                int iIdx = i;
                for (int j = 0; j < data.Count; j++)
                {
                    int jInx = j;
                    if (levels[iIdx] == data[jInx].RacingMatchLevel)
                    {
                        // addedLevels makes the title once per level, just before that level's
                        // first match row.
                        if (!addedLevels.Contains(levels[iIdx]))
                        {
                            var obj1 = Instantiate(m_MatchItemByTitleRectTransform.gameObject, m_JoinMatchContentRectTransform);
                            string tName = levels[iIdx].ToString();
                            if (levels[iIdx] == EnumRacingMatchLevel.World)
                            {
                                tName = Loc.GS("[LifePlayerCarRace.CarMatchWorldT]");
                            }
                            obj1.transform.Find("Title/Label").GetComponent<TextMeshProUGUI>().text =
                                string.Format(Loc.GS("[RacingCareerPanel.MatchLevel]"), tName);
                            addedLevels.Add(levels[iIdx]);
                            // The title click toggles its level's rows; the handler captures the
                            // level and its own title object.
                            CustomHelper.AddListenerWithAudio(obj1.transform.Find("Title").GetComponent<Button>(), () =>
                            {
                                IsShowMatch((int)levels[iIdx], obj1);
                            });
                            matchTitleBtn.Add(obj1);
                        }


                        var obj = Instantiate(m_MatchItemRectTransform.gameObject, m_JoinMatchContentRectTransform);

                        addedLevels.Add(levels[iIdx]);
                        obj.transform.Find("NameLabel").GetComponent<TextMeshProUGUI>().text =
                            data[jInx].MatchName;
                        obj.transform.Find("PointLabel").GetComponent<TextMeshProUGUI>().text =
                            data[jInx].MatchPlace + Loc.GS("[LifePlayerCarRace.CarMatchT]");
                        // The level marker child is found by the enum's name, e.g. SignWorld for
                        // the World level.
                        obj.transform.Find($"Sign{levels[iIdx]}").gameObject.SetActive(true);
                        void SetBtn()=>ShowMatchInfo(data[jInx]);
                        CustomHelper.AddListenerWithAudio(obj.transform.Find("NameLabel/QueBtn").GetComponent<Button>(),SetBtn);

                        // A match already signed this year is found by GUID in YearsMatch; signed
                        // rows swap the sign-up button for a go panel.
                        var tempData = player.carRaceCore.CarRaceMatchData.YearsMatch.Find(o => o.Guid == data[jInx].GUID);
                        if (tempData != null)
                        {
                            obj.transform.Find("Btn").gameObject.SetActive(false);
                            obj.transform.Find("BlackBg").gameObject.SetActive(true);
                            // Going to a signed match opens the venue when the player is already
                            // in the match city, otherwise the destination chooser with arg true.
                            void Junp()
                            {
                                if (data[jInx].MatchPlace == player.CurrentCityName)
                                {
                                    CoreHotFix.UI.Open<RacingVenuePanel>(OpenMode.TopSwitch);

                                }
                                else
                                {
                                    CoreHotFix.UI.Open<ChooseDestinationPanel>(OpenMode.TopSwitch, arg:true);
                                }
                            }
                            CustomHelper.AddListenerWithAudio(obj.transform.Find("BlackBg/BtnGo").GetComponent<Button>(), Junp);
                            // A finished match keeps its row but shows the finished text, hides
                            // the go button and is masked.
                            if (tempData.MatchState == EnumCarRaceMatchState.Finish)
                            {
                                obj.transform.Find("BlackBg/Label").GetComponent<TextMeshProUGUI>().text = Loc.GS("[RacingCareerPanel.RaceMatchStateFinish]");
                                obj.transform.Find("BlackBg/BtnGo").gameObject.SetActive(false);
                                obj.transform.Find("Mask").gameObject.SetActive(true);
                            }
                        }
                        else if (player.carRaceCore.CarRaceMatchData.YearsMatch.Count >= 2)
                        {
                            obj.transform.Find("Mask").gameObject.SetActive(true);
                            obj.transform.Find("Btn").gameObject.SetActive(false);
                        }

                        CustomHelper.AddListenerWithAudio(obj.transform.Find("Btn").GetComponent<Button>(), () =>
                        {
                            if (player.carRaceCore.CarRaceMatchData.YearsMatch.Count >= 2)
                            {
                                DialogFactory.Dialog(EnumDialogType.NoticeDialog).SetTitle(Loc.GS("[RacingCareerPanel.SignToRaceMatch]")).AddText(Loc.GS("[RacingCareerPanel.SignMatchOut]")).Show(priorityType: EnumDialogPriorityType.Important, callback: AkEng.MainPlayNotify);
                                return;
                            }

                            // With c the car level's int value and m the match level's, entry is
                            // allowed when m <= c < m + 2, e.g. c = 2 passes m = 1 and m = 2 but
                            // not m = 0 or m = 3. A HighCarMatchWorld car with world rank 12 or
                            // better also passes any m with c < m + 2, which includes every level
                            // above its own.
                            if (((int)carL >= (int)data[jInx].RacingMatchLevel && (int)carL < (int)data[jInx].RacingMatchLevel + 2)//普通关系到高级关系
                            || (carL == RacingCarLevel.HighCarMatchWorld && player.carRaceCore.WorldRanK <= 12 && (int)carL < (int)data[jInx].RacingMatchLevel + 2))
                            {
                                // On sign-up the row is updated in place rather than rebuilt:
                                // button hidden, summary text redrawn, go panel shown and its
                                // listener attached.
                                LifePlayer.SignUpCarRace(player, data[jInx].GUID);
                                DialogFactory.Dialog(EnumDialogType.NoticeDialog).SetTitle(Loc.GS("[RacingCareerPanel.SignToRaceMatch]")).AddText(string.Format(Loc.GS("[RacingCareerPanel.SignMatchSucces]"), data[jInx].MatchName, data[jInx].MatchPlace), false, true).Show(priorityType: EnumDialogPriorityType.Important, callback: AkEng.MainPlayNotify);
                                obj.transform.Find("Btn").gameObject.SetActive(false);
                                RefreshMatchInfo();
                                obj.transform.Find("BlackBg").gameObject.SetActive(true);
                                CustomHelper.AddListenerWithAudio(obj.transform.Find("BlackBg/BtnGo").GetComponent<Button>(), () =>
                                {
                                    if (data[jInx].MatchPlace == player.CurrentCityName)
                                    {
                                        CoreHotFix.UI.Open<RacingVenuePanel>(OpenMode.TopSwitch);

                                    }
                                    else
                                    {
                                        CoreHotFix.UI.Open<ChooseDestinationPanel>(OpenMode.TopSwitch, arg: true);
                                    }
                                });
                                // Reaching two sign-ups rebuilds the whole list so the remaining
                                // rows are masked; CheckCanJoinMatch then runs again because
                                // matchTitleBtn was replaced.
                                if (player.carRaceCore.CarRaceMatchData.YearsMatch.Count >= 2)
                                {
                                    RefreshYearMatch();
                                    CheckCanJoinMatch();
                                }
                            }
                            else
                            {
                                DialogFactory.Dialog(EnumDialogType.NoticeDialog).SetTitle(Loc.GS("[RacingCareerPanel.SignToRaceMatch]")).AddText(Loc.GS("[RacingCareerPanel.CantSign]")).Show(priorityType: EnumDialogPriorityType.Important, callback: AkEng.MainPlayNotify);

                            }
                        });
                        // Each row is pooled under its level's int value so IsShowMatch can toggle
                        // the whole level at once.
                        if (!matchItempool.ContainsKey((int)levels[iIdx]))
                        {
                            matchItempool.Add((int)levels[iIdx], new List<GameObject>());
                        }
                        matchItempool[(int)levels[iIdx]].Add(obj);
                    }
                }
            }
        }

        /// <summary>
        /// Toggles all rows of one level by the first row's current state: visible rows are hidden
        /// and the title's UpIcon is set to 0 degrees, hidden rows are shown with 90 degrees. The
        /// list is then scrolled if it grew.
        /// </summary>
        void IsShowMatch(int idx, GameObject obj)
        {
            bool v = matchItempool[idx][0].gameObject.activeSelf;
            float r = v ? 0 : 90;
            obj.transform.Find("Title/UpIcon").rotation = Quaternion.Euler(new Vector3(0, 0, r));
            for (int i = 0; i < matchItempool[idx].Count; i++)
            {
                matchItempool[idx][i].SetActive(!v);
            }

            MoveCarMatchContent();
        }

        /// <summary>
        /// Decides which level groups stay open. The first eligible level in World, High, Mid, Di
        /// order keeps its rows as built and gets an interactable title; every other level,
        /// eligible or not, passes once through IsShowMatch, which flips its rows. Eligibility is
        /// the same test as in the sign-up handler.
        /// </summary>
        void CheckCanJoinMatch()
        {
            var carL = player.carRaceCore.RaceCarInfo.carLevel;

            List<EnumRacingMatchLevel> levels = new List<EnumRacingMatchLevel> { EnumRacingMatchLevel.World, EnumRacingMatchLevel.High, EnumRacingMatchLevel.Mid, EnumRacingMatchLevel.Di };
            bool IsExpansion = true;

            for (int i = 0; i < levels.Count; i++)
            {
                int carInt = (int)levels[i];
                if (((int)carL >= carInt && (int)carL < carInt + 2)
                    || (carL == RacingCarLevel.HighCarMatchWorld &&
                        player.carRaceCore.WorldRanK <= 12 && (int)carL < carInt + 2))
                {
                    // 3 - carInt picks this level's title when World..Di are numbered 3..0 and
                    // every level got a title, since titles are created in World, High, Mid, Di
                    // order.
                    matchTitleBtn[3 - carInt].transform.Find("Title").GetComponent<Button>().interactable = true;
                    if (!IsExpansion)
                    {
                        // IsExpansion is only true for the first eligible level, so later eligible
                        // levels are flipped like the ineligible ones.
                        IsShowMatch(carInt, matchTitleBtn[3 - carInt]);
                    }
                    IsExpansion = false;

                }
                else
                {
                    IsShowMatch(carInt, matchTitleBtn[3 - carInt]);
                }
            }

        }

        /// <summary>
        /// Fills and shows the match detail overlay. The first three rank results fill RankBg0..2;
        /// a fourth entry builds the punish label instead and ends the loop.
        /// </summary>
        void ShowMatchInfo(RacingMatchConfigure data)
        {
            m_MatchNameTextMeshProUGUI.text = data.MatchName;
            // The circle count is drawn large, followed by the localized lap unit.
            m_TurnsNumTextMeshProUGUI.text = string.Format("<size=160>{0}</size>{1}", data.CircleCount, Loc.GS("[RacingCareerPanel.CarRaceCircle]"));
            // All four level signs are hidden first, so only the one for this match's level int
            // value remains.
            for (int i = 0; i <= 3; i++)
            {
                m_MatchInfoTitleRectTransform.Find($"Sign{i}").gameObject.SetActive(false);
            }

            List<RaceMapConfig> mapDatas = carRaceDatabase.MapConfigs;
            m_MatchInfoTitleRectTransform.Find($"Sign{(int)data.RacingMatchLevel}").gameObject.SetActive(true);
            m_MatchPlaceTextMeshProUGUI.text = data.MatchPlace;

            // The track name comes from the match's first map GUID, looked up in the database map
            // list.
            string mapName = mapDatas.Find(o => o.GUID == data.RaceMaps[0]).MapName;
            m_TrackNameTextMeshProUGUI.text = Loc.GS("[RacingCareerPanel.CarMapInfo]") + mapName;

            m_MatchRuleLabelTextMeshProUGUI.text = GetJoinMatchLimitDes(data.RacingMatchLevel);

            for (int i = 0; i < data.RankResults.Count; i++)
            {
                var rankResult = data.RankResults[i];

                // Index 3 is the reward-and-penalty entry: each part is added only if its entry
                // exists, then the loop stops.
                if (i >= 3)
                {
                    //积分奖惩
                    var reward = rankResult.racingMatchRewards.Find(o =>
                        o.RacingMatchResult == EnumRacingMatchResult.Victory);
                    var punish = rankResult.racingMatchRewards.Find(o =>
                        o.RacingMatchResult == EnumRacingMatchResult.Failure);
                    string rewardValue = string.Empty;
                    string punishValue = string.Empty;
                    if (reward != null)
                    {
                        rewardValue = String.Format("{0}{1}", Loc.GS("[RacingCareerPanel.CarRaceIntegral]"),reward.Value.x);
                    }
                    if (punish != null)
                    {
                        punishValue = String.Format("{0}{1}", Loc.GS("[RacingCareerPanel.CarRaceBonus]"), punish.Value.x);
                    }
                    m_PunishLabelTextMeshProUGUI.text = rewardValue + punishValue;
                    break;
                }
                // Each of the first three rank entries needs both a Victory and a Failure reward.
                // The Failure value goes to the Bonus label with a currency sign and the Victory
                // value to the Integral label.
                int cash = rankResult.racingMatchRewards.Find(o=> o.RacingMatchResult == EnumRacingMatchResult.Victory).Value.x;
                int integral = rankResult.racingMatchRewards.Find(o => o.RacingMatchResult == EnumRacingMatchResult.Failure).Value.x;
                m_MatchInfoRootRectTransform.Find($"Root/RankBg{i}/Bonus").GetComponent<TextMeshProUGUI>().text = "￥" + CustomHelper.MoneyFormat(integral);
                m_MatchInfoRootRectTransform.Find($"Root/RankBg{i}/Integral").GetComponent<TextMeshProUGUI>().text = CustomHelper.MoneyFormat(cash) ?? "";
            }

            // With three or fewer rank entries the index-3 branch never runs, so a fixed
            // last-place text fills the punish label.
            if (data.RankResults.Count <= 3)
            {
                m_PunishLabelTextMeshProUGUI.text = Loc.GS("[RacingCareerPanel.LastPunish]");
            }

            //显示比赛记录
            var dat = player.carRaceCore.CarRaceMatchData;
            var totalLabel = m_MatchInfoRootRectTransform.Find("Root/TotalLabel").GetComponent<TextMeshProUGUI>();
            var circleLabel = m_MatchInfoRootRectTransform.Find("Root/CircleLabel").GetComponent<TextMeshProUGUI>();
            totalLabel.text = string.Format("赛事最快用时：{0}","暂无");
            circleLabel.text = string.Format("赛事最快圈速：{0}","暂无");
            // Best total time and best lap are looked up by match GUID; without a record the
            // default texts stay.
            if (dat.RaceMatchTotalTime.ContainsKey(data.GUID))
            {
                totalLabel.text = string.Format("赛事最快用时：{0}",
                    CustomHelper.GetTimeDisplay(dat.RaceMatchTotalTime[data.GUID]));
            }
            if (dat.RaceMatchCircleTime.ContainsKey(data.GUID))
            {
                circleLabel.text = string.Format("赛事最快圈速：{0}",
                    CustomHelper.GetTimeDisplay(dat.RaceMatchCircleTime[data.GUID]));
            }

            m_MatchInfoRootRectTransform.gameObject.SetActive(true);
        }

        /// <summary>
        /// World adds the rank-limit line to the High rule text; an unlisted level returns an empty
        /// string.
        /// </summary>
        private string GetJoinMatchLimitDes(EnumRacingMatchLevel level)
        {
            switch (level)
            {
                case EnumRacingMatchLevel.Di:
                    return Loc.GS("[RacingCareerPanel.MatchRule1]");
                case EnumRacingMatchLevel.Mid:
                    return Loc.GS("[RacingCareerPanel.MatchRule2]");
                case EnumRacingMatchLevel.High:
                    return Loc.GS("[RacingCareerPanel.MatchRule3]");
                case EnumRacingMatchLevel.World:
                    return Loc.GS("[RacingCareerPanel.MatchRule3]") + Loc.GS("[RacingCareerPanel.RankLess12]");
            }
            return string.Empty;
        }

        /// <summary>
        /// The up icons on both pages show only while some pending research is an
        /// UpgradeCombinedAbility entry, which only the frame upgrade in
        /// RefreshCarQualityAndResearchLv records.
        /// </summary>
        void RefreshUpIcon()
        {
            var colst = player.carRaceCore.RaceCarInfo.Performance.RaceCarTipResearchData.Find(o => o.eventCarRaceCareer == EnumEventCarRaceCareer.UpgradeCombinedAbility);
            if (colst != null)
            {
                m_UpIconImage.gameObject.SetActive(true);
                m_PUpIconImage.gameObject.SetActive(true);
            }
            else
            {
                m_UpIconImage.gameObject.SetActive(false);
                m_PUpIconImage.gameObject.SetActive(false);
            }
        }


        /// <summary>
        /// Fills the performance page header: name, level, research state, HP bars, combined level
        /// as Speed + Durability values, budget, personal money, and the speed and durability
        /// grids.
        /// </summary>
        void RefreshPreMainInfo()
        {
            var carInfo = player.GetRaceCarInfo();
            var performance = carInfo.Performance;
            m_PNameLabelTextMeshProUGUI.text = player.GetRaceCarInfo().CarName + "<size=22>("+ player.GetRaceCarInfo().CarTypeName+ ")</size>";
            m_PLevelLabelTextMeshProUGUI.text = string.Format(Loc.GS("[RacingCareerPanel.CarLevel]"), player.carRaceCore.RaceCarInfo.carLevel);
            RefreshCarResearchStateLabel();
            SetDurability();
            int dur = player.GetRaceCarInfo().CurDurableLifeValue.Value;
            
            m_MainLevelLabelTextMeshProUGUI.text = $"{performance.Speed.Value + performance.Durability.Value}{Loc.GS("[RacingCareerPanel.CarInfoLevelL]")}";
            m_PBudgetTextMeshProUGUI.text = Loc.GS("[RacingCareerPanel.RNowRaceBudget]") + $"：{CustomHelper.MoneyFormat(player.carRaceCore.Contract.RaceBudget.Value)}";
            m_PMoneyTextMeshProUGUI.text = CustomHelper.MoneyFormat(LifePlayer.SelfPlayer.Money.Value);
            // 8 is the grid width; RefreshCarQualityAndResearchLv also treats a Durability Max of
            // 8 as the top.
            SetSpeedOrDurGrid(true, performance.Speed.Value, performance.Speed.Max,8);
            SetSpeedOrDurGrid(false, performance.Durability.Value, performance.Durability.Max,8);

            // The listener is set anew on every refresh of this page.
            m_SysMainBtnButton.onClick.RemoveAllListeners();
            // This button toggles pool 0, the main section.
            CustomHelper.AddListenerWithAudio(m_SysMainBtnButton, () =>
            {
                IsShowItems(0);
            });
        }

        /// <summary>
        /// Creates every car-management row once, in the pool order carItempool relies on, then
        /// hides all rows. ShowCarMgrPanel rewrites each row through RefreshAllCarResearchItems
        /// before the page is shown, so the texts and actions set here only hold until then.
        /// </summary>
        void InitCarMgrItem()
        {
            var playCarAbiData = player.carRaceCore.RaceCarInfo.Performance;

            // Placeholder cost for rows 0 and 1 of pool 0, which RefreshFixRaceCarBtn and
            // RefreshCarQualityAndResearchLv overwrite.
            int cost = 25000;
            CreateCarItem(Loc.GS("[RacingCareerPanel.CarLevel]"), CustomHelper.MoneyFormat(cost) + Loc.GS("[Constant.LocStr.Yuan]"), string.Empty, () =>
            {
                DialogFactory.Dialog(EnumDialogType.NoticeDialog, EnumDialogStyle.Red).SetTitle(Loc.GS("[RacingCareerPanel.FixCar]")).AddText(Loc.GS("[RacingCareerPanel.NotNeedFixCar]")).Show(priorityType: EnumDialogPriorityType.Important, callback: AkEng.MainPlayNotify);
            }, false, false, false, null, 0);
            CreateCarItem(string.Empty, CustomHelper.MoneyFormat(cost) + Loc.GS("[Constant.LocStr.Yuan]"), string.Empty, () =>
            {
                DialogFactory.Dialog(EnumDialogType.NoticeDialog, EnumDialogStyle.Red).SetTitle("").AddText(string.Format(Loc.GS("[RacingCareerPanel.NotNeedFixCar]"), 8)).Show(priorityType: EnumDialogPriorityType.Important, callback: AkEng.MainPlayNotify);
            }, false, false, false, null, 0);
            for (int i = 0; i < carModuleConfigures[0].CarModuleConfigureTips.Count; i++)
            {
                var data = carModuleConfigures[0].CarModuleConfigureTips[i];

                // The project shown is the one whose NeedValue equals the ability's current value;
                // when none matches, the one for value - 1 is used, e.g. ability 5 with projects
                // for 0..4 shows the value-4 project.
                var upProject =
                    data.levelUpProjectConfigures.Find((o) => { return o.NeedValue == GetPerformanceConfigureValue(data.racingCarAbility); });
                if (upProject == null)
                {
                    upProject =
                        data.levelUpProjectConfigures.Find((o) => { return o.NeedValue == GetPerformanceConfigureValue(data.racingCarAbility) - 1; });
                }
                CreateCarItem(upProject.Name, CustomHelper.MoneyFormat(upProject.Cost) + Loc.GS("[Constant.LocStr.Yuan]"), string.Format(Loc.GS("[SelectPaywayUIGroupLogic.schoolYear]"), upProject.NeedTime), () =>
                {
                }, true, false, false, null, 0);

            }

            //导航
            carSystemNavigation = Instantiate(m_CarSystemItemRectTransform.gameObject, m_CarPerformanceContentRectTransform);
            // The navigation header is cloned after the main rows, so in the content layout it
            // sits between them and the navigation rows. Its LV is the sum of the two sub-levels,
            // e.g. Lv2 and Lv3 show LV5, the same text RefreshCarSystemUILevelInfo writes later.
            carSystemNavigation.transform.Find("PTitleItem/PTitleItem").GetComponent<TextMeshProUGUI>().text = carModuleConfigures[1].ComName;
            carSystemNavigation.transform.Find("SystemBg/SysName").GetComponent<TextMeshProUGUI>().text = carModuleConfigures[1].InfoName;
            carSystemNavigation.transform.Find("PTitleItem/Icon0").gameObject.SetActive(true);
            carSystemNavigation.transform.Find("SystemBg/SysDes").GetComponent<TextMeshProUGUI>().text = $"{Loc.GS("[RacingCareerPanel.NavigationCost]")}Lv{playCarAbiData.NavigationCost.Value}   {Loc.GS("[RacingCareerPanel.NavigationDuration]")}Lv{playCarAbiData.NavigationDuration.Value}";
            carSystemNavigation.transform.Find("SystemBg/LvLabel").GetComponent<TextMeshProUGUI>().text = $"<size=32>LV</size>{playCarAbiData.NavigationCost.Value + playCarAbiData.NavigationDuration.Value}";
            // The header button toggles pool 1.
            CustomHelper.AddListenerWithAudio(carSystemNavigation.transform.Find("PTitleItem/Btn").GetComponent<Button>(), () => 
            {
                IsShowItems(1);
            });
            // Module 1 rows go to pool 1 (last argument), one per tip, in configuration order.
            for (int i = 0; i < carModuleConfigures[1].CarModuleConfigureTips.Count; i++)
            {
                var data = carModuleConfigures[1].CarModuleConfigureTips[i];

                var upProject =
                    data.levelUpProjectConfigures.Find((o) => { return o.NeedValue == GetPerformanceConfigureValue(data.racingCarAbility); });
                if(upProject==null)
                {
                    upProject =
                        data.levelUpProjectConfigures.Find((o) => { return o.NeedValue == GetPerformanceConfigureValue(data.racingCarAbility) - 1; });
                }
                CreateCarItem(upProject.Name, CustomHelper.MoneyFormat(upProject.Cost) + Loc.GS("[Constant.LocStr.Yuan]"), string.Format(Loc.GS("[SelectPaywayUIGroupLogic.schoolYear]"), upProject.NeedTime), () =>
                {
                    GetPerformanceConfigureAction(data.racingCarAbility, upProject.NeedTime,upProject.Name, upProject.Value);
                    if (upProject.NeedTime < 1)
                    {
                        DialogFactory.Dialog(EnumDialogType.NoticeDialog).SetTitle(Loc.GS("[RacingCareerPanel.Research]")).AddText(Loc.GS("[RacingCareerPanel.ResearchEnd]")).Show(priorityType: EnumDialogPriorityType.Important, callback: AkEng.MainPlayNotify);
                    }
                    else
                    {
                        DialogFactory.Dialog(EnumDialogType.NoticeDialog).SetTitle(Loc.GS("[RacingCareerPanel.Research]")).AddText(Loc.GS("[RacingCareerPanel.Researching]")).Show(priorityType: EnumDialogPriorityType.Important, callback: AkEng.MainPlayNotify);
                    }
                }, true, false, false, null, 1);

            }


            //喷气
            carSystemSpray = Instantiate(m_CarSystemItemRectTransform.gameObject, m_CarPerformanceContentRectTransform);
            // The spray header follows the same pattern for module 2 and pool 2.
            carSystemSpray.transform.Find("PTitleItem/PTitleItem").GetComponent<TextMeshProUGUI>().text = carModuleConfigures[2].ComName;
            carSystemSpray.transform.Find("SystemBg/SysName").GetComponent<TextMeshProUGUI>().text = carModuleConfigures[2].InfoName;
            carSystemSpray.transform.Find("PTitleItem/Icon1").gameObject.SetActive(true);
            carSystemSpray.transform.Find("SystemBg/SysDes").GetComponent<TextMeshProUGUI>().text = $" {Loc.GS("[RacingCareerPanel.SprayCool]")}Lv{playCarAbiData.SprayCool.Value}   {Loc.GS("[RacingCareerPanel.SprayDuration]")}Lv{playCarAbiData.SprayDuration.Value}";
            carSystemSpray.transform.Find("SystemBg/LvLabel").GetComponent<TextMeshProUGUI>().text = $"<size=32>LV</size>{playCarAbiData.SprayCool.Value + playCarAbiData.SprayDuration.Value}";
            CustomHelper.AddListenerWithAudio(carSystemSpray.transform.Find("PTitleItem/Btn").GetComponent<Button>(), () =>
            {
                IsShowItems(2);
            });
            for (int i = 0; i < carModuleConfigures[2].CarModuleConfigureTips.Count; i++)
            {
                var data = carModuleConfigures[2].CarModuleConfigureTips[i];

                var upProject =
                    data.levelUpProjectConfigures.Find((o) => { return o.NeedValue == GetPerformanceConfigureValue(data.racingCarAbility); });
                if (upProject == null)
                {
                    upProject =
                        data.levelUpProjectConfigures.Find((o) => { return o.NeedValue == GetPerformanceConfigureValue(data.racingCarAbility) - 1; });
                }
                CreateCarItem(upProject.Name, CustomHelper.MoneyFormat(upProject.Cost) + Loc.GS("[Constant.LocStr.Yuan]"), string.Format(Loc.GS("[SelectPaywayUIGroupLogic.schoolYear]"), upProject.NeedTime), () =>
                {
                    GetPerformanceConfigureAction(data.racingCarAbility, upProject.NeedTime, upProject.Name, upProject.Value);
                    if (upProject.NeedTime < 1)
                    {
                        DialogFactory.Dialog(EnumDialogType.NoticeDialog).SetTitle(Loc.GS("[RacingCareerPanel.Research]")).AddText(Loc.GS("[RacingCareerPanel.ResearchEnd]")).Show(priorityType: EnumDialogPriorityType.Important, callback: AkEng.MainPlayNotify);
                    }
                    else
                    {
                        DialogFactory.Dialog(EnumDialogType.NoticeDialog).SetTitle(Loc.GS("[RacingCareerPanel.Research]")).AddText(Loc.GS("[RacingCareerPanel.Researching]")).Show(priorityType: EnumDialogPriorityType.Important, callback: AkEng.MainPlayNotify);
                    }
                }, true, false, false, null, 2);

            }

            //整理收纳即可
            HideAllItems();


        }

        /// <summary>
        /// 创建车辆管理项
        /// </summary>
        void CreateCarItem(string name, string state, string time, Action action, bool Icon0 = false, bool Icon1 = false, bool black = false,GameObject obj1= null,int idx=-1)
        {
            if (obj1 == null)
            {
                 // The clone goes into the performance content; with idx -1 it is created but not
                 // pooled.
                 obj1 = Instantiate(m_LevelUpItemRectTransform.gameObject, m_CarPerformanceContentRectTransform);
                 // With a row passed in, idx is ignored and that row is rewritten in place.
                 if (idx != -1)
                 {
                     carItempool[idx].Add(obj1);
                 }

            }
            obj1.transform.Find("Name").GetComponent<TextMeshProUGUI>().text = name;
            obj1.transform.Find("State").GetComponent<TextMeshProUGUI>().text = state;
            obj1.transform.Find("Time").GetComponent<TextMeshProUGUI>().text = time;
            // A reused row drops its earlier action.
            obj1.GetComponent<Button>().onClick.RemoveAllListeners();
            // action may be null for Max and blacked-out rows; the wrapper's ?.Invoke then makes a
            // click do nothing.
            CustomHelper.AddListenerWithAudio(obj1.GetComponent<Button>(),()=>
            {
                action?.Invoke();
            });
            // black both disables the button and shows the Black overlay; Icon0 and Icon1 are set
            // independently of it.
            obj1.GetComponent<Button>().interactable = !black;
            obj1.transform.Find("Icon0").gameObject.SetActive(Icon0);
            obj1.transform.Find("Icon1").gameObject.SetActive(Icon1);
            obj1.transform.Find("Black").gameObject.SetActive(black);


        }

        /// <summary>
        /// Returns the current value of the ability a module tip upgrades; an unlisted ability
        /// falls back to Speed.
        /// </summary>
        int GetPerformanceConfigureValue(RacingCarAbility carAbility)
        {
            switch (carAbility)
            {
                case RacingCarAbility.Speed:
                    return player.carRaceCore.RaceCarInfo.Performance.Speed.Value;
                case RacingCarAbility.Dur:
                    return player.carRaceCore.RaceCarInfo.Performance.Durability.Value;
                case RacingCarAbility.NavigationCost:
                    return player.carRaceCore.RaceCarInfo.Performance.NavigationCost.Value;
                case RacingCarAbility.NavigationUrray:
                    return player.carRaceCore.RaceCarInfo.Performance.NavigationDuration.Value;
                case RacingCarAbility.SprayCool:
                    return player.carRaceCore.RaceCarInfo.Performance.SprayCool.Value;
                case RacingCarAbility.SprayDurTime:
                    return player.carRaceCore.RaceCarInfo.Performance.SprayDuration.Value;
            }

            return player.carRaceCore.RaceCarInfo.Performance.Speed.Value;
        }

        /// <summary>
        /// Builds, without running, the change for one upgrade project. With years below 1 the
        /// returned action raises the matching performance stat by 1 at once; otherwise it records
        /// a research tip with the years, project name, event type and value. The caller must
        /// invoke the result, as the pay callbacks in RefreshAllCarResearchItems do.
        /// </summary>
        Action GetPerformanceConfigureAction(RacingCarAbility carAbility, int years,string name, int value)
        {
            if (years < 1)
            {
                switch (carAbility)
                {
                    case RacingCarAbility.Speed:
                        return () =>
                        {
                            LifePlayer.ChangeRaceCarPerformance(player, 1, EnumEventCarRaceCareer.ChangeCarSpeed);
                        };
                    case RacingCarAbility.Dur:
                        return () =>
                        {
                            LifePlayer.ChangeRaceCarPerformance(player, 1, EnumEventCarRaceCareer.ChangeCarSpeedDur);
                        };
                    case RacingCarAbility.NavigationCost:
                        return () =>
                        {
                            LifePlayer.ChangeRaceCarPerformance(player, 1, EnumEventCarRaceCareer.ChangeNavigationCost);
                        };
                    case RacingCarAbility.NavigationUrray:
                        return () =>
                        {
                            LifePlayer.ChangeRaceCarPerformance(player, 1, EnumEventCarRaceCareer.ChangeNavigationUrray);
                        };
                    case RacingCarAbility.SprayCool:
                        return () =>
                        {
                            LifePlayer.ChangeRaceCarPerformance(player, 1, EnumEventCarRaceCareer.ChangeSprayValue);
                        };
                    case RacingCarAbility.SprayDurTime:
                        return () =>
                        {
                            LifePlayer.ChangeRaceCarPerformance(player, 1, EnumEventCarRaceCareer.ChangeSprayDur);
                        };
                }
                // An unlisted ability falls back to an immediate speed change.
                return () =>
                {
                    LifePlayer.ChangeRaceCarPerformance(player, 1, EnumEventCarRaceCareer.ChangeCarSpeed);
                };

            }
            else
            {
                switch (carAbility)
                {
                    case RacingCarAbility.Speed:
                        return () =>
                        {
                            LifePlayer.RecordRaceCarResearchTip(player, years, name, EnumEventCarRaceCareer.ChangeCarSpeed, value);
                        };
                    case RacingCarAbility.Dur:
                        return () =>
                        {
                            LifePlayer.RecordRaceCarResearchTip(player, years, name, EnumEventCarRaceCareer.ChangeCarSpeedDur, value);
                        };
                    case RacingCarAbility.NavigationCost:
                        return () =>
                        {
                            LifePlayer.RecordRaceCarResearchTip(player, years, name, EnumEventCarRaceCareer.ChangeNavigationCost, value);
                        };
                    case RacingCarAbility.NavigationUrray:
                        return () =>
                        {
                            LifePlayer.RecordRaceCarResearchTip(player, years, name, EnumEventCarRaceCareer.ChangeNavigationUrray, value);
                        };
                    case RacingCarAbility.SprayCool:
                        return () =>
                        {
                            LifePlayer.RecordRaceCarResearchTip(player, years, name, EnumEventCarRaceCareer.ChangeSprayValue, value);
                        };
                    case RacingCarAbility.SprayDurTime:
                        return () =>
                        {
                            LifePlayer.RecordRaceCarResearchTip(player, years, name, EnumEventCarRaceCareer.ChangeSprayDur, value);
                        };
                }
                // An unlisted ability falls back to a recorded spray-duration research.
                return () =>
                {
                    LifePlayer.RecordRaceCarResearchTip(player, years, name, EnumEventCarRaceCareer.ChangeSprayDur, value);
                };
            }
        }

        /// <summary>
        /// Redraws one stat grid: cur filled cells, then lim - cur empty cells, then maxLim - lim
        /// locked cells, e.g. cur 3, lim 5, maxLim 8 gives 3 + 2 + 3 = 8 cells. A count that comes
        /// out negative just skips its loop.
        /// </summary>
        void SetSpeedOrDurGrid(bool isSpeed, int cur, int lim,int maxLim)
        {

            if (isSpeed)
            {
                CustomHelper.ClearChilds(m_SpeedContentRectTransform);
                for (int i = 0; i < cur; i++)
                {
                    Instantiate(m_Speed0RectTransform.gameObject, m_SpeedContentRectTransform);
                }

                for (int i = 0; i < lim-cur; i++)
                {
                    Instantiate(m_Speed1RectTransform.gameObject, m_SpeedContentRectTransform);
                }
                for (int i = 0; i < maxLim - lim; i++)
                {
                    Instantiate(m_LimitRectTransform.gameObject, m_SpeedContentRectTransform);
                }
            }
            else
            {
                CustomHelper.ClearChilds(m_DurContentRectTransform);

                for (int i = 0; i < cur; i++)
                {
                    Instantiate(m_Dur0RectTransform.gameObject, m_DurContentRectTransform);
                }

                for (int i = 0; i < lim-cur; i++)
                {
                    Instantiate(m_Dur1RectTransform.gameObject, m_DurContentRectTransform);
                }
                for (int i = 0; i < maxLim - lim; i++)
                {
                    Instantiate(m_LimitRectTransform.gameObject, m_DurContentRectTransform);
                }
            }

        }

        void IsShowItems(int idx)
        {
            // Every row of the pool follows the first row's flipped state, so the pool must not be
            // empty.
            bool v = !carItempool[idx][0].activeSelf;
            for (int i = 0; i < carItempool[idx].Count; i++)
            {
                carItempool[idx][i].SetActive(v);
            }
            // Pools 0 and 2 swap their open/closed icons; pool 1 has no icon change.
            switch (idx)
            {
                case 0:
                    m_SysMainBtnButton.transform.parent.Find("Btnicon0").gameObject.SetActive(!v);
                    m_SysMainBtnButton.transform.parent.Find("Btnicon1").gameObject.SetActive(v);
                    break;
                case 1:
                    break;
                case 2:
                    carSystemSpray.transform.Find("PTitleItem/BtnIcon0").gameObject.SetActive(!v);
                    carSystemSpray.transform.Find("PTitleItem/BtnIcon1").gameObject.SetActive(v);
                    break;
            }
            // The content is scrolled after the toggle if it outgrew the view.
            MoveCarPerformanceContent();
        }

        /// <summary>
        /// Deactivates every pooled row; the two headers are not in the pools and stay as they are.
        /// </summary>
        void HideAllItems()
        {
            foreach (var item in carItempool)
            {
                for (int i = 0; i < item.Value.Count; i++)
                {
                    item.Value[i].SetActive(false);
                }
            }
        }


        /// <summary>
        /// Rewrites every pooled tip row from current performance and pending research, then
        /// redraws the repair row, header, frame row and research line. For each tip the project is
        /// the one whose NeedValue equals the current ability value; no match shows a blacked-out
        /// Max row with no action. isResearched means a pending research tip carries the project's
        /// name; isResearch also counts the module's research flag and blacks out the row.
        /// </summary>
        void RefreshAllCarResearchItems()
        {
            var listCarResearchItem = player.GetRaceCarInfo().Performance.RaceCarTipResearchData;
            var playCarAbiData = player.carRaceCore.RaceCarInfo.Performance;

            //车身
            for (int i = 0; i < carModuleConfigures[0].CarModuleConfigureTips.Count; i++)
            {
                int idx = i;

                var data = carModuleConfigures[0].CarModuleConfigureTips[idx];
                var upProject =
                    data.levelUpProjectConfigures.Find((o) =>
                    {
                        return o.NeedValue == GetPerformanceConfigureValue(data.racingCarAbility);
                    });

                var maxName = data.TipName + "Max";

                if (upProject == null)
                {
                    // Pool 0 tip rows start at index 2, after the repair and frame rows; the last
                    // argument is ignored because a row is passed.
                    CreateCarItem(maxName, "__", "__", null, false, true, true, carItempool[0][idx + 2],1);
                }
                else
                {
                    //研究中或者研究过
                    bool isResearch = listCarResearchItem.Find((o) => o.name == upProject.Name) != null ||
                                      Life.CurrentLife.IsBehaviorTriggered($"YaersResearchCarBody{idx}");
                    // Each tip of this module has its own YaersResearchCarBody{idx} flag, so its
                    // tips can be researched separately, while navigation and spray each share one
                    // flag for the whole module.
                    bool isResearched = listCarResearchItem.Find((o) => o.name == upProject.Name) != null;
                    CreateCarItem(upProject.Name, CustomHelper.MoneyFormat(upProject.Cost) + Loc.GS("[Constant.LocStr.Yuan]"),
                        string.Format(Loc.GS("[SelectPaywayUIGroupLogic.schoolYear]"), upProject.NeedTime), () =>
                        {
                            //对于预定升级项目的操作
                            if (Life.CurrentLife.IsBehaviorTriggered($"YaersResearchCarBody{idx}"))
                            {
                                DialogFactory.Dialog(EnumDialogType.NoticeDialog).SetTitle(Loc.GS("[RacingCareerPanel.Research]")).AddText(Loc.GS("[RacingCareerPanel.ResearchCarBodyear]")).Show(priorityType: EnumDialogPriorityType.Important, callback: AkEng.MainPlayNotify);
                            }
                            else if (DurOrSpeedNeedUpLimit(data.racingCarAbility))
                            {
                                // A tip whose stat already equals its Max is refused before any
                                // payment; the navigation and spray rows have no such check.
                                DialogFactory.Dialog(EnumDialogType.NoticeDialog).SetTitle(Loc.GS("[RacingCareerPanel.Research]")).AddText(Loc.GS("[RacingCareerPanel.ResearchCarBodUpLimit]")).Show(priorityType: EnumDialogPriorityType.Important, callback: AkEng.MainPlayNotify);
                            }
                            else
                            {
                                ShowPayDia(upProject.Cost, () => 
                                {
                                    // The action is built and invoked in one step; its NeedTime
                                    // decides between an immediate change and a recorded research.
                                    GetPerformanceConfigureAction(data.racingCarAbility, upProject.NeedTime, upProject.Name,upProject.Value)();
                                    if (upProject.NeedTime < 1)
                                    {
                                        DialogFactory.Dialog(EnumDialogType.NoticeDialog).SetTitle(Loc.GS("[RacingCareerPanel.Research]")).AddText(upProject.Name + Loc.GS("[RacingCareerPanel.ResearchEnd]"), false, true).Show(priorityType: EnumDialogPriorityType.Important, callback: AkEng.MainPlayNotify);
                                    }
                                    else
                                    {
                                        DialogFactory.Dialog(EnumDialogType.NoticeDialog).SetTitle(Loc.GS("[RacingCareerPanel.Research]")).AddText(upProject.Name + Loc.GS("[RacingCareerPanel.Researching]"), false, true).Show(priorityType: EnumDialogPriorityType.Important, callback: AkEng.MainPlayNotify);
                                    }
                                    // After payment the tip's flag is set and every row is
                                    // rebuilt, which blacks this one out.
                                    Life.CurrentLife.TriggerBehavior($"YaersResearchCarBody{idx}");
                                    RefreshAllCarResearchItems();

                                },string.Format(Loc.GS("[RacingCareerPanel.ResearchTipInfo]"),upProject.Name,data.TipName));

                            }
                        },!isResearched, isResearched, isResearch,carItempool[0][idx+2],1);

                }


            }

            //导航/喷气

            for (int i = 0; i < carModuleConfigures[1].CarModuleConfigureTips.Count; i++)
            {
                int idx = i;

                var data = carModuleConfigures[1].CarModuleConfigureTips[idx];
                var upProject =
                    data.levelUpProjectConfigures.Find((o) =>
                    {
                        return o.NeedValue == GetPerformanceConfigureValue(data.racingCarAbility);
                    });

                var maxName = data.TipName + "Max";

                if (upProject == null)
                {
                    // Navigation rows map one-to-one onto pool 1 in configuration order.
                    CreateCarItem(maxName, "__", "__", null, false, true, true, carItempool[1][idx], 1);
                }
                else
                {
                    //研究中或者研究过
                    bool isResearch = listCarResearchItem.Find((o) => o.name == upProject.Name) != null || Life.CurrentLife.IsBehaviorTriggered("YaersResearchNavigation");
                    // YaersResearchNavigation covers all navigation tips, so starting one blacks
                    // out the others on the rebuild that follows.
                    bool isResearched = listCarResearchItem.Find((o) => o.name == upProject.Name) != null;
                    CreateCarItem(upProject.Name, CustomHelper.MoneyFormat(upProject.Cost) + Loc.GS("[Constant.LocStr.Yuan]"), string.Format(Loc.GS("[SelectPaywayUIGroupLogic.schoolYear]"), upProject.NeedTime), () =>
                    {
                        //对于预定升级项目的操作
                        if (Life.CurrentLife.IsBehaviorTriggered("YaersResearchNavigation"))
                        {
                            DialogFactory.Dialog(EnumDialogType.NoticeDialog).SetTitle(Loc.GS("[RacingCareerPanel.Research]")).AddText(string.Format(Loc.GS("[RacingCareerPanel.ResearchCarModular]"),carModuleConfigures[1].ComName)).Show(priorityType: EnumDialogPriorityType.Important, callback: AkEng.MainPlayNotify);
                        }
                        else
                        {
                            ShowPayDia(upProject.Cost, () =>
                            {
                                GetPerformanceConfigureAction(data.racingCarAbility, upProject.NeedTime, upProject.Name, upProject.Value)();
                                if (upProject.NeedTime < 1)
                                {
                                        DialogFactory.Dialog(EnumDialogType.NoticeDialog).SetTitle(Loc.GS("[RacingCareerPanel.Research]")).AddText(upProject.Name+Loc.GS("[RacingCareerPanel.ResearchEnd]") +"，"+data.TipName+ Loc.GS("[RacingCareerPanel.ResearchCarModularLUp]"), false, true).Show(priorityType: EnumDialogPriorityType.Important, callback: AkEng.MainPlayNotify);
                                }
                                else
                                {
                                        DialogFactory.Dialog(EnumDialogType.NoticeDialog).SetTitle(Loc.GS("[RacingCareerPanel.Research]")).AddText(upProject.Name + Loc.GS("[RacingCareerPanel.Researching]"), false, true).Show(priorityType:EnumDialogPriorityType.Important,callback:AkEng.MainPlayNotify);
                                }
                                // Setting the shared flag before the rebuild is what blacks out
                                // the whole module.
                                Life.CurrentLife.TriggerBehavior("YaersResearchNavigation");
                                RefreshAllCarResearchItems();

                            },string.Format(Loc.GS("[RacingCareerPanel.ResearchTipInfo]"),upProject.Name,data.TipName));

                        }
                    }, !isResearched, isResearched, isResearch, carItempool[1][idx], 1);
                }


            }

            for (int i = 0; i < carModuleConfigures[2].CarModuleConfigureTips.Count; i++)
            {
                int idx = i;

                var data = carModuleConfigures[2].CarModuleConfigureTips[idx];
                var upProject =
                    data.levelUpProjectConfigures.Find((o) =>
                    {
                        return o.NeedValue == GetPerformanceConfigureValue(data.racingCarAbility);
                    });

                var maxName = data.TipName + "Max";
                if (upProject == null)
                {
                    // Spray rows map one-to-one onto pool 2, sharing the YaersResearchSpray flag
                    // in the same way.
                    CreateCarItem(maxName, "__", "__", null, false, true, true, carItempool[2][idx], 1);
                }
                else
                {

                    //研究中或者研究过
                    bool isResearch = listCarResearchItem.Find((o) => o.name == upProject.Name) != null || Life.CurrentLife.IsBehaviorTriggered("YaersResearchSpray");
                    bool isResearched = listCarResearchItem.Find((o) => o.name == upProject.Name) != null;
                    CreateCarItem(upProject.Name, CustomHelper.MoneyFormat(upProject.Cost) + Loc.GS("[Constant.LocStr.Yuan]"), string.Format(Loc.GS("[SelectPaywayUIGroupLogic.schoolYear]"), upProject.NeedTime), () =>
                    {
                        //对于预定升级项目的操作
                        if (Life.CurrentLife.IsBehaviorTriggered("YaersResearchSpray"))
                        {
                            DialogFactory.Dialog(EnumDialogType.NoticeDialog).SetTitle(Loc.GS("[RacingCareerPanel.Research]")).AddText(string.Format(Loc.GS("[RacingCareerPanel.ResearchCarModular]"), carModuleConfigures[2].ComName)).Show(priorityType: EnumDialogPriorityType.Important, callback: AkEng.MainPlayNotify);
                        }
                        else
                        {
                            ShowPayDia(upProject.Cost, () =>
                            {
                                GetPerformanceConfigureAction(data.racingCarAbility, upProject.NeedTime, upProject.Name, upProject.Value)();
                                if (upProject.NeedTime < 1)
                                {
                                    DialogFactory.Dialog(EnumDialogType.NoticeDialog).SetTitle(Loc.GS("[RacingCareerPanel.Research]")).AddText(upProject.Name+Loc.GS("[RacingCareerPanel.ResearchEnd]") + "，" + data.TipName + Loc.GS("[RacingCareerPanel.ResearchCarModularLUp]"), false, true).Show(priorityType: EnumDialogPriorityType.Important, callback: AkEng.MainPlayNotify);
                                }
                                else
                                {
                                    DialogFactory.Dialog(EnumDialogType.NoticeDialog).SetTitle(Loc.GS("[RacingCareerPanel.Research]")).AddText(upProject.Name + Loc.GS("[RacingCareerPanel.Researching]"), false, true).Show(priorityType: EnumDialogPriorityType.Important, callback: AkEng.MainPlayNotify);
                                }
                                Life.CurrentLife.TriggerBehavior("YaersResearchSpray");
                                RefreshAllCarResearchItems();
                            },string.Format(Loc.GS("[RacingCareerPanel.ResearchTipInfo]"),upProject.Name,data.TipName));

                        }
                    },!isResearched, isResearched, isResearch, carItempool[2][idx], 1);
                }


            }
            // Rows 0 and 1 of pool 0 are redrawn after the tip rows; RefreshPreMainInfo also
            // re-binds the main section button.
            RefreshFixRaceCarBtn();
            RefreshPreMainInfo();
            RefreshCarQualityAndResearchLv();
            RefreshCarResearchStateLabel();
            // The navigation header is hidden after every rebuild, and ShowCarMgrPanel only opens
            // pools 0 and 2.
            carSystemNavigation.SetActive(false);
        }

        /// <summary>
        /// Shows a payment dialog that splits cost between the race budget and personal money using
        /// two counters. Each counter starts at 0 and is capped at the smaller of its source
        /// balance and the cost; its callback recomputes that cap as the smaller of the balance and
        /// what is left of the cost after the other counter, e.g. cost 10000, budget 6000 and money
        /// set to 5000 gives a budget cap of 5000.
        /// </summary>
        void ShowPayDia(int cost,Action action,string des)
        {
            var budgetBaseVar = player.carRaceCore.Contract.RaceBudget;
            // These instances are replaced through the out arguments of AddCountControl; the
            // lambdas capture the variables, so they read the dialog's counters.
            CountControl budgetControl = new CountControl();
            CountControl moneyControl = new CountControl();
            // e.g. cost 10000 with budget 6000 starts the budget counter's cap at 6000.
            long budgetAval = cost > budgetBaseVar.Value ? budgetBaseVar.Value : cost;
            long moneyAval = cost > player.Money.Value ? player.Money.Value : cost;

            
            DialogFactory.Dialog(EnumDialogType.SelectDialog, EnumDialogStyle.Red).SetTitle(Loc.GS("[RacingCareerPanel.ChooseRacePayWay]"))
                .AddText(des)
                .AddText(string.Format(Loc.GS("[RacingCareerPanel.ChooseRacePayNeedCost]"),CustomHelper.MoneyFormat(cost)))
                .AddText(Loc.GS("[RacingCareerPanel.RaceBudget]"))
                .AddCountControl(0, 0,budgetAval, _ => { },out budgetControl,1,()=>
                {
                    budgetControl.SetMaxValue(cost-moneyControl.GetCurValue()>budgetBaseVar.Value?budgetBaseVar.Value:cost-moneyControl.GetCurValue());

                })
                .AddText(Loc.GS("[RacingCareerPanel.PersonalRes]"))
                .AddCountControl(0, 0,moneyAval, _ => { },out moneyControl,1,()=>
                {
                    moneyControl.SetMaxValue(cost-budgetControl.GetCurValue()>player.Money.Value?player.Money.Value:cost-budgetControl.GetCurValue());

                })
                .AddOption(Constant.LocStr.OK, () =>
                {
                    // OK pays only when both counters together reach the cost; money is deducted
                    // through MoneyModifyEvent and budget through ChangeCarRaceBudget, then the
                    // caller's action runs and the performance header is redrawn.
                    if ((budgetControl.GetCurValue() + moneyControl.GetCurValue()) >= cost)
                    {
                        player.MoneyModifyEvent(-moneyControl.GetCurValue());
                        LifePlayer.ChangeCarRaceBudget(player,-(int)budgetControl.GetCurValue());
                        action();
                        RefreshPreMainInfo();
                    }
                    else
                    {
                        // A short payment shows a notice and leaves both balances and the action
                        // untouched.
                        DialogFactory.Dialog(EnumDialogType.NoticeDialog, EnumDialogStyle.Red).SetTitle(Loc.GS("[RacingCareerPanel.ChooseRacePayWay]")).AddText(Loc.GS("[RacingCareerPanel.RacePayCostNotEnough]")).Show(priorityType: EnumDialogPriorityType.Important, callback: AkEng.MainPlayNotify);
                    }
                })

                .AddAdOption("免费赞助", "赛车支付", () =>
                {
                    // The ad option runs the action and redraws without charging either balance.
                    action();
                    RefreshPreMainInfo();

                })
                .AddOption(Constant.LocStr.Cancel)
                .Show(priorityType: EnumDialogPriorityType.Important, callback: AkEng.MainPlayNotify);
        }


        /// <summary>
        /// Builds the research state line: a fixed no-plan text, replaced by the first pending
        /// research and extended with each further one, each followed by the researching suffix and
        /// a separator. The same text goes to three labels, then the system headers are rewritten
        /// and car quality is checked.
        /// </summary>
        void RefreshCarResearchStateLabel()
        {
            m_PStateLabelTextMeshProUGUI.text = Loc.GS("[RacingCareerPanel.CarState]") + "："+ Loc.GS("[RacingCareerPanel.NotLevelCarPlan]");

            var studyData = player.GetRaceCarInfo().Performance.RaceCarTipResearchData;
            for (int i = 0; i < studyData.Count; i++)
            {
                if (i == 0)
                {
                    m_PStateLabelTextMeshProUGUI.text = Loc.GS("[RacingCareerPanel.CarState]") + "：" + studyData[i].name + Loc.GS("[RacingCareerPanel.Researching]")+"；";
                }
                else
                {
                    m_PStateLabelTextMeshProUGUI.text +=  studyData[i].name + Loc.GS("[RacingCareerPanel.Researching]") + "；";
                }

            }

            m_StateLabelTextMeshProUGUI.text = m_PStateLabelTextMeshProUGUI.text;
            m_InfoLabel2TextMeshProUGUI.text = m_PStateLabelTextMeshProUGUI.text;
            //车辆系统
            RefreshCarSystemUILevelInfo();
        }

        /// <summary>
        /// Rewrites row 1 of pool 0, the frame upgrade. A Durability Max of 8 shows a blacked-out
        /// Max row and stops. Otherwise the configuration is chosen by Durability Max: 7 or more
        /// uses entry 2, 5 or 6 entry 1, and anything lower entry 0, e.g. Max 6 picks entry 1.
        /// </summary>
        void RefreshCarQualityAndResearchLv()
        {
            //判断赛车综合能力等级全满级不再提升
            var playCarAbiData = player.GetRaceCarInfo().Performance;
            var carLevelDatas = carRaceDatabase.carBodyConfigure.levelUpCarBobyConfigures;
            var listCarResearchItem = player.GetRaceCarInfo().Performance.RaceCarTipResearchData;

            LevelUpCarBobyConfigure curCarRefreshLv = carLevelDatas[0];
            if (playCarAbiData.Durability.Max == 8)
            {
                CreateCarItem("赛车框架Max", "__", "__", null, false, true, true, carItempool[0][1], 1);
                return;
            }
            if (playCarAbiData.Durability.Max >=7)
            {
                curCarRefreshLv = carLevelDatas[2];
            }else if (playCarAbiData.Durability.Max >= 5)
            {
                curCarRefreshLv = carLevelDatas[1];
            }else if (playCarAbiData.Durability.Max >= 3)
            {
                curCarRefreshLv = carLevelDatas[0];

            }

            if (curCarRefreshLv != null)
            {
                // The row is marked researched and blacked out while a pending research tip
                // carries this configuration's name.
                bool isResearched = listCarResearchItem.Find((o) => o.name == curCarRefreshLv.Name) != null;
                bool isResearch = isResearched;
                CreateCarItem(curCarRefreshLv.Name, CustomHelper.MoneyFormat(curCarRefreshLv.Cost) + Loc.GS("[Constant.LocStr.Yuan]"), string.Format(Loc.GS("[SelectPaywayUIGroupLogic.schoolYear]"), curCarRefreshLv.NeedTime), () =>
                {
                    //刷新内容
                    if (curCarRefreshLv.NeedTotal > playCarAbiData.Durability.Value+playCarAbiData.Speed.Value)
                    {
                        // The upgrade needs Durability + Speed values of at least NeedTotal before
                        // payment is asked, e.g. NeedTotal 9 refuses 4 + 4.
                        DialogFactory.Dialog(EnumDialogType.NoticeDialog).SetTitle(Loc.GS("[RacingCareerPanel.Research]")).AddText(string.Format(Loc.GS("[RacingCareerPanel.NeedCarAbilityA]"),curCarRefreshLv.NeedTotal)).Show(priorityType: EnumDialogPriorityType.Important, callback: AkEng.MainPlayNotify);
                        return;
                    }

                    ShowPayDia(curCarRefreshLv.Cost, () =>
                        {
                            // NeedTime below 1 raises both limits at once by the first limit
                            // entry's value; otherwise an UpgradeCombinedAbility research tip is
                            // recorded, which turns on the up icons.
                            if (curCarRefreshLv.NeedTime < 1)
                            {
                                LifePlayer.PromoteCarSpeedAndDurValue(player,
                                    curCarRefreshLv.carAbilityLimitConfigures[0].value);
                                DialogFactory.Dialog(EnumDialogType.NoticeDialog)
                                    .SetTitle(Loc.GS("[RacingCareerPanel.Research]"))
                                    .AddText(string.Format(
                                        Loc.GS("[RacingCareerPanel.ResearchLimitUpValue]"),
                                        curCarRefreshLv.Name,
                                        curCarRefreshLv.carAbilityLimitConfigures[0].value), false, true)
                                    .Show(priorityType: EnumDialogPriorityType.Important,
                                        callback: AkEng.MainPlayNotify);
                            }
                            else
                            {
                                LifePlayer.RecordRaceCarResearchTip(player, curCarRefreshLv.NeedTime,
                                    curCarRefreshLv.Name, EnumEventCarRaceCareer.UpgradeCombinedAbility,
                                    curCarRefreshLv.carAbilityLimitConfigures[0].value);
                                DialogFactory.Dialog(EnumDialogType.NoticeDialog)
                                    .SetTitle(Loc.GS("[RacingCareerPanel.Research]"))
                                    .AddText(curCarRefreshLv.Name + Loc.GS("[RacingCareerPanel.Researching]"), false, true)
                                    .Show(priorityType: EnumDialogPriorityType.Important,
                                        callback: AkEng.MainPlayNotify);
                            }

                            // Only this row and the up icons are redrawn here; ShowPayDia's OK
                            // path redraws the header afterwards.
                            RefreshCarQualityAndResearchLv();
                            RefreshUpIcon();

                        }, string.Format(Loc.GS("[RacingCareerPanel.ResearchLimitUp]"), curCarRefreshLv.Name));

                }, !isResearch, isResearch, isResearch, carItempool[0][1], 1);

            } 






        }

        /// <summary>
        /// Writes the navigation and spray header texts, each LV being the sum of its two
        /// sub-levels, then checks quality promotion.
        /// </summary>
        void RefreshCarSystemUILevelInfo()
        {
            //刷新UI的显示
            //title中的LV值
            var playCarAbiData = player.carRaceCore.RaceCarInfo.Performance;
            carSystemNavigation.transform.Find("SystemBg/SysDes").GetComponent<TextMeshProUGUI>().text = $"{Loc.GS("[RacingCareerPanel.NavigationCost]")}Lv{playCarAbiData.NavigationCost.Value}   {Loc.GS("[RacingCareerPanel.NavigationDuration]")}Lv{playCarAbiData.NavigationDuration.Value}";
            carSystemNavigation.transform.Find("SystemBg/LvLabel").GetComponent<TextMeshProUGUI>().text = $"<size=32>LV</size>{playCarAbiData.NavigationCost.Value + playCarAbiData.NavigationDuration.Value}";

            carSystemSpray.transform.Find("SystemBg/SysDes").GetComponent<TextMeshProUGUI>().text = $"{Loc.GS("[RacingCareerPanel.SprayCool]")}Lv{playCarAbiData.SprayCool.Value}   {Loc.GS("[RacingCareerPanel.SprayDuration]")}Lv{playCarAbiData.SprayDuration.Value}";
            carSystemSpray.transform.Find("SystemBg/LvLabel").GetComponent<TextMeshProUGUI>().text = $"<size=32>LV</size>{playCarAbiData.SprayCool.Value + playCarAbiData.SprayDuration.Value}";
            var playCarAbiData1 = player.GetRaceCarInfo().Performance;
            var carLevelDatas = carRaceDatabase.carBodyConfigure.racingCarQualities;
            // With q the sum of the Durability and Speed values, each quality entry whose
            // needAbility is at most q and whose level is above the car's current level promotes
            // the car.
            int qualityMax = playCarAbiData1.Durability.Value + playCarAbiData1.Speed.Value;
            for (int i = 0; i < carLevelDatas.Count; i++)
            {
                var data = carLevelDatas[i];
                // The car level is re-read for each entry, so an entry below a level that an
                // earlier entry already granted is skipped.
                if (qualityMax >= data.needAbility && player.GetRaceCarInfo().carLevel < data.racingCarLevel)
                {
                    LifePlayer.PromoteCarQuality(player, data.racingCarLevel);
                }

            }
        }
        /// <summary>
        /// True when Speed or Durability has reached its Max; other abilities never block here.
        /// </summary>
        bool DurOrSpeedNeedUpLimit(RacingCarAbility carAbility)
        {
            var playCarAbiData = player.carRaceCore.RaceCarInfo.Performance;

            switch (carAbility)
            {
                case RacingCarAbility.Speed:
                    return playCarAbiData.Speed.Max == playCarAbiData.Speed.Value;
                case RacingCarAbility.Dur:
                    return playCarAbiData.Durability.Max == playCarAbiData.Durability.Value;
            }
            return false;
        }
        /// <summary>
        /// Waits 100 ms so the content height includes the toggled rows, then scrolls to the bottom
        /// when the content exceeds the viewport (the content's grandparent) by more than 100, e.g.
        /// content 1800 and view 1200 set y to 600.
        /// </summary>
        async void MoveCarPerformanceContent()
        {
            await UniTask.Delay(100);
            float conH = m_CarPerformanceContentRectTransform.rect.height;
            float ViewH = m_CarPerformanceContentRectTransform.parent.parent.RectTransform().rect.height + 0;
            float MoveH = conH - ViewH;
            if (MoveH > 100)
            {
                m_CarPerformanceContentRectTransform.anchoredPosition = new Vector2(0, MoveH);
            }
        }

        /// <summary>
        /// Same scrolling as MoveCarPerformanceContent, but only when the list also grew by more
        /// than 20 since the last call; collapsing a level shrinks conH and so never scrolls.
        /// </summary>
        async void MoveCarMatchContent()
        {
            await UniTask.Delay(100);
            float conH = m_JoinMatchContentRectTransform.rect.height;
            float ViewH = m_JoinMatchContentRectTransform.parent.parent.RectTransform().rect.height + 0;
            float MoveH = conH - ViewH;
            if (MoveH > 100 && conH > lastMatchContentLength+20f)
            {
                m_JoinMatchContentRectTransform.anchoredPosition = new Vector2(0, MoveH);
            }
            // The length is stored whether or not the list moved, so the next toggle compares
            // against the current height.
            lastMatchContentLength = conH;
        }

        /// <summary>
        /// Rewrites row 0 of pool 0, the repair row. At full HP it is blacked out with no action.
        /// Otherwise the missing share 1 - Value/Max, raised to 1% when it lies between 0 and 1%,
        /// becomes a whole percent p, and a full repair costs 3000 × p × (car level² + 1), e.g. HP
        /// 60/100 at car level value 2 gives p = 40 and 600000.
        /// </summary>
        void RefreshFixRaceCarBtn()
        {
            var durData = player.GetRaceCarHp();
            if (durData.Value == durData.Max)
            {
                CreateCarItem(Loc.GS("[RacingCareerPanel.FixCar]"), Loc.GS("[RacingCareerPanel.NotNeedFixCar]"), string.Empty, null, false, false, true, carItempool[0][0]);
                return;
            }

            int carLevel = (int)player.GetRaceCarInfo().carLevel;
            //颠倒百分比 例如98%-2% 才是修复比例
            float percent = 1 - durData.Value * 1f / durData.Max ;
            //取最小值1%
            if (percent<0.01f && percent > 0)
            {
                percent = 0.01f;
            }

            // e.g. HP 995/1000 gives a share of 0.005, raised to 0.01, so p = 1.
            int percentCatch = (int)Math.Round(Math.Round(percent, 2) * 100);

            int totalCost = CustomHelper.Round(3000*percentCatch*(Mathf.Pow(carLevel,2)+1));
            // Placeholder that AddTextOut replaces through its out argument; the slider lambda
            // reads the variable, so its updates go to the dialog's text.
            TextMeshProUGUI outText = new TextMeshProUGUI();
            // cost and rent stay 0 until the slider callback runs; OK with cost 0 shows a notice
            // instead of paying.
            int cost = 0;
            float rent = 0;
            CreateCarItem(Loc.GS("[RacingCareerPanel.FixCar]"), CustomHelper.MoneyFormat(totalCost) + "元", string.Empty,
                () =>
                {
                    DialogFactory.Dialog(EnumDialogType.SelectDialog, EnumDialogStyle.Red).SetTitle(Loc.GS("[RacingCareerPanel.FixCar]")).AddText(string.Format(Loc.GS("[RacingCareerPanel.NeedFixCar]"), percentCatch))
                        .AddSlider(percentCatch, 0, percentCatch, true, (a) =>
                        {
                            // rent is the slider value times 100, so the cost formula divides by
                            // 100 again and the label shows rent / 100. E.g. a slider value of 40
                            // gives rent 4000 and cost 3000 × 40 × 5 = 600000 at car level value
                            // 2, matching totalCost.
                            rent = a * 100;
                            cost = CustomHelper.Round(3000 * rent / 100 * (Mathf.Pow(carLevel, 2) + 1));
                            outText.text =string.Format(Loc.GS("[RacingCareerPanel.SelectRentNeedCost]"),rent/100f,CustomHelper.MoneyFormat(cost));
                        }, true)
                        .AddTextOut(string.Format(Loc.GS("[RacingCareerPanel.SelectRentNeedCost]"),percentCatch,CustomHelper.MoneyFormat(totalCost)),out outText)
                        .AddOption(Constant.LocStr.OK, () =>
                        {
                            if (cost == 0)
                            {
                                DialogFactory.Dialog(EnumDialogType.NoticeDialog, EnumDialogStyle.Red).SetTitle(Loc.GS("[RacingCareerPanel.FixCar]")).AddText(Loc.GS("[RacingCareerPanel.FixCarRent]")).Show(priorityType: EnumDialogPriorityType.Important, callback: AkEng.MainPlayNotify);
                            }
                            else
                            {
                                ShowPayDia(cost, () =>
                                {
                                    // Paying the full amount restores exactly Max - Value; a
                                    // partial amount restores rent / 10000 of Max, rounded, e.g.
                                    // rent 2000 on Max 100 restores 20.
                                    if (cost == totalCost)
                                    {
                                        LifePlayer.ChangeCarDurability(player, durData.Max - durData.Value);
                                    }
                                    else
                                    {
                                        LifePlayer.ChangeCarDurability(player,CustomHelper.Round(rent/10000*durData.Max));
                                    }

                                    DialogFactory.Dialog(EnumDialogType.NoticeDialog, EnumDialogStyle.Red).SetTitle(Loc.GS("[RacingCareerPanel.FixCar]")).AddText(string.Format(Loc.GS("[RacingCareerPanel.FixEndUpCarValue]"), player.GetRaceCarHp().Value), false, true).Show(priorityType: EnumDialogPriorityType.Important, callback: AkEng.MainPlayNotify);
                                    // The row is rebuilt so its cost and state match the new HP;
                                    // the bars are redrawn by RefreshPreMainInfo in ShowPayDia.
                                    RefreshFixRaceCarBtn();
                                },Loc.GS("[RacingCareerPanel.FixCar]"));

                            }
                        })
                        .AddOption(Constant.LocStr.Cancel)
                        .Show(priorityType: EnumDialogPriorityType.Important, callback: AkEng.MainPlayNotify);
                    // Runs as soon as the dialog is shown, before any repair is chosen.
                    SetDurability();
                }, false, false, false, carItempool[0][0]);
        }

        /// <summary>
        /// Prepares and opens the car-management page: header and rows are refreshed first and the
        /// main return bar is hidden. When row 0 is hidden, as after InitCarMgrItem or after the
        /// user closed that section, the main and spray sections are opened. The 200 ms wait is the
        /// task ShowFade receives.
        /// </summary>
        async UniTask ShowCarMgrPanel()
        {
            RefreshPreMainInfo();
            RefreshAllCarResearchItems();
            m_ReturnButton.transform.parent.gameObject.SetActive(false);
            m_CarPerformanceRootRectTransform.gameObject.SetActive(true);
            if (!carItempool[0][0].gameObject.activeSelf)
            {
                IsShowItems(0);
                IsShowItems(2);
            }

            await UniTask.Delay(200);
        }

        /// <summary>
        /// Shows the match page, hides the main return bar, rebuilds the grouped list and sets
        /// which level groups are open, then waits 200 ms as the task given to ShowFade.
        /// </summary>
        async UniTask ShowCarMatchMgrPanel()
        {
            m_JoinMatchRootRectTransform.gameObject.SetActive(true);
            m_ReturnButton.transform.parent.gameObject.SetActive(false);
            RefreshYearMatch();
            CheckCanJoinMatch();
            await UniTask.Delay(200);
        }
    }
}
