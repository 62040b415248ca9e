/*
 * Shows a pet's trainings as a scrollable list with two tabs: trainings the current pet already
 * has, and trainings it could still study. The parent panel is set by BindParent and supplies the
 * current pet. OnInit loads the databases and assets and wires the tab and close handlers, and
 * OnOpen builds the list. RefreshUI empties the scroll content and fills it with one instantiated
 * item per training. Clicks either open the parent's train screen or learn a new training, and
 * each is gated by per-pet behavior keys on the current life.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CatLib;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using SecondLife.Data;
using static SecondLife.Data.LifePlayer;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifePet;
using SecondLife.UI;
using TMPro;
using UnityEngine;
using UnityEngine.U2D;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix.UI;
using SecondLife.API;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeEvent;
using SecondLife.Helper;

namespace HotFixUIForm.PetInteractionPanelNS
{
    public class TrainWindowUIGroup : UIGroupBase
    {
        [SerializeField]
        private PetInteractionPanel m_Parent;
        [SerializeField]
        private UnityEngine.UI.Image m_TrainWindowImage;
        [SerializeField]
        private RectTransform m_TrainRootRectTransform;
        [SerializeField]
        private UnityEngine.UI.Toggle m_HadToggle;
        [SerializeField]
        private UnityEngine.UI.Toggle m_StudyToggle;
        [SerializeField]
        private UnityEngine.UI.ScrollRect m_PetTrainRootScrollRect;
        [SerializeField]
        private UnityEngine.UI.Image m_TrainEmptyImage;
        [SerializeField]
        private UnityEngine.UI.Button m_CloseTrainWindowButton;
        
        /// <summary>
        /// Looks up every widget by a fixed child path under this group's Transform. If a path is
        /// renamed in the prefab, Find returns null and the GetComponent call throws.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            
            this.m_TrainWindowImage = Transform.GetComponent<UnityEngine.UI.Image>();
            this.m_TrainRootRectTransform = Transform.Find("TrainRoot").GetComponent<RectTransform>();
            this.m_HadToggle = Transform.Find("TrainRoot/TrainToggleRoot/Had").GetComponent<UnityEngine.UI.Toggle>();
            this.m_StudyToggle = Transform.Find("TrainRoot/TrainToggleRoot/Study").GetComponent<UnityEngine.UI.Toggle>();
            this.m_PetTrainRootScrollRect = Transform.Find("TrainRoot/PetTrainRoot").GetComponent<UnityEngine.UI.ScrollRect>();
            this.m_TrainEmptyImage = Transform.Find("TrainRoot/PetTrainRoot/Viewport/TrainEmpty").GetComponent<UnityEngine.UI.Image>();
            this.m_CloseTrainWindowButton = Transform.Find("TrainRoot/CloseTrainWindow").GetComponent<UnityEngine.UI.Button>();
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

        public virtual void BindParent(PetInteractionPanel parent)
        {
            m_Parent = parent;
        }
        /// <summary>
        /// Title text used by every dialog this group opens.
        /// </summary>
        private string PanelDialogTitle => (string) Constant.LocStr.PetPlay;
        
        private PetDatabase petDatabase;
        private PetTrainDataBase petTrainDataBase;

        GameObject petTrainItem;

        /// <summary>
        /// Read from the parent on each access, so BindParent must run before OnOpen or any click
        /// handler. Otherwise m_Parent is null and every list builder throws.
        /// </summary>
        private PetData curPet => m_Parent.CurPet;
        
        private SpriteAtlas iconAtlas;

        /// <summary>
        /// InitResourceCache must run before the first RefreshUI, because both item builders use
        /// petTrainItem, iconAtlas and the databases. Listeners are cleared before being added so a
        /// repeated OnInit does not stack duplicate close handlers.
        /// </summary>
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            
            InitResourceCache();
            BindBtns();
            
            m_CloseTrainWindowButton.onClick.RemoveAllListeners();
            m_CloseTrainWindowButton.AddListenerWithAudio(CloseWithAnim);
        }
        
        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            
            // The list is rebuilt on every open, so it reflects the pet's current train data
            // rather than what it held when the group last closed.
            RefreshUI();
            
            m_TrainWindowImage.SetColorAlpha(0.627451f);
            // Slides the root up to y = 441 over 0.25 s. CloseWithAnim reverses this to -480.
            m_TrainRootRectTransform.DOAnchorPosY(441f, 0.25f)
                        .SetEase(Ease.Linear);
        }

        void InitResourceCache()
        {
            petDatabase = DatabaseSet.GetDatabase<PetDatabase>();
            petTrainDataBase = DatabaseSet.GetDatabase<PetTrainDataBase>();
            petTrainItem = DatabaseSet.GetAsset<GameObject>("PetTrainItem");
            iconAtlas = DatabaseSet.GetAsset<SpriteAtlas>("IconAtlas");
        }

        /// <summary>
        /// Each handler rebuilds only when its toggle turns on. A toggle turning off passes false,
        /// so it triggers no extra rebuild.
        /// </summary>
        private void BindBtns()
        {
            m_HadToggle.onValueChanged.RemoveAllListeners();
            m_HadToggle.onValueChanged.AddListener(b =>
            {
                if (b)
                {
                    this.RefreshUI();
                }
            });
            
            m_StudyToggle.onValueChanged.RemoveAllListeners();
            m_StudyToggle.onValueChanged.AddListener(b =>
            {
                if (b)
                {
                    this.RefreshUI();
                }
            });
        }
        
        /// <summary>
        /// The dim backdrop is cleared at once, while the panel slides down over 0.1 s. Close runs
        /// from the sequence callback, only after the slide finishes.
        /// </summary>
        void CloseWithAnim()
        {
            this.m_TrainWindowImage.SetColorAlpha(0f);
            var sequence = DOTween.Sequence();
            sequence.SetAutoKill(true);
            sequence.Append(this.m_TrainRootRectTransform.DOAnchorPosY(-480f, 0.1f)
                        .SetEase(Ease.Linear));
            sequence.AppendCallback(() =>
                        {
                            Close();
                        });
        }
        
        /// <summary>
        /// Existing items are removed first, because both loaders only append new children to the
        /// content. The Had toggle's state decides the tab: when it is off, the Study list is
        /// built.
        /// </summary>
        public void RefreshUI()
        {
            CustomHelper.ClearChilds(m_PetTrainRootScrollRect.content, null);
            
            if (m_HadToggle.isOn)
            {
                LoadHadTrain();
            }
            else
            {
                LoadStudy();
            }
        }

        /// <summary>
        /// With no train data the empty image is shown and nothing is built. Otherwise there is one
        /// unlock-style item per entry, in the pet's stored order.
        /// </summary>
        void LoadHadTrain()
        {
            var empty = curPet.TrainDatas.Count == 0;
            m_TrainEmptyImage.gameObject.SetActive(empty);
            if (empty)
            {
                return;
            }
            
            foreach (var trainData in curPet.TrainDatas)
            {
                LoadItem(trainData);
            }
        }
        
        /// <summary>
        /// The empty check compares the pet's train count with the size of the whole training
        /// table, not with the species-filtered list built below.
        /// </summary>
        void LoadStudy()
        {
            var empty = curPet.TrainDatas.Count == petTrainDataBase.Tables.Count;
            m_TrainEmptyImage.gameObject.SetActive(empty);
            if (empty)
            {
                return;
            }
            
            // GUIDs of trainings the pet already has, used to drop those configs from the study
            // list.
            var hadGuids = curPet.TrainDatas.Select(o => o.PetTrainConfigGUID).ToList();

            var speciesGuid = petDatabase.FindSpecies(curPet.SpeciesId).GUID;
            // Keeps only configs whose SuitableSpecies contains the current pet's species GUID.
            var configs = new List<PetTrain>(petTrainDataBase.Tables.FindAll(o => o.SuitableSpecies.Contains(speciesGuid)).ToArray());
            
            configs = configs.FindAll(o => !hadGuids.Contains(o.GUID));

            // The condition checker is initialised with the current pet, so unlocking conditions
            // are evaluated against that pet.
            var condition = App.Make<LifeCondition>();
            condition.InitCurrentPet(curPet);

            // Ordering example: unlocked configs with stars 1 and 3 are shown as 3 then 1. Locked
            // configs with stars 2 and 1 follow as 1 then 2.
            var unlockConfigs =
                configs
                    .FindAll(o => condition.CheckConditions(o.unlockingConditions))
                    .OrderByDescending(o => o.StarsLevel)
                    .ToList();
            foreach (var petTrainConfig in unlockConfigs)
            {
                LoadItem(petTrainConfig);
            }
            
            // Removing the unlocked ones leaves only the locked configs. These are appended after
            // the unlocked block.
            configs.RemoveAll(o => unlockConfigs.Contains(o));
            
            configs = configs
                .OrderBy(o => o.StarsLevel)
                .ToList();
            
            foreach (var petTrainConfig in configs)
            {
                LoadItem(petTrainConfig);
            }
        }
        
        /// <summary>
        /// Builds an item for a training the pet has. It shows the Unlock section with the name,
        /// stars and a proficiency bar.
        /// </summary>
        private void LoadItem(PetTrainData trainData)
        {
            var button = GenerateItem();
            Transform transform = button.transform;
            var trainConfig = trainData.GetPetTrainConfig();
            
            transform.Find("Skill")?.gameObject.SetActive(trainConfig.EnumPetCompatibility == EnumPetCompatibility.Skill);
            
            var iconRef = trainConfig.Icon;
            var icon = transform.Find("Icon").GetComponent<UnityEngine.UI.Image>();
            CustomHelper.LoadSprite(iconRef, icon, new Vector2Int(0, 165), ScopeObject: m_Parent).Forget();
            
            // The tag sprite is picked by comparing the pet's compatibility with the training's.
            // The name is built from the Img_ prefix, the chosen word and the Compatibility
            // suffix.
            transform.Find("CompatibilitySameTag").GetComponent<UnityEngine.UI.Image>().sprite = iconAtlas.GetSprite($"Img_{(curPet.GetCompatibility() == trainConfig.EnumPetCompatibility ? "Same" : "Diffrent")}Compatibility");
            transform.Find("Unlock").gameObject.SetActive(true);
            transform.Find("Unlock/Name").GetComponent<TextMeshProUGUI>().text = trainConfig.Name;
            ShowStars(transform.Find("Unlock/StarsRoot"), trainConfig.StarsLevel);

            var proficiency = trainData.GetProficiencyPercent();

            // Proficiency is treated as a percentage. For example, 45 gives a fill of 0.45 and a
            // label of "45%".
            transform.Find("Unlock/Progress/Value").GetComponent<UnityEngine.UI.Image>().fillAmount = proficiency * 0.01f;
            transform.Find("Unlock/Progress/PercentLabel").GetComponent<TextMeshProUGUI>().text = $"{proficiency}%";

            // The proficiency value is captured when the item is built. A click at 100 or more
            // only shows a notice; anything lower goes to OnTrainClick.
            CustomHelper.AddListenerWithAudio(button, () =>
            {
                if (proficiency >= 100)
                {
                    DialogFactory.Dialog(EnumDialogType.Notity)
                        .SetTitle(PanelDialogTitle)
                        .AddText($"{trainData.GetPetTrainConfig().Name}已经完全掌握了，不需要再训练了")
                        .Show(EnumDialogPriorityType.Normal);
                }
                else
                {
                    OnTrainClick(trainData);
                }
            });
        }
        
        /// <summary>
        /// Builds an item for a study candidate in the Lock section. The same item style is used
        /// for both unlocked and locked configs.
        /// </summary>
        private void LoadItem(PetTrain trainConfig)
        {
            var button = GenerateItem();
            Transform transform = button.transform;
            
            transform.Find("Skill")?.gameObject.SetActive(trainConfig.EnumPetCompatibility == EnumPetCompatibility.Skill);

            var iconRef = trainConfig.Icon;
            var icon = transform.Find("Icon").GetComponent<UnityEngine.UI.Image>();
            CustomHelper.LoadSprite(iconRef, icon, new Vector2Int(0, 165), ScopeObject: m_Parent).Forget();
            
            transform.Find("CompatibilitySameTag").GetComponent<UnityEngine.UI.Image>().sprite = iconAtlas.GetSprite($"Img_{(curPet.GetCompatibility() == trainConfig.EnumPetCompatibility ? "Same" : "Diffrent")}Compatibility");
            transform.Find("Lock").gameObject.SetActive(true);
            transform.Find("Lock/Name").GetComponent<TextMeshProUGUI>().text = trainConfig.Name;

            var conditionLabel = transform.Find("Lock/ConditionLabel").GetComponent<TextMeshProUGUI>();
            conditionLabel.text = CustomHelper.GetConditionDesc(trainConfig.unlockingConditions);
            
            ShowStars(transform.Find("Lock/LockStarsRoot"), trainConfig.StarsLevel);

            // Conditions are checked again here for each item. The result drives the mask, the
            // button state and the label colour.
            var condition = App.Make<LifeCondition>();
            condition.InitCurrentPet(curPet);
            var unlocked = condition.CheckConditions(trainConfig.unlockingConditions);

            transform.Find("Lock/Mask").gameObject.SetActive(!unlocked);
            // Disabling the Button component keeps locked items from invoking the learn handler
            // added below.
            button.enabled = unlocked;
            if (unlocked)
            {
                conditionLabel.color = Color.black;
            }
            
            CustomHelper.AddListenerWithAudio(button, () =>
            {
                OnPetTrainToLearnClick(trainConfig);
            });
        }

        /// <summary>
        /// Each item is a fresh instance of the PetTrainItem prefab parented under the scroll
        /// content, which RefreshUI clears.
        /// </summary>
        UnityEngine.UI.Button GenerateItem()
        {
            var obj = UnityEngine.Object.Instantiate(petTrainItem, m_PetTrainRootScrollRect.content);
            return obj.GetComponent<UnityEngine.UI.Button>();
        }

        /// <summary>
        /// Activates the first count children of root, capped at 3. For example, a StarsLevel of 5
        /// shows three stars, and 0 or a negative value shows none. The star children are assumed
        /// to start inactive in the prefab.
        /// </summary>
        void ShowStars(Transform root, int count)
        {
            if (count > 3)
            {
                count = 3;
            }
            
            var childCount = count;
            for (int i = 0; i < childCount; i++)
            {
                var star = root.GetChild(i);
                star.gameObject.SetActive(true);
            }
        }

        private void OnPetTrainToLearnClick(PetTrain petTrain)
        {
            // Learning is allowed only while the pet-specific learn behavior key has not been
            // triggered. Once it has, every further attempt shows the StudySkillOut notice.
            if (!Life.CurrentLife.IsBehaviorTriggered(string.Format(Constant.YearBehavior.PetLearnATrainFormat, curPet.GetPetModelKey())))
            {
                curPet.PetLearnTrain(petTrain.GUID);
                
                var message = string.Format(CoreMain.Loc.GS("[Pet.PetTrainSkillName]"), petTrain.Name);
                
                DialogFactory.Dialog(EnumDialogType.Notity)
                    .SetTitle(PanelDialogTitle)
                    .AddText(message)
                    .Show(EnumDialogPriorityType.Normal);
                
                Life.CurrentLife.HistoryRecordAdd(message);
                
                // The list is rebuilt right after the learn call. The behavior key is triggered
                // after that, so the next learn click takes the blocked branch.
                RefreshUI();
                Life.CurrentLife.TriggerBehavior (string.Format(Constant.YearBehavior.PetLearnATrainFormat, curPet.GetPetModelKey()));
                
                return;
            }
            
            DialogFactory.Dialog(EnumDialogType.Notity)
                .SetTitle(PanelDialogTitle)
                .AddText(CoreMain.Loc.GS("[PetInteractionPanel.StudySkillOut]"))
                .Show(EnumDialogPriorityType.Normal);
        }
        
        /// <summary>
        /// Training has three tiers for each pet. The first use while the train behavior key is
        /// untriggered opens the train screen directly. After that, one extra session is offered
        /// through an ad option, guarded by the PetAdTrain key. Once both keys are triggered, only
        /// the TrainOut notice is shown.
        /// </summary>
        private void OnTrainClick(PetTrainData trainData)
        {
            if (!Life.CurrentLife.IsBehaviorTriggered(string.Format(Constant.YearBehavior.PlayerTrainPetFormat, curPet.GetPetModelKey())))
            {
                m_Parent.OpenTrainScreen(curPet, trainData);
                return;
            }
                
            if (!Life.CurrentLife.IsBehaviorTriggered($"PetAdTrain_{curPet.GetPetModelKey()}"))
            {
                DialogFactory.Dialog(EnumDialogType.Confirm)
                    .SetTitle(PanelDialogTitle)
                    .AddText(CoreMain.Loc.GS("[PetInteractionPanel.TrainOut]"))
                    .AddAdOption(
                        "再训练一次",
                        "宠物训练",
                        () =>
                        {
                            // The ad key is triggered before the screen opens, so this extra
                            // session can be granted only once for this pet.
                            Life.CurrentLife.TriggerBehavior($"PetAdTrain_{curPet.GetPetModelKey()}");
                            m_Parent.OpenTrainScreen(curPet, trainData);
                        }
                    )
                    .AddOption(Constant.LocStr.LetMeThink)
                    .Show(EnumDialogPriorityType.Normal);
                return;
            }
                
            DialogFactory.Dialog(EnumDialogType.Notity)
                .SetTitle(PanelDialogTitle)
                .AddText(CoreMain.Loc.GS("[PetInteractionPanel.TrainOut]"))
                .Show(EnumDialogPriorityType.Normal);
        }
    }
}
