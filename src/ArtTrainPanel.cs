/*
 * Lists art training classes passed in on open, lets the player pick one class, and on
 * confirmation enrols them, records history, raises an art ability and pays the fee. OnOpen takes
 * the list from userData and LoadThings builds one row per class from the TrainItem template. Rows
 * the player already attends are shown but disabled. Clicking another row goes through
 * ThingArtClassBtnClick, which keeps _trainThingsChoosed and the Choosed markers in step, and
 * ShowTotalCost recomputes totalCost. OnArtClassConfirmClick reads that selection and totalCost,
 * so the panel must have been opened with a non-null list first.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using System;
using System.Collections.Generic;
using CatLib;
using CatLib.EventDispatcher;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Data.AchievementTask;
using static SecondLife.Data.Life;
using static SecondLife.Data.LifePlayer;
using SecondLife.Definition.ConstantVariable;
using static SecondLife.Definition.ConstantVariable.Constant;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeCareer;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeEvent;
using SecondLife.Helper;
using SecondLife.Systems;
using SecondLife.UI;
using Wingjoy.Framework.Runtime;
using Loc = Wingjoy.Framework.Runtime.CoreMain.Loc;
using CoreHotFix = Wingjoy.Framework.Runtime.HotFix.CoreHotFix;
using Game = SecondLife.Game;
using Object = UnityEngine.Object;
using RectTransform = UnityEngine.RectTransform;
using UIEnumOpenMode = Wingjoy.Framework.Runtime.HotFix.UI.OpenMode;
using UIEnumUIPrefabName = Wingjoy.Framework.Runtime.UI.UIPrefabName;
using UIFormBase = Wingjoy.Framework.Runtime.HotFix.UI.UIFormBase;
using Random = UnityEngine.Random;
using UnityEngine;
using UnityEngine.UI;
using TextMeshProUGUI = TMPro.TextMeshProUGUI;

namespace HotFixUIForm
{
    [UIEnumUIPrefabName(Name = "ArtTrainPanel")]
    public class ArtTrainPanel : UIFormBase
    {
        [SerializeField] private Image m_TrainWindowRootImage;

        [SerializeField] private TextMeshProUGUI m_TrainTitleTextMeshProUGUI;

        [SerializeField] private ScrollRect m_TrainWindowScrollScrollRect;

        [SerializeField] private TextMeshProUGUI m_TotalDescTextMeshProUGUI;

        [SerializeField] private Button m_ConfirmTrainButton;

        [SerializeField] private TextMeshProUGUI m_ConfirmTrainLabelTextMeshProUGUI;

        [SerializeField] private Button m_btnCloseButton;
        /// <summary>
        /// Classes offered by this opening, cast from the OnOpen userData; LoadThings iterates it
        /// without a null check.
        /// </summary>
        List<DoingFamilyTrainingThing> _trainThings;
        /// <summary>
        /// Row template loaded once in OnInit and instantiated once per class on every LoadThings.
        /// </summary>
        GameObject _trainItem;
        /// <summary>
        /// Current selection. ThingArtClassBtnClick clears it before adding, so it holds at most
        /// one entry, and confirmation reads only index 0.
        /// </summary>
        public List<DoingFamilyTrainingThing> _trainThingsChoosed;
        /// <summary>
        /// Holds the last sum computed by ShowTotalCost; the reset path leaves it unchanged.
        /// </summary>
        long totalCost;                 //总花费
        LifePlayer curPlayer;
        /// <summary>
        /// Buttons of rows not yet learned, recreated each OnOpen, so ThingArtClassBtnClick can
        /// clear every row's Choosed marker.
        /// </summary>
        List<Button> buttonsPool;
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            // Created once here and only cleared afterwards, so the list instance survives every
            // reopen.
            _trainThingsChoosed = new List<DoingFamilyTrainingThing>();
            _trainItem = DatabaseSet.GetAsset<GameObject>("TrainItem");

            m_ConfirmTrainLabelTextMeshProUGUI.text = Constant.LocStr.OK;
            m_btnCloseButton.onClick.RemoveAllListeners();
            // Existing listeners are removed first so repeated OnInit calls do not stack close
            // handlers.
            CustomHelper.AddListenerWithAudio(m_btnCloseButton, delegate { CoreHotFix.UI.Close(this); });
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            curPlayer = LifePlayer.SelfPlayer;
            buttonsPool = new List<Button>();
            // The confirm handler is rebound on every open, after removing the old one, so only
            // one confirm callback is attached.
            m_ConfirmTrainButton.onClick.RemoveAllListeners();
            CustomHelper.AddListenerWithAudio(m_ConfirmTrainButton, OnArtClassConfirmClick);
            // Rows from the previous opening are removed before LoadThings appends new ones;
            // without this, rows would pile up on every reopen.
            CustomHelper.ClearChilds(m_TrainWindowScrollScrollRect.content);
            _trainThings = (List<DoingFamilyTrainingThing>)userData;
            LoadThings();
        }

        public void LoadThings()
        {
            // Each load starts with no selection, and the total text is reset to zero items and
            // zero cost.
            _trainThingsChoosed.Clear();
            ShowTotalCost(true);
            foreach (DoingFamilyTrainingThing thing in _trainThings)
            {
                var item = Object.Instantiate(_trainItem, m_TrainWindowScrollScrollRect.content).transform;
                // A class counts as learned when the player's running trainings contain an entry
                // with the same GUID; object identity is not compared.
                bool isThingLearned = curPlayer.DoingFamilyTrainingThings.Find(d => d.GUID == thing.GUID) != null;
                item.Find("CostRoot").gameObject.SetActive(!isThingLearned);
                item.Find("LeftTimeRoot").gameObject.SetActive(isThingLearned);
                if (isThingLearned)
                {
                    // Learned rows move to the top of the scroll content and show remaining years
                    // instead of a price.
                    item.SetAsFirstSibling();
                    item.Find("LeftTimeRoot/LeftTime").GetComponent<TextMeshProUGUI>().text = string.Format(Loc.GS("[RelationshipInteract.LeftYearFormat]"), thing.RemainingYears);
                }
                else
                {
                    item.Find("CostRoot/Cost").GetComponent<TextMeshProUGUI>().text = thing.Cost.MoneyFormat();
                }

                // Looked up in the sing table, then the dance table. Icon and description are only
                // filled when an entry with an icon is found, otherwise the template's defaults
                // stay.
                ArtTrainingItem singTrainItem = GetArtTrainingItemData(thing.GUID);
                if (singTrainItem != null && singTrainItem.Icon != null)
                {
                    CustomHelper.LoadSprite(singTrainItem.Icon, item.Find("Icon").GetComponent<Image>(), new Vector2(150, 150)).Forget();
                    item.Find("ThingDesc").GetComponent<TextMeshProUGUI>().text = singTrainItem.Describe;
                }

                item.Find("ThingName").GetComponent<TextMeshProUGUI>().text = thing.Name;
                item.Find("Year").GetComponent<TextMeshProUGUI>().text = string.Format(Loc.GS("[SelectPaywayUIGroupLogic.schoolYear]"), thing.NeedYear);
                var btn = item.GetComponent<Button>();
                // Learned rows get a disabled Button and no listener, and are kept out of
                // buttonsPool, so they can never enter the selection.
                btn.enabled = !isThingLearned;
                if (!isThingLearned)
                {
                    btn.onClick.RemoveAllListeners();
                    // The lambda captures this row's own Choosed child and its thing, so each row
                    // toggles its own marker.
                    CustomHelper.AddListenerWithAudio(btn, () => ThingArtClassBtnClick(item.Find("Choosed").gameObject, thing));
                    buttonsPool.Add(btn);
                }
            }
        }

        /// <summary>
        /// Adds or removes thing depending on whether its marker is currently shown, then flips the
        /// marker, which allows several selections at once.
        /// </summary>
        void ThingBtnClick(GameObject choosed, DoingFamilyTrainingThing thing)
        {
            if (choosed.activeSelf)
            {
                if (_trainThingsChoosed.Contains(thing))
                {
                    _trainThingsChoosed.Remove(thing);
                }
                choosed.SetActive(false);
            }
            else
            {
                if (!_trainThingsChoosed.Contains(thing))
                {
                    _trainThingsChoosed.Add(thing);
                }
                choosed.SetActive(true);
            }
            ShowTotalCost();
        }

        /// <summary>
        /// With reset, shows "0 items, 0 cost" without touching totalCost. Otherwise sums Cost over
        /// the selection, e.g. one class costing 3000 gives totalCost 3000 and count 1 in the text.
        /// </summary>
        void ShowTotalCost(bool reset = false)
        {
            if (reset)
            {
                m_TotalDescTextMeshProUGUI.text = string.Format(Loc.GS("[RelationshipInteract.TrainTotalCostFormat]"), 0, 0);
                return;
            }
            totalCost = 0;
            foreach (DoingFamilyTrainingThing thing in _trainThingsChoosed)
            {
                totalCost += thing.Cost;
            }
            m_TotalDescTextMeshProUGUI.text = string.Format(Loc.GS("[RelationshipInteract.TrainTotalCostFormat]"), _trainThingsChoosed.Count, totalCost.MoneyFormat());
        }

        void OnArtClassConfirmClick()
        {
            // The event is raised before the empty check, so it fires even when the dialog below
            // stops the confirmation.
            App.Make<IEventDispatcher>().Raise(LifeSpecialSystem.HideAnotherWayBecomeArt, null, null);
            // With nothing chosen, a story dialog asks the player to choose, and the panel stays
            // open.
            if (_trainThingsChoosed.Count == 0)
            {
                var d = DialogFactory.Dialog(EnumDialogType.Story);
                d.SetTitle(Loc.GS("[RelationshipInteract.Train]")).AddText(Loc.GS("[Bank.ChooseProject]"))
                    .Show(EnumDialogPriorityType.high, sfxAudio: EnumSfxAudio.Mouse_2);
                return;
            }
            // Runs only the first time the player joins art training. The art type comes from the
            // first selected class: sing table, else dance table.
            if (LifePlayer.SelfPlayer.JoinArtTrainType == ArtType.None)
            {
                //首次选择
                var arttype = CurArtClassArtType(_trainThingsChoosed[0].GUID);
                LifeEventHelper.IsJoinArtTrainingEvent(LifePlayer.SelfPlayer, arttype);
                LifePlayer.SelfPlayer.ChooseArt(LifePlayer.SelfPlayer, arttype);
                //日志：因家长鼓励得知当地有一家专业的艺术培训班，并顺利加入其中，成为一名艺术学员
                //日志：听到XX的建议，你开始了艺术生涯
                var mother = LifePlayer.SelfPlayer.Mother;
                // Prefers a living mother, falls back to a living father, and otherwise skips both
                // history entries.
                if (mother == null || mother.IsDead)
                {
                    mother = LifePlayer.SelfPlayer.Father;
                    if (mother == null || mother.IsDead)
                    {
                        mother = null;
                    }
                }
                if (mother != null)
                {
                    var s1 = string.Format(Loc.GS("[ArtTrainPanel.BecomeArtStudentTip]"), mother.GetAppellationName());
                    CurrentLife.HistoryRecordAdd(s1, EnumDecsribeStyle.Story);
                    var s = string.Format(Loc.GS("[ArtTrainPanel.ToBecomeArtStudent]"), mother.GetAppellationName(), mother.GenderProxy);
                    CurrentLife.HistoryRecordAdd(s, EnumDecsribeStyle.Story);
                }
                //清空行为触发事件缓存
                CurrentLife.ClearTirggerBehavior(Constant.LocStr.ChooseToBeArtStudent);
            }

            //当前艺术属性赋值
            if (LifePlayer.SelfPlayer.ArtType != ArtType.None)
            {
                // Rolls a value from the chosen class's Value range and adds it to the int field
                // named after the current ArtType plus "Ability", e.g. Sing gives "SingAbility".
                int curValue = CustomHelper.RandomInRange(GetArtTrainingItemData(_trainThingsChoosed[0].GUID).Value, false);
                LifePlayer.SelfPlayer.ModifyIntField($"{LifePlayer.SelfPlayer.ArtType}Ability", curValue, curValue);
            }
            CurrentLife.TriggerBehavior("CheckSignUpArtClass", null, false);
            // totalCost is cast from long to int for payment, and it is the value from the last
            // ShowTotalCost run.
            CurrentLife.PayForArtClass((int)totalCost);
            //清空行为触发事件缓存
            CurrentLife.ClearTirggerBehavior(Constant.LocStr.ChooseToBeArtStudent);

            // Closing only happens after payment and history, so the whole confirmation runs in
            // one click.
            CoreHotFix.UI.Close(this);
        }

        /// <summary>
        /// 获取当前学习艺术培训班技能
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        ArtType CurArtClassArtType(string guid)
        {
            var item = DatabaseSet.GetDatabase<FamilyDatabase>().SingTrainingItems.Find(o => o.TrainGuid == guid);
            if (item != null)
            {
                return ArtType.Sing;
            }
            var item1 = DatabaseSet.GetDatabase<FamilyDatabase>().DanceTrainingItems.Find(o => o.TrainGuid == guid);
            if (item1 != null)
            {
                return ArtType.Dance;
            }
            Debug.Log("###艺术培训班guid找不到");
            return ArtType.Sing;
        }

        /// <summary>
        /// Clears the selection and hides every pooled row's marker, including the clicked row's.
        /// The activeSelf check then always takes the else branch, so the clicked row becomes the
        /// only selection, even when it was already selected.
        /// </summary>
        void ThingArtClassBtnClick(GameObject choosed, DoingFamilyTrainingThing thing)
        {
            _trainThingsChoosed.Clear();
            for (int i = 0; i < buttonsPool.Count; i++)
            {
                buttonsPool[i].transform.Find("Choosed").gameObject.SetActive(false);
            }

            if (choosed.activeSelf)
            {
                if (_trainThingsChoosed.Contains(thing))
                {
                    _trainThingsChoosed.Remove(thing);
                }
                choosed.SetActive(false);
            }
            else
            {
                if (!_trainThingsChoosed.Contains(thing))
                {
                    _trainThingsChoosed.Add(thing);
                }
                choosed.SetActive(true);
            }
            ShowTotalCost();
        }

        /// <summary>
        /// Same sing-then-dance order as CurArtClassArtType, but returns null instead of a fallback
        /// when the GUID is in neither table.
        /// </summary>
        ArtTrainingItem GetArtTrainingItemData(string guid)
        {
            var item = DatabaseSet.GetDatabase<FamilyDatabase>().SingTrainingItems.Find(o => o.TrainGuid == guid);
            if (item != null)
            {
                return item;
            }

            item = DatabaseSet.GetDatabase<FamilyDatabase>().DanceTrainingItems.Find(o => o.TrainGuid == guid);
            if (item != null)
            {
                return item;
            }
            return null;
        }

        /// <summary>
        /// Maps None and Sing to 绘画领悟, Dance to 舞姿感悟, and any other value to 绘画领悟.
        /// </summary>
        EnumStarAbility GetEnumStarAbility(ArtType artType)
        {
            switch (artType)
            {
                case ArtType.None:
                    return EnumStarAbility.绘画领悟;
                case ArtType.Sing:
                    return EnumStarAbility.绘画领悟;
                case ArtType.Dance:
                    return EnumStarAbility.舞姿感悟;
            }
            return EnumStarAbility.绘画领悟;
        }

        /// <summary>
        /// Binds each serialized field by fixed hierarchy path under this form's Transform;
        /// renaming a child in the prefab breaks the matching lookup.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();


            m_TrainWindowRootImage = (Image)Transform.Find("TrainWindowRoot").GetComponent<Image>();


            m_TrainTitleTextMeshProUGUI = (TextMeshProUGUI)Transform.Find("TrainWindowRoot/TrainTitle").GetComponent<TextMeshProUGUI>();


            m_TrainWindowScrollScrollRect = (ScrollRect)Transform.Find("TrainWindowRoot/TrainWindowScroll").GetComponent<ScrollRect>();


            m_TotalDescTextMeshProUGUI = (TextMeshProUGUI)Transform.Find("TrainWindowRoot/TotalDesc").GetComponent<TextMeshProUGUI>();


            m_ConfirmTrainButton = (Button)Transform.Find("TrainWindowRoot/ConfirmTrain").GetComponent<Button>();


            m_ConfirmTrainLabelTextMeshProUGUI = (TextMeshProUGUI)Transform.Find("TrainWindowRoot/ConfirmTrain/ConfirmTrainLabel").GetComponent<TextMeshProUGUI>();


            m_btnCloseButton = (Button)Transform.Find("TrainWindowRoot/btnClose").GetComponent<Button>();

        }
        /// <summary>
        /// These sub-group hooks only forward to the base class; this panel has no sub-groups of
        /// its own.
        /// </summary>
        public override void InitSubUIGroup(object userData) { base.InitSubUIGroup(userData); }
        public override void UpdateSubUIGroup() { base.UpdateSubUIGroup(); }
        public override void OpenSubUIGroup(object userData) { base.OpenSubUIGroup(userData); }
        public override void DisposeSubUIGroup() { base.DisposeSubUIGroup(); }
    }
}
