/*
 * Tests the hot-fix UI framework, CoreHotFix.UI, on a game started with entrance: false. It uses a
 * test form whose overridden lifecycle methods append to a shared static Log. Each test opens,
 * closes or releases ShopForm, then compares Log, the children of UIRoot or the messages received
 * with the expected ones. The assembly attribute turns off parallel test runs, so the static Log
 * and the game state are not used by two tests at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using HotFixPlayer;
using UnityEngine;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HotFix.Tests
{
    /// <summary>
    /// The hot-fix UI framework: the form lifecycle, UI messages and release (the OpenMode rules are gone through by the panels' tests).
    /// Each test starts a fresh game through the player, as the program does.
    /// </summary>
    public class UIFrameworkTests
    {
        /// <summary>
        /// Static and shared by every test; the constructor clears it after the game starts.
        /// </summary>
        private static readonly List<string> Log = new List<string>();

        /// <summary>
        /// Records each lifecycle call as "TypeName.Method", with userData appended where given;
        /// OnReopen and OnClose also call the base method, the others only record.
        /// </summary>
        public class FormBase : UIFormBase
        {
            private string Name => GetType().Name;
            public override void InstallField() => Log.Add(Name + ".InstallField");
            public override void InitSubUIGroup(object userData) => Log.Add(Name + ".InitSubUIGroup");
            public override void OnInit(object userData) => Log.Add(Name + ".OnInit " + userData);
            public override void OpenSubUIGroup(object userData) => Log.Add(Name + ".OpenSubUIGroup");
            public override void OnOpen(object userData) => Log.Add(Name + ".OnOpen " + userData);
            public override void OnReopen(object userData)
            {
                Log.Add(Name + ".OnReopen " + userData);
                base.OnReopen(userData);
            }
            public override void OnClose(object userData, Action closeComplete)
            {
                Log.Add(Name + ".OnClose");
                base.OnClose(userData, closeComplete);
            }
            public override void OnDispose() => Log.Add(Name + ".OnDispose");
        }

        /// <summary>
        /// The UIRoot child checked in the lifecycle test is named ShopForm.
        /// </summary>
        [UIPrefabName(Name = "ShopForm")]
        public class ShopForm : FormBase
        {
        }

        private readonly GamePlayer m_Player;

        public UIFrameworkTests()
        {
            // Each test gets its own save directory and a game started without its entrance.
            m_Player = GamePlayer.Start(Path.Combine(Path.GetTempPath(), "hotfix-tests-" + Guid.NewGuid()), entrance: false);
            // Cleared after the start, so only the test's own calls are logged.
            Log.Clear();
        }

        [Fact]
        public void LifecycleRunsInitOnceAndOpenOnEachOpenBeforeTheCallback()
        {
            CoreHotFix.UI.Open<ShopForm>(OpenMode.Cover, "a", form => Log.Add("callback"));
            CoreHotFix.UI.Close<ShopForm>();
            CoreHotFix.UI.Open<ShopForm>(OpenMode.Cover, "b");

            // The second open after a close skips InstallField and OnInit, calls OnReopen before
            // OnOpen with the new data, and has no callback; the first open's callback comes after
            // OnOpen.
            Assert.Equal(new[]
            {
                "ShopForm.InstallField", "ShopForm.InitSubUIGroup", "ShopForm.OnInit a", "ShopForm.OpenSubUIGroup", "ShopForm.OnOpen a", "callback",
                "ShopForm.OnClose",
                "ShopForm.OpenSubUIGroup", "ShopForm.OnReopen b", "ShopForm.OnOpen b",
            }, Log);
            var root = GameObject.Find("UIRoot").transform;
            // After close and reopen UIRoot still has a single child, the reused ShopForm object.
            Assert.Equal(1, root.childCount);
            Assert.Equal("ShopForm", root.GetChild(0).name);
        }

        [Fact]
        public void SendUIMessageReachesTheReceiversUntilTheFormIsReleased()
        {
            var received = new List<object>();
            var shop = CoreHotFix.UI.Open<ShopForm>(OpenMode.Cover);
            shop.RegisterUIMessageReceiver("Refresh", data => received.Add(data));

            CoreHotFix.UI.SendUIMessage("Refresh", 7);
            CoreHotFix.UI.SendUIMessage("Other", 8);
            CoreHotFix.UI.Release<ShopForm>();
            CoreHotFix.UI.SendUIMessage("Refresh", 9);

            // Only 7 arrives: 8 went to another message name and 9 was sent after the release.
            Assert.Equal(new object[] { 7 }, received);
        }

        [Fact]
        public void ReleaseClosesDisposesAndDestroysTheForm()
        {
            var shop = CoreHotFix.UI.Open<ShopForm>(OpenMode.Cover);
            // Clears the opening entries so only the release's calls remain.
            Log.Clear();

            CoreHotFix.UI.Release(shop);
            // Lets the player run before the checks; shop.GameObject == null uses Unity's
            // equality, which is true for a destroyed object.
            m_Player.Wait(0);

            Assert.Equal(new[] { "ShopForm.OnClose", "ShopForm.OnDispose" }, Log);
            Assert.Null(CoreHotFix.UI.Get<ShopForm>());
            Assert.True(shop.GameObject == null);
            // After release a new Open gives a new form instance, not the released one.
            Assert.NotSame(shop, CoreHotFix.UI.Open<ShopForm>(OpenMode.Cover));
        }
    }
}
