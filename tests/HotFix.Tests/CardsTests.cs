/*
 * Drives the card features of the game from a fresh start, much as a user would: through
 * GamePlayer commands for taps, typing, swipes and waits, and through PlayerSteps helpers for
 * entering a life and reaching a place. Each test reads the game's state both from the screen
 * lines GamePlayer reports and directly from Life.CurrentLife and LifePlayer.SelfPlayer, and
 * compares the two. The card-table tests open CardTablePanel themselves, get its private match
 * object by reflection, and raise CardGameEvent events to set up hands and equipment. Any listener
 * a test adds is removed again, so that it cannot record events from later commands.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CatLib;
using Cysharp.Threading.Tasks;
using HotFixPlayer;
using HotFixUIForm;
using SecondLife.API;
using SecondLife.CatlibBridge;
using SecondLife.Commands;
using SecondLife.Data;
using SecondLife.Game.LifeCardGame;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeItem;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using WingjoyEventSource.Runtime.API;
using Xunit;

namespace HotFix.Tests
{
    /// <summary>
    /// The game cards, played from the start: the card store (Activity, 娱乐中心), packs, the collection (Asset, 卡册) and
    /// its sale, the collection book (Menu, 人生成就); and the card table's match, which nothing in the game opens.
    /// </summary>
    public class CardsTests
    {
        /// <summary>
        /// xUnit makes a new instance of the class for each test, so each test that calls NewLife
        /// gets its own empty save directory under the temp folder.
        /// </summary>
        private readonly string m_SaveDir = Path.Combine(Path.GetTempPath(), "hotfix-cards-" + Guid.NewGuid());

        /// <summary>From the start: a life of three with cash, born in a city (villages have no card store), in the card store of the recreation centre.</summary>
        private static GamePlayer EnterStore(long cash)
        {
            // The predicate is checked against the player of the new life, which keeps it from
            // being a village birth, because a village has no card store.
            var player = PlayerSteps.EnterNewLife(3, cash, p => p.CurrentCityLevel != EnumCityLevel.Village);
            player.GoTo("娱乐中心");
            player.Tap("卡牌商店");
            return player;
        }

        /// <summary>
        /// Entrance false means the boot makes no life of its own, so this creates one through the
        /// message bus and credits the cash. Start has to come first because it clears
        /// CatLib.App.That, and App.Make is only called after that.
        /// </summary>
        private GamePlayer NewLife(long cash)
        {
            var player = GamePlayer.Start(m_SaveDir, entrance: false);
            App.Make<IMessageBus>().SendCommand(new CommandCreateNewLife());
            LifePlayer.SelfPlayer.MoneyModifyEvent(cash);
            return player;
        }

        [Fact]
        public void BuyingTwoPacksOpensThemAndTheCardsStayAfterAReload()
        {
            // 5000 is enough for one pack. The stock and the price are read after the buy dialog
            // opens and before anything is paid.
            var player = EnterStore(5000);
            player.Tap("购买卡包");
            int stock = (int)Life.CurrentLife.GetTriggerBehaviorUserData("CardPackKuCun");
            long price = (int)Life.CurrentLife.GetTriggerBehaviorUserData("RandomCardPackPrice");
            // Sub brings the count down until the buy option is refused. The expected text is
            // GamePlayer.Refusal's, which it returns when no enabled Selectable on the node is
            // interactable. Add then brings the count back to one.
            player.Run("click Dialog/CountControl0/Sub");
            Assert.Equal("not interactable: Dialog/Options/Option0", player.Execute("click Dialog/Options/Option0"));
            player.Run("click Dialog/CountControl0/Add");
            player.Run("click Dialog/Options/Option0");
            Assert.DoesNotContain(player.Screen(), o => o.StartsWith("Dialog/"));
            // The cash drops by exactly one pack's price (5000 - price) and the stock by one,
            // which shows that a single pack was bought.
            Assert.Equal(5000 - price, LifePlayer.SelfPlayer.Money.Value);
            Assert.Equal(stock - 1, (int)Life.CurrentLife.GetTriggerBehaviorUserData("CardPackKuCun"));

            // A 400-unit swipe to the right across the slide area opens the pack, and the 3 s wait
            // covers the opening animation. Five cards are then held, and HoldItems is empty
            // because the pack no longer sits in the bag.
            player.Run("drag OpenCardPackPanel/Guide/SlideArea 400 0");
            player.Wait(3);
            Assert.Contains(player.Screen(), o => o.StartsWith("OpenCardPackPanel/Display/Name [Text] "));
            Assert.Equal(5, Life.CurrentLife.HoldGameCardItems.Count);
            Assert.Empty(Life.CurrentLife.HoldItems);
            player.Run("click OpenCardPackPanel/Display/Skip");
            Assert.Contains(player.Screen(), o => o.StartsWith("Dialog/Text0 [Text] 本次开包你获得了"));
            var ids = Life.CurrentLife.HoldGameCardItems.Select(o => o.ID).ToList();

            // A second Start resets the scene and the app and reloads from the data directory the
            // first game saved to. InitSystems brings the systems back up, and the reloaded cards
            // must have the same ids in the same order.
            GamePlayer.Start(UnityEngine.Application.persistentDataPath, entrance: false);
            var init = App.Make<Main>().InitSystems();
            Assert.Equal(ids, Life.CurrentLife.HoldGameCardItems.Select(o => o.ID));
        }

        [Fact]
        public void AStoreCardIsBoughtOnceAndShortCashBuysNothing()
        {
            // 100 is too little for a pack, so the buy ends in a message. The cash and the bag
            // stay exactly as they were.
            var player = EnterStore(100);
            player.Tap("购买卡包");
            player.Run("click Dialog/Options/Option0");
            Assert.Contains(player.Screen(), o => o.Contains("你的钱不够买英雄卡"));
            Assert.Empty(Life.CurrentLife.HoldItems);
            Assert.Equal(100, LifePlayer.SelfPlayer.Money.Value);
            // The message's first option returns to the count dialog, and Option1 then closes it.
            player.Run("click Dialog/Options/Option0");
            Assert.Contains(player.Screen(), o => o.StartsWith("Dialog/CountControl0"));
            player.Run("click Dialog/Options/Option1");

            // The balance becomes 100100, so the expected money after the purchase is 100100 minus
            // the first store card's BuyPrice.
            LifePlayer.SelfPlayer.MoneyModifyEvent(100000);
            player.Tap("购买卡牌");
            // The store is read before the purchase so that its first card and price are known.
            // The tile's path is the first space-separated word of its screen line ("PATH [Button]
            // ..."), which assumes the path itself has no spaces.
            var stock = JsonOf();
            string tile = player.Screen().First(o => o.Contains("GameCardProductItem(Clone) [Button]")).Split(' ')[0];
            player.Run("click " + tile);
            player.Run("click Dialog/Options/Option0");
            Assert.Equal(100100 - stock.Cards[0].BuyPrice, LifePlayer.SelfPlayer.Money.Value);
            Assert.Equal(stock.Cards[0].CardID, Life.CurrentLife.HoldGameCardItems.Single().CardID);
            // A card already bought leaves its tile refused as not interactable, and the store's
            // JSON, read again, marks the card as sold.
            Assert.Equal("not interactable: " + tile, player.Execute("click " + tile));
            Assert.True(JsonOf().CheckSold(stock.Cards[0]));
        }

        /// <summary>
        /// Parses the store that the life keeps as a JSON string under GameCardStoreDataDic. Each
        /// call reads it afresh, so it reflects sales made in between.
        /// </summary>
        private static GameCardStore JsonOf()
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<GameCardStore>((string)Life.CurrentLife.GetTriggerBehaviorUserData("GameCardStoreDataDic"));
        }

        [Fact]
        public void TheCollectionSellsACardOrTheChosenRarities()
        {
            var player = PlayerSteps.EnterNewLife(16, 100000);
            var life = Life.CurrentLife;
            // Three packs in stock are bought and opened through the life's API; each pack gives
            // five cards, so 15 in total. A second open returns nothing because no unopened pack
            // is left.
            life.TriggerBehavior("CardPackKuCun", 3);
            Assert.True(life.BuyCardPack(3, 0));
            var cards = life.OpenCardPack(3);
            Assert.Equal(15, cards.Count);
            Assert.Empty(life.OpenCardPack(1));
            player.Run("click MainCanvasPanel/MainButtons/Asset");
            player.Wait(1);
            player.Tap("卡册");

            // The worth of every held card is taken before the sale, so the cash gained is the
            // worth before minus the worth after: for one sold card, exactly its SellPrice.
            long cash = LifePlayer.SelfPlayer.Money.Value, worth = life.HoldGameCardItems.Sum(o => o.SellPrice);
            player.Run("click GameCardCollectPanel/Kuang/EffectMask/Scroll/Viewport/Content/GameCardUI(Clone)");
            player.Wait(0.1f);
            player.Run("click GameCardCollectPanel/GameCardInfoWindow/DialogPrefab(Clone)/BtnRoot/Sell");
            Assert.Equal(14, life.HoldGameCardItems.Count);
            Assert.Equal(cash + worth - life.HoldGameCardItems.Sum(o => o.SellPrice), LifePlayer.SelfPlayer.Money.Value);

            player.Run("click GameCardCollectPanel/Kuang/BatchSell");
            player.Wait(0.1f);
            var all = "GameCardCollectPanel/SellWindow/Root/Container/Rid/All";
            // All on and off again (cards of one rarity only have it on from the start).
            do
            {
                player.Run("click " + all);
            }
            while (player.Screen().Exists(l => l.StartsWith(all + " [Toggle on]")));
            player.Run("click GameCardCollectPanel/SellWindow/Root/Container/Confirm");
            Assert.Equal(14, life.HoldGameCardItems.Count);

            // Selling one rarity through the API must keep the other cards in their order and pay
            // exactly the summed SellPrice of the cards sold.
            var rarity = life.HoldGameCardItems[0].CardRarity;
            var kept = life.HoldGameCardItems.FindAll(o => o.CardRarity != rarity);
            cash = LifePlayer.SelfPlayer.Money.Value;
            long gain = life.HoldGameCardItems.FindAll(o => o.CardRarity == rarity).Sum(o => o.SellPrice);
            life.SellGameCardByRarity(new List<EnumCardRarity> { rarity });
            Assert.Equal(kept.Select(o => o.ID), life.HoldGameCardItems.Select(o => o.ID));
            Assert.Equal(cash + gain, LifePlayer.SelfPlayer.Money.Value);
            // held counts distinct CardIDs, not copies, among the kept Prop cards, while total is
            // the number of Prop cards in the card database.
            var (_, held, total) = life.GetCurCollectDesc(EnumCardType.Prop);
            Assert.Equal(kept.Where(o => o.CardType == EnumCardType.Prop).Select(o => o.CardID).Distinct().Count(), held);
            Assert.Equal(DatabaseSet.GetDatabase<CardGameDatabase>().Cards.Count(o => o.CardType == EnumCardType.Prop), total);
        }

        [Fact]
        public void TheCollectionBookShowsASetsCardsWithTheirLevels()
        {
            var player = PlayerSteps.EnterNewLife();
            var center = App.Make<SecondLife.Data.AchievementTask.AchivementTaskCenter>();
            // One BuyItem check is made before the book is opened. The test expects the set's
            // first card to show Lv1 after it and the second card (the second sibling of the same
            // name, hence #2) to still show Lv0.
            center.TaskCheck(SecondLife.Data.AchievementTask.EnumTaskJudge.BuyItem);
            player.Run("click TopInfoPanel/Menu");
            player.Wait(1);
            player.Tap("人生成就");
            player.Run("click CollectBookPanel/Scroll/Viewport/Content/AchievementUnionItem(Clone)");
            var screen = player.Screen();
            Assert.Contains("CollectCardsPanel/UnionInfo/Name [Text] 生活达人", screen);
            Assert.Contains("CollectCardsPanel/ItemRoot/CardsScroll/Viewport/Content/AchieveCardItem(Clone)/LV [Text] Lv1", screen);
            Assert.Contains("CollectCardsPanel/ItemRoot/CardsScroll/Viewport/Content/AchieveCardItem(Clone)/Desc [Text] 购买10次商品", screen);
            Assert.Contains("CollectCardsPanel/ItemRoot/CardsScroll/Viewport/Content/AchieveCardItem(Clone)#2/LV [Text] Lv0", screen);
        }

        /// <summary>The card table opened on a new life (its NPC the father), its match reached by reflection and run on to the player's harvest.</summary>
        private (GamePlayer, CardTablePanel, CardGameProcedure) AtOwnHarvest()
        {
            // The life has no cash. The panel is opened directly with the father as its NPC.
            var player = NewLife(0);
            var panel = CoreHotFix.UI.Open<CardTablePanel>(OpenMode.TopSwitch, LifePlayer.SelfPlayer.Father);
            // CardGame is a private instance field. If it does not exist, GetField gives null and
            // the GetValue call throws, so the test fails here.
            var game = (CardGameProcedure)typeof(CardTablePanel).GetField("CardGame",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(panel);
            // The state machine can still be null while the match is starting, which is why ?. is
            // used. The wait ends on the player's own StartHarvest, not the NPC's.
            WaitFor(player, () => game.CurrentPlayer.IsPlayerSelf && game.GameRunningStateMachine?.CurStateID == CardGameProcedure.EnumGamePeriod.StartHarvest);
            return (player, panel, game);
        }

        /// <summary>Lets the match run on, a second and a tap's moment at a time, until done holds (two minutes at most).</summary>
        private static void WaitFor(GamePlayer player, Func<bool> done)
        {
            // Each GamePlayer.Wait(1) runs one second and then up to TapSeconds more until idle,
            // so 120 rounds take between two and eight minutes of game time at most.
            for (int i = 0; i < 120 && !done(); i++)
            {
                player.Wait(1);
            }
            // This assertion makes the test fail when the condition never held.
            Assert.True(done());
        }

        /// <summary>The card table's card of the id.</summary>
        private static CardData Card(string id) => DatabaseSet.GetDatabase<CardGameDatabase>().GetCard(id);

        /// <summary>The buttons of the player's dice shown, left to right.</summary>
        private static List<string> Dice(GamePlayer player)
        {
            // Only lines that end in "/click [Button]" count, which means dice whose button shows
            // no label text. The " [Button]" suffix is cut off, leaving paths that can be clicked,
            // in the screen's depth-first order.
            return player.Screen().Where(o => o.StartsWith("CardTablePanel/SelfTouzi3DRoot/") && o.EndsWith("/click [Button]"))
                .Select(o => o.Substring(0, o.Length - " [Button]".Length)).ToList();
        }

        /// <summary>Taps the rethrow; returns the places of the dice it has thrown again.</summary>
        private static List<int> Rethrown(GamePlayer player)
        {
            List<int> chosen = null;
            // The event's list is copied when the event arrives. If the event never fires during
            // the tap, the result is null.
            EventHandler onRethrow = (sender, args) => chosen = new List<int>((List<int>)((CardGameEventArgs)args).EventArgs[0]);
            CardGameEvent.ListenEvent(CardGameEvent.ReThroughDice, onRethrow);
            player.Run("click CardTablePanel/Me/SelfInfo/Shaizi");
            CardGameEvent.RemoveListenr(CardGameEvent.ReThroughDice, onRethrow);
            return chosen;
        }

        /// <summary>At the player's harvest: a sword (two coins) got into the hand, the coins taken; returns the sword's hand card (the last), playable now.</summary>
        private static string SwordInHand(GamePlayer player, CardGameProcedure game)
        {
            // The sword is put into the hand directly, and the event makes the panel show it as a
            // hand card. GetCoin then ends the harvest, so the card can be played.
            var sword = new InGameCardData(Card("equip_sword"));
            game.SelfPlayer.HoldCards.Add(sword);
            CardGameEvent.RaiseEvent(CardGameEvent.GotBelongCardOutside, game.SelfPlayer, sword);
            player.Run("click CardTablePanel/HarvestRoot/GetCoin");
            // The last matching line is used because the sword was added at the end of the hand.
            // Cutting the line at "/Test/Desc" leaves the path of the hand card itself.
            string desc = player.Screen().Last(o => o.Contains("/Test/Desc [Text] 《长剑》"));
            return desc.Substring(0, desc.IndexOf("/Test/Desc", StringComparison.Ordinal));
        }

        [Fact]
        public void AtTheCardTableTheHarvestTakesCoinsAndTheTurnPassesToTheNPC()
        {
            var (player, _, game) = AtOwnHarvest();
            // One harvest tap moves exactly 3 coins from the bank to the player and enters
            // PlayCard.
            int coins = game.SelfPlayer.Money.Value, bank = game.LeftMoney.Value;
            player.Run("click CardTablePanel/HarvestRoot/GetCoin");
            Assert.Equal(coins + 3, game.SelfPlayer.Money.Value);
            Assert.Equal(bank - 3, game.LeftMoney.Value);
            Assert.Equal(CardGameProcedure.EnumGamePeriod.PlayCard, game.GameRunningStateMachine.CurStateID);
            player.Wait(6);
            bool npcTurn = false;
            // The flag is set with |= and only ever turns on, so any StartHarvest raised by a
            // player other than the user during the end-turn tap counts as the NPC's turn.
            EventHandler onState = (sender, args) => npcTurn |= !((InGamePlayer)sender).IsPlayerSelf
                && Equals(((CardGameEventArgs)args).EventArgs[0], CardGameProcedure.EnumGamePeriod.StartHarvest);
            CardGameEvent.ListenEvent(CardGameEvent.StateChanged, onState);
            player.Run("click CardTablePanel/Me/SelfInfo/RoundEnd");
            CardGameEvent.RemoveListenr(CardGameEvent.StateChanged, onState);
            Assert.True(npcTurn);
            // Surrendering closes the table; once it is closed, no screen line starts with
            // CardTablePanel/.
            player.Run("click CardTablePanel/NPC/NPCInfo/Surrender");
            Assert.DoesNotContain(player.Screen(), o => o.StartsWith("CardTablePanel/"));
        }

        /// <summary>A player with a hero throws three dice: all three are shown, and each is chosen for the rethrow by a tap.</summary>
        [Fact]
        public void ThreeDiceThrownWithAHeroCanEachBeChosenForARethrow()
        {
            var (player, _, game) = AtOwnHarvest();
            // The hero is given before the harvest tap, and that tap is where the three dice
            // appear.
            game.SelfPlayer.HeroCardInfo = new InGameCardData(Card("hero_knight"));
            player.Run("click CardTablePanel/HarvestRoot/GetCoin");
            var dice = Dice(player);
            Assert.Equal(3, dice.Count);
            dice.ForEach(o => player.Run("click " + o));
            Assert.Equal(new List<int> { 0, 1, 2 }, Rethrown(player));
            player.Run("click CardTablePanel/NPC/NPCInfo/Surrender");
        }

        /// <summary>Playing an equipment clears the dice chosen for the rethrow, and their highlight with it: a tap chooses a die again.</summary>
        [Fact]
        public void ADieChosenBeforeAnEquipmentIsPlayedIsChosenAgainByOneTap()
        {
            var (player, panel, game) = AtOwnHarvest();
            string sword = SwordInHand(player, game);
            // The rethrow button is taken from the panel itself so that its interactable flag can
            // be read directly.
            var rethrow = panel.Transform.Find("Me/SelfInfo/Shaizi").GetComponent<UnityEngine.UI.Button>();
            string die = "click " + Dice(player)[0];
            player.Run(die);
            Assert.True(rethrow.interactable);
            // Dragging the hand card 300 units up plays the sword. The weapon is then equipped,
            // and the rethrow choice is cleared, which turns the button off.
            player.Run("drag " + sword + " 0 300");
            Assert.NotNull(game.SelfPlayer.WeaponCardInfo);
            Assert.False(rethrow.interactable);
            // The same die tapped once more becomes chosen again, so only place 0 is rethrown.
            player.Run(die);
            Assert.Equal(new List<int> { 0 }, Rethrown(player));
            player.Run("click CardTablePanel/NPC/NPCInfo/Surrender");
        }

        /// <summary>A sword played just before the turn is ended goes to the player's slot, though the NPC's turn has begun when it lands.</summary>
        [Fact]
        public void ASwordPlayedJustBeforeTheTurnEndsGoesToThePlayersSlot()
        {
            var (player, panel, game) = AtOwnHarvest();
            // The two commands run one after the other, each until idle. The sword is still
            // landing when the turn ends, so the test checks that it arrives in the player's slot
            // even though the NPC is now the current player.
            player.Run("drag " + SwordInHand(player, game) + " 0 300", "click CardTablePanel/Me/SelfInfo/RoundEnd");
            Assert.False(game.CurrentPlayer.IsPlayerSelf);
            Assert.True(panel.Transform.Find("Me/SelfInfo/SelfWeapon/IconRoot/SelfWeaponIcon").gameObject.activeSelf);
            player.Run("click CardTablePanel/NPC/NPCInfo/Surrender");
        }

        /// <summary>The NPC's weapon and military gear, worn down, have their uses left redrawn on the NPC's slots; the player's stay empty.</summary>
        [Fact]
        public void TheUsesLeftOfTheNPCsWeaponAndGearShowOnTheNPCsSlots()
        {
            var (player, panel, game) = AtOwnHarvest();
            // The loop runs once for the weapon and once for the gear. Each card is worn down by
            // one before its use is raised for the NPC.
            foreach (var (use, slot, id) in new[] { (CardGameEvent.UseWeapon, "Weapon", "equip_sword"), (CardGameEvent.UseBarde, "Barde", "equip_shield") })
            {
                var card = new InGameCardData(Card(id));
                card.LeftCount--;
                CardGameEvent.RaiseEvent(use, game.NpcPlayer, card);
                // The NPC slot redraws one child per use left, so the child count equals
                // LeftCount, while the player's matching slot keeps no children.
                Assert.Equal(card.LeftCount, panel.Transform.Find($"NPC/NPCInfo/NPC{slot}/IconRoot/NPC{slot}Icon/NPC{slot}LeftTime").childCount);
                Assert.Equal(0, panel.Transform.Find($"Me/SelfInfo/Self{slot}/IconRoot/Self{slot}Icon/Self{slot}LeftTime").childCount);
            }
            player.Run("click CardTablePanel/NPC/NPCInfo/Surrender");
        }

        /// <summary>
        /// The areas lifted above the table while the player may answer the NPC's card are put back when the prompt
        /// closes, by a tap (before the NPC's next card) or by its time running out.
        /// </summary>
        [Fact]
        public void TheAreasLiftedForAnAnswerArePutBackWhenThePromptCloses()
        {
            var (player, panel, game) = AtOwnHarvest();
            // The NPC's hand: two potions it plays one after the other, and a counter card it keeps.
            game.NpcPlayer.HoldCards.Clear();
            game.NpcPlayer.HoldCards.AddRange(new[] { "prop_potion", "prop_potion", "prop_refuse" }.Select(o => new InGameCardData(Card(o))));
            var areas = new[] { "NPC/NPCInfo/NPCIconRoot", "LeftMidPart/SelfPool/SelfCoinsRoot" }.Select(o => panel.Transform.Find(o).gameObject).ToList();
            // An area counts as lifted while any Canvas on it overrides sorting.
            bool Lifted() => areas.Exists(o => o.GetComponents<UnityEngine.Canvas>().Any(c => c.overrideSorting));
            bool Prompted() => player.Shows("应急响应：");
            // When the NPC plays a card, the prompt of its card before has closed.
            bool liftedAtPlay = false;
            EventHandler onPlay = (sender, args) => liftedAtPlay |= Lifted();
            CardGameEvent.ListenEvent(CardGameEvent.PlayCard, onPlay);
            // The harvest, a 6 s wait and the end of the turn pass play to the NPC, whose first
            // potion brings up the prompt with the areas lifted.
            player.Run("click CardTablePanel/HarvestRoot/GetCoin", "wait 6", "click CardTablePanel/Me/SelfInfo/RoundEnd");
            WaitFor(player, Prompted);
            Assert.True(Lifted());
            // The first prompt is closed by a tap and the second by its time running out, which
            // the 6 s wait lets pass. If the areas were still lifted when the NPC played again,
            // liftedAtPlay would have caught it.
            player.Run("click CardTablePanel/Answer/SkipAnswer");
            WaitFor(player, Prompted);
            player.Wait(6);
            CardGameEvent.RemoveListenr(CardGameEvent.PlayCard, onPlay);
            Assert.False(liftedAtPlay);
            Assert.False(Lifted());
            player.Run("click CardTablePanel/NPC/NPCInfo/Surrender");
        }

        /// <summary>A pack bought and not opened at once waits in the bag, whose tag is lit, and opens from there.</summary>
        [Fact]
        public void APackNotOpenedWaitsInTheBagAndOpensFromThere()
        {
            var player = EnterStore(5000);
            player.Tap("购买卡包");
            player.Run("click Dialog/Options/Option0");
            // Return leaves the bought pack unopened, so it goes to the bag.
            player.Run("click OpenCardPackPanel/Guide/Return");
            // Cast<Transform> goes through the direct children of BackPack; one named Tag must be
            // active.
            Assert.Contains(CoreHotFix.UI.Get<TopInfoPanel>().Transform.Find("BackPack").Cast<UnityEngine.Transform>(), t => t.name == "Tag" && t.gameObject.activeSelf);
            player.Run("click TopInfoPanel/BackPack");
            player.Wait(1);
            // ToggleAll shows every item, so the pack's entry can be found. The dialog it opens
            // must have 英雄卡 as its title.
            player.Run("click BagPanel/scroBg/midArea/ToggleAll");
            player.Run("click BagPanel/scroBg/Scroll View/Viewport/Content/bagItemGroup(Clone)/BagItem(Clone)");
            Assert.Equal("英雄卡", player.Shown("Dialog/Title"));
            player.Run("click Dialog/Options/Option0");
            player.Wait(1);
            player.Run("drag OpenCardPackPanel/Guide/SlideArea 400 0");
            player.Wait(3);
            Assert.Equal(5, Life.CurrentLife.HoldGameCardItems.Count);
            Assert.Empty(Life.CurrentLife.HoldItems);
        }

        /// <summary>No red point is lit on a new life; new cards light those of Asset and the collection until the collection is looked at.</summary>
        [Fact]
        public void NewCardsPutTheRedPointsOnAssetAndTheCollectionUntilTheCollectionIsLookedAt()
        {
            var player = PlayerSteps.EnterNewLife(16, 5000, p => p.CurrentCityLevel != EnumCityLevel.Village);
            var buttons = CoreHotFix.UI.Get<MainCanvasPanel>().Transform.Find("MainButtons");
            var assetRed = buttons.Find("Asset/AssetRed").gameObject;
            // A new life lights neither Asset's red point nor Job's.
            Assert.False(assetRed.activeSelf || buttons.Find("Job/RedPoint").gameObject.activeSelf);
            player.Run("click MainCanvasPanel/MainButtons/Asset");
            player.Wait(1);
            // The test uses the fourth entry in the asset list as the collection and reads its Red
            // child. It must be off before any cards are held.
            var collectionRed = CoreHotFix.UI.Get<PropertyPanel>().Transform.Find("Root/Scroll/Viewport/Content").GetChild(3).Find("Red").gameObject;
            player.Run("click GeneralActivityUIForm/Return");
            Assert.False(collectionRed.activeSelf);
            player.GoTo("娱乐中心");
            player.Tap("卡牌商店");
            player.Tap("购买卡包");
            player.Run("click Dialog/Options/Option0");
            player.Run("drag OpenCardPackPanel/Guide/SlideArea 400 0");
            player.Wait(3);
            player.Run("click OpenCardPackPanel/Display/Skip");
            Assert.True(assetRed.activeSelf && collectionRed.activeSelf);
            // Going from the summary to the collection counts as looking at it, so both points go
            // off.
            player.Tap("前往卡册查看");
            Assert.False(assetRed.activeSelf || collectionRed.activeSelf);
        }

        [Fact]
        public void TheCollectionsTabsSwitchWithOneTapEach()
        {
            var player = PlayerSteps.EnterNewLife(16, 100000);
            // Three packs are bought and opened through the API, so every opened card is held and
            // none has been sold.
            Life.CurrentLife.TriggerBehavior("CardPackKuCun", 3);
            Life.CurrentLife.BuyCardPack(3, 0);
            var cards = Life.CurrentLife.OpenCardPack(3);
            player.Run("click MainCanvasPanel/MainButtons/Asset");
            player.Wait(1);
            player.Tap("卡册");
            // Counts only the collection's card tiles that are shown as buttons.
            int Shown() => player.Screen().Count(o => o.StartsWith("GameCardCollectPanel/Kuang/EffectMask/Scroll/Viewport/Content/GameCardUI(Clone)") && o.Contains(" [Button]"));
            // All is on when the collection opens. Each tab must then show exactly the opened
            // cards of its type, and All shows all of them.
            Assert.Contains("GameCardCollectPanel/Tab/All [Toggle on]", player.Screen());
            player.Run("click GameCardCollectPanel/Tab/Hero");
            Assert.Equal(cards.Count(o => o.CardType == EnumCardType.Hero), Shown());
            player.Run("click GameCardCollectPanel/Tab/Prop");
            Assert.Equal(cards.Count(o => o.CardType == EnumCardType.Prop), Shown());
            player.Run("click GameCardCollectPanel/Tab/All");
            Assert.Equal(cards.Count, Shown());
        }

        /// <summary>An opened pack's cards are browsed before the summary: a swipe along the carousel turns it to the next card.</summary>
        [Fact]
        public void ASwipeTurnsTheOpenedPacksCarouselToTheNextCard()
        {
            var player = EnterStore(5000);
            player.Tap("购买卡包");
            player.Run("click Dialog/Options/Option0");
            player.Run("drag OpenCardPackPanel/Guide/SlideArea 400 0");
            player.Wait(3);
            const string display = "OpenCardPackPanel/Display/";
            // A 400-unit swipe to the left along the carousel turns it to the next card. The
            // second container (#2) holds that card.
            player.Run("drag " + display + "Scroll -400 0");
            const string second = display + "Scroll/Viewport/Content/Container(Clone)#2/GameCardUI(Clone)/";
            // The display's name must match the second card's name, and its price label must be
            // the fixed prefix followed by that card's SellPrice.
            Assert.Equal(player.Shown(second + "Name"), player.Shown(display + "Name"));
            Assert.Equal("当前出售价：" + player.Shown(second + "SellPrice"), player.Shown(display + "PriceLabel"));
        }
    }
}
