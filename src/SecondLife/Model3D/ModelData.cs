using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeFacial;
using SecondLife.Game.LifeStarCareer;
using SecondLife.Helper;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace SecondLife.Model3D
{
    /// <summary>
    /// 角色模型数据
    /// The 3D model of a person in the model scene (nothing is drawn): its root, the looks and clothes it shows (its hair
    /// a node Hair/{style}_{colour} under the root, its clothes the node Cloth), where it stands on the main screen, and
    /// the cameras that film it into the panels, one of each kind, made when first asked for and let go by RecycleCamera.
    /// </summary>
    public class ModelData
    {
        private const string HairNode = "Hair";

        private readonly Dictionary<EnumPlayerModelCamera, Camera> m_Cameras = new Dictionary<EnumPlayerModelCamera, Camera>();

        public ModelData(string modelKey, LifeAvatar avatar, LifePlayer.ClothData cloth)
        {
            ModelKey = modelKey;
            Root = new GameObject("Model_" + modelKey).transform;
            ResetPosition();
            Dress(avatar, cloth);
        }

        /// <summary>The model of a star of the company (StarNPC), named after them.</summary>
        public ModelData(StarNPC npc) : this("StarNPC_" + npc.Name, npc.Avatar, npc.Cloth)
        {
        }

        public string ModelKey { get; }

        public Transform Root { get; }

        /// <summary>The looks the model shows.</summary>
        public LifeAvatar Avatar { get; private set; }

        /// <summary>The clothes the model wears (ClothData.EquipCloth puts changes on it).</summary>
        public LifePlayer.ClothData ClothData { get; set; }

        public EnumGender Gender => Avatar.Gender;

        public EnumLifeStage LifeStage => Avatar.LifeStage;

        /// <summary>Where the model stands in the model scene when not shown in a panel's scene.</summary>
        public Vector3 LocalPosition { get; set; }

        /// <summary>The motion the model plays and how.</summary>
        public EnumModelMotion Motion { get; private set; }

        public AnimPlayMode MotionMode { get; private set; }

        /// <summary>The face the model keeps, and the one it made last on the way there.</summary>
        public EnumModelEmotionType Emotion { get; private set; }

        public EnumModelEmotionType PassingEmotion { get; private set; }

        /// <summary>Whether the face is played over and over.</summary>
        public bool EmotionLoops { get; private set; }

        public void PlayAnim(EnumModelMotion motion, AnimPlayMode mode)
        {
            Motion = motion;
            MotionMode = mode;
        }

        /// <summary>Makes the face passing, then keeps the face then.</summary>
        public void PlayModelEmotion(EnumModelEmotionType passing, EnumModelEmotionType then)
        {
            PassingEmotion = passing;
            Emotion = then;
            EmotionLoops = false;
        }

        /// <summary>Makes the face and keeps it (loop: it is played over and over).</summary>
        public void DoEmotion(EnumModelEmotionType emotion, bool loop = false)
        {
            PassingEmotion = emotion;
            Emotion = emotion;
            EmotionLoops = loop;
        }

        /// <summary>Shows these looks and clothes.</summary>
        public void Dress(LifeAvatar avatar, LifePlayer.ClothData cloth)
        {
            Avatar = avatar;
            ShowHair();
            ClothData?.UnEquipCloth(Root);
            ClothData = cloth;
            ClothData.EquipCloth(Root);
        }

        /// <summary>Shows the hairstyle (its place among the stage's hairstyles) in the colour.</summary>
        public void ChangeHair(int hairId, int hairTexId)
        {
            Avatar.HairID = hairId;
            Avatar.HairTexID = hairTexId;
            ShowHair();
        }

        /// <summary>
        /// Puts on the outfit of the usage over the model's own clothes, which are hidden meanwhile: a node
        /// {usage}_{gender}_{stage} under the root (marry: the groom's suit or the bride's gown).
        /// </summary>
        public Cysharp.Threading.Tasks.UniTask SetSpecialCloth(EnumAvatarUsage usage)
        {
            HideSpecialCloth(usage);
            new GameObject($"{usage}_{Gender}_{LifeStage}").transform.SetParent(Root, false);
            Root.Find(LifePlayer.ClothData.NodeName)?.gameObject.SetActive(false);
            return Cysharp.Threading.Tasks.UniTask.CompletedTask;
        }

        /// <summary>Takes the outfit of the usage off and shows the model's own clothes again.</summary>
        public void HideSpecialCloth(EnumAvatarUsage usage)
        {
            for (int i = Root.childCount - 1; i >= 0; i--)
            {
                var child = Root.GetChild(i);
                if (child.name.StartsWith(usage + "_"))
                {
                    child.SetParent(null);
                    Object.Destroy(child.gameObject);
                }
            }
            Root.Find(LifePlayer.ClothData.NodeName)?.gameObject.SetActive(true);
        }

        /// <summary>The camera of this kind filming the model, made on first use with its own render texture.</summary>
        public Camera GetCamera(EnumPlayerModelCamera cameraType)
        {
            if (!m_Cameras.TryGetValue(cameraType, out var cam))
            {
                var go = new GameObject("Camera_" + cameraType);
                go.transform.SetParent(Root, false);
                cam = go.AddComponent<Camera>();
                cam.targetTexture = new RenderTexture(512, 512, 16) { name = ModelKey + "_" + cameraType };
                m_Cameras[cameraType] = cam;
            }
            return cam;
        }

        /// <summary>Shows in raw what the model's camera of this kind films.</summary>
        public void SetCameraRT(EnumPlayerModelCamera cameraType, RawImage raw)
        {
            raw.texture = GetCamera(cameraType).targetTexture;
        }

        /// <summary>Lets the camera of this kind go; None lets all of them go.</summary>
        public void RecycleCamera(EnumPlayerModelCamera cameraType = EnumPlayerModelCamera.None)
        {
            foreach (var key in new List<EnumPlayerModelCamera>(m_Cameras.Keys))
            {
                if (cameraType == EnumPlayerModelCamera.None || key == cameraType)
                {
                    m_Cameras[key].targetTexture.Release();
                    Object.Destroy(m_Cameras[key].gameObject);
                    m_Cameras.Remove(key);
                }
            }
        }

        /// <summary>Puts the model into a panel's scene.</summary>
        public void SetParent(Transform parent)
        {
            Root.SetParent(parent, false);
        }

        /// <summary>Places the model: each value given is set, the others are left as they are.</summary>
        public void SetModelTrans(Vector3? position, Vector3? scale, Vector3? rotation)
        {
            if (position.HasValue)
            {
                Root.localPosition = position.Value;
            }
            if (scale.HasValue)
            {
                Root.localScale = scale.Value;
            }
            if (rotation.HasValue)
            {
                Root.localEulerAngles = rotation.Value;
            }
        }

        /// <summary>The material slots of the model's body (the shoes and the dress are the fourth and fifth).</summary>
        private const int BodyMaterialCount = 5;

        private SkinnedMeshRenderer m_TouSkinnedMeshRenderer;

        /// <summary>The renderer of the model's body (its node Tou), with the body's material slots.</summary>
        public SkinnedMeshRenderer TouSkinnedMeshRenderer
        {
            get
            {
                if (m_TouSkinnedMeshRenderer == null)
                {
                    var tou = new GameObject("Tou");
                    tou.transform.SetParent(Root, false);
                    m_TouSkinnedMeshRenderer = tou.AddComponent<SkinnedMeshRenderer>();
                    var materials = new Material[BodyMaterialCount];
                    for (int i = 0; i < materials.Length; i++)
                    {
                        materials[i] = new Material { name = ModelKey + "_Body" + i };
                    }
                    m_TouSkinnedMeshRenderer.materials = materials;
                }
                return m_TouSkinnedMeshRenderer;
            }
        }

        /// <summary>Makes the face turn, then keeps the face emotion as the standing face (an idle emotion).</summary>
        public void SwitchIdleEmotion(EnumModelEmotionType turn, EnumModelEmotionType emotion)
        {
            PlayModelEmotion(turn, emotion);
        }

        /// <summary>Keeps the configured emotion, played over and over.</summary>
        public UniTask LoopEmotion(ModelEmotionConfig config)
        {
            DoEmotion(config.EmotionType, true);
            return UniTask.CompletedTask;
        }

        /// <summary>Puts the model back in the model scene where it stands, upright and at its own size.</summary>
        public void ResetPosition()
        {
            Root.SetParent(CustomHelper.MonoBridge.Root3D, false);
            Root.localPosition = LocalPosition;
            Root.localEulerAngles = Vector3.zero;
            Root.localScale = Vector3.one;
        }

        private void ShowHair()
        {
            var hair = Root.Find(HairNode);
            if (hair == null)
            {
                hair = new GameObject(HairNode).transform;
                hair.SetParent(Root, false);
            }
            hair.ClearChilds();
            new GameObject($"{Avatar.HairID}_{Avatar.HairTexID}").transform.SetParent(hair, false);
        }
    }
}
