/*
 * A test dance screen that scores the player's art exam once 30 seconds have passed since it
 * opened, then raises the event that returns to the main screen. It can also gather path points
 * from numbered child objects under its Root and send a red or blue pan prefab along a chosen path
 * before destroying it. Root is looked up in InstallField, and the path and pan code both need it
 * to be set.
 */
using System;
using System.Collections.Generic;
using CatLib;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Game.LifeDance;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeEvent;
using SecondLife.Helper;
using UnityEngine;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime.UI;
using WingjoyEventSource.Runtime.API;

namespace HotFixUIForm
{
    [UIPrefabName(Name = "DanceTestPanel")]
    public class DanceTestPanel : UIFormBase
    {

        
        //本质上就是保存了x,y两个点进行连线
        public Dictionary<EnumDancePoints, List<Vector3>> linePoints;
        /// <summary>
        /// Prefab copied by CreatePan for the blue pan type.
        /// </summary>
        public GameObject danceRedPan;
        /// <summary>
        /// Prefab copied by CreatePan for the red pan type, and also for any unlisted pan type.
        /// </summary>
        public GameObject danceBulePan;


        public List<GameObject> redPanPool;
        public List<GameObject> bulePanPool;

        public DanceSpectrumDataBase danceSpectrumDataBase;


        public override void OnInit(object userData)
        {
            base.OnInit(userData);

            
        }
        /// <summary>The length of the exam's dance in seconds, and the seconds danced so far.</summary>
        private const float DanceSeconds = 30;

        /// <summary>
        /// Set to zero in OnOpen and raised by the frame delta in UpdateSubUIGroup, so every
        /// opening of the panel starts a fresh 30-second run.
        /// </summary>
        private float m_DancedSeconds;

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            m_DancedSeconds = 0;
        }
        public override void OnClose(object userData, Action closeComplete)
        {
            base.OnClose(userData, closeComplete);
        }


        private IRepository Repository => App.Make<IRepository>();

        private ILifeDashboard Dashboard => App.Make<ILifeDashboard>();

        private IFixedRandom FixedRandom => App.Make<IFixedRandom>();

        private IMessageBus MessageBus => App.Make<IMessageBus>();

        /// <summary>
        /// 获取所有的点，主题色，外观色
        /// </summary>
        private void GetAllPoints()
        {
            // Builds a new dictionary on each call, so points gathered earlier are dropped rather
            // than added to.
            linePoints = new Dictionary<EnumDancePoints, List<Vector3>>();
            List<EnumDancePoints> enumDanceTittles = new List<EnumDancePoints>();
            enumDanceTittles.Add(EnumDancePoints.MianThemePoints);
            enumDanceTittles.Add(EnumDancePoints.SubThemePoints);
            enumDanceTittles.Add(EnumDancePoints.MainAppearancePoints);
            enumDanceTittles.Add(EnumDancePoints.SubAppearancePoints);
            enumDanceTittles.Add(EnumDancePoints.ChordPoints);
            for (int p = 0; p < enumDanceTittles.Count; p++)
            {
                linePoints.Add(enumDanceTittles[p],new List<Vector3>());
                // Each type can have at most 20 points, named by the enum value plus an index from
                // 0 to 19. The search stops at the first missing index, so a gap ends the list:
                // with children named up to index 2 and then index 4 present, only 0 to 2 are
                // kept.
                for (int i = 0; i < 20; i++)
                {
                    Transform pointTr = m_RootRectTransform.Find($"{enumDanceTittles[p]}{i}");

                    if (pointTr == null)
                    {
                        break;
                    }
                    linePoints[enumDanceTittles[p]].Add(pointTr.transform.localPosition);
                }
            }
        }

        /// <summary>
        /// The list must hold at least one point, because the pan starts at the first entry.
        /// </summary>
        public async void CreatePan(List<Vector3> vector3s,float second,EnumDancePanType dancePanType)
        {
            var pan = danceBulePan;
            switch (dancePanType)
            {
                case EnumDancePanType.bluePain:
                    pan = danceBulePan;
                    break;
                case EnumDancePanType.redPain:
                    pan = danceRedPan;
                    break;
                default:
                    pan = danceRedPan;
                    break;
            }
            // The copy is parented to Root, so the path positions are local to Root in the same
            // way the gathered points are.
            var panItem = UnityEngine.Object.Instantiate(pan, m_RootRectTransform);
            panItem.GetComponent<RectTransform>().anchoredPosition = vector3s[0];
            // Moves the pan through every point on a smooth Catmull-Rom curve, taking the given
            // number of seconds at an even speed. For example, three points over 2 seconds makes
            // one curved pass lasting 2 seconds. The copy is destroyed only after the tween has
            // been awaited.
            await panItem.transform.DOLocalPath(vector3s.ToArray(), second, PathType.CatmullRom).SetEase(Ease.Linear);
            UnityEngine.Object.Destroy(panItem);
        }
        public override void InstallField()
        {
            base.InstallField();

            m_RootRectTransform = Transform.Find("Root").GetComponent<RectTransform>();
        }
        public override void InitSubUIGroup(object userData)
        {
            base.InitSubUIGroup(userData);
        }
        /// <summary>The dance runs on to its end; then the art exam is scored and the player goes back to the main screen.</summary>
        public override void UpdateSubUIGroup()
        {
            base.UpdateSubUIGroup();
            // This guard stops the exam being scored again on later frames once the time is up.
            if (m_DancedSeconds >= DanceSeconds)
            {
                return;
            }
            m_DancedSeconds += Time.deltaTime;
            // Fires on the single frame that crosses the limit. For example, at 29.99 seconds a
            // frame delta of 0.02 gives 30.01, so the exam is scored and the event raised once.
            // The next frame then returns early.
            if (m_DancedSeconds >= DanceSeconds)
            {
                LifePlayer.SelfPlayer.SitArtExam();
                Life.DanceTestBackToMain.LifeEventDispatcherRaiseEvent();
            }
        }
        public override void OpenSubUIGroup(object userData)
        {
            base.OpenSubUIGroup(userData);
        }
        public override void DisposeSubUIGroup()
        {
            base.DisposeSubUIGroup();
        }

        [SerializeField]
        private RectTransform m_RootRectTransform;
    }
}
