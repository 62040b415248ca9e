/*
 * Hosts an exam mini-game form made of one game sub-group bound to the "Game" child. OnOpen stops
 * the background music, waits for the fade-in, and only then opens the game group. Each lifecycle
 * call is forwarded to that group.
 */
using HotFixUIForm.MiddleExamPanelNS;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDatabase;
using UnityEngine;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime;
using SecondLife.Helper;

namespace HotFixUIForm
{
    public class MiddleExamPanel : UIFormBase
    {
        public ExamDatabase ExamDatabase;
        
        #region InstallField

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            // Only loads the database when nothing is assigned yet, so a value set earlier is
            // kept.
            if (ExamDatabase == null)
            {
                ExamDatabase = DatabaseSet.GetDatabase<ExamDatabase>();
            }
        }

        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);
            CatLib.App.Make<AudioManager>().StopBGMusic();
            await UIAnim.ShowFade(GameObject);
            // Runs only after the fade task completes. Since OnOpen is async void, the caller
            // returns before the game group opens.
            StartGame();
        }

        public void StartGame()
        {
            m_GameUIGroup.Open();
        }

        /// <summary>
        /// Creates the game group that the forwarding overrides below dereference. They would throw
        /// if this had not run.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            m_GameUIGroup = new GameUIGroup();
            m_GameUIGroup.BindGameObject(Transform.Find("Game").gameObject);
            m_GameUIGroup.BindParent(this);
        }

        public override void InitSubUIGroup(object userData)
        {
            base.InitSubUIGroup(userData);
            m_GameUIGroup.OnInit(userData);
        }

        public override void UpdateSubUIGroup()
        {
            base.UpdateSubUIGroup();
            m_GameUIGroup.OnUpdate();
        }

        public override void OpenSubUIGroup(object userData)
        {
            base.OpenSubUIGroup(userData);
            m_GameUIGroup.OnFormOpen(userData);
        }

        public override void DisposeSubUIGroup()
        {
            base.DisposeSubUIGroup();
            m_GameUIGroup.Release();
        }

        #endregion InstallField

        #region InstallPropertyInjection
        [SerializeField]
        private GameUIGroup m_GameUIGroup;
        #endregion InstallPropertyInjection
    }
}
