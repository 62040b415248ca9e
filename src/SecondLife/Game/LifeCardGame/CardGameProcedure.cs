using System;
using System.Collections.Generic;
using System.Linq;
using CatLib;
using SecondLife.API;
using SecondLife.Data;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Game.LifeCardGame
{
    /// <summary>
    /// 卡牌对局
    /// A match of the card table between the self player and an NPC. Each deals three cards, then they take turns:
    /// the harvest (draw two cards or take three coins from the bank; the first player skips their first), playing
    /// cards (the dice are thrown and may be thrown again once; a card is played when its requirements hold and is
    /// answered by the opponent, who may cancel it with a counter card), and dropping down to five cards. A player
    /// wins when the other's HP is gone or their own prestige reaches 20. Each period has its time; the NPC plays by
    /// itself. The table drives the match with UpdateGame and talks to it through CardGameEvent.
    /// </summary>
    public class CardGameProcedure
    {
        /// <summary>The periods of a turn.</summary>
        public enum EnumGamePeriod
        {
            StartHarvest,
            SelectCard,
            PlayCard,
            PendingDecision,
            Settlement,
            Drop,
        }

        public const int CoinPool = 25;

        public const int StartHandNum = 3;

        public const int HandLimit = 5;

        public const int HarvestDrawNum = 2;

        public const int HarvestCoinNum = 3;

        /// <summary>The game seconds the NPC thinks before it acts, and the match shows its end before it is left.</summary>
        private const float NpcThinkTime = 2f;

        private const float GameOverTime = 3f;

        private readonly IFixedRandom m_Random = App.Make<IFixedRandom>();

        private InGameCardData m_PendingCard;

        private bool m_Rerolled;

        private float m_GameOverTime;

        public CardGameProcedure(List<CardData> selfDeck, List<CardData> npcDeck)
        {
            SelfPlayer = new InGamePlayer(true, selfDeck);
            NpcPlayer = new InGamePlayer(false, npcDeck);
            Shuffle(SelfPlayer.DrawnCards);
            Shuffle(NpcPlayer.DrawnCards);
        }

        public InGamePlayer SelfPlayer { get; }

        public InGamePlayer NpcPlayer { get; }

        /// <summary>The player whose turn it is.</summary>
        public InGamePlayer CurrentPlayer { get; private set; }

        public InGamePlayer OppoPlayer => CurrentPlayer == SelfPlayer ? NpcPlayer : SelfPlayer;

        /// <summary>The coins left in the bank.</summary>
        public IntField LeftMoney { get; } = new IntField(CoinPool, 0, CoinPool);

        public CardGameStateMachine GameRunningStateMachine { get; private set; }

        public EnumCardGameStage Stage { get; private set; }

        /// <summary>Who won; null while the match goes on.</summary>
        public InGamePlayer Winner { get; private set; }

        /// <summary>The player who acts in the present period: the opponent answers a card, else the player whose turn it is.</summary>
        private InGamePlayer Actor => GameRunningStateMachine.CurStateID == EnumGamePeriod.PendingDecision ? OppoPlayer : CurrentPlayer;

        /// <summary>Draws who begins and tells the table (GameStart); the table answers GameStartDone when it has shown the match.</summary>
        public void StartGame()
        {
            Listen(true);
            CurrentPlayer = m_Random.Range(0, 2) == 0 ? SelfPlayer : NpcPlayer;
            Stage = EnumCardGameStage.StartGame;
            CardGameEvent.RaiseEvent(CardGameEvent.GameStart, CurrentPlayer);
        }

        /// <summary>Runs the match on by deltaTime game seconds: the NPC acts when it has thought, a period whose time is up ends.</summary>
        public void UpdateGame(float deltaTime)
        {
            if (Stage == EnumCardGameStage.GameOver)
            {
                m_GameOverTime += deltaTime;
                if (m_GameOverTime >= GameOverTime)
                {
                    Stage = EnumCardGameStage.Exit;
                    CardGameEvent.RaiseEvent(CardGameEvent.StateChanged, CurrentPlayer, EnumCardGameStage.Exit);
                }
                return;
            }
            if (Stage != EnumCardGameStage.Gaming)
            {
                return;
            }
            var machine = GameRunningStateMachine;
            machine.StateTime += deltaTime;
            if (!Actor.IsPlayerSelf && machine.StateTime >= NpcThinkTime)
            {
                NpcAct();
            }
            else if (machine.StateTime >= GetCountDownTime())
            {
                TimeUp();
            }
        }

        /// <summary>Stops listening to the table; the match is left.</summary>
        public void EndGame()
        {
            Listen(false);
            Stage = EnumCardGameStage.Exit;
        }

        /// <summary>The seconds the present period lasts.</summary>
        public int GetCountDownTime()
        {
            switch (GameRunningStateMachine?.CurStateID)
            {
                case EnumGamePeriod.StartHarvest:
                    return 15;
                case EnumGamePeriod.SelectCard:
                case EnumGamePeriod.PlayCard:
                    return 30;
                case EnumGamePeriod.PendingDecision:
                    return 5;
                case EnumGamePeriod.Drop:
                    return 10;
                default:
                    return 2;
            }
        }

        private void Listen(bool listen)
        {
            var handlers = new Dictionary<string, EventHandler>
            {
                { CardGameEvent.GameStartDone, OnGameStartDone },
                { CardGameEvent.GameStartCardDone, OnGameStartCardDone },
                { CardGameEvent.ChoseHarvest, OnChoseHarvest },
                { CardGameEvent.PlayCard, OnPlayCard },
                { CardGameEvent.ReThroughDice, OnReThroughDice },
                { CardGameEvent.ChoseAnswer, OnChoseAnswer },
                { CardGameEvent.PlayCardStageEnd, OnPlayCardStageEnd },
                { CardGameEvent.DropCard, OnDropCard },
            };
            foreach (var kv in handlers)
            {
                CardGameEvent.RemoveListenr(kv.Key, kv.Value);
                if (listen)
                {
                    CardGameEvent.ListenEvent(kv.Key, kv.Value);
                }
            }
        }

        private static object Arg(EventArgs args, int index)
        {
            return ((CardGameEventArgs)args).EventArgs[index];
        }

        private bool SelfActsIn(EnumGamePeriod period)
        {
            return Stage == EnumCardGameStage.Gaming && GameRunningStateMachine.CurStateID == period && Actor.IsPlayerSelf;
        }

        private void OnGameStartDone(object sender, EventArgs args)
        {
            CardGameEvent.RaiseEvent(CardGameEvent.StateChanged, CurrentPlayer, EnumCardGameStage.StartGame);
            for (int i = 0; i < StartHandNum; i++)
            {
                Draw(CurrentPlayer, 1);
                Draw(OppoPlayer, 1);
            }
        }

        /// <summary>The first player skips their first harvest.</summary>
        private void OnGameStartCardDone(object sender, EventArgs args)
        {
            Stage = EnumCardGameStage.Gaming;
            GameRunningStateMachine = new CardGameStateMachine();
            EnterPlayCard(true);
        }

        private void OnChoseHarvest(object sender, EventArgs args)
        {
            if (SelfActsIn(EnumGamePeriod.StartHarvest))
            {
                Harvest((EnumHarvestChoice)Arg(args, 0));
            }
        }

        /// <summary>The table plays the self player's card at the hand index.</summary>
        private void OnPlayCard(object sender, EventArgs args)
        {
            var player = (InGamePlayer)sender;
            int index = (int)Arg(args, 0);
            if (player == SelfPlayer && SelfActsIn(EnumGamePeriod.PlayCard) && index >= 0 && index < player.HoldCards.Count)
            {
                PlayCard(player, player.HoldCards[index]);
            }
        }

        /// <summary>Throws the chosen dice (their places among the thrown ones) again, once a turn.</summary>
        private void OnReThroughDice(object sender, EventArgs args)
        {
            if (!SelfActsIn(EnumGamePeriod.PlayCard) || m_Rerolled)
            {
                return;
            }
            m_Rerolled = true;
            var thrown = SelfPlayer.ThroughDices.Values.Where(o => o.DiceState != EnumDiceState.NotSet).ToList();
            foreach (int index in (List<int>)Arg(args, 0))
            {
                if (index >= 0 && index < thrown.Count)
                {
                    thrown[index].DiceNumber = m_Random.Range(1, 6, true);
                }
            }
            RefreshCardStates(SelfPlayer);
            CardGameEvent.RaiseEvent(CardGameEvent.ReThrough, SelfPlayer);
        }

        /// <summary>The self player answers the NPC's card: true throws a counter card at it, when one is held.</summary>
        private void OnChoseAnswer(object sender, EventArgs args)
        {
            if (SelfActsIn(EnumGamePeriod.PendingDecision))
            {
                Answer((bool)Arg(args, 0));
            }
        }

        private void OnPlayCardStageEnd(object sender, EventArgs args)
        {
            if (SelfActsIn(EnumGamePeriod.PlayCard))
            {
                EndPlay();
            }
        }

        private void OnDropCard(object sender, EventArgs args)
        {
            var player = (InGamePlayer)sender;
            var card = (InGameCardData)Arg(args, 0);
            if (Stage == EnumCardGameStage.Gaming && GameRunningStateMachine.CurStateID == EnumGamePeriod.Drop && player == CurrentPlayer
                && player.HoldCards.Remove(card))
            {
                player.LeaveCards.Add(card);
                if (player.HoldCards.Count <= HandLimit)
                {
                    NextTurn();
                }
            }
        }

        private void ChangePeriod(EnumGamePeriod period)
        {
            GameRunningStateMachine.ChangeState(period);
            CardGameEvent.RaiseEvent(CardGameEvent.StateChanged, CurrentPlayer, period);
        }

        /// <summary>A turn begins: the hero of the player does its work, then the harvest.</summary>
        private void EnterHarvest()
        {
            CardGameEvent.RaiseEvent(CardGameEvent.EnterGotCardStage, CurrentPlayer);
            if (CurrentPlayer.HeroCardInfo != null)
            {
                ApplyEffects(CurrentPlayer, CurrentPlayer.HeroCardInfo.CardConfig.Effects);
                if (CheckGameOver())
                {
                    return;
                }
            }
            ChangePeriod(EnumGamePeriod.StartHarvest);
        }

        private void Harvest(EnumHarvestChoice choice)
        {
            if (choice == EnumHarvestChoice.DrawCard)
            {
                Draw(CurrentPlayer, HarvestDrawNum);
            }
            else
            {
                TakeCoins(CurrentPlayer, HarvestCoinNum);
            }
            EnterPlayCard(true);
        }

        /// <summary>The play period; at the start of it (newTurn) the dice are thrown.</summary>
        private void EnterPlayCard(bool newTurn)
        {
            var player = CurrentPlayer;
            if (newTurn)
            {
                m_Rerolled = false;
                foreach (var dice in player.ThroughDices)
                {
                    bool thrown = dice.Key < player.DiceNum;
                    dice.Value.DiceState = thrown ? EnumDiceState.Thrown : EnumDiceState.NotSet;
                    dice.Value.DiceNumber = thrown ? m_Random.Range(1, 6, true) : 0;
                }
            }
            RefreshCardStates(player);
            GameRunningStateMachine.ChangeState(EnumGamePeriod.PlayCard);
            if (newTurn)
            {
                CardGameEvent.RaiseEvent(CardGameEvent.Through, player);
            }
            ChangePeriod(EnumGamePeriod.PlayCard);
        }

        private static void RefreshCardStates(InGamePlayer player)
        {
            foreach (var card in player.HoldCards)
            {
                var config = card.CardConfig;
                card.CardState = config.IsCounter ? EnumCardState.Cancel
                    : config.UseRequirement.All(o => o.IsMet(player)) ? EnumCardState.Normal : EnumCardState.Disable;
            }
        }

        /// <summary>
        /// Plays the card when it can be: its coins are paid; a hero or an equipment takes its place (the one it
        /// replaces goes to the discard heap), any other card goes to the heap and waits for the opponent's answer.
        /// </summary>
        private bool PlayCard(InGamePlayer player, InGameCardData card)
        {
            if (card.CardState != EnumCardState.Normal)
            {
                return false;
            }
            if (!player.IsPlayerSelf)
            {
                CardGameEvent.RaiseEvent(CardGameEvent.PlayCard, player, player.HoldCards.IndexOf(card), false, card.CardConfig);
            }
            foreach (var requirement in card.CardConfig.UseRequirement.Where(o => o.RequireType == EnumCardRequire.Coin))
            {
                PayCoins(player, requirement.Value);
            }
            player.HoldCards.Remove(card);
            var config = card.CardConfig;
            if (config.CardType == EnumCardType.Hero)
            {
                RemoveEquip(player, player.HeroCardInfo);
                player.HeroCardInfo = card;
                CardGameEvent.RaiseEvent(CardGameEvent.BecomeHero, player, card);
                EnterPlayCard(false);
            }
            else if (config is EquipCardData equip)
            {
                bool weapon = equip.EquipType == EnumEquipType.Weapon;
                RemoveEquip(player, weapon ? player.WeaponCardInfo : player.BardeCardInfo);
                card.LeftCount = equip.Durability;
                if (weapon)
                {
                    player.WeaponCardInfo = card;
                }
                else
                {
                    player.BardeCardInfo = card;
                }
                CardGameEvent.RaiseEvent(weapon ? CardGameEvent.EquipWeapon : CardGameEvent.EquipBarde, player, card);
                EnterPlayCard(false);
            }
            else
            {
                player.LeaveCards.Add(card);
                CardGameEvent.RaiseEvent(CardGameEvent.RemoveHoldCard, player, card, false);
                m_PendingCard = card;
                ChangePeriod(EnumGamePeriod.PendingDecision);
            }
            return true;
        }

        /// <summary>The opponent's answer to the pending card: a counter card held and thrown cancels it; then it is settled.</summary>
        private void Answer(bool respond)
        {
            var responder = OppoPlayer;
            var counter = respond ? responder.HoldCards.Find(o => o.CardConfig.IsCounter) : null;
            var card = m_PendingCard;
            m_PendingCard = null;
            if (counter != null)
            {
                responder.HoldCards.Remove(counter);
                responder.LeaveCards.Add(counter);
                CardGameEvent.RaiseEvent(CardGameEvent.RemoveHoldCard, responder, counter, false);
            }
            ChangePeriod(EnumGamePeriod.Settlement);
            if (counter == null)
            {
                ApplyEffects(CurrentPlayer, card.CardConfig.Effects, card);
            }
            if (!CheckGameOver())
            {
                EnterPlayCard(false);
            }
        }

        private void EndPlay()
        {
            if (CurrentPlayer.HoldCards.Count > HandLimit)
            {
                ChangePeriod(EnumGamePeriod.Drop);
                CardGameEvent.RaiseEvent(CardGameEvent.NeedDropCard, CurrentPlayer);
                return;
            }
            NextTurn();
        }

        private void NextTurn()
        {
            CurrentPlayer = OppoPlayer;
            EnterHarvest();
        }

        /// <summary>What the acting player does when the period's time is up: takes coins, ends the play, lets the card pass, drops the last cards.</summary>
        private void TimeUp()
        {
            switch (GameRunningStateMachine.CurStateID)
            {
                case EnumGamePeriod.StartHarvest:
                    CardGameEvent.RaiseEvent(CardGameEvent.AutoChoseHarvestOutOfTime, CurrentPlayer);
                    Harvest(EnumHarvestChoice.GetCoin);
                    break;
                case EnumGamePeriod.PendingDecision:
                    Answer(false);
                    break;
                case EnumGamePeriod.Drop:
                    AutoDrop();
                    break;
                default:
                    EndPlay();
                    break;
            }
        }

        /// <summary>
        /// The NPC's move: it draws while its hand is short, else takes coins; plays its first playable card, else
        /// ends its play; answers a card that hurts it with a counter card; drops its last cards.
        /// </summary>
        private void NpcAct()
        {
            var npc = Actor;
            switch (GameRunningStateMachine.CurStateID)
            {
                case EnumGamePeriod.StartHarvest:
                    Harvest(npc.HoldCards.Count < StartHandNum ? EnumHarvestChoice.DrawCard : EnumHarvestChoice.GetCoin);
                    break;
                case EnumGamePeriod.PendingDecision:
                    Answer(m_PendingCard.CardConfig.Effects.Any(o => o.Effect == EnumCardEffect.Damage || o.Effect == EnumCardEffect.StealCoin
                                                                     || o.Effect == EnumCardEffect.Prestige));
                    break;
                case EnumGamePeriod.Drop:
                    AutoDrop();
                    break;
                default:
                    var card = npc.HoldCards.Find(o => o.CardState == EnumCardState.Normal);
                    if (card == null || !PlayCard(npc, card))
                    {
                        EndPlay();
                    }
                    break;
            }
        }

        private void AutoDrop()
        {
            var player = CurrentPlayer;
            while (player.HoldCards.Count > HandLimit)
            {
                var card = player.HoldCards[player.HoldCards.Count - 1];
                player.HoldCards.Remove(card);
                player.LeaveCards.Add(card);
                CardGameEvent.RaiseEvent(CardGameEvent.AutoDropCard, player, card);
            }
            NextTurn();
        }

        private void ApplyEffects(InGamePlayer owner, List<CardEffect> effects, InGameCardData played = null)
        {
            var opponent = owner == SelfPlayer ? NpcPlayer : SelfPlayer;
            foreach (var effect in effects)
            {
                switch (effect.Effect)
                {
                    case EnumCardEffect.Damage:
                        Hit(owner, opponent, effect.Value);
                        break;
                    case EnumCardEffect.Heal:
                        ChangeHP(owner, effect.Value);
                        break;
                    case EnumCardEffect.GainCoin:
                        TakeCoins(owner, effect.Value);
                        break;
                    case EnumCardEffect.StealCoin:
                        int stolen = Math.Min(effect.Value, opponent.Money.Value);
                        PayCoins(opponent, stolen);
                        TakeCoins(owner, stolen);
                        break;
                    case EnumCardEffect.Prestige:
                        int before = owner.Prestige.Value;
                        owner.Prestige.Value += effect.Value;
                        CardGameEvent.RaiseEvent(CardGameEvent.PrestigeChange, owner, owner.Prestige.Value - before);
                        break;
                    case EnumCardEffect.DrawCard:
                        Draw(owner, effect.Value);
                        break;
                    case EnumCardEffect.Recycle:
                        var back = owner.LeaveCards.LastOrDefault(o => o != played);
                        if (back != null)
                        {
                            owner.LeaveCards.Remove(back);
                            owner.HoldCards.Add(back);
                            CardGameEvent.RaiseEvent(CardGameEvent.GotBelongCardOutside, owner, back);
                        }
                        break;
                }
            }
        }

        /// <summary>A hit: the attacker's weapon adds one, the defender's military gear takes one off; each use wears them.</summary>
        private void Hit(InGamePlayer attacker, InGamePlayer defender, int damage)
        {
            var weapon = attacker.WeaponCardInfo;
            if (weapon != null)
            {
                damage++;
                weapon.LeftCount--;
                CardGameEvent.RaiseEvent(CardGameEvent.UseWeapon, attacker, weapon);
                if (weapon.LeftCount <= 0)
                {
                    RemoveEquip(attacker, weapon);
                }
            }
            var barde = defender.BardeCardInfo;
            if (barde != null)
            {
                damage = Math.Max(0, damage - 1);
                barde.LeftCount--;
                CardGameEvent.RaiseEvent(CardGameEvent.UseBarde, defender, barde);
                if (barde.LeftCount <= 0)
                {
                    RemoveEquip(defender, barde);
                }
            }
            ChangeHP(defender, -damage);
        }

        /// <summary>Takes the hero or equipment out of its place into the discard heap.</summary>
        private static void RemoveEquip(InGamePlayer player, InGameCardData card)
        {
            if (card == null)
            {
                return;
            }
            if (player.HeroCardInfo == card)
            {
                player.HeroCardInfo = null;
            }
            if (player.WeaponCardInfo == card)
            {
                player.WeaponCardInfo = null;
            }
            if (player.BardeCardInfo == card)
            {
                player.BardeCardInfo = null;
            }
            player.LeaveCards.Add(card);
            CardGameEvent.RaiseEvent(CardGameEvent.RemoveEquipCard, player, card, false);
        }

        private static void ChangeHP(InGamePlayer player, int change)
        {
            int before = player.HP.Value;
            player.HP.Value += change;
            CardGameEvent.RaiseEvent(CardGameEvent.HPChange, player, player.HP.Value - before);
        }

        /// <summary>Draws num cards; an empty draw pile takes the shuffled discard heap first (none when both are empty).</summary>
        private void Draw(InGamePlayer player, int num)
        {
            for (int i = 0; i < num; i++)
            {
                if (player.DrawnCards.Count == 0)
                {
                    if (player.LeaveCards.Count == 0)
                    {
                        return;
                    }
                    player.DrawnCards.AddRange(player.LeaveCards);
                    player.LeaveCards.Clear();
                    Shuffle(player.DrawnCards);
                    CardGameEvent.RaiseEvent(CardGameEvent.Shuffle, player);
                }
                var card = player.DrawnCards[0];
                player.DrawnCards.RemoveAt(0);
                player.HoldCards.Add(card);
                card.CardState = EnumCardState.Disable;
                CardGameEvent.RaiseEvent(CardGameEvent.PickCard, player, card);
            }
        }

        /// <summary>Takes up to num coins from the bank.</summary>
        private void TakeCoins(InGamePlayer player, int num)
        {
            num = Math.Min(num, LeftMoney.Value);
            if (num <= 0)
            {
                return;
            }
            LeftMoney.Value -= num;
            player.Money.Value += num;
            CardGameEvent.RaiseEvent(CardGameEvent.MoneyChange, player, num);
        }

        private void PayCoins(InGamePlayer player, int num)
        {
            num = Math.Min(num, player.Money.Value);
            if (num <= 0)
            {
                return;
            }
            player.Money.Value -= num;
            LeftMoney.Value += num;
            CardGameEvent.RaiseEvent(CardGameEvent.MoneyChange, player, -num);
        }

        /// <summary>Ends the match when a player's HP is gone or a prestige has reached the top.</summary>
        private bool CheckGameOver()
        {
            if (SelfPlayer.IsDefeated || NpcPlayer.Prestige.Value >= InGamePlayer.PrestigeToWin)
            {
                Winner = NpcPlayer;
            }
            else if (NpcPlayer.IsDefeated || SelfPlayer.Prestige.Value >= InGamePlayer.PrestigeToWin)
            {
                Winner = SelfPlayer;
            }
            if (Winner == null)
            {
                return false;
            }
            Stage = EnumCardGameStage.GameOver;
            CardGameEvent.RaiseEvent(CardGameEvent.StateChanged, Winner, EnumCardGameStage.GameOver);
            return true;
        }

        private void Shuffle(List<InGameCardData> cards)
        {
            for (int i = cards.Count - 1; i > 0; i--)
            {
                int j = m_Random.Range(0, i + 1);
                (cards[i], cards[j]) = (cards[j], cards[i]);
            }
        }
    }
}
