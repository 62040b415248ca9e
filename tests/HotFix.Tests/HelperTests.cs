/*
 * Tests the shared panel helpers against a fresh game started through the player: a button's click
 * sound and action, stock-change formatting, gender words, map distance, random picking without
 * repeats, and the input check's dialogs. A nested form wires its button in OnInit to bump a
 * static counter, which the constructor resets for each test.
 */
using System;
using System.IO;
using System.Linq;
using HotFixPlayer;
using SecondLife.API;
using SecondLife.Helper;
using UnityEngine;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime.UI;
using Xunit;

namespace HotFix.Tests
{
    /// <summary>
    /// The common helpers of the panels: buttons with their sound, money text, the input check.
    /// Each test starts a fresh game through the player.
    /// </summary>
    public class HelperTests
    {
        /// <summary>
        /// Static because the framework builds the nested form itself, so its listener can reach
        /// only shared state.
        /// </summary>
        private static int s_Clicks;

        [UIPrefabName("HelperForm")]
        public class HelperForm : UIFormBase
        {
            public override void OnInit(object userData)
            {
                Transform.Find("Ok").GetComponent<Button>().AddListenerWithAudio(() => s_Clicks++);
            }
        }

        private readonly GamePlayer m_Player;

        public HelperTests()
        {
            // A new temporary folder per test keeps one game's data out of the next.
            m_Player = GamePlayer.Start(Path.Combine(Path.GetTempPath(), "hotfix-tests-" + Guid.NewGuid()), entrance: false);
            s_Clicks = 0;
        }

        [Fact]
        public void AButtonWithAudioPlaysTheClickAndRunsItsActionWhenTapped()
        {
            CoreHotFix.UI.Open<HelperForm>(OpenMode.Cover);
            // Cleared after opening, so the assertion sees only the clips played from the click
            // onward.
            AudioSource.PlayedClips.Clear();

            Assert.Equal("ok", m_Player.Click("HelperForm/Ok"));

            Assert.Equal(1, s_Clicks);
            Assert.Equal(new[] { "EnumSfxAudio/SFX_Common_Click" }, AudioSource.PlayedClips);
        }

        [Fact]
        public void AStockChangeHasTwoDecimalsAndAPlusSignWhenItRises()
        {
            Assert.Equal("+1.50", CustomHelper.ConvertToStockNumFormat(1.5));
            Assert.Equal("-0.25", CustomHelper.ConvertToStockNumFormat(-0.25));
            // Zero gets no sign, so only a rise gets the plus.
            Assert.Equal("0.00", CustomHelper.ConvertToStockNumFormat(0));
        }

        [Fact]
        public void GenderWordsNameTheGenderOrWithIsOppositeThePartners()
        {
            Assert.Equal("他", EnumGender.Male.GetThirdStr());
            Assert.Equal("她", CustomHelper.GetThirdStr(EnumGender.Female, false));
            // Passing true gives the opposite word, so a male gets the female pronoun.
            Assert.Equal("她", EnumGender.Male.GetThirdStr(true));
            Assert.Equal("女", CustomHelper.GetGenderStr(EnumGender.Female));
        }

        [Fact]
        public void ADistanceIsInMetresAlongTheEarthLatitudeFirst()
        {
            Assert.Equal(111319.5, CustomHelper.GetDistance(0, 0, 0, 1), 1);
            // At latitude 60 one degree of longitude comes out at about half the equator value, as
            // cos 60° is 0.5.
            Assert.Equal(55659.2, CustomHelper.GetDistance(60, 0, 60, 1), 1);
        }

        [Fact]
        public void RandomSpecificElementsAreDifferentOnesOfTheList()
        {
            var list = Enumerable.Range(0, 10).ToList();

            var drawn = list.GetRandomSpecificNumElement(6);

            // Six distinct values from ten shows the draw never repeats an element.
            Assert.Equal(6, drawn.Distinct().Count());
            Assert.All(drawn, n => Assert.Contains(n, list));
        }

        [Fact]
        public void CheckInputRefusesAnEmptyOrTooLongTextInADialogAndPassesTheRest()
        {
            // Whitespace alone counts as empty, so the empty message is shown rather than the
            // length one.
            Assert.False("  ".CheckInput("改名", 5, "名字最多五个字符", "请输入名称"));
            // Wait(0) lets the dialog appear before the screen is read.
            m_Player.Wait(0);
            Assert.Contains(m_Player.Screen(), line => line.StartsWith("Dialog/") && line.EndsWith("请输入名称"));
            // Closing the dialog keeps it from matching the next check.
            m_Player.Click("Dialog/Close");

            Assert.False("一二三四五六".CheckInput("改名", 5, "名字最多五个字符", "请输入名称"));
            m_Player.Wait(0);
            Assert.Contains(m_Player.Screen(), line => line.StartsWith("Dialog/") && line.EndsWith("名字最多五个字符"));
            m_Player.Click("Dialog/Close");

            // Exactly five characters is within the limit of 5, while six failed above.
            Assert.True("一二三四五".CheckInput("改名", 5, "名字最多五个字符", "请输入名称"));
            m_Player.Wait(0);
            Assert.DoesNotContain(m_Player.Screen(), line => line.StartsWith("Dialog"));
        }
    }
}
