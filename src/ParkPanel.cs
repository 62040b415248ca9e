/*
 * Runs the park screen: three fixed activity buttons (matchmaking corner, pet square, exercise
 * road) and a scrollable list of three or four random strangers generated once per behavior period
 * and stored on the current life. Opening the panel lays out the buttons, rebuilds the stranger
 * list, plays the fade, then may run park activity events for young players. Each stranger button
 * opens a dialog whose options lead to OnComunicateClick or OnAskBeFriendClick. Those handlers,
 * plus the exercise-road and pet-square handlers, check and set behavior keys on Life.CurrentLife
 * so each action only pays out once per key.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using SecondLife.API;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeEvent;
using SecondLife.Game.LifeModel;
using SecondLife.Helper;
using SecondLife.Model3D;
using SecondLife.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;
using CatLib;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime.UI;
using SecondLife.Data;
using static SecondLife.Data.LifePlayer;
using static Wingjoy.Framework.Runtime.CoreMain;
using WingjoyEventSource.Runtime.API;
using Random = UnityEngine.Random;

namespace HotFixUIForm
{
    /// <summary>
    /// UI form bound to the prefab named ParkPanel; the serialized fields are filled by
    /// InstallField from fixed child paths, so renaming prefab children breaks the Find calls
    /// there.
    /// </summary>
    [UIPrefabName(Name = "ParkPanel")]
    public class ParkPanel : UIFormBase
    {
        [SerializeField] private HotFixUIForm.ParkPanelNS.ChoosePetWindowUIGroup m_ChoosePetWindowUIGroup;
        [SerializeField] private ScrollRect m_ScrollScrollRect;
        [SerializeField] private Button m_MatchmakingCornerButton;
        [SerializeField] private Button m_PetsSquareButton;
        [SerializeField] private Button m_ExerciseRoadButton;
        [SerializeField] private RectTransform m_LineRectTransform;
        [SerializeField] private RectTransform m_ViewportRectTransform;
        [SerializeField] private Button m_ReturnButton;
        /// <summary>
        /// Looks up every widget by path under this form's Transform; a missing path makes Find
        /// return null and GetComponent throw, so the prefab hierarchy must match these strings
        /// exactly.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            {
                // The choose-pet window is a sub UI group with its own lifecycle; the four
                // overrides below forward init, update, open and dispose to it so it tracks this
                // form.
                this.m_ChoosePetWindowUIGroup = new HotFixUIForm.ParkPanelNS.ChoosePetWindowUIGroup();
                this.m_ChoosePetWindowUIGroup.BindGameObject(this.Transform.Find("ChoosePetWindow").gameObject);
                this.m_ChoosePetWindowUIGroup.BindParent(this);
                this.m_ScrollScrollRect = this.Transform.Find("Root/Scroll").GetComponent<ScrollRect>();
                this.m_MatchmakingCornerButton = this.Transform.Find("Root/Scroll/ConstantBtnRoot/MatchmakingCorner").GetComponent<Button>();
                this.m_PetsSquareButton = this.Transform.Find("Root/Scroll/ConstantBtnRoot/PetsSquare").GetComponent<Button>();
                this.m_ExerciseRoadButton = this.Transform.Find("Root/Scroll/ConstantBtnRoot/ExerciseRoad").GetComponent<Button>();
                this.m_LineRectTransform = this.Transform.Find("Root/Scroll/Line").GetComponent<RectTransform>();
                this.m_ViewportRectTransform = this.Transform.Find("Root/Scroll/Viewport").GetComponent<RectTransform>();
                this.m_ReturnButton = this.Transform.Find("Return").GetComponent<Button>();
            }
        }
        public override void InitSubUIGroup(object userData)
        {
            base.InitSubUIGroup(userData);
            this.m_ChoosePetWindowUIGroup.OnInit(userData);
        }
        public override void UpdateSubUIGroup()
        {
            base.UpdateSubUIGroup();
            this.m_ChoosePetWindowUIGroup.OnUpdate();
        }
        public override void OpenSubUIGroup(object userData)
        {
            base.OpenSubUIGroup(userData);
            this.m_ChoosePetWindowUIGroup.OnFormOpen(userData);
        }
        public override void DisposeSubUIGroup()
        {
            base.DisposeSubUIGroup();
            this.m_ChoosePetWindowUIGroup.Release();
        }
        private string PanelDialogTitle => Constant.LocStr.Park;
        private IRepository Repository => App.Make<IRepository>();
        private ILifeDashboard Dashboard => App.Make<ILifeDashboard>();
        private IFixedRandom FixedRandom => App.Make<IFixedRandom>();
        private IMessageBus MessageBus => App.Make<IMessageBus>();
        /// <summary>
        /// Strangers shown this period; rebuilt or reloaded in GetNpcDataThisYear and written back
        /// to the life record by SaveNpcData after any change.
        /// </summary>
        private List<SpecificStrangerData> npcThisYear;
        private GameObject npcButton;
        /// <summary>
        /// Maps each stranger to its instantiated button so RemoveNpc and ClearInstantiatedBtns can
        /// destroy the right GameObject.
        /// </summary>
        private Dictionary<SpecificStrangerData, GameObject> npcBtnDic;
        /// <summary>
        /// Model data handed to AsyncLoadStranger for each stranger head; RecycaleCam releases
        /// their cameras when the panel closes.
        /// </summary>
        private Dictionary<SpecificStrangerData, ModelData> recycleModels = new Dictionary<SpecificStrangerData, ModelData>();
        private DescriptionDatabase descriptionDatabase;

        /// <summary>
        /// One-time setup: allocates the collections, loads the stranger button prefab and
        /// description database, swaps in the three activity icons from the icon atlas, and wires
        /// the fixed buttons once.
        /// </summary>
        public override void OnInit(object userData)
        {
            base.OnInit(userData);

            npcThisYear = new List<SpecificStrangerData>();
            npcButton = DatabaseSet.GetAsset<GameObject>("NpcButton");
            npcBtnDic = new Dictionary<SpecificStrangerData, GameObject>();
            descriptionDatabase = DatabaseSet.GetDatabase<DescriptionDatabase>();

            var atlas = DatabaseSet.GetAsset<SpriteAtlas>("IconAtlas");
            m_MatchmakingCornerButton.transform.Find("Icon").GetComponent<Image>().sprite = atlas.GetSprite("Img_VillageOffice_FindWife");
            m_PetsSquareButton.transform.Find("Icon").GetComponent<Image>().sprite = atlas.GetSprite("Img_Park_PetsSquare");
            m_ExerciseRoadButton.transform.Find("Icon").GetComponent<Image>().sprite = atlas.GetSprite("Img_Park_ExerciseRoad");

            BindBtns();
        }

        /// <summary>
        /// async void, so callers cannot await it; the stranger list is built inside the fade call,
        /// and the activity event check runs only after the fade finishes.
        /// </summary>
        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);
            App.Make<AudioManager>().Play(EnumSfxAudio.Audio_SFX_Park);
            AdjustUI();
            await UIAnim.ShowFade(GameObject, GetNpcDataThisYear());
            // Only players whose age is above 3 and at most 15 get the ComingPark activity events,
            // e.g. age 10 qualifies, age 16 does not.
            if (SelfPlayer.Age.Value > 3 &&
                SelfPlayer.Age.Value <= 15)
            {
                await App.Make<UIActivityEventHelper>().HandleActivityEvents(EnumActivitiesType.ComingPark);
            }
        }

        public override void OnClose(object userData, Action closeComplete)
        {
            // Cameras are released before the base close so the stranger head renders stop before
            // the form is torn down.
            RecycaleCam();
            base.OnClose(userData, closeComplete);
            App.Make<AudioManager>().PlayBGMusic();
        }


        /// <summary>
        /// Calls RecycleCamera on every tracked model, then empties the map so a reopen starts with
        /// no stale entries.
        /// </summary>
        private void RecycaleCam()
        {
            foreach (var model in recycleModels)
            {
                model.Value.RecycleCamera();
            }

            recycleModels.Clear();
        }

        /// <summary>
        /// Sets visibility of the three activity buttons, then moves the divider line and resizes
        /// the viewport top to fit how many are visible.
        /// </summary>
        private void AdjustUI()
        {
            SetButton(m_MatchmakingCornerButton,new List<EnumActivitiesType>(){EnumActivitiesType.MatchmackingCorner});

            // A visible matchmaking button stays clickable only for a player of marriage age,
            // under 45, single and divorced fewer than 5 times; otherwise it is shown in its other
            // state.
            if (m_MatchmakingCornerButton.gameObject.activeSelf)
            {
                var player = SelfPlayer;
                if (!CustomHelper.NotSatisfyMarrigeAge(player.Gender, player.Age.Value)
                    && player.Age.Value < 45 && player.IsSingle() && player.DivorceTimes < 5)
                {
                    CustomHelper.SetButtonState(m_MatchmakingCornerButton, true);
                }
                else
                {
                    CustomHelper.SetButtonState(m_MatchmakingCornerButton, true, false);
                }
            }
            
            SetButton(m_PetsSquareButton,new List<EnumActivitiesType>(){EnumActivitiesType.PetsSquare});
            SetButton(m_ExerciseRoadButton,new List<EnumActivitiesType> { EnumActivitiesType.ExerciseRoad});
            
                       
            // The line is re-enabled first because only the zero-button case hides it; without
            // this a previous open with no buttons would leave it hidden.
            m_LineRectTransform.gameObject.SetActive(true);
            var count = 0;
            
            if (m_MatchmakingCornerButton.gameObject.activeSelf)
            {
                count++;
            }
            
            if (m_PetsSquareButton.gameObject.activeSelf)
            {
                count++;
            }
            
            if (m_ExerciseRoadButton.gameObject.activeSelf)
            {
                count++;
            }

            // Each extra button shifts the line by 162 units and lowers the viewport top; e.g.
            // with two visible buttons the line sits at -365 and anchorMax.y is 0.693. With none,
            // the viewport fills the whole area.
            switch (count)
            {
                case 0:
                    m_LineRectTransform.gameObject.SetActive(false);
                    m_ViewportRectTransform.anchorMax = Vector2.one;
                    break;
                case 1:
                    m_LineRectTransform.anchoredPosition = new Vector2(0, -203);
                    m_ViewportRectTransform.anchorMax = new Vector2(1f,0.822f);
                    break;
                case 2:
                    m_LineRectTransform.anchoredPosition = new Vector2(0, -365);
                    m_ViewportRectTransform.anchorMax = new Vector2(1f,0.693f);
                    break;
                case 3:
                    m_LineRectTransform.anchoredPosition = new Vector2(0, -527);
                    m_ViewportRectTransform.anchorMax = new Vector2(1f,0.563f);
                    break;
            } 
        }

        /// <summary>
        /// Thin wrapper so every activity button goes through the same helper that decides its
        /// visibility from the listed activity types.
        /// </summary>
        private void SetButton(Button btn,List<EnumActivitiesType> activitiesTypes)
        {
            CustomHelper.SetActivityButtonState(btn, activitiesTypes);
        }
        
        /// <summary>
        /// Generates the strangers the first time the panel opens in a period and stores them under
        /// the ParkPanelGenerateNpc behavior; later opens reuse the stored list. Both paths end in
        /// LoadNpcUI.
        /// </summary>
        private async UniTask GetNpcDataThisYear()
        {
            CustomHelper.ClearChilds(m_ScrollScrollRect.content);

            // Clears the button map as well as the content children; LoadNpcUI adds to npcBtnDic
            // with Add, which throws on a key already present from an earlier open.
            ClearInstantiatedBtns();

            if (!Life.CurrentLife.IsBehaviorTriggered(Constant.YearBehavior.ParkPanelGenerateNpc))
            {
                npcThisYear.Clear();
                // Personalities are drawn in one batch of npcNum entries, excluding id 17, and
                // indexed by i below, so the list must hold at least npcNum items.
                var npcNum = FixedRandom.Range(3, 4);
                var personalityList =
                    DatabaseSet.GetDatabase<PersonalityDatabase>().GetRandomPersonality(npcNum, new List<int>{17});

                for (int i = 0; i < npcNum; i++)
                {
                    int age;
                    // Age band by roll: a roll of 20 gives a child age from Range(4, 14), 50 gives
                    // an elderly age from Range(60, 80), and 95 gives an adult age from Range(20,
                    // 40).
                    var result = FixedRandom.Range(1, 100);
                    if (result <= 35)
                    {
                        age = FixedRandom.Range(4, 14);
                    }
                    else if (result > 35 && result <= 90)
                    {
                        age = FixedRandom.Range(60, 80);
                    }
                    else
                    {
                        age = FixedRandom.Range(20, 40);
                    }

                    // Gender is a 50 percent coin flip through SatisfyProbility, separate from the
                    // FixedRandom draws used for age and power.
                    var gender = CustomHelper.SatisfyProbility(50) ? EnumGender.Male : EnumGender.Female;

                    var hisLikeRate = AlgorithmHelper.CalLikePercent(gender, EnumActivitiesType.Park);

                    var power = FixedRandom.Range(25, 90);

                    var npc = CustomHelper.GetSpecificStrangerData(age, gender, hisLikeRate,
                        personalityList[i], power, false, false, false, 1, 1, false, null, "");
                    
                    npcThisYear.Add(npc);
                }

                // Saving before loading the UI records the behavior as triggered, so reopening the
                // panel in the same period reuses these strangers instead of rolling new ones.
                SaveNpcData();
                await LoadNpcUI();
            }
            else
            {
                // The field is only reloaded from the stored user data when empty; if the panel
                // was already open this period the in-memory list, kept current by RemoveNpc, is
                // used as is.
                if (npcThisYear.Count == 0)
                {
                    npcThisYear = (List<SpecificStrangerData>)Life.CurrentLife.GetTriggerBehaviorUserData(Constant.YearBehavior.ParkPanelGenerateNpc);
                }

                await LoadNpcUI();
            }
        }

        private void SaveNpcData()
        {
            Life.CurrentLife.TriggerBehavior(Constant.YearBehavior.ParkPanelGenerateNpc, npcThisYear);
        }

        /// <summary>
        /// Creates one button per stranger under the scroll content, starts an async load of its
        /// head image into the RawImage, and attaches a dialog opener.
        /// </summary>
        private async UniTask LoadNpcUI()
        {
            foreach (var npc in npcThisYear)
            {
                var npcBtn = GameObject.Instantiate(npcButton, m_ScrollScrollRect.content).GetComponent<Button>();

                // The name is captured once and reused in the dialog title and in behavior keys;
                // those keys are built from the name, so two strangers with the same full name
                // share their communicate and befriend records.
                var npcFullName = npc.GetFullName();
                    
                npcBtn.transform.Find("Name").GetComponent<TextMeshProUGUI>().text = npcFullName;
                
                CustomHelper.AsyncLoadStranger(npc, npcBtn.transform.Find("Icon/RawImage").GetComponent<RawImage>(),recycleModels);
                
                npcBtnDic.Add(npc, npcBtn.gameObject);

                // Clears listeners first so the audio-wrapped handler is the only one on the
                // freshly instantiated button.
                npcBtn.onClick.RemoveAllListeners();
                CustomHelper.AddListenerWithAudio(npcBtn, async () =>
                {
                    var dialog = DialogFactory.Dialog(EnumDialogType.Character, EnumDialogStyle.Default, EnumActivitiesType.Stranger)
                        .SetTitle(npcFullName)
                        .AddStrangerHeadRawImageAfterTitle(npc)
                        .AddText(npc.GetFullName())
                        .AddText(string.Format(Constant.LocStr.AgeFormat, npc.Age))
                        .AddOption(Constant.LocStr.Communicate, () =>
                        {
                            OnComunicateClick(npc);
                        });

                    // Once the player has already asked this stranger and the AdBeFriend behavior
                    // is not yet set, the plain befriend option is replaced by an ad option that
                    // befriends without a roll and then sets AdBeFriend.
                    if (Life.CurrentLife.IsBehaviorTriggered(
                            string.Format(Constant.YearBehavior.ParkPanelAskBeFriendFormat, npcFullName))
                        && !Life.CurrentLife.IsBehaviorTriggered(Constant.YearBehavior.AdBeFriendFormat))
                    {
                        // Same outcome as a successful OnAskBeFriendClick: friendship with a
                        // random 40 to 60 value, a history line, and removal from the list.
                        dialog.AddAdOption(string.Format(Constant.LocStr.AdBeFriend, npcFullName), "公园交友", () =>
                        {
                            App.Make<Influence>().BecomeFriend(npc.data,
                                EnumAppellation.SameAgeFriend, FixedRandom.Range(40, 60));
                            Life.CurrentLife.HistoryRecordAdd(string.Format(Loc.GS("[History.Park.HaveFriendFormat]"),npcFullName));
                            RemoveNpc(npc);
                            Life.CurrentLife.TriggerBehavior(Constant.YearBehavior.AdBeFriendFormat);
                        });
                    }
                    else
                    {
                        dialog.AddOption(Constant.LocStr.BeFriend, () =>
                        {
                            OnAskBeFriendClick(npc);
                        });
                    }

                    // Cancel is added last, so it always appears after the communicate and
                    // befriend options.
                    dialog.AddOption(Constant.LocStr.Cancel).Show(EnumDialogPriorityType.Normal, null,
                        EnumSfxAudio.Audio_SFX_UI_Important);
                });
            }
        }

        /// <summary>
        /// Destroys every button tracked in the map and empties it; buttons removed through
        /// RemoveNpc are already gone from the map.
        /// </summary>
        private void ClearInstantiatedBtns()
        {
            foreach (var npcObj in npcBtnDic)
            {
                GameObject.Destroy(npcObj.Value);
            }

            npcBtnDic.Clear();
        }

        /// <summary>
        /// Skips zero changes so no property event fires for them; e.g. a Range(0, 3) roll that
        /// yields 0 for EQ produces no event.
        /// </summary>
        private void ModifyPlayerProperty(string propertyName, int value)
        {
            if (value == 0)
                return;

            LifeEventHelper.ModifyPropertyValueEvent(SelfPlayer, propertyName, value, value);
        }

        /// <summary>
        /// Removes a befriended stranger everywhere: button, cached model, current list and model
        /// map, then saves so a reopen in the same period will not show them again. The indexer
        /// throws if the stranger has no button.
        /// </summary>
        private void RemoveNpc(SpecificStrangerData npc)
        {
            GameObject.Destroy(npcBtnDic[npc]);
            npcBtnDic.Remove(npc);
            ModelFactory.RemoveStrangerModel(npc);
            npcThisYear.Remove(npc);
            recycleModels.Remove(npc);
            SaveNpcData();
        }

        /// <summary>
        /// Called once from OnInit; each block clears existing listeners before adding, so a
        /// repeated call would not stack handlers.
        /// </summary>
        private void BindBtns()
        {
            {
                m_ReturnButton.onClick.RemoveAllListeners();
                CustomHelper.AddReturnListenerWithAudio(m_ReturnButton, () =>
                {
                    CoreHotFix.UI.Close(this);
                }, GameObject);
            }
            
            {
                m_MatchmakingCornerButton.onClick.RemoveAllListeners();
                CustomHelper.AddListenerWithAudio(m_MatchmakingCornerButton, OnMatchmakingCornerClick);
            }

            {
                m_PetsSquareButton.onClick.RemoveAllListeners();
                CustomHelper.AddListenerWithAudio(m_PetsSquareButton, OnPetsSquareClick);
            }

            {
                m_ExerciseRoadButton.onClick.RemoveAllListeners();
                CustomHelper.AddListenerWithAudio(m_ExerciseRoadButton, OnExerciseRoadClick);
            }
        }

        /// <summary>
        /// First chat with a given name this period rolls small stat gains and shows a random
        /// age-based chat line; later chats only show an already-talked message.
        /// </summary>
        private void OnComunicateClick(SpecificStrangerData npc)
        {
            var npcFullName = npc.GetFullName();
            
            if (!Life.CurrentLife.IsBehaviorTriggered(
                    string.Format(Constant.YearBehavior.ParkPanelCommunicateWithNpcFormat, npcFullName)))
            {
                // The two rolls are independent: EQ has a 25 percent chance and Mood a 75 percent
                // chance, so a chat can raise both, one, or neither.
                if (CustomHelper.SatisfyProbility(25))
                {
                    ModifyPlayerProperty("EQ", FixedRandom.Range(0, 3));
                }

                if (CustomHelper.SatisfyProbility(75))
                {
                    ModifyPlayerProperty("Mood", FixedRandom.Range(3, 5));
                }
                
                CustomHelper.DouChouShanGanEvent();
                
                // The description template uses {0} for the stranger's name and {1} for the
                // third-person word for their gender, replaced by plain string replacement rather
                // than string.Format.
                string desc = descriptionDatabase.GetParkRandomChatDesc(npc.Age);
                desc = desc.Replace("{0}", npcFullName);
                desc = desc.Replace("{1}",CustomHelper.GetThirdStr(npc.data.Gender));
                
                DialogFactory.Dialog().SetTitle(PanelDialogTitle)
                    .AddText(desc)
                    .Show(EnumDialogPriorityType.Normal, null,
                        EnumSfxAudio.Audio_SFX_UI_Important);
                
                // The key is set after the dialog is built, so the rewards above are granted only
                // once per name for the period.
                Life.CurrentLife.TriggerBehavior(
                    string.Format(Constant.YearBehavior.ParkPanelCommunicateWithNpcFormat, npcFullName));
            }
            else
            {
                DialogFactory.Dialog().SetTitle(PanelDialogTitle).AddText(string.Format(Loc.GS("[ParkPanel.HadCommunicateWithForamt]"),npcFullName))
                    .Show(EnumDialogPriorityType.Normal, null,
                        EnumSfxAudio.Audio_SFX_UI_Important);
            }
        }


        /// <summary>
        /// One befriend attempt per stranger name per period; the key is set whether or not the
        /// attempt succeeds, which also unlocks the ad option in the stranger dialog.
        /// </summary>
        private void OnAskBeFriendClick(SpecificStrangerData npc)
        {
            var npcFullName = npc.GetFullName();
            
            if (!Life.CurrentLife.IsBehaviorTriggered(
                    string.Format(Constant.YearBehavior.ParkPanelAskBeFriendFormat, npcFullName)))
            {
                bool success = true;

                // A child stranger (14 or younger) can only be befriended by a player aged 18 or
                // under; otherwise both child and adult strangers accept with 45 percent chance.
                if (npc.Age <= 14)
                {
                    //主角的年龄太大，且NPC还是孩子是无法结交的
                    if (SelfPlayer.Age.Value > 18)
                    {
                        success = false;
                    }
                    else
                    {
                        success = CustomHelper.SatisfyProbility(45);
                    }
                }
                else
                {
                    success = CustomHelper.SatisfyProbility(45);
                }
                
                if (!CustomHelper.DebugClose)
                {
                    success = true;
                }
                
                // Success creates the friendship and removes the stranger, so their button
                // disappears; failure leaves them listed with a refusal dialog.
                if (success)
                {
                    App.Make<Influence>().BecomeFriend(npc.data,
                        EnumAppellation.SameAgeFriend, FixedRandom.Range(40, 60));
                    Life.CurrentLife.HistoryRecordAdd(string.Format(Loc.GS("[History.Park.HaveFriendFormat]"),npcFullName));
                    RemoveNpc(npc);
                }
                else
                {
                    DialogFactory.Dialog().SetTitle(PanelDialogTitle)
                        .AddText(string.Format(Loc.GS("[ParkPanel.RefuseBeFriendFormat]"), npcFullName))
                        .Show(EnumDialogPriorityType.Normal, null,
                            EnumSfxAudio.Audio_SFX_UI_Important);
                }

                Life.CurrentLife.TriggerBehavior(
                    string.Format(Constant.YearBehavior.ParkPanelAskBeFriendFormat, npcFullName));   
            }
            else
            {
                DialogFactory.Dialog().SetTitle(PanelDialogTitle)
                    .AddText(string.Format(Loc.GS("[ParkPanel.HadAskBeFriendFormat]"), npcFullName))
                    .Show(EnumDialogPriorityType.Normal, null, EnumSfxAudio.Audio_SFX_UI_Important);

            }
        }

        /// <summary>
        /// Opens the matchmaking panel in TopSwitch mode; availability was already decided by
        /// AdjustUI.
        /// </summary>
        private void OnMatchmakingCornerClick()
        {
            CoreHotFix.UI.Open<MatchmakingCornerPanel>(OpenMode.TopSwitch,true);
        }

        /// <summary>
        /// Gathers walkable pets from the player and each living parent, drops any already walked
        /// this period, and opens the choose-pet window with the rest.
        /// </summary>
        private void OnPetsSquareClick()
        {
            // Parents' pets are appended to this list with AddRange, so it is the combined list
            // used below.
            var pets = SelfPlayer.GetCanWalkPets();

            var father = SelfPlayer.Father;
            if (father != null && !father.IsDead)
            {
                pets.AddRange(father.GetCanWalkPets());
            }

            var mother = SelfPlayer.Mother;
            if (mother != null && !mother.IsDead)
            {
                pets.AddRange(mother.GetCanWalkPets());
            }
            // Two different messages: one when nobody has a walkable pet, another when every
            // walkable pet has already been walked.
            if (pets.Count == 0)
            {
                DialogFactory.Dialog().SetTitle(PanelDialogTitle)
                    .AddText(Loc.GS("[ParkPanel.NoPetCanWalk]"))
                    .Show(EnumDialogPriorityType.Normal, null,
                        EnumSfxAudio.Audio_SFX_UI_Important);

                return;
            }

            var canShow = new List<PetData>();
            
            foreach (var item in pets)
            {
                // The walked key combines owner id, pet id and pet name, so a pet is tracked per
                // owner and not just by name.
                if (!Life.CurrentLife.IsBehaviorTriggered(string.Format(Constant.YearBehavior.WalkPetFormat, item.OwnerId,item.Id,item.Name)))
                {
                    canShow.Add(item);
                }
            }

            if (canShow.Count == 0)
            {
                DialogFactory.Dialog().SetTitle(PanelDialogTitle)
                    .AddText(Loc.GS("[ParkPanel.AllPetsWalked]"))
                    .Show(EnumDialogPriorityType.Normal, null,
                        EnumSfxAudio.Audio_SFX_UI_Important);

                return;
            }
            
            // The choose-pet window receives only pets not yet walked; recording the walk is left
            // to that window.
            m_ChoosePetWindowUIGroup.Open(canShow);
        }

        /// <summary>
        /// One exercise per period under the ParkExerciseRoad key; repeat clicks only show the
        /// exercise-done message.
        /// </summary>
        private void OnExerciseRoadClick()
        {
            if (!Life.CurrentLife.IsBehaviorTriggered(Constant.YearBehavior.ParkExerciseRoad))
            {
                var desc = "";
                // Players older than 14 with health under 30 get a 45 percent health roll and a 55
                // percent mood roll, and the health text is shown even when both rolls miss;
                // everyone else always gets a mood gain.
                if (SelfPlayer.Age.Value > 14 && SelfPlayer.Health.Value < 30)
                {
                    if (CustomHelper.SatisfyProbility(45))
                    {
                        ModifyPlayerProperty("Health", FixedRandom.Range(3, 7));
                    }

                    if (CustomHelper.SatisfyProbility(55))
                    {
                        ModifyPlayerProperty("Mood", FixedRandom.Range(3, 10));
                    }

                    desc = descriptionDatabase.GetPropertyChangeDesc("Health", positiveDesc: true);

                    DialogFactory.Dialog().SetTitle(PanelDialogTitle)
                        .AddText(desc)
                        .Show(EnumDialogPriorityType.Normal, null,
                            EnumSfxAudio.Audio_SFX_UI_Important);
                }
                else
                {
                    ModifyPlayerProperty("Mood", FixedRandom.Range(3, 10));

                    desc = descriptionDatabase.GetPropertyChangeDesc("Mood", positiveDesc: true);

                    DialogFactory.Dialog().SetTitle(PanelDialogTitle)
                        .AddText(desc)
                        .Show(EnumDialogPriorityType.Normal, null,
                            EnumSfxAudio.Audio_SFX_UI_Important);
                }

                // The same description shown in the dialog is written to the life history before
                // the behavior is marked as used.
                Life.CurrentLife.HistoryRecordAdd(desc);
                Life.CurrentLife.TriggerBehavior(Constant.YearBehavior.ParkExerciseRoad);
            }
            else
            {
                DialogFactory.Dialog().SetTitle(PanelDialogTitle).AddText(Loc.GS("[ParkPanel.ExeOut]"))
                    .Show(EnumDialogPriorityType.Normal, null,
                        EnumSfxAudio.Audio_SFX_UI_Important);
            }
        }
    }
}
