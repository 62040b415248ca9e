/*
 * Lists the player's living pets, each with its name and a model render, and opens a
 * grooming-project chooser for the pet the player taps. OnInit caches the item prefab and grooming
 * database, subscribes to changes in the held pets and wires the return button. OnOpen settles the
 * project prices and then rebuilds the list before fading in. Model cameras from the async loads
 * are tracked in recyclePets and recycled on close and before every rebuild. The chooser sub-group
 * is built in InstallField and receives the form's init, update, open and release calls.
 */
using System.Collections.Generic;
using CatLib;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using WingjoyEventSource.Runtime;
using WingjoyEventSource.Runtime.Abstract;
using SecondLife.API;
using SecondLife.Data;
using static SecondLife.Data.LifePlayer;
using SecondLife.Definition;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeEvent;
using SecondLife.Game.LifePet;
using SecondLife.Helper;
using SecondLife.Model3D;
using SecondLife.UI;
using TMPro;
using EventHandler = System.EventHandler;
using UnityExtension;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.UI;

namespace HotFixUIForm
{
    [UIPrefabName(Name = "PetGroomingPanel")]
    public class PetGroomingPanel : Wingjoy.Framework.Runtime.HotFix.UI.UIFormBase
    {
        /// <summary>
        /// Handed to CustomHelper.AsyncLoadPet for each list item; RecycleCam recycles each entry's
        /// default camera and then empties it, so it must run before items are rebuilt or the form
        /// closes.
        /// </summary>
        private List<PetModelData> recyclePets = new List<PetModelData>();
        private GameObject choosePetItem;
        private PetGroomingDatabase petGroomingDatabase;
        /// <summary>
        /// Starts empty in InitResourceCache and is filled by RefreshGroomingProjectPrice on open.
        /// </summary>
        public Dictionary<string, int> GroomingProjectPriceDic;
        private string PanelDialogTitle => Constant.LocStr.PetGrooming;

        [SerializeField] private PetGroomingPanelNS.ChooseProjectUIGroup m_ChooseProjectUIGroup = null;

        [SerializeField] private TextMeshProUGUI m_TitleLabelTextMeshProUGUI = null;

        [SerializeField] private ScrollRect m_PetsScrollScrollRect = null;

        [SerializeField] private Button m_ReturnButton = null;

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            InitResourceCache();
            RegistryUIMsg();
            BindBtns();
        }

        /// <summary>
        /// async void, so the framework's open call returns before the fade finishes; prices and
        /// the list are set up synchronously first.
        /// </summary>
        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);

            // Prices are settled before the list is built, so they are ready before any pet item
            // can be clicked and the chooser opened.
            RefreshGroomingProjectPrice();
            LoadMyPets();

            await GameObject.ShowFade();
        }

        public override void OnClose(object userData, System.Action closeComplete)
        {
            // Cameras are recycled before the base close runs.
            RecycleCam();
            base.OnClose(userData, closeComplete);
        }

        /// <summary>
        /// 回收相机和相机销毁回调
        /// </summary>
        private void RecycleCam()
        {
            foreach (var item in recyclePets)
            {
                item.RecycleCamera(EnumPetModelCamera.Default);
            }

            recyclePets.Clear();
        }

        /// <summary>
        /// 如果当次上下文，还没有发生过若干价格刷新，就刷新
        /// </summary>
        private void RefreshGroomingProjectPrice()
        {
            // Prices are read from the database only when this behavior has not yet been triggered
            // in the current life. They are then stored as the behavior's user data, so later
            // opens reuse the same prices instead of drawing new ones.
            if (!Life.CurrentLife.IsBehaviorTriggered(Constant.YearBehavior.GetPetGroomingProjectPriceData))
            {
                GroomingProjectPriceDic = petGroomingDatabase.GetProjectPrice();
                Life.CurrentLife.TriggerBehavior(Constant.YearBehavior.GetPetGroomingProjectPriceData,
                    GroomingProjectPriceDic);
            }
            else
            {
                // A form instance whose dictionary is still empty takes the stored prices; a
                // non-empty dictionary is kept as it is. The cast expects the user data to be the
                // dictionary stored above.
                if (GroomingProjectPriceDic.Count == 0)
                {
                    GroomingProjectPriceDic = (Dictionary<string, int>)Life.CurrentLife.GetTriggerBehaviorUserData(Constant.YearBehavior.GetPetGroomingProjectPriceData);
                }
            }
        }

        /// <summary>
        /// 填充已经拥有的宠物列表
        /// </summary>
        private void LoadMyPets()
        {
            // Clearing first keeps repeated rebuilds, such as those from OnHoldPetChange, from
            // stacking duplicate items.
            CustomHelper.ClearChilds(m_PetsScrollScrollRect.content);

            // Dead pets are filtered out; with no living pets the list stays empty.
            foreach (var pet in SelfPlayer.HoldPets.FindAll(o=>!o.isDead))
            {
                var item = Object.Instantiate(choosePetItem, m_PetsScrollScrollRect.content).transform;
                item.Find("Label").GetComponent<TextMeshProUGUI>().text = pet.Name;
                var raw = item.Find("Raw").GetComponent<RawImage>();
                // Fire-and-forget: the label and button are usable before the model image has
                // loaded.
                CustomHelper.AsyncLoadPet(pet, raw, recyclePets, EnumPetModelCamera.Default).Forget();

                // Each iteration captures its own pet, so every item opens the chooser for the pet
                // it shows.
                item.GetComponent<Button>().AddListenerWithAudio(() => { OnPetItemClick(pet); });
            }
        }

        private void InitResourceCache()
        {
            choosePetItem = DatabaseSet.GetAsset<GameObject>("ChoosePetItem");
            petGroomingDatabase = DatabaseSet.GetDatabase<PetGroomingDatabase>();
            GroomingProjectPriceDic = new Dictionary<string, int>();
        }

        private void RegistryUIMsg()
        {
            // The message name includes the player ID, so only this player's held-pet changes
            // trigger a rebuild.
            CustomHelper.LifeEventDispatcherRegiter(
                string.Format(Constant.UIMsg.HoldPetsChangeFormat, SelfPlayer.ID),
                OnHoldPetChange);
        }

        private void BindBtns()
        {
            // Clearing listeners first keeps a repeated OnInit from stacking close handlers.
            m_ReturnButton.onClick.RemoveAllListeners();
            CustomHelper.AddReturnListenerWithAudio(m_ReturnButton, () => { CoreHotFix.UI.Close(this); }, GameObject);
        }

        /// <summary>
        /// 宠物子项目被点击
        /// </summary>
        /// <param name="pet"></param>
        private void OnPetItemClick(PetData pet)
        {
            // A null result means the pet has no grooming available, which shows the
            // "[Pet.NoGroming]" dialog instead.
            var grooming = petGroomingDatabase.GetAvaliableGrooming(pet);
            if (grooming != null)
            {
                // The key combines player ID and pet ID, so grooming is limited per pet, not per
                // player.
                if (!Life.CurrentLife.IsBehaviorTriggered(
                        string.Format(Constant.YearBehavior.PetHadGroomingFormat, SelfPlayer.ID, pet.Id)))
                {
                    // The behavior is recorded before the chooser opens, passing the pet and its
                    // grooming as a pair.
                    LifePlayer.RecordPetBehavior(pet, EnumPetBehavior.GetGrooming);
                    m_ChooseProjectUIGroup.Open(new KeyValuePair<PetData, PetGrooming>(pet, grooming));
                }
                else
                {
                    DialogFactory.Dialog(EnumDialogType.Crate, EnumDialogStyle.Common,
                            EnumActivitiesType.PetGrooming, EnumAnimType.Geting, 0)
                        .SetTitle(PanelDialogTitle)
                        .AddText(CoreMain.Loc.GS("[Pet.AlreadyGroming]"))
                        .Show(priorityType: EnumDialogPriorityType.High, sfxAudio: EnumSfxAudio.Null);
                }
            }
            else
            {
                DialogFactory.Dialog(EnumDialogType.Crate, EnumDialogStyle.Common,
                        EnumActivitiesType.PetGrooming, EnumAnimType.Geting, 0)
                    .SetTitle(PanelDialogTitle)
                    .AddText(CoreMain.Loc.GS("[Pet.NoGroming]"))
                    .Show(priorityType: EnumDialogPriorityType.High, sfxAudio: EnumSfxAudio.Null);
            }
        }

        private void OnHoldPetChange(object sender, System.EventArgs eventArgs)
        {
            // Old cameras are released before LoadMyPets destroys their items and adds new
            // entries.
            RecycleCam();
            LoadMyPets();
        }

        public override void InstallField()
        {
            base.InstallField();

            {
                // Created here rather than serialized, so InstallField must run before the
                // sub-group calls below use it.
                m_ChooseProjectUIGroup = new PetGroomingPanelNS.ChooseProjectUIGroup();
                m_ChooseProjectUIGroup.BindGameObject(Transform.Find("ChooseProject").gameObject);
                m_ChooseProjectUIGroup.BindParent(this);
            }

            m_TitleLabelTextMeshProUGUI = Transform.Find("Root/Title/TitleLabel").GetComponent<TextMeshProUGUI>();
            m_PetsScrollScrollRect = Transform.Find("Root/PetsScroll").GetComponent<ScrollRect>();
            m_ReturnButton = Transform.Find("Return").GetComponent<Button>();
        }

        public override void InitSubUIGroup(object userData)
        {
            base.InitSubUIGroup(userData);

            m_ChooseProjectUIGroup.OnInit(userData);
        }

        public override void UpdateSubUIGroup()
        {
            base.UpdateSubUIGroup();

            m_ChooseProjectUIGroup.OnUpdate();
        }

        public override void OpenSubUIGroup(object userData)
        {
            base.OpenSubUIGroup(userData);

            m_ChooseProjectUIGroup.OnFormOpen(userData);
        }

        public override void DisposeSubUIGroup()
        {
            base.DisposeSubUIGroup();

            m_ChooseProjectUIGroup.Release();
        }
    }
}
