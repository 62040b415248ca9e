/*
 * Shows the player's living pets as a scrolling list of rendered models, and choosing one hides
 * the list and opens the health-check sub-group for that pet. Every model loaded into the list is
 * tracked in recyclePets so its health camera can be released when the panel closes or the pet
 * list changes. A life-event registration for the player's held-pets message triggers that release
 * and then a rebuild. The sub-group is created and bound in InstallField and receives each
 * lifecycle call from this form.
 */
using Cysharp.Threading.Tasks;
using SecondLife.API;
using static SecondLife.Data.LifePlayer;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeEvent;
using SecondLife.Helper;
using SecondLife.Model3D;
using SecondLife.UI;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime.UI;
using static UnityEngine.UI.Dropdown;

namespace HotFixUIForm
{
    [UIPrefabName(Name = "PetHospitalPanel")]
    public class PetHospitalPanel : UIFormBase
    {
        [SerializeField]
        private PetHospitalPanelNS.CheckHealthUIGroup m_CheckHealthUIGroup = default;

        [SerializeField]
        private TextMeshProUGUI m_TitleLabelTextMeshProUGUI = default;

        [SerializeField]
        private UnityEngine.UI.ScrollRect m_PetsScrollScrollRect = default;

        [SerializeField]
        private Button m_ReturnButton = default;

        /// <summary>
        /// Prefab for one pet entry, loaded in OnInit; LoadMyPets clones it once per pet.
        /// </summary>
        private GameObject choosePetItem;

        /// <summary>
        /// The health-check group is created here and bound to the CheckHealth child before its
        /// lifecycle calls arrive below.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            this.m_CheckHealthUIGroup = new PetHospitalPanelNS.CheckHealthUIGroup();
            this.m_CheckHealthUIGroup.BindGameObject(this.Transform.Find("CheckHealth").gameObject);
            this.m_CheckHealthUIGroup.BindParent(this);
            this.m_TitleLabelTextMeshProUGUI = this.Transform.Find("Root/Title/TitleLabel").GetComponent<TMPro.TextMeshProUGUI>();
            this.m_PetsScrollScrollRect = this.Transform.Find("Root/PetsScroll").GetComponent<UnityEngine.UI.ScrollRect>();
            this.m_ReturnButton = this.Transform.Find("Return").GetComponent<UnityEngine.UI.Button>();
        }

        public override void InitSubUIGroup(object userData)
        {
            base.InitSubUIGroup(userData);
            this.m_CheckHealthUIGroup.OnInit(userData);
        }

        public override void UpdateSubUIGroup()
        {
            base.UpdateSubUIGroup();
            this.m_CheckHealthUIGroup.OnUpdate();
        }

        public override void OpenSubUIGroup(object userData)
        {
            base.OpenSubUIGroup(userData);
            this.m_CheckHealthUIGroup.OnFormOpen(userData);
        }

        public override void DisposeSubUIGroup()
        {
            base.DisposeSubUIGroup();
            this.m_CheckHealthUIGroup.Release();
        }

        /// <summary>
        /// InitResourceCache must run before any open, because LoadMyPets instantiates the cached
        /// prefab.
        /// </summary>
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            InitResourceCache();
            RegistryUIMsg();
            BindBtns();
        }

        /// <summary>
        /// Filled by AsyncLoadPet as models load; it is the only record of which health cameras to
        /// release.
        /// </summary>
        private List<PetModelData> recyclePets = new List<PetModelData>();

        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);
            LoadMyPets();
            await UIAnim.ShowFade(this.GameObject);
        }

        /// <summary>
        /// Cameras are released before the base close runs.
        /// </summary>
        public override void OnClose(object userData, System.Action closeComplete)
        {
            RecycleCam();
            base.OnClose(userData, closeComplete);
        }

        private void RecycleCam()
        {
            foreach (PetModelData recycleCamPet in recyclePets)
            {
                recycleCamPet.RecycleCamera(EnumPetModelCamera.Health);
            }
            // Clearing the list keeps a later recycle from releasing the same pets again.
            recyclePets.Clear();
        }

        // 加载拥有的宠物
        private void LoadMyPets()
        {
            // Old entries are destroyed first so that reopening or a pet change does not stack
            // duplicates.
            CustomHelper.ClearChilds(m_PetsScrollScrollRect.content);
            {
                // Dead pets are left out. An empty result leaves the scroll empty with no message.
                foreach (PetData pet in SelfPlayer.HoldPets.FindAll(o => !o.isDead))
                {
                    Transform tr = GameObject.Instantiate(choosePetItem, m_PetsScrollScrollRect.content).transform;
                    tr.Find("Label").GetComponent<TextMeshProUGUI>().text = pet.Name;
                    // Loading is fire-and-forget, and each loaded model is added to recyclePets
                    // for release later.
                    CustomHelper.AsyncLoadPet(pet, tr.Find("Raw").GetComponent<RawImage>(), recyclePets).Forget();
                    CustomHelper.AddListenerWithAudio(tr.GetComponent<Button>(), () =>
                    {
                        // The list is hidden while the health group shows the chosen pet;
                        // ShowPetScroll is public so it can be shown again.
                        ShowPetScroll(false);
                        m_CheckHealthUIGroup.Open(pet);
                    }, false);
                }
            }
        }

        private void InitResourceCache()
        {
            choosePetItem = DatabaseSet.GetAsset<GameObject>("ChoosePetItem");
        }

        private void RegistryUIMsg()
        {
            // The message name is formatted with the player's ID, so only changes to this player's
            // pets trigger a reload.
            CustomHelper.LifeEventDispatcherRegiter(string.Format(SecondLife.Definition.ConstantVariable.Constant.UIMsg.HoldPetsChangeFormat, SelfPlayer.ID), OnHoldPetChange);
        }

        private void BindBtns()
        {
            m_ReturnButton.onClick.RemoveAllListeners();
            CustomHelper.AddReturnListenerWithAudio(m_ReturnButton, () =>
            {
                CoreHotFix.UI.Close(this);
            },GameObject);
        }

        public void ShowPetScroll(bool show)
        {
            m_PetsScrollScrollRect.gameObject.SetActive(show);
        }

        /// <summary>
        /// Cameras are recycled before the reload so the old entries are released and cleared
        /// before the new loads fill the list again.
        /// </summary>
        private void OnHoldPetChange(object sender, System.EventArgs eventArgs)
        {
            RecycleCam();
            LoadMyPets();
        }
    }
}
