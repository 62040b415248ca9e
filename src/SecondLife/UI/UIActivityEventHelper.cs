using CatLib;
using Cysharp.Threading.Tasks;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeEvent;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.UI
{
    /// <summary>
    /// 活动事件助手
    /// Runs the events of a place when the player enters it (ActivityEventDatabase).
    /// </summary>
    public class UIActivityEventHelper
    {
        private readonly IFixedRandom m_Random;

        public UIActivityEventHelper(IFixedRandom random)
        {
            m_Random = random;
        }

        /// <summary>
        /// Rolls each event of the place in table order; one that happens is told in a dialog, and its results apply
        /// to the self player when the player answers it. Completes once every event that happened is answered.
        /// </summary>
        public async UniTask HandleActivityEvents(EnumActivitiesType activity)
        {
            var events = DatabaseSet.GetDatabase<ActivityEventDatabase>().Events.FindAll(e => e.Activity == activity);
            foreach (var activityEvent in events)
            {
                if (m_Random.Range(0, 100) >= activityEvent.Probability)
                {
                    continue;
                }
                var answered = new UniTaskCompletionSource();
                DialogFactory.Dialog()
                    .SetTitle(activityEvent.Title)
                    .AddText(activityEvent.Text)
                    .AddOption(activityEvent.Option, () =>
                    {
                        App.Make<LifeCondition>().InitCurrentPlayer(LifePlayer.SelfPlayer);
                        App.Make<Influence>().GetResult(activityEvent.Results);
                        answered.TrySetResult();
                    })
                    .Show();
                await answered.Task;
            }
        }
    }
}
