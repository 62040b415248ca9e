/*
 * Keeps one static registry, mapping each event name to a combined EventHandler delegate, through
 * which the match and the table panel talk. Listeners join with ListenEvent and leave with
 * RemoveListenr. RaiseEvent wraps its extra arguments in CardGameEventArgs and calls the handlers
 * for that name in the order they were added. The registry is static, so every match in the
 * process shares it.
 */
using System;
using System.Collections.Generic;

namespace SecondLife.Game.LifeCardGame
{
    /// <summary>
    /// 卡牌游戏事件
    /// The card table's events between the match (CardGameProcedure) and the table panel: the names, and listening,
    /// raising and removing. The sender is the player the event is about (null for the panel's answers).
    /// </summary>
    public static class CardGameEvent
    {
        // The match tells the table.
        public const string GameStart = "CardGame.GameStart";
        public const string PickCard = "CardGame.PickCard";
        public const string RemoveHoldCard = "CardGame.RemoveHoldCard";
        public const string RemoveEquipCard = "CardGame.RemoveEquipCard";
        public const string StateChanged = "CardGame.StateChanged";
        public const string GotBelongCardOutside = "CardGame.GotBelongCardOutside";
        public const string EquipWeapon = "CardGame.EquipWeapon";
        public const string EquipBarde = "CardGame.EquipBarde";
        public const string BecomeHero = "CardGame.BecomeHero";
        public const string Shuffle = "CardGame.Shuffle";
        public const string MoneyChange = "CardGame.MoneyChange";
        public const string HPChange = "CardGame.HPChange";
        public const string PrestigeChange = "CardGame.PrestigeChange";
        public const string Through = "CardGame.Through";
        public const string ReThrough = "CardGame.ReThrough";
        public const string NeedDropCard = "CardGame.NeedDropCard";
        public const string AutoDropCard = "CardGame.AutoDropCard";
        public const string AutoChoseHarvestOutOfTime = "CardGame.AutoChoseHarvestOutOfTime";
        public const string UseWeapon = "CardGame.UseWeapon";
        public const string UseBarde = "CardGame.UseBarde";
        public const string EnterGotCardStage = "CardGame.EnterGotCardStage";

        // Either side: a card played, a card dropped.
        public const string PlayCard = "CardGame.PlayCard";
        public const string DropCard = "CardGame.DropCard";

        // The table answers the match.
        public const string GameStartDone = "CardGame.GameStartDone";
        public const string GameStartCardDone = "CardGame.GameStartCardDone";
        public const string ThroughAnimEnd = "CardGame.ThroughAnimEnd";
        public const string ReThroughDice = "CardGame.ReThroughDice";
        public const string PlayCardStageEnd = "CardGame.PlayCardStageEnd";
        public const string ChoseHarvest = "CardGame.ChoseHarvest";
        public const string ChoseAnswer = "CardGame.ChoseAnswer";

        /// <summary>
        /// Entries are never deleted: once the last handler for a name is removed, the name stays
        /// mapped to null, and RaiseEvent's null check covers that.
        /// </summary>
        private static readonly Dictionary<string, EventHandler> s_Handlers = new Dictionary<string, EventHandler>();

        public static void ListenEvent(string eventName, EventHandler handler)
        {
            // An absent name leaves handlers null, and null plus handler is just handler. Adding
            // the same handler twice makes it run twice per raise, which is why
            // CardGameProcedure.Listen removes each handler before adding it.
            s_Handlers.TryGetValue(eventName, out var handlers);
            s_Handlers[eventName] = handlers + handler;
        }

        public static void RemoveListenr(string eventName, EventHandler handler)
        {
            if (s_Handlers.TryGetValue(eventName, out var handlers))
            {
                // Delegate subtraction takes off the last matching occurrence; a handler that was
                // never added leaves the list unchanged.
                s_Handlers[eventName] = handlers - handler;
            }
        }

        public static void RaiseEvent(string eventName, object sender, params object[] args)
        {
            if (s_Handlers.TryGetValue(eventName, out var handlers))
            {
                // Arguments are positional: RaiseEvent(PlayCard, player, 2, false, config) arrives
                // as EventArgs [2, false, config], which receivers read by index. A handler that
                // throws stops the handlers after it.
                handlers?.Invoke(sender, new CardGameEventArgs(args));
            }
        }
    }
}
