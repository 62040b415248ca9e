using System;
using System.Collections.Generic;
using CatLib;
using SecondLife.Data;
using SecondLife.Game.LifeDatabase;
using SecondLife.Helper;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Game.LifeCareer
{
    /// <summary>
    /// 职业项目
    /// The project a project-based job works on: from its template, the two values reached so far, the team's
    /// resources, the cards on the table, the card chosen at each step and how far it took the project, the lines of
    /// the work's procedure, the years left, and whether it was finished.
    /// </summary>
    public class CareerProject
    {
        /// <summary>The cards dealt at a time.</summary>
        private const int CardCount = 3;

        public string Name;

        public int Step;

        public int Difficult;

        public int ProjectValue1;

        public int ProjectValue2;

        public int CurProjectValue1;

        public int CurProjectValue2;

        public int ResourceNum;

        public int SelfWorkValue;

        public int YearLimit;

        public int ComprehensionAward;

        public string ManagerName;

        public bool Finished;

        public List<CardChooseProgress> CardChoosed = new List<CardChooseProgress>();

        public List<CareerCard> CurCards = new List<CareerCard>();

        public List<string> ProcedureDesc = new List<string>();

        /// <summary>A new project of the template, its manager one of the play's, with cards of the play dealt.</summary>
        public static CareerProject Create(CareerPlayTemplate play, CareerProjectTemplate template)
        {
            var project = new CareerProject
            {
                Name = template.Name,
                Step = template.Step,
                Difficult = template.Difficult,
                ProjectValue1 = template.ProjectValue1,
                ProjectValue2 = template.ProjectValue2,
                ResourceNum = template.ResourceNum,
                SelfWorkValue = template.SelfWorkValue,
                YearLimit = template.YearLimit,
                ComprehensionAward = template.ComprehensionAward,
                ManagerName = play.ManagerNames.GetRandomElement(App.Make<IFixedRandom>()),
            };
            project.DealCards(play);
            return project;
        }

        /// <summary>How far the project is, in percent: the mean of the two values' shares of their targets, each at most 100.</summary>
        public int GetTotalProgress()
        {
            return (Share(CurProjectValue1, ProjectValue1) + Share(CurProjectValue2, ProjectValue2)) / 2;
        }

        /// <summary>The comprehension the project gives for the steps worked so far (stepIndex of Step).</summary>
        public int GetComprehensionAward(int stepIndex)
        {
            return ComprehensionAward * Math.Min(stepIndex, Step) / Step;
        }

        /// <summary>New cards of the play of this card module for the resources it costs (none for the free deal).</summary>
        public void RefreshCards(string moduleName, int resourceCost)
        {
            var player = LifePlayer.SelfPlayer;
            ResourceNum -= resourceCost;
            DealCards(DatabaseSet.GetDatabase<CareerPlayDatabase>().FindPlayByModule(moduleName));
            LifePlayer.SaveCareerProject(player, "RefreshCards");
            string.Format("Player{0}CareerCardsRefresh", player.ID).LifeEventDispatcherRaiseEvent();
        }

        private void DealCards(CareerPlayTemplate play)
        {
            var random = App.Make<IFixedRandom>();
            var pool = new List<CareerCard>(play.Cards);
            CurCards.Clear();
            while (CurCards.Count < CardCount && pool.Count > 0)
            {
                var card = pool[random.Range(0, pool.Count)];
                pool.Remove(card);
                CurCards.Add(card);
            }
        }

        private static int Share(int value, int target)
        {
            return target <= 0 ? 100 : Math.Min(100, value * 100 / target);
        }

        /// <summary>The card chosen at a step and how far the project was after it, in percent.</summary>
        public class CardChooseProgress
        {
            public string CardTitle;

            public int Progress;
        }
    }
}
