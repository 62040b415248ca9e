/*
 * Plays the game's end-of-life and menu pages through the screen, as a player would, and checks
 * the rules behind them directly. Each test starts a game through GamePlayer or PlayerSteps, then
 * clicks, types and waits on named screen paths. It reads the results from the screen lines, the
 * services resolved from App, and PlayerPrefs. m_Player is replaced on every start, so a test has
 * to restart before it reads the screen again. The diamond balance is reset to a known number at
 * the start so that each cost can be checked by subtraction.
 */
using System;
using System.IO;
using System.Linq;
using CatLib;
using CatLib.EventDispatcher;
using Cysharp.Threading.Tasks;
using HotFixPlayer;
using HotFixUIForm;
using NativePlugins;
using Newtonsoft.Json;
using SecondLife.CatlibBridge;
using SecondLife.Commands;
using SecondLife.Data;
using SecondLife.Data.AchievementTask;
using SecondLife.Data.DailySign;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDeathReview;
using SecondLife.Game.LifeTalent;
using SecondLife.Helper;
using SecondLife.Systems;
using UnityEngine;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using WingjoyEventSource.Runtime.API;
using WingjoyEventSource.Runtime.Implement;
using Xunit;

namespace HotFix.Tests
{
    /// <summary>
    /// Life's end and the menu's pages, played from the start: the death, its review and the tombstone, a new life
    /// from the menu and the week-order rewards, the rankings, the settings, feedback, the sign-in, the talents and the
    /// star map, the tombstone styles, the tasks, the time machine and the strange dream; and the rules they rest on.
    /// </summary>
    public class LifeEndTests
    {
        /// <summary>
        /// A folder unique to each test instance, so that two tests never share a save.
        /// </summary>
        private readonly string m_SaveDir = Path.Combine(Path.GetTempPath(), "hotfix-tests-" + Guid.NewGuid());

        private GamePlayer m_Player;

        /// <summary>A rule test's game: a second life (talents are unlocked from the second) with diamonds, no screens.</summary>
        private void TwoLives()
        {
            // Starts without the entrance and creates two lives directly, so the second one is the
            // life in play. The diamonds are added to whatever the start left, not set to an exact
            // total.
            m_Player = GamePlayer.Start(m_SaveDir, entrance: false);
            App.Make<IMessageBus>().SendCommand(new CommandCreateNewLife());
            App.Make<IMessageBus>().SendCommand(new CommandCreateNewLife());
            Diamonds.ChangeDiamondNum(500);
        }

        /// <summary>The start with 500 diamonds; each further life is begun from the menu (through the star map once talents are unlocked).</summary>
        private void Enter(int lives = 1, int age = 0)
        {
            // The first life comes from PlayerSteps at the given age. The loop adds lives - 1 more
            // through the menu, so Enter(3) plays the new-life page twice.
            m_Player = PlayerSteps.EnterNewLife(age);
            for (int i = 1; i < lives; i++)
            {
                Page("开始新人生");
                // Once talents are unlocked, the new-life page opens on the star map, and its
                // StartNewLife button has to be pressed before the confirm dialog appears.
                if (Screen.Contains("StarMapPreditPanel/Bottom/StartNewLife ["))
                {
                    Do("click StarMapPreditPanel/Bottom/StartNewLife");
                }
                // Option0 confirms the new life; a reply other than "ok" means the dialog was not
                // there to click.
                Assert.Equal("ok", Do("click Dialog/Options/Option0"));
                m_Player.Wait(1);
                m_Player.CloseDialogs();
            }
            // Moves the balance by the difference, so it ends at exactly 500: at 480 the change is
            // +20, at 520 it is -20.
            Diamonds.ChangeDiamondNum(500 - Diamonds.DiamondNum);
        }

        /// <summary>On the main screen: the top bar's Menu, then the page whose button reads label.</summary>
        private void Page(string label)
        {
            // The top bar's Menu button opens the list of pages; the one-unit wait lets it show
            // before the label is tapped.
            Assert.Equal("ok", Do("click TopInfoPanel/Menu"));
            m_Player.Wait(1);
            m_Player.Tap(label);
        }

        private static AchivementTaskCenter Diamonds => App.Make<AchivementTaskCenter>();

        /// <summary>
        /// Returns "ok" when the command took effect; the tests also match replies that begin with
        /// "not interactable".
        /// </summary>
        private string Do(string line) => m_Player.Execute(line);

        /// <summary>
        /// The screen as one string of lines of the form "path [Type] text", so a Contains check
        /// can match a whole line or part of one.
        /// </summary>
        private string Screen => string.Join("\n", m_Player.Screen());

        [Fact]
        public void ANewLifeFromTheMenuUnlocksTheSecondPlaythroughsRewards()
        {
            Enter();
            string first = LifePlayer.SelfPlayer.FullName;
            Page("开始新人生");
            // Option1 turns down the new life, and the unchanged full name shows that the current
            // life was kept.
            Do("click Dialog/Options/Option1");
            Assert.Equal(first, LifePlayer.SelfPlayer.FullName);
            // A fresh game that plays a second life. It begins at week order 2 and at age 0, and
            // the second playthrough's reward row moves from locked to unlocked.
            Enter(2);
            Assert.Equal(2, Life.CurrentLife.CurrentWeekOrder);
            Assert.Equal(0, LifePlayer.SelfPlayer.Age.Value);
            Page("周目奖励");
            Assert.Contains("UnlockRoot/WeekOrderItem(Clone)/Title [Text] 二周目奖励", Screen);
            Assert.Contains("lockRoot/WeekOrderItem(Clone)/Title [Text] 三周目奖励", Screen);
            Assert.Contains("DiamondNum [Text] 500", Screen);
        }

        [Fact]
        public void ALifeEndedAtThirtyIsReviewedAndEntombedAndTheNextYearBeginsANewOne()
        {
            Enter(age: 30);
            var dead = LifePlayer.SelfPlayer;
            Do("click MainCanvasPanel/MainButtons/Activity");
            m_Player.Wait(1);
            // Ending the life takes two confirmations: the first opens the closing dialog checked
            // below, the second carries out the death.
            m_Player.Tap("结束人生");
            Do("click Dialog/Options/Option0");
            m_Player.Wait(2);
            Assert.Contains("Dialog/Title [Text] 人生落幕", Screen);
            Do("click Dialog/Options/Option0");
            m_Player.Wait(3);
            Assert.True(dead.IsDead);
            // The review panel's close button reads either label depending on its state, so each
            // one is tapped only if it is present.
            foreach (var label in new[] { "跳过", "关闭" })
            {
                if (Screen.Contains("DeathReviewPanel/Close [Button] " + label))
                {
                    m_Player.Tap(label);
                }
            }
            Assert.Contains("TombstonePanel/Root/Photo/NameBg/NameLabel [Text] " + dead.FullName, Screen);
            // An empty name is refused with a prompt; the prompt is closed and a real name is
            // typed before the name is saved to PlayerPrefs.
            Do("type Dialog/Input0 ");
            Do("click Dialog/Options/Option0");
            Assert.Contains("Dialog/Text0 [Text] 请输入名字", Screen);
            Do("click Dialog/Close");
            Do("type Dialog/Input0 小明");
            Do("click Dialog/Options/Option0");
            Assert.Equal("小明", PlayerPrefs.GetString("PlaySaveName", ""));

            Do("click TombstonePanel/Root/Close");
            m_Player.Wait(1);
            // Reopening the tombstone after it is closed, its talent button opens only a dialog;
            // closing that dialog leaves no dialog on screen.
            Do("click MainCanvasPanel/MainButtons/Activity");
            m_Player.Wait(1);
            Do("click TombstonePanel/Root/GetTalent");
            Do("click Dialog/Close");
            Assert.DoesNotContain("Dialog/", Screen);
            Do("click TombstonePanel/Root/Close");
            m_Player.Wait(1);
            // Next year after a death starts a new life rather than aging the dead one: a new self
            // player of age 0, alive, in week order 2.
            Do("click MainCanvasPanel/MainButtons/NextYear");
            m_Player.Wait(2);
            Assert.NotSame(dead, LifePlayer.SelfPlayer);
            Assert.Equal((0, false, 2), (LifePlayer.SelfPlayer.Age.Value, LifePlayer.SelfPlayer.IsDead, Life.CurrentLife.CurrentWeekOrder));
            Assert.Contains("NameLabel [Text] " + LifePlayer.SelfPlayer.FullName, Screen);
        }

        [Fact]
        public void ABoardRowOpensItsTombstoneAndTheRecordNameIsChecked()
        {
            Enter();
            var self = LifePlayer.SelfPlayer;
            self.GenerateTombInfo();
            // The tomb record is stored under the full name followed by "&0". It is changed before
            // upload so that the board shows the save name and the style index.
            var record = JsonConvert.DeserializeObject<LifeTombInfo>(SecondLife.Game.LifeWeekOrder.LifeWeekOrderHelper.GetValueInDB(self.FullName + "&0"));
            record.SaveName = "小明";
            record.TombstoneIdx = 2;
            // Await runs the upload on the game's clock and fails the test if the server does not
            // accept it.
            Assert.True(Await(ServerHelper.UploadData(JsonConvert.SerializeObject(record))));
            Page("排行榜");
            m_Player.Tap("修改记录名称");
            // Six characters is one over the limit, so the record name is refused and nothing is
            // saved.
            Do("type Dialog/Input0 一二三四五六");
            Do("click Dialog/Options/Option0");
            Assert.Contains("Dialog/Text0 [Text] 名字最多五个字符", Screen);
            m_Player.CloseDialogs();
            m_Player.Tap("修改记录名称");
            Do("type Dialog/Input0 小红");
            Do("click Dialog/Options/Option0");
            Assert.Equal("小红", PlayerPrefs.GetString("PlaySaveName", ""));
            m_Player.CloseDialogs();

            m_Player.Tap("寿命榜");
            const string row = "RankingListPanel/Root/Scroll/Viewport/Content/RankTopButton(Clone)";
            // The board row shows the record's save name. Clicking it opens the crystal-ball
            // tombstone, which shows the full name of the life instead.
            Assert.Contains(row + " [Button] 小明", Screen);
            Do("click " + row);
            m_Player.Wait(2);
            Assert.Contains("TombstoneCrystalBallPanel/Root/Photo/NameBg/NameLabel [Text] " + self.FullName, Screen);
        }

        [Fact]
        public void SettingsAreSavedOnOk()
        {
            Enter();
            Page("设置");
            // Vibration and music are both switched off, and only the OK button writes them to
            // PlayerPrefs. The default of 1 in the reads below means a missing key would fail the
            // check.
            Assert.Equal("ok", Do("click SettingPanel/Root/VibrationSetting/VibrationButton"));
            Assert.Contains("VibrationLable [Text] 震动 关", Screen);
            Assert.Equal("ok", Do("click SettingPanel/Root/MusicVolumeSlider/MusicVolumeToggle"));
            Do("click SettingPanel/Root/ButtonOk");
            Assert.Equal(0, PlayerPrefs.GetInt("vibration", 1));
            Assert.Equal(0, PlayerPrefs.GetInt("musicon", 1));
            Assert.DoesNotContain("SettingPanel", Screen);
        }

        [Fact]
        public void FeedbackIsRefusedEmptyAndASaveReportIsMailed()
        {
            Enter();
            Page("联系我们");
            // Submitting with the field empty brings up a dialog and sends no mail; the outbox is
            // counted only after that dialog is closed.
            Do("click ContactUSPanel/BgRoot/SubButton");
            Assert.Contains("Dialog/Text0 [Text] 请输入你的意见或建议。", Screen);
            Do("click Dialog/Close");
            int mails = NativeMail.Outbox.Count;
            // The text begins with "##", and the body of the mail sent equals exactly what was
            // typed.
            Do("type ContactUSPanel/BgRoot/SubBg/InputField ##存档坏了");
            Do("click ContactUSPanel/BgRoot/SubButton");
            Assert.Contains("感谢你的反馈", Screen);
            Assert.Equal("##存档坏了", NativeMail.Outbox.Last().Body);
            Assert.Equal(mails + 1, NativeMail.Outbox.Count);
        }

        [Fact]
        public void TheDayOfTheSignInIsClaimedOnce()
        {
            Enter();
            var sign = App.Make<DailySignCenter>();
            Page("签到奖励");
            // Only the first day can be claimed; the second day's template refuses the click.
            Assert.StartsWith("not interactable", Do("click SignPanel/Root/Six/SmallTemplate(Clone)#2"));
            Assert.Equal("ok", Do("click SignPanel/Root/Six/SmallTemplate(Clone)"));
            // The claim adds 20 to the 500 from Enter, and asking for day 1 again is refused.
            Assert.Equal(520, Diamonds.DiamondNum);
            Assert.False(sign.GetSignReward(1));
        }

        [Fact]
        public void ATalentIsDrawnForDiamondsAndEquippedOnTheStarMap()
        {
            // Talents need a second life, so Enter(2) is used. StarBody and then Predit choose the
            // omen pool, and the seven-unit wait covers the draw's animation.
            Enter(2);
            Page("天赋");
            Do("click TalentPanel/StarMap/SideCircle/TgGroup/StarBody");
            Do("click TalentPanel/StarMap/SideCircle/TgGroup/Predit");
            m_Player.Wait(1);
            Do("click TalentPanel/Draw");
            m_Player.Wait(7);
            // One omen draw costs 60: 500 - 60 = 440. Exactly one talent is held after it, and
            // that talent is the omen read here.
            Assert.Equal(440, Diamonds.DiamondNum);
            Assert.Contains("TalentInfo/Title [Text] 预兆·", Screen);
            var omen = App.Make<TalentCenter>().GetTalentsData(false).Single();

            Do("click TalentPanel/Return");
            Page("开始新人生");
            // The slot on the star map depends on the talent kind the omen belongs to: GodlySpeech
            // goes to PowerChoose, MidasTouch to WealthChoose, and any other kind to LifeChoose.
            var slot = TalentCenter.SlotOf(omen) == EnumTalent.GodlySpeech ? "PowerChoose" : TalentCenter.SlotOf(omen) == EnumTalent.MidasTouch ? "WealthChoose" : "LifeChoose";
            // StarChoose cannot be used here, while the omen's own slot opens a list whose first
            // talent is the omen just drawn.
            Assert.StartsWith("not interactable", Do("click StarMapPreditPanel/MapRoot/StarChoose"));
            Do("click StarMapPreditPanel/MapRoot/" + slot);
            Do("click LifeChooseTalent/Talent0");
            Assert.Contains("PreditDesc [Text] " + omen.GetSmallLvDesc(1), Screen);

            // Empties the balance so that the draw reached through the star map's GetTalent is
            // refused for lack of diamonds.
            Diamonds.ChangeDiamondNum(-Diamonds.DiamondNum);
            Do("click StarMapPreditPanel/MapRoot/GetTalent");
            m_Player.Wait(1);
            Do("click TalentPanel/Draw");
            Assert.Contains("Dialog/Text0 [Text] 钻石不足", Screen);
        }

        [Fact]
        public void ATombstoneStyleIsUnlockedForDiamondsAndPutInUse()
        {
            Enter(3);
            Page("更换墓碑");
            // Four steps right reach a style that costs more than the 500 in hand. Three steps
            // back left land one step right of the start, a style that can be paid for.
            for (int i = 0; i < 4; i++)
            {
                Do("click SwitchTombstonePanel/MainBg/RightBtn");
            }
            Do("click SwitchTombstonePanel/MainBg/DownBg/LockBtn");
            Do("click Dialog/Options/Option0");
            Assert.Contains("所需钻石不足", Screen);
            Do("click Dialog/Close");
            for (int i = 0; i < 3; i++)
            {
                Do("click SwitchTombstonePanel/MainBg/LeftBtn");
            }
            Do("click SwitchTombstonePanel/MainBg/DownBg/LockBtn");
            Do("click Dialog/Options/Option0");
            Do("click Dialog/Close");
            // Once a style is unlocked, its button changes to the one that switches to it, and a
            // further click puts it in use.
            Assert.Contains("LockBtn [Button] 更换", Screen);
            Do("click SwitchTombstonePanel/MainBg/DownBg/LockBtn");
            // The unlock cost 300 of the 500, and style 1 is both the one in use and the only one
            // unlocked.
            Assert.Equal(200, Diamonds.DiamondNum);
            Assert.Equal(1, Life.CurrentLife.TombstonePanelIdx);
            Assert.Equal(new[] { 1 }, Life.CurrentLife.UnlockTombstonePanelIdx);
            // The next life keeps the styles.
            App.Make<IMessageBus>().SendCommand(new CommandCreateNewLife());
            Assert.Equal(1, Life.CurrentLife.TombstonePanelIdx);
        }

        [Fact]
        public void ADoneTaskIsClaimedOnceAndTheDailyTasksAreRedrawnByAnAd()
        {
            Enter();
            Do("click TopInfoPanel/Task");
            m_Player.Wait(1);
            const string item = "click TaskPanel/Root/Special/SpecialScroll/Viewport/Content/SpecialTaskItem(Clone)";
            // The first special task counts as done at the start of a life, so it can be claimed.
            // The five-unit wait covers the reward animation before the panel's count of 520 is
            // read.
            Assert.Equal("ok", Do(item));
            m_Player.Wait(5);
            Assert.Contains("TaskPanel/Root/DiamondNum [Text] 520", Screen);
            // A claimed task's item refuses a second click, and the balance stays at 520.
            Assert.StartsWith("not interactable", Do(item));
            Assert.Equal(520, Diamonds.DiamondNum);
            // The Diamond button redraws the daily tasks through an ad and pays 30 more: 520 + 30
            // = 550.
            Do("click TaskPanel/Root/Diamond");
            Assert.Equal(550, Diamonds.DiamondNum);
        }

        [Fact]
        public void TheStrangeDreamGivesThePickedItem()
        {
            Enter();
            var self = LifePlayer.SelfPlayer;
            // The dream is raised straight through the event dispatcher rather than waiting for
            // the game to trigger it.
            App.Make<IEventDispatcher>().Raise(LifeSpecialSystem.ShowStrangeDream);
            m_Player.Wait(3);
            Do("click WonderfulDreamPanel/DreamLandRoot/LandBtnRoot/FirstLand");
            m_Player.Wait(1);
            Do("click WonderfulDreamPanel/Mubu");
            // The first ItemIcon line is taken, and the path before its first space is clicked.
            var icon = m_Player.Screen().First(l => l.Contains("ItemIcon")).Split(' ')[0];
            Assert.Equal("ok", Do("click " + icon));
            m_Player.Wait(3);
            string result = m_Player.Screen().First(l => l.Contains("ResultLabel"));
            // The drawn lot is found by its text, which ends the result label. The first lot in
            // the dream database whose Content matches is taken.
            var lot = DatabaseSet.GetDatabase<SecondLife.Game.LifeDream.StrangeDreamDatabase>().StrangeDreamlands
                .SelectMany(l => l.DreamLots).First(l => result.EndsWith(l.Content));
            long money = self.Money.Value;
            int mood = self.Mood.Value;
            Do("click WonderfulDreamPanel/Mubu");
            m_Player.Wait(3);
            Assert.DoesNotContain("WonderfulDreamPanel", Screen);
            // The life is marked as having dreamed only when the lot has results.
            Assert.Equal(lot.Results != null, self.StrangeDreamed);
            var change = lot.Results?.Find(r => r.Property == "Money" || r.Property == "Mood");
            // Only the first Money or Mood result is examined, and the money is checked only when
            // that result is Money.
            if (change?.Property == "Money")
            {
                Assert.Equal(money + change.Value, self.Money.Value);
            }
        }

        [Fact]
        public void DrawsRaiseHeldTalentsPayBackAtTheTopAndMakeANewOneSure()
        {
            TwoLives();
            var center = App.Make<TalentCenter>();
            var database = DatabaseSet.GetDatabase<TalentDatabase>();
            Diamonds.ChangeDiamondNum(100000);
            int draws = 0;
            // Draws until no talent has to be drawn any more, using the diamonds added just above.
            // A repeat pays back half the star-body price. The guaranteed-draw counter stays
            // between 1 and MustDrawTimes, and the number of draws stays under configs ×
            // MustDrawTimes.
            while (database.CheckMustLeftTalent(true))
            {
                var result = center.DrawTalents(true);
                draws++;
                Assert.True(result.Feedback != EnumDrawTalentFeedback.Repeat || result.PaybackDiamond == database.StarBodyPrice / 2);
                Assert.True(result.MustTimeLeft >= 1 && result.MustTimeLeft <= database.MustDrawTimes);
                Assert.True(draws <= database.BigTalentConfigs.Count * database.MustDrawTimes);
            }
            // Draws the rest until every big talent has reached its top level.
            while (database.CheckLeftTalent(true))
            {
                center.DrawTalents(true);
            }
            Assert.All(database.BigTalentConfigs, c => Assert.Equal(c.MaxLv, center.GetTalentLv(c.GUID)));
            long before = Diamonds.DiamondNum;
            // With every talent maxed, a draw is a Repeat whose net cost is half the price: the
            // full price is charged and half of it is paid back.
            var repeat = center.DrawTalents(true);
            Assert.Equal(EnumDrawTalentFeedback.Repeat, repeat.Feedback);
            Assert.Equal(before - database.StarBodyPrice / 2, Diamonds.DiamondNum);
        }

        private static SQLLiteEventStore Store => (SQLLiteEventStore)App.Make<IEventStore>();

        /// <summary>A new life kept among the saved ones, as the new-life panel starts it.</summary>
        private static void NewSavedLife()
        {
            App.Make<IMessageBus>().SendCommand(new CommandCreateNewLife());
            // Keeps the world among the saved ones, so that the time machine can list it and the
            // store can load it again.
            Store.SaveWorldForRestore();
        }

        /// <summary>A second start on the save folder, the saved life taken up as the entrance does.</summary>
        private void Restart()
        {
            // The save is read back from Application.persistentDataPath, the folder the first
            // start saved to. InitSystems takes up the saved life as the entrance would, and the
            // short wait lets its UniTask run.
            m_Player = GamePlayer.Start(Application.persistentDataPath, entrance: false);
            App.Make<Main>().InitSystems().Forget();
            m_Player.Wait(0.1f);
        }

        private T Await<T>(UniTask<T> task)
        {
            // The wait gives the game's loop time to run the task. GetResult then returns the
            // task's value, or rethrows its exception.
            m_Player.Wait(0.1f);
            return task.GetAwaiter().GetResult();
        }

        [Fact]
        public void TheTimeMachineLoadsASavedLifeAsItWasLeft()
        {
            Enter();
            int world = Store.CurrentWorldID;
            var older = LifePlayer.SelfPlayer;
            // Money and a year are added to the first life before a second one is saved, so the
            // saved record shows the changes: age 1 and 1234 more money.
            older.MoneyModifyEvent(1234);
            App.Make<IMessageBus>().SendCommand(new CommandNextYear());
            NewSavedLife();
            Assert.Equal(1, Store.RecordWorlds[world].Age);
            m_Player.CloseDialogs();
            Page("时光机");
            const string rows = "TimeMachinePanel/Root/Scroll/Viewport/Content/TimeMachineItem(Clone)";
            // The older life is the second row. Its dialog text carries the line breaks as the two
            // characters backslash and n.
            Assert.Contains(rows + "#2 [Button] " + older.FullName, Screen);
            Do("click " + rows + "#2");
            Assert.Contains("Dialog/Text0 [Text] 选择该人生？\\n姓名：" + older.FullName + "\\n年龄：1岁", Screen);
            Do("click Dialog/Options/Option0");
            Assert.Equal(older.FullName, LifePlayer.SelfPlayer.FullName);
            Assert.Equal(1234, LifePlayer.SelfPlayer.Money.Value);
            // After a restart, the loaded world remains the current one, so the time machine's
            // choice is saved.
            Restart();
            Assert.Equal(world, Store.CurrentWorldID);
            Assert.Equal(older.FullName, LifePlayer.SelfPlayer.FullName);
        }

        [Fact]
        public void TheTimeMachineDeletesASavedLifeButNotTheOneInPlay()
        {
            Enter();
            NewSavedLife();
            Page("时光机");
            const string rows = "TimeMachinePanel/Root/Scroll/Viewport/Content/TimeMachineItem(Clone)";
            // The first row is the life in play. It offers only OK, with no delete button.
            Do("click " + rows);
            Assert.Contains("Dialog/Options/Option0 [Button] 确定", Screen);
            Assert.DoesNotContain("删除此生", Screen);
            Do("click Dialog/Options/Option0");
            Do("click " + rows + "#2");
            // Option1 on the second row deletes that life, and Option0 confirms. Only the current
            // world is left among the saved ones, and reopening the page still leaves the row out.
            Do("click Dialog/Options/Option1");
            Do("click Dialog/Options/Option0");
            Assert.DoesNotContain(rows + "#2", Screen);
            Assert.Equal(new[] { Store.CurrentWorldID }, Store.RecordWorlds.Keys);
            Do("click TimeMachinePanel/Return");
            Page("时光机");
            Assert.DoesNotContain(rows + "#2", Screen);
        }

        [Fact]
        public void TheTombRecordGoesToTheBoardsUnderItsNameAndComesBackInDetail()
        {
            TwoLives();
            var self = LifePlayer.SelfPlayer;
            self.MoneyModifyEvent(12000000);
            LifeEventHelper.ModifyPropertyValueEvent(self, "Mood", -100, -100);
            self.GenerateTombInfo();
            string key = self.FullName + "&0";
            var record = JsonConvert.DeserializeObject<LifeTombInfo>(SecondLife.Game.LifeWeekOrder.LifeWeekOrderHelper.GetValueInDB(key));
            // With 12,000,000 in money and the mood at its floor, the record holds these two
            // trophies in this order, and it starts as not yet uploaded.
            Assert.Equal(new[] { "trophy-tycoon", "trophy-well-off" }, record.TrophyGuids);
            Assert.False(record.RecordUploaded);
            record.SaveName = "小明";
            Assert.True(Await(ServerHelper.UploadData(JsonConvert.SerializeObject(record))));

            Restart();
            // After a restart the records come from the server: the money board's top score is the
            // uploaded money, and the detail found under the save name gives the life's full name.
            Assert.Equal(new[] { "12000000" }, Await(ServerHelper.GetRankInfo(EnumRankType.MONEY)).Score.Take(1));
            Assert.Equal(self.FullName, Await(ServerHelper.GetDetailInfo("小明")).Name);
        }

        [Fact]
        public void ReviewPhotosAreKeptForTheirLifeAndDescribed()
        {
            TwoLives();
            var dispatcher = App.Make<IEventDispatcher>();
            // Two photos are taken in the second life and one in the next. Loading world 2 again
            // shows only the first two, so photos are kept apart for each life.
            dispatcher.Raise(PhotoHelper.TakeDeathReviewPhotoEvent, new ReviewUserData(EnumDeathReviewPoint.MiddleExamEnd, "612"));
            dispatcher.Raise(PhotoHelper.TakeDeathReviewPhotoEvent, new ReviewUserData(EnumDeathReviewPoint.SCHOOL_CARD, "清华大学"));
            NewSavedLife();
            dispatcher = App.Make<IEventDispatcher>();
            dispatcher.Raise(PhotoHelper.TakeDeathReviewPhotoEvent, new ReviewUserData(EnumDeathReviewPoint.Supreme_Brain, ""));
            Store.LoadAnotherWorld(2);
            var photos = App.Make<PhotoHelper>();
            photos.GetLocalReviewPhotos();
            var database = DatabaseSet.GetDatabase<DeathReviewDatabase>();
            Assert.Equal(new[] { "0岁，中考考了612分", "0岁，被清华大学录取" },
                photos.ReviewPhotosCache.Select(p => database.ParseFileName(p.FileName, p.DeathReviewPoint)));
            // The first cached photo's texture has the width of the death-review photo size.
            Assert.Equal(PhotoHelper.DeathPreviewPhotoSize.x, photos.ReviewPhotosCache[0].Icon.texture.width);
        }

        [Fact]
        public void ASentencePaysTheFineAndKeepsThePlayerInForTheTerm()
        {
            TwoLives();
            var self = LifePlayer.SelfPlayer;
            self.MoneyModifyEvent(50000);
            // The sentence takes the 30000 fine from the 50000 given. The expected 20000 after the
            // restart shows that the money, the four-year term and the one prison record were all
            // saved.
            App.Make<IMessageBus>().SendCommand(new CommandPlayerInPrison { TargetID = self.ID, Title = "盗窃罪", PrisonTerm = 4, Fine = 30000 });
            Restart();
            var prisoner = LifePlayer.SelfPlayer;
            Assert.Equal(20000, prisoner.Money.Value);
            Assert.True(prisoner.IsPrisoner());
            Assert.Equal(4, prisoner.InPrisonData.CurPrisonterm);
            Assert.Equal("盗窃罪", prisoner.InPrisonData.InPrisonRecords.Single().Name);
        }

        [Fact]
        public void ATaskThatReachesItsNeedLightsTheTopBarsTagAndItsClaimPutsItOut()
        {
            Enter();
            var tag = CoreHotFix.UI.Get<TopInfoPanel>().Transform.Find("Task/TaskFinishTag").gameObject;
            Assert.False(tag.activeSelf);
            // Meeting a task's need turns the top bar's tag on at once, and claiming the task
            // turns it off again.
            Diamonds.TaskCheck(EnumTaskJudge.DriveTestTime);
            Assert.True(tag.activeSelf);
            Do("click TopInfoPanel/Task");
            m_Player.Wait(1);
            Do("click TaskPanel/Root/Special/SpecialScroll/Viewport/Content/SpecialTaskItem(Clone)");
            Assert.False(tag.activeSelf);
        }

        [Fact]
        public void ALifeWithTheChildhoodFriendTalentMeetsTheFriendAtFive()
        {
            Enter(lives: 2, age: 0);
            var talents = App.Make<TalentCenter>();
            // The talent is added and then loaded into the LifeSavior slot; adding it alone does
            // not put it into effect.
            talents.AddTalent(false, LifeSpecialSystem.QingMeiZhuMaGuid);
            talents.LoadTalent(EnumTalent.LifeSavior, talents.GetTalentsData(false).Find(t => t.TalentGuid == LifeSpecialSystem.QingMeiZhuMaGuid));
            // Four years are passed through commands, bringing the life to age 4; the meeting must
            // not come before age 5.
            for (int i = 0; i < 4; i++)
            {
                App.Make<IMessageBus>().SendCommand(new CommandNextYear());
            }
            m_Player.CloseDialogs();
            Assert.DoesNotContain("命运的相遇", Screen);
            Do("click MainCanvasPanel/MainButtons/NextYear");
            m_Player.Wait(3);
            // Closes the year's dialogs one by one until the meeting shows, and stops as soon as a
            // close is refused.
            while (!Screen.Contains("命运的相遇") && Do("click Dialog/Close") == "ok")
            {
                m_Player.Wait(1);
            }
            m_Player.Tap("交个朋友吧！");
            // Accepting the meeting adds a partner who is 5 years old, the same age as the self
            // player.
            Assert.NotNull(CustomHelper.FindPlayer(p => p.Appellation == SecondLife.API.EnumAppellation.Partner && p.Age.Value == 5));
        }

        [Fact]
        public void OneTapOnTheOmenPoolDrawsAnOmenForItsPrice()
        {
            Enter(2);
            Page("天赋");
            // Unlike the star map test, Predit is chosen without StarBody first, and one tap draws
            // an omen for the same 60 diamonds.
            Do("click TalentPanel/StarMap/SideCircle/TgGroup/Predit");
            m_Player.Wait(1);
            Do("click TalentPanel/Draw");
            m_Player.Wait(7);
            Assert.Equal(500 - 60, Diamonds.DiamondNum);
            Assert.Contains("TalentInfo/Title [Text] 预兆·", Screen);
        }
    }
}
