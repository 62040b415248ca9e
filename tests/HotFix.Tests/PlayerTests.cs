using System;
using System.IO;
using HotFixPlayer;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Xunit;

namespace HotFix.Tests
{
    /// <summary>
    /// The console player: a tap reaches a button that can take it, and nothing else.
    /// </summary>
    public class PlayerTests
    {
        [Fact]
        public void ClickTapsAButtonAndRefusesAnInactiveOrNonInteractableOne()
        {
            var player = GamePlayer.Start(Path.Combine(Path.GetTempPath(), "hotfix-tests-" + Guid.NewGuid()), entrance: false);
            var form = CoreHotFix.UI.Open<UIFrameworkTests.ShopForm>(OpenMode.Cover);
            var button = form.Transform.Find("Ok").GetComponent<Button>();
            int taps = 0;
            button.onClick.AddListener(() => taps++);

            Assert.Equal("ok", player.Click("ShopForm/Ok"));
            button.interactable = false;
            Assert.StartsWith("not interactable", player.Click("ShopForm/Ok"));
            button.interactable = true;
            button.gameObject.SetActive(false);
            Assert.StartsWith("inactive", player.Click("ShopForm/Ok"));

            Assert.Equal(1, taps);
        }
    }
}
