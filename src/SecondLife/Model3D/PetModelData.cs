using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using SecondLife.API;
using SecondLife.Game.LifePet;
using SecondLife.Helper;
using UnityEngine;
using Object = UnityEngine.Object;

namespace SecondLife.Model3D
{
    /// <summary>
    /// 宠物模型数据
    /// The 3D model of a pet in the model scene: its root, the cameras that film it into the panels (one of each kind,
    /// made when first asked for and recycled when a panel lets it go), its wish bubble and the animation it plays.
    /// Each animation the pet performs (not idling or sleeping) tells its length in seconds once to those waiting on
    /// "Pet{model key}AnimPlayDoneTime" on the event dispatcher.
    /// </summary>
    public class PetModelData
    {
        /// <summary>The length in seconds of one animation.</summary>
        public const float AnimDuration = 2f;

        private static readonly string[] s_IdleAnims = { "Origin_Idle", "Origin_Sit", "Origin_Wag", "Origin_Stretch" };

        private readonly Dictionary<EnumPetModelCamera, Camera> m_Cameras = new Dictionary<EnumPetModelCamera, Camera>();

        private readonly GameObject m_WillBubble;

        public PetModelData(string modelKey)
        {
            ModelKey = modelKey;
            Root = new GameObject("PetModel_" + modelKey).transform;
            m_WillBubble = new GameObject("WillBubble");
            m_WillBubble.transform.SetParent(Root);
            m_WillBubble.SetActive(false);
        }

        public string ModelKey { get; }

        public Transform Root { get; }

        /// <summary>The animation playing; Idle once an animation is over.</summary>
        public string CurrentAnim { get; private set; } = s_IdleAnims[0];

        public EnumPetAnimUse CurrentAnimUse { get; private set; } = EnumPetAnimUse.Idle;

        /// <summary>The camera of this kind filming the model, made on first use with its own render texture.</summary>
        public Camera GetCamera(EnumPetModelCamera camera)
        {
            if (!m_Cameras.TryGetValue(camera, out var cam))
            {
                var go = new GameObject("Camera_" + camera);
                go.transform.SetParent(Root);
                cam = go.AddComponent<Camera>();
                cam.targetTexture = new RenderTexture(512, 512, 16) { name = ModelKey + "_" + camera };
                m_Cameras[camera] = cam;
            }
            return cam;
        }

        /// <summary>Lets the camera of this kind go; None lets all of them go.</summary>
        public void RecycleCamera(EnumPetModelCamera camera = EnumPetModelCamera.None)
        {
            foreach (var key in new List<EnumPetModelCamera>(m_Cameras.Keys))
            {
                if (camera == EnumPetModelCamera.None || key == camera)
                {
                    m_Cameras[key].targetTexture.Release();
                    Object.Destroy(m_Cameras[key].gameObject);
                    m_Cameras.Remove(key);
                }
            }
        }

        public void ShowWill()
        {
            m_WillBubble.SetActive(true);
        }

        public void HideWill()
        {
            m_WillBubble.SetActive(false);
        }

        /// <summary>Plays the animation for its length; with waitDone the model stays in it afterwards, else it goes back to idle.</summary>
        public async UniTask PlayAnim(string anim, EnumPetAnimUse use, bool waitDone = false)
        {
            CurrentAnim = anim;
            CurrentAnimUse = use;
            if (use != EnumPetAnimUse.Idle && use != EnumPetAnimUse.Sleep)
            {
                string doneTime = "Pet" + ModelKey + "AnimPlayDoneTime";
                doneTime.LifeEventDispatcherRaiseEvent(AnimDuration);
                CustomHelper.LifeEventRemoveAllListeners(doneTime);
            }
            await UniTask.Delay(TimeSpan.FromSeconds(AnimDuration));
            if (!waitDone && CurrentAnim == anim && use != EnumPetAnimUse.Sleep)
            {
                CurrentAnim = s_IdleAnims[0];
                CurrentAnimUse = EnumPetAnimUse.Idle;
            }
        }

        /// <summary>The pet eats the food.</summary>
        public UniTask PlayAnim(PetFood food)
        {
            return PlayAnim(food.Anim, EnumPetAnimUse.Once);
        }

        /// <summary>The pet plays with the toy.</summary>
        public UniTask PlayAnim(PetInteraction interaction)
        {
            return PlayAnim(interaction.Anim, EnumPetAnimUse.Interact);
        }

        public void PlayRandomAnim()
        {
            PlayAnim(s_IdleAnims.GetRandomElement(), EnumPetAnimUse.Interact).Forget();
        }

        /// <summary>The pet stands ready on the contest's stage, looking about, until its turn.</summary>
        public UniTask SetPetContestAnimState()
        {
            return PlayAnim("Contest_Ready", EnumPetAnimUse.Idle, true);
        }

        /// <summary>The pet performs the skill at the contest: one of its lesson's moves when it succeeds, a muddle else.</summary>
        public UniTask PlayContestResultAnim(PetTrain train, bool success)
        {
            return PlayAnim(success ? train.TrainAnimList.GetRandomElement() : "Origin_Confused", EnumPetAnimUse.Once, true);
        }

        /// <summary>The pet falls asleep and sleeps until woken.</summary>
        public UniTask GoSleep()
        {
            return PlayAnim("Origin_Sleep", EnumPetAnimUse.Sleep, true);
        }

        /// <summary>The pet wakes and goes about on its own.</summary>
        public UniTask SimulateAIAnim()
        {
            return PlayAnim(s_IdleAnims.GetRandomElement(), EnumPetAnimUse.Idle);
        }
    }
}
