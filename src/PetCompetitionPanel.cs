/*
 * Runs a yearly pet-contest screen that lists a handful of stranger NPCs, each carrying a pet, as
 * buttons in a scroll view, and lets the player enter the contest, read its rules, chat with an
 * NPC or ask for a phone number. On open, GetNpcDataThisYear either creates this year's NPC list
 * and stores it as user data on a yearly behavior, or reads that stored list back. LoadNpcUI then
 * builds one button per NPC. Chat and number-request outcomes are written as per-NPC behaviors
 * keyed by GUID, and later clicks read them to decide which dialog to show. The NPC list, button
 * map and model map stay in step through RemoveNpc and OnClose.
 */
using System.Collections.Generic;
using CatLib;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.UI;
using Wingjoy.Framework.Runtime.HotFix.UI;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeCustomTip;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeEvent;
using SecondLife.Game.LifeModel;
using SecondLife.Helper;
using SecondLife.Model3D;
using SecondLife.UI;
using SecondLife.Definition.ConstantVariable;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime.HotFix;
using WingjoyEventSource.Runtime.API;
using static SecondLife.Data.LifePlayer;
using static SecondLife.Definition.ConstantVariable.Constant;
using Cysharp.Threading.Tasks;

namespace HotFixUIForm
{
    /// <summary>
    /// UI form bound to the prefab named by the attribute; OnInit must run before OnOpen, because
    /// OnInit fills the caches and button bindings that the open path reads.
    /// </summary>
    [UIPrefabName(Name = "PetCompetitionPanel")]
    public class PetCompetitionPanel: UIFormBase
    {
        #region Property
        [SerializeField] private ScrollRect m_ScrollScrollRect;
        /// <summary>
        /// This year's NPCs in display order; it is replaced by the stored list when the yearly
        /// behavior already exists and this list is empty.
        /// </summary>
        private List<SpecificStrangerData> npcThisYear = new List<SpecificStrangerData>();
        [SerializeField] private Button m_EntrantsButton;
        [SerializeField] private Button m_ConpetitionIntroButton;
        [SerializeField] private Button m_ReturnButton;
        #endregion

        #region UISubUIGroup Method
        public override void InstallField()
        {
            base.InstallField();
            // Both the Entrants and intro buttons sit under the scroll view, so the NPC buttons
            // later created under its content share the same scroll area.
            m_ScrollScrollRect = this.Transform.Find("Root/Scroll").GetComponent<ScrollRect>();
            m_EntrantsButton = this.Transform.Find("Root/Scroll/Entrants").GetComponent<Button>();
            m_ConpetitionIntroButton = this.Transform.Find("Root/Scroll/ConpetitionIntro").GetComponent<Button>();
            m_ReturnButton = this.Transform.Find("Return").GetComponent<Button>();
        }

        public override void InitSubUIGroup(object userData)
        {
            base.InitSubUIGroup(userData);
        }

        public override void UpdateSubUIGroup()
        {
            base.UpdateSubUIGroup();
        }

        public override void OpenSubUIGroup(object userData)
        {
            base.OpenSubUIGroup(userData);
        }

        public override void DisposeSubUIGroup()
        {
            base.DisposeSubUIGroup();
        }
        #endregion
        
        #region Inner Method
        private string PanelDialogTitle => LocStr.PetCompetition;
        #endregion
        /// <summary>
        /// Filled by CustomHelper.AsyncLoadStranger while each NPC icon loads; OnClose recycles
        /// every camera held here, and RemoveNpc drops one entry.
        /// </summary>
        private Dictionary<SpecificStrangerData, ModelData> recycleModels = new Dictionary<SpecificStrangerData, ModelData>();
        #region AUI Method
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            InitResourceCache();
            BindBtns();
        }

        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // The fade-in waits on the NPC data and button build, so the panel finishes showing
            // only after the list exists.
            await UIAnim.ShowFade(GameObject, GetNpcDataThisYear());
        }

        public override void OnClose(object userData, System.Action closeComplete)
        {
            // Each model's camera is recycled before the map is cleared, so nothing in it is left
            // holding a camera once the form closes.
            foreach (var recycleData in recycleModels)
            {
                recycleData.Value.RecycleCamera();
            }
            recycleModels.Clear();
            base.OnClose(userData, closeComplete);
        }
        #endregion

        /// <summary>
        /// The first open in a year generates 3-5 NPCs (by fixedRandom.Range) and saves them; later
        /// opens reuse the in-memory list, or the list stored with the behavior when this one is
        /// empty.
        /// </summary>
        private async UniTask GetNpcDataThisYear()
        {
            if (!Life.CurrentLife.IsBehaviorTriggered(Constant.YearBehavior.GetPetCompetitionNpcData))
            {
                npcThisYear.Clear();

                // The count also sizes the personality request, so randomPersonality[i] has one
                // entry for each NPC built below.
                var count = fixedRandom.Range(3, 5);
                var randomPersonality =
                    DatabaseSet.GetDatabase<PersonalityDatabase>().GetRandomPersonality(count, new List<int>() { 17 });
                for (int i = 0; i < count; i++)
                {
                    // Age has a lower bound of 18, and a coin flip picks an upper bound of 35 or
                    // 65, so about half the draws fall in the narrower band.
                    var age = fixedRandom.Range(18, CustomHelper.SatisfyProbility(50f) ? 35 : 65);
                    EnumGender gender = CustomHelper.SatisfyProbility(50f) ? EnumGender.Male : EnumGender.Female;
                    var likePercent = AlgorithmHelper.CalLikePercent(gender, EnumActivitiesType.PetContest);
                    var kindness = fixedRandom.Range(25, 90);
                    var npc = CustomHelper.GetSpecificStrangerData(age, gender, likePercent, randomPersonality[i],
                        kindness, true);
                    npcThisYear.Add(npc);
                }

                // Saving marks the yearly behavior as triggered, so the next open in this year
                // takes the reuse path instead of generating new strangers.
                SaveNpcData();
                
                await LoadNpcUI();
                return;
            }
            

            // An empty list here means this instance has not yet loaded the NPCs, so the list
            // stored with the behavior is read back.
            if (npcThisYear.Count == 0)
            {
                npcThisYear =
                    Life.CurrentLife.GetTriggerBehaviorUserData(Constant.YearBehavior.GetPetCompetitionNpcData) as
                        List<SpecificStrangerData>;
            }

            await LoadNpcUI();
        }

        private void SaveNpcData()
        {
            Life.CurrentLife.TriggerBehavior(Constant.YearBehavior.GetPetCompetitionNpcData, npcThisYear);
        }

        private async UniTask LoadNpcUI()
        {
            // Old buttons are destroyed first; without this a reopen would add duplicate keys to
            // npcBtnDic, and Dictionary.Add would throw.
            ClearBtnItems();
            foreach (var npc in npcThisYear)
            {
                // Each NPC gets a copy of the cached NpcButton prefab, parented to the scroll
                // content.
                var btn = UnityEngine.Object.Instantiate(npcButton, m_ScrollScrollRect.content).GetComponent<Button>();
                var npcFullName = npc.data.LastName + npc.data.FirstName;
                btn.transform.Find("Name").GetComponent<TextMeshProUGUI>().text = npcFullName;
                CustomHelper.AsyncLoadStranger(npc, btn.transform.Find("Icon/RawImage").GetComponent<RawImage>(), recycleModels);
                // The map lets RemoveNpc destroy exactly this NPC's button later.
                npcBtnDic.Add(npc, btn.gameObject);
                
                // The breed name is looked up once per button and captured by the click handler,
                // where it prefixes the pet's name in the info text.
                var breedName = petDatabase.FindPetBreed(npc.CarryPet.SpeciesId, npc.CarryPet.BreedId).Name;
                btn.onClick.RemoveAllListeners();
                btn.AddListenerWithAudio(async () =>
                {
                    var dialog = DialogFactory.Dialog(EnumDialogType.Danger)
                        .SetTitle($"{npcFullName}")
                        .AddStrangerHeadRawImageAfterTitle(npc)
                        .AddText(string.Format(descriptionDatabase.PetDescConfig.NPCInfoDescription.GetRandomElement(), CustomHelper.GetThirdStr(npc.data.Gender), npc.CarryPet.Age, breedName+npc.CarryPet.Name))
                        .AddOption($"{LocStr.Communicate}", () => OnComunicateClick(npc));
                    // The ad option appears only for an NPC who has already refused a phone
                    // request this year and only while AdBeFriendFormat is untriggered; otherwise
                    // the plain phone request is offered.
                    if (Life.CurrentLife.IsBehaviorTriggered(
                            string.Format(Constant.YearBehavior.CompetitionGetNPCNumberFormat, npc.GUID)) &&
                        !Life.CurrentLife.IsBehaviorTriggered(Constant.YearBehavior.AdBeFriendFormat))
                    {
                        // A successful ad makes the NPC a friend with a 40-60 random value,
                        // removes the NPC, then triggers AdBeFriendFormat, which hides the ad
                        // option for the other NPCs.
                        dialog.AddAdOption(string.Format(LocStr.AdBeFriend, npcFullName), "宠物比赛交友", () =>
                        {
                            App.Make<Influence>().BecomeFriend(npc.data, EnumAppellation.Friend, fixedRandom.Range(40, 60));
                            RemoveNpc(npc);
                            Life.CurrentLife.TriggerBehavior(Constant.YearBehavior.AdBeFriendFormat);
                        });
                    }
                    else
                    {
                        dialog.AddOption(LocStr.RequestPhone, () => OnAskNumberClick(npc));
                    }
                    dialog.AddOption(LocStr.Cancel, null)
                        .Show(priorityType: EnumDialogPriorityType.View, sfxAudio: EnumSfxAudio.PetCompetitionCommon);
                    
                });
            }
        }

        private void ClearBtnItems()
        {
            foreach (var btnObj in npcBtnDic)
            {
                UnityEngine.Object.Destroy(btnObj.Value);
            }
            npcBtnDic.Clear();
        }

        private void RemoveNpc(SpecificStrangerData npc)
        {
            // The button, stranger model, list entry and model entry are all removed, and the
            // shortened list is saved, so the NPC does not come back when the panel reopens.
            UnityEngine.Object.Destroy(npcBtnDic[npc]);
            npcBtnDic.Remove(npc);
            ModelFactory.RemoveStrangerModel(npc);
            npcThisYear.Remove(npc);
            recycleModels.Remove(npc);
            SaveNpcData();
        }
    
        private IFixedRandom fixedRandom;
        /// <summary>
        /// Keyed by the NPC data object, so removal depends on passing the same instance that was
        /// used to build the buttons.
        /// </summary>
        private Dictionary<SpecificStrangerData, GameObject> npcBtnDic;
        private GameObject npcButton;
        private DescriptionDatabase descriptionDatabase;
        private PetDatabase petDatabase;
        /// <summary>
        /// Called from OnInit, so every later method can assume these references are set.
        /// </summary>
        private void InitResourceCache()
        {
            fixedRandom = App.Make<IFixedRandom>();
            npcBtnDic = new Dictionary<SpecificStrangerData, GameObject>();
            npcButton = DatabaseSet.GetAsset<GameObject>("NpcButton");
            descriptionDatabase = DatabaseSet.GetDatabase<DescriptionDatabase>();
            petDatabase = DatabaseSet.GetDatabase<PetDatabase>();
            
        }

        private void BindBtns()
        {
            m_ReturnButton.onClick.RemoveAllListeners();
            // The return button closes only this form through the hotfix UI manager.
            m_ReturnButton.AddReturnListenerWithAudio(() => CoreHotFix.UI.Close(this), this.GameObject);
            
            m_EntrantsButton.onClick.RemoveAllListeners();
            m_EntrantsButton.AddListenerWithAudio(OnEntrantsClick);
            
            m_ConpetitionIntroButton.onClick.RemoveAllListeners();
            m_ConpetitionIntroButton.AddListenerWithAudio(OnConpetitionIntroClick);
        }

        private void OnEntrantsClick()
        {
            // The already-entered check comes first; when it passes, the entrants panel does not
            // open even if the player owns eligible pets.
            if (Life.CurrentLife.IsBehaviorTriggered(Constant.YearBehavior.EntrancePetConpetition) && CustomHelper.DebugClose)
            {
                DialogFactory.Dialog()
                    .SetTitle(PanelDialogTitle)
                    .AddText(string.Format(CoreMain.Loc.GS("[Pet.HadJoinGame]"), LocStr.PetCompetition))
                    .Show(priorityType: EnumDialogPriorityType.View, sfxAudio: EnumSfxAudio.PetCompetitionCommon);
            }
            else if (SelfPlayer.HoldPets.FindAll(o=>!o.isDead && o.Age.Value >= 2).Count > 0)
            {
                // This point is reached only when at least one held pet is alive and aged 2 or
                // more; for example, a player with only a 1-year-old pet and a dead 3-year-old pet
                // gets the no-pet dialog instead.
                CoreHotFix.UI.Open<PetCompetitionEntrantsPanel>();
                
            }
            else
            {
                DialogFactory.Dialog()
                    .SetTitle(PanelDialogTitle)
                    .AddText(CoreMain.Loc.GS("[Pet.NoPetInCompetiotion]"))
                    .Show(priorityType: EnumDialogPriorityType.View, sfxAudio: EnumSfxAudio.PetCompetitionCommon);
                
            }
        }

        private void OnConpetitionIntroClick()
        {
            CustomTipFactory.Show<LifePetContestRule>();
        }

        private void OnComunicateClick(SpecificStrangerData npc)
        {
            if (Life.CurrentLife.IsBehaviorTriggered(
                    string.Format(Constant.YearBehavior.ChatWithContestNPCFormat, npc.GUID)))
            {
                DialogFactory.Dialog()
                    .SetTitle(PanelDialogTitle)
                    .AddText(string.Format(CoreMain.Loc.GS("[Pet.HadTalk]"), npc.data.LastName, npc.data.FirstName))
                    .Show(priorityType: EnumDialogPriorityType.View, sfxAudio: EnumSfxAudio.PetCompetitionCommon);
            }
            else
            {
                var breed = petDatabase.FindPetBreed(npc.CarryPet.SpeciesId, npc.CarryPet.BreedId);
                
                var dialogObject = DialogFactory.Dialog(EnumDialogType.Danger)
                    .SetTitle($"{PanelDialogTitle}")
                    .AddText(CoreMain.Loc.GS("[Pet.ChoseWhatToTalk]"));
                // The chat data pairs a list of option texts with the index of the right one; Key
                // holds the texts and Value the index.
                var chatData = petDatabase.GetRandomChatList(npc.CarryPet);
                UnityEngine.Debug.Log($"正确答案是第{chatData.Value+1}个");
                for (int i = 0; i < chatData.Key.Count; i++)
                {
                    // The flag is computed per loop pass and captured, so each option's callback
                    // reports its own correctness.
                    var right = i == chatData.Value;
                    dialogObject.AddOption(chatData.Key[i], () => OnAnswerClick(right,npc));

                }
                
                dialogObject.Show(priorityType:EnumDialogPriorityType.View, sfxAudio: EnumSfxAudio.PetCompetitionCommon);

            }
        }

        private void OnAnswerClick(bool right, SpecificStrangerData npc)
        {
            if (right )
            {
                // Right answers raise EQ by a random amount and increase the NPC's like percent by
                // 10-25 only while this counter is below 2; after two such changes, right answers
                // still show the happy text but change nothing.
                if(Life.CurrentLife.GetTriggerBehaviorCount(Constant.YearBehavior.ChangeEQByCompetitionChat) < 2)
                {
                    UnityEngine.Debug.Log($"应用答对影响");
                    var changeNumber = fixedRandom.Range(1, 3);
                    LifeEventHelper.ModifyPropertyValueEvent(SelfPlayer, "EQ", changeNumber, changeNumber);
                    Life.CurrentLife.TriggerBehavior(Constant.YearBehavior.ChangeEQByCompetitionChat);
                    // A higher like percent raises the chance that a later phone request succeeds,
                    // because OnAskNumberClick rolls against this value.
                    npc.LikePercent += fixedRandom.Range(10, 25);
                    SaveNpcData();
                }
                else
                {
                    UnityEngine.Debug.Log($"今年加了2次情商属性了，对了但没影响");
                }
                DialogFactory.Dialog()
                    .SetTitle(PanelDialogTitle)
                    .AddText(CoreMain.Loc.GS("[Pet.TalkHappy]"))
                    .Show(priorityType: EnumDialogPriorityType.View, sfxAudio: EnumSfxAudio.PetCompetitionCommon);
            }
            else
            {
                DialogFactory.Dialog()
                    .SetTitle(PanelDialogTitle)
                    .AddText(CoreMain.Loc.GS("[Pet.TalkNormal]"))
                    .Show(priorityType: EnumDialogPriorityType.View, sfxAudio: EnumSfxAudio.PetCompetitionCommon);
            }
            // The chat is marked as done whether the answer was right or wrong, so the next
            // Communicate click for this NPC shows the already-talked message.
            Life.CurrentLife.TriggerBehavior(string.Format(Constant.YearBehavior.ChatWithContestNPCFormat, npc.GUID));
        }

        private void OnAskNumberClick(SpecificStrangerData npc)
        {
            string title = "获取联系方式";
            var npcFullName = $"{npc.data.LastName + npc.data.FirstName}";
            if (Life.CurrentLife.IsBehaviorTriggered(
                    string.Format(Constant.YearBehavior.CompetitionGetNPCNumberFormat, npc.GUID)))
            {
                DialogFactory.Dialog()
                    .SetTitle(title)
                    .AddText(CoreMain.Loc.GS("[BookStore.HadAskNumber]"))
                    .Show(priorityType: EnumDialogPriorityType.View, sfxAudio: EnumSfxAudio.PetCompetitionCommon);
            }
            else
            {
                // Success makes the NPC a friend and removes the NPC from the panel without any
                // dialog or number-asked mark; this is safe because the NPC is no longer listed.
                if (CustomHelper.SatisfyProbility(npc.LikePercent))
                {
                    //加好友
                    App.Make<Influence>().BecomeFriend(npc.data, EnumAppellation.Friend, fixedRandom.Range(40, 60));

                    RemoveNpc(npc);

                }
                else
                {
                    DialogFactory.Dialog()
                        .SetTitle(title)
                        .AddText(string.Format(CoreMain.Loc.GS("[BookStore.RefuseNumberFormat]"), npcFullName))
                        .Show(priorityType: EnumDialogPriorityType.View, sfxAudio: EnumSfxAudio.PetCompetitionCommon);
                    // Marking the refusal both blocks repeat requests and enables the ad
                    // friendship option in the NPC's dialog.
                    Life.CurrentLife.TriggerBehavior(string.Format(Constant.YearBehavior.CompetitionGetNPCNumberFormat,npc.GUID));
                }
            }
        }
    }
}
