/*
 * Shows a list of orphan children for the player's current place and lets the player play with or
 * adopt them. SyncAdoptChilds either reloads the stored list or generates and stores a new one;
 * LoadChilds then builds one button per child, and each button opens a dialog offering play, adopt
 * (or ad adopt) and cancel. Playing and adopting change each child's LikePercent, and every change
 * is written back through SaveChildData under the key in msgFmt. A confirmed adoption creates a
 * new LifePlayer through saved events and removes the child from the panel. SyncAdoptChilds must
 * run before any save, because msgFmt is only set there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CatLib;
using Cysharp.Threading.Tasks;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Data.AchievementTask;
using static SecondLife.Data.Life;
using static SecondLife.Data.LifePlayer;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Evnets;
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
using UnityEngine.Events;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.UI;
using WingjoyEventSource.Runtime.API;
using WingjoyEventSource.Runtime.Facotries;
using WingjoyEventSource.Runtime.Helper;
using Random = System.Random;

namespace HotFixUIForm
{
    /// <summary>
    /// 儿童福利院领养界面
    /// </summary>
    [UIPrefabName("GeneralActivityUIForm")]
    public class AdoptPanel : GeneralActivityUIForm
    {
        /// <summary>
        /// Button prefab loaded once in OnInit and cloned for each child in LoadChilds.
        /// </summary>
        private GameObject childButton;
        /// <summary>
        /// Holds either a freshly generated list or the object returned from the stored behavior
        /// data. SaveChildData writes this list back whenever it or its items change.
        /// </summary>
        private List<AdoptChildData> _AdoptChildDatas = new List<AdoptChildData>();
        /// <summary>
        /// Filled by CustomHelper.AsyncLoadAdoptChild while buttons are built. OnClose recycles the
        /// model camera of every entry still in it.
        /// </summary>
        private Dictionary<AdoptChildData, ModelData> recycleModels = new Dictionary<AdoptChildData, ModelData>();
        /// <summary>
        /// Maps each child to its button so RefreshAllBtn can update faces and RemoveChild can
        /// destroy the right button.
        /// </summary>
        private Dictionary<AdoptChildData, GameObject> childsBtnDic = new Dictionary<AdoptChildData, GameObject>();
        /// <summary>
        /// Behavior key built from the current place. It is used both to look up the stored list
        /// and to save it, so each place keeps its own set of children.
        /// </summary>
        private string msgFmt;
        /// <summary>
        /// Text pools keyed by EnumAdoptFace or EnumAdoptResult, used by the play and adopt
        /// dialogs.
        /// </summary>
        private AdoptDescriptionDatabase descriptionDatabase;

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            childButton = DatabaseSet.GetAsset<GameObject>(AssetName.AdoptChildButton);
            descriptionDatabase = DatabaseSet.GetDatabase<AdoptDescriptionDatabase>();
        }

        /// <summary>
        /// async void: the fade runs while SyncAdoptChilds builds the buttons, and callers cannot
        /// await it.
        /// </summary>
        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);
            m_TitleLabelTextMeshProUGUI.text = "儿童福利院";
            await UIAnim.ShowFade(GameObject, SyncAdoptChilds());
        }

        public override void OnClose(object userData, Action closeComplete)
        {
            // Cameras are recycled before the dictionary is cleared; after Clear the panel no
            // longer holds the ModelData needed to release them.
            foreach (var item in recycleModels)
            {
                item.Value.RecycleCamera(EnumPlayerModelCamera.CommonModel);
            }

            recycleModels.Clear();
            base.OnClose(userData, closeComplete);
        }

        /// <summary>
        /// On the first visit to a place nothing is stored, so children are generated and saved.
        /// Later visits reuse the saved list, keeping the same children and their LikePercent
        /// values.
        /// </summary>
        private async UniTask SyncAdoptChilds()
        {
            msgFmt = string.Format(Constant.YearBehavior.GenerateAdoptChildsFormat, LifePlayer.SelfPlayer.GetCurPlace());
            var data = Life.CurrentLife.GetTriggerBehaviorUserData(msgFmt);
            if (data == null)
            {
                _AdoptChildDatas.Clear();
                // wcount sets how many Man entries are made and mcount how many Woman entries;
                // both come from IFixedRandom.Range(2, 3, true).
                var wcount = App.Make<IFixedRandom>().Range(2, 3, true);
                var mcount = App.Make<IFixedRandom>().Range(2, 3, true);
                NameDatabase nameDatabase = DatabaseSet.GetDatabase<NameDatabase>();
                var wnameArr = nameDatabase.GetRandomChildNames(EnumGender.Man, wcount);
                var mnameArr = nameDatabase.GetRandomChildNames(EnumGender.Woman, mcount);
                var genderArr = new List<EnumGender>();
                var nameArr = new List<string>();
                // Builds two lists aligned by index, Man entries first and then Woman. With wcount
                // 2 and mcount 3, genderArr is Man, Man, Woman, Woman, Woman and nameArr holds two
                // Man names followed by three Woman names.
                for (int i = 0; i < wcount; i++)
                {
                    genderArr.Add(EnumGender.Man);
                    nameArr.Add(wnameArr[i]);
                }

                for (int i = 0; i < mcount; i++)
                {
                    genderArr.Add(EnumGender.Woman);
                    nameArr.Add(mnameArr[i]);
                }

                // The index from Select pairs each gender with the name at the same position in
                // nameArr. ChildStruct only carries that pair into a new AdoptChildData.
                foreach (var item in genderArr.Select((t, i) => new ChildStruct(t, nameArr[i])).ToList())
                {
                    _AdoptChildDatas.Add(new AdoptChildData(item.Gender, item.FirstName));
                }

                SaveChildData();
            }
            else
            {
                // The cast assumes the stored object is the list SaveChildData stored under the
                // same key.
                _AdoptChildDatas = (List<AdoptChildData>) data;
            }

            LoadChilds();
            await UniTask.WaitForEndOfFrame();
        }

        private void SaveChildData()
        {
            // Rewrites the stored data under msgFmt. It is called after every LikePercent change
            // and after a child is removed, so reopening the panel shows the current state.
            Life.CurrentLife.TriggerBehavior(msgFmt, _AdoptChildDatas);
        }

        /// <summary>
        /// Clears the old buttons and both dictionaries before rebuilding, so repeated loads do not
        /// stack duplicates. childsBtnDic.Add would throw if the same AdoptChildData object
        /// appeared twice in the list.
        /// </summary>
        private void LoadChilds()
        {
            CustomHelper.ClearChilds(m_ScrollScrollRect.content);
            recycleModels.Clear();
            childsBtnDic.Clear();
            foreach (var childData in _AdoptChildDatas)
            {
                var btn = Instantiate(childButton, m_ScrollScrollRect.content).GetComponent<Button>();
                // The prefab must contain the children "Face", "LikeLabel", "Name" and
                // "Icon/RawImage". Find returns null for a missing path, and the following
                // GetComponent call then throws.
                btn.transform.Find("Face").GetComponent<Image>().sprite = CalLikeFace(childData);
                btn.transform.Find("LikeLabel").GetComponent<TextMeshProUGUI>().text = childData.LikePercent.ToString();
                btn.transform.Find("Name").GetComponent<TextMeshProUGUI>().text = childData.FirstName;
                CustomHelper.AsyncLoadAdoptChild(childData, btn.transform.Find("Icon/RawImage").GetComponent<RawImage>(),
                    recycleModels);
                childsBtnDic.Add(childData, btn.gameObject);
                // Listeners are removed before AddListenerWithAudio so a button never carries more
                // than the one handler for its child.
                btn.onClick.RemoveAllListeners();
                btn.AddListenerWithAudio(() =>
                {
                    var dialog = DialogFactory.Dialog(EnumDialogType.WithHeadButton,
                        activitiesType: EnumActivitiesType.AdoptChild).SetTitle(childData.FirstName)
                        .AddAdoptChildHeadAfterTitle(childData)
                        .AddAdoptChidItem(childData)
                        .AddOption("玩耍", () => OnPlayClick(childData));
                    // The ad option replaces the normal adopt option only once CheckShowAdAdopt
                    // passes, which needs an earlier normal adopt attempt on this same child.
                    if (CheckShowAdAdopt(childData))
                    {
                        dialog.AddAdOption(string.Format(Constant.LocStr.AdBeFriend, childData.FirstName), "收养广告", () => OnAdAdoptClick(childData));
                    }
                    else
                    {
                        dialog.AddOption("收养", () => OnAdoptClick(childData));
                    }
                    dialog.AddOption(Constant.LocStr.Cancel)
                        .Show();
                });
            }
        }

        /// <summary>
        /// Updates only the face sprite and like label. Names and model images stay as LoadChilds
        /// set them.
        /// </summary>
        private void RefreshAllBtn()
        {
            foreach (var item in childsBtnDic)
            {
                item.Value.transform.Find("Face").GetComponent<Image>().sprite = CalLikeFace(item.Key);
                item.Value.transform.Find("LikeLabel").GetComponent<TextMeshProUGUI>().text =
                    item.Key.LikePercent.ToString();
            }
        }

        /// <summary>
        /// Children are matched by GUID, not by reference. Every other child loses 20 like points,
        /// floored at 0: 50 becomes 30 and 15 becomes 0.
        /// </summary>
        private void LowOtherChildLikePercent(AdoptChildData childData)
        {
            foreach (var child in _AdoptChildDatas)
            {
                if (child.GUID != childData.GUID)
                {
                    child.LikePercent -= 20;
                    if (child.LikePercent < 0)
                    {
                        child.LikePercent = 0;
                    }
                }
            }

            SaveChildData();
            RefreshAllBtn();
        }

        /// <summary>
        /// Thresholds: below 30 gives icon 3, 30 to 60 gives icon 2, above 60 gives icon 1. So 60
        /// maps to 2 and 61 maps to 1.
        /// </summary>
        private Sprite CalLikeFace(AdoptChildData childData)
        {
            var likePercent = childData.LikePercent;
            int icon_index;
            if (likePercent < 30)
            {
                icon_index = 3;
            }
            else
            {
                icon_index = likePercent <= 60 ? 2 : 1;
            }

            return iconAtlas.GetSprite($"icon_PropertyMood{icon_index}");
        }

        private void OnPlayClick(AdoptChildData childData)
        {
            // The per-child key "AdoptPlayWith"+GUID is triggered at the end of both the success
            // and the failure path, so a child can be played with only once while that behavior
            // stays triggered.
            if (Life.CurrentLife.IsBehaviorTriggered("AdoptPlayWith" + childData.GUID))
            {
                // 已经玩过了
                DialogFactory.Dialog()
                    .SetTitle("玩耍")
                    .AddText($"今年已经找{childData.FirstName}玩耍过了")
                    .Show();
                return;
            }

            bool success = true;
            var virtueAdd = 0;
            var likePercent = childData.LikePercent;
            var random = App.Make<IFixedRandom>();
            // Like below 30 always fails, 30 to 59 succeeds with a 70 chance passed to
            // SatisfyProbility, and 60 or more always succeeds.
            if (likePercent < 30)
            {
                success = false;
            }
            else if (likePercent < 60)
            {
                success = CustomHelper.SatisfyProbility(70);
            }

            if (success)
            {
                var moodAdd = random.Range(3, 5);
                // The virtue bonus applies only while the ModifyVirtueByPlayWithAdoptChild count
                // is below 3. The counter is only triggered when virtueAdd is above 0, so a roll
                // of 0 does not use one of the three.
                if (Life.CurrentLife.GetTriggerBehaviorCount(Constant.YearBehavior.ModifyVirtueByPlayWithAdoptChild) < 3)
                {
                    virtueAdd = random.Range(0, 3);
                }

                LifeEventHelper.ModifyPropertyValueEvent(LifePlayer.SelfPlayer, Constant.Property.Mood, moodAdd, moodAdd);
                if (virtueAdd > 0)
                {
                    LifeEventHelper.ModifyPropertyValueEvent(LifePlayer.SelfPlayer, Constant.Property.Virtue, virtueAdd, virtueAdd);
                    Life.CurrentLife.TriggerBehavior(Constant.YearBehavior.ModifyVirtueByPlayWithAdoptChild);
                }

                var likeAdd = random.Range(10, 30);
                // No upper clamp is applied here, so repeated play can push LikePercent past 100.
                childData.LikePercent += likeAdd;
                SaveChildData();
                RefreshAllBtn();
                // The face is computed after the like increase, so the description pool matches
                // the child's new like level.
                var actionDescription = CustomHelper.GetRandomElement(descriptionDatabase.ChatOKDescriptions[CalAdoptFace(childData)]);
                DialogFactory.Dialog()
                    .SetTitle("玩耍")
                    .AddText(GetActionDescription(actionDescription, childData))
                    .Show();
            }
            else
            {
                var actionDescription = CustomHelper.GetRandomElement(descriptionDatabase.ChatFailDescriptions[CalAdoptFace(childData)]);
                DialogFactory.Dialog()
                    .SetTitle("玩耍")
                    .AddText(GetActionDescription(actionDescription, childData))
                    .Show();
            }
            Life.CurrentLife.TriggerBehavior("AdoptPlayWith" + childData.GUID);
        }

        /// <summary>
        /// Checks run in this order: age (22 if single, 30 otherwise), pregnancy of the player or
        /// lover, and the yearly adoption flag. Each failure shows a dialog and returns before
        /// anything is recorded.
        /// </summary>
        private void OnAdoptClick(AdoptChildData childData)
        {
            int minOldAge = 22;
            LifePlayer player = LifePlayer.SelfPlayer;
            if (player.EmotionalState != EnumEmotionalState.Single)
            {
                minOldAge = 30;
            }

            if (player.Age.Value < minOldAge)
            {
                DialogFactory.Dialog(EnumDialogType.Normal, EnumDialogStyle.AdoptChild, EnumActivitiesType.AdoptChild)
                    .SetTitle("领养")
                    .AddText(CustomHelper.GetRandomElement(descriptionDatabase.AdoptDescriptions[EnumAdoptResult.NeedMoreAge], null, true))
                    .Show();
                return;
            }

            // LoverID is checked before Lover is read, so the lover's pregnancy is only examined
            // when a lover ID is set.
            if (player.IsPregnant || (player.LoverID != 0 && player.Lover.IsPregnant))
            {
                string res = String.Empty;
                if (player.IsPregnant)
                {
                    res = "你怀孕了，不符合领养条件，以后再说吧";
                }
                else
                {
                    res = $"你的{player.Lover.GetAppellationName()}怀孕了，不符合领养条件，以后再说吧";
                }

                DialogFactory.Dialog(EnumDialogType.Normal, EnumDialogStyle.AdoptChild, EnumActivitiesType.AdoptChild)
                    .SetTitle("领养")
                    .AddText(res)
                    .Show();
                return;
            }

            if (Life.CurrentLife.IsBehaviorTriggered("AdoptChildThisYear"))
            {
                DialogFactory.Dialog()
                    .SetTitle("领养")
                    .AddText("今年已经领养过孩子了，明年再来吧")
                    .Show();
                return;
            }

            // This per-child attempt marker is set before the house, virtue and money checks, so
            // even an attempt that fails those checks enables the ad option in CheckShowAdAdopt.
            Life.CurrentLife.TriggerBehavior(
                string.Format(Constant.YearBehavior.AdoptPanelAdoptFormat, childData.GUID));
            var conditionDesription = "";
            // Only the first failing condition is reported: house room, then virtue of 30 or less,
            // then money of 50000 or less.
            if (!player.CheckSelfHaveRoomForBaby())
            {
                conditionDesription = CustomHelper.GetRandomElement(descriptionDatabase.AdoptDescriptions[EnumAdoptResult.SmallHouse], null, true);
            }
            else if (player.Virtue.Value <= 30)
            {
                conditionDesription = CustomHelper.GetRandomElement(descriptionDatabase.AdoptDescriptions[EnumAdoptResult.VirtueNotEnough], null, true);
            }
            else if (player.Money.Value <= 50000)
            {
                conditionDesription = CustomHelper.GetRandomElement(descriptionDatabase.AdoptDescriptions[EnumAdoptResult.NoMoney], null, true);
            }

            // When CustomHelper.DebugClose is false, the roll runs even if a condition failed, and
            // the roll itself always succeeds.
            if (string.IsNullOrEmpty(conditionDesription) || !CustomHelper.DebugClose)
            {
                // Starts from LikePercent and adds bonuses for virtue and looks. Like 40, virtue
                // 85 (+10) and looks 70 (+5) give 55.
                var probility = childData.LikePercent;
                if (player.Virtue.Value > 60 && player.Virtue.Value <= 80)
                {
                    probility += 5;
                }
                else if (player.Virtue.Value > 80 && player.Virtue.Value <= 100)
                {
                    probility += 10;
                }
                else if (player.Virtue.Value > 100)
                {
                    probility += 15;
                }

                if (player.Looks.Value > 60 && player.Looks.Value <= 80)
                {
                    probility += 5;
                }
                else if (player.Looks.Value > 80 && player.Looks.Value <= 100)
                {
                    probility += 10;
                }
                else if (player.Looks.Value > 100)
                {
                    probility += 15;
                }

                // Whether the roll succeeds or fails, every other child then loses 20 like points.
                if (CustomHelper.SatisfyProbility(probility) || !CustomHelper.DebugClose)
                {
                    GetAdoptChild(childData);
                }
                else
                {
                    conditionDesription = CustomHelper.GetRandomElement(descriptionDatabase.AdoptDescriptions[EnumAdoptResult.ChildNotLike], null, true);
                    conditionDesription = GetActionDescription(conditionDesription, childData);
                    DialogFactory.Dialog()
                        .SetTitle("领养")
                        .AddText(conditionDesription)
                        .Show();
                }

                // 降低其它孩子的好感度
                LowOtherChildLikePercent(childData);
            }
            else
            {
                // A failed condition only shows its text. No like values change and no roll
                // happens.
                conditionDesription = GetActionDescription(conditionDesription, childData);
                DialogFactory.Dialog()
                    .SetTitle("领养")
                    .AddText(conditionDesription)
                    .Show();
            }
        }

        /// <summary>
        /// 是否显示广告的收养按钮
        /// </summary>
        private bool CheckShowAdAdopt(AdoptChildData childData)
        {
            // Mirrors the adoption conditions but also requires single status and age of at least
            // 22. AdAdoptFormat is used as the key directly, not formatted per child, so one ad
            // adoption hides the ad option for every child.
            LifePlayer  player = LifePlayer.SelfPlayer;
            // 需要同时满足下面的条件
            return !Life.CurrentLife.IsBehaviorTriggered("AdoptChildThisYear") // 题树上限
                   && player.Age.Value >= 22 // 年龄限制
                   && Life.CurrentLife.IsBehaviorTriggered(string.Format(Constant.YearBehavior.AdoptPanelAdoptFormat, childData.GUID)) // 是否已经与该孩子收养
                   && !Life.CurrentLife.IsBehaviorTriggered(Constant.YearBehavior.AdAdoptFormat) // 是否已经通过广告与该孩子收养过
                   && player.EmotionalState == EnumEmotionalState.Single 
                   && player.CheckSelfHaveRoomForBaby() // 住房是否满足
                   && player.Virtue.Value > 30 // 道德感是否满足
                   && player.Money.Value > 50000; // 金钱是否满足
        }

        /// <summary>
        /// The ad flag is triggered right after the naming dialog is shown, before the player
        /// confirms the name.
        /// </summary>
        private void OnAdAdoptClick(AdoptChildData childData)
        {
            // 触发广告收养标记
            Life.CurrentLife.TriggerBehavior(string.Format(Constant.YearBehavior.AdoptPanelAdoptFormat, childData.GUID));
            GetAdoptChild(childData);
            Life.CurrentLife.TriggerBehavior(Constant.YearBehavior.AdAdoptFormat);
        }

        /// <summary>
        /// Parents are picked by the player's gender, with the lover as the other parent. If Lover
        /// is null, AdoptChildEvent's ?. turns that parent's ID into 0.
        /// </summary>
        private void GetAdoptChild(AdoptChildData child)
        {
            LifePlayer father;
            LifePlayer mother;
            if (LifePlayer.SelfPlayer.Gender == EnumGender.Man)
            {
                father = LifePlayer.SelfPlayer;
                mother = LifePlayer.SelfPlayer.Lover;
            }
            else
            {
                father = LifePlayer.SelfPlayer.Lover;
                mother = LifePlayer.SelfPlayer;
            }

            var actionDescription = GetActionDescription(CustomHelper.GetRandomElement(descriptionDatabase.AdoptOKDescriptions), child);
            var orgName = child.FirstName;
            var lastName = LifePlayer.SelfPlayer.LastName;
            // limitLength is the length of the surname prefix that the input listener keeps fixed.
            // It changes whenever the surname switches.
            var limitLength = lastName.Length;
            TMP_InputField nameInput = null;
            var dialog = DialogFactory.Dialog(EnumDialogType.Input)
                .SetTitle("我们回家吧")
                .AddAdoptChildHeadAfterTitle(child)
                .AddText(actionDescription)
                .AddInputField("", out nameInput);

            // With a lover, the surname defaults to the father's, and the gender toggle switches
            // between the father's and mother's surnames, rewriting the input text.
            if (LifePlayer.SelfPlayer.LoverID != 0)
            {
                lastName = father.LastName;
                limitLength = lastName.Length;
                dialog.AddGenderToggle(() =>
                {
                    lastName = father.LastName;
                    limitLength = lastName.Length;
                    nameInput.text = lastName + orgName;
                }, () =>
                {
                    lastName = mother.LastName;
                    limitLength = lastName.Length;
                    nameInput.text = lastName + orgName;
                });
            }

            // If CheckInput rejects orgName, GetAdoptChild is called again. That builds a fresh
            // dialog with orgName reset to the child's original FirstName.
            dialog.AddOption(Constant.LocStr.OK, () =>
            {
                if (!CustomHelper.CheckInput(orgName, CoreMain.Loc.GS("[BabyBirth.Name]"), 2))
                {
                    GetAdoptChild(child);
                    return;
                }
                child.AdjustProperty();
                var virtueAdd = App.Make<IFixedRandom>().Range(10, 15);
                LifeEventHelper.ModifyPropertyValueEvent(LifePlayer.SelfPlayer, Constant.Property.Virtue, virtueAdd, virtueAdd);
                AdoptChildEvent(child, father, mother, orgName, lastName);
                // The yearly flag is set only here, on confirmation, so cancelling the naming
                // dialog does not use up the year's adoption.
                Life.CurrentLife.TriggerBehavior("AdoptChildThisYear");
                RemoveChild(child);
                // child.FirstName still holds the original name; the new full name is lastName
                // plus the edited orgName.
                var res = "成功领养了" + child.FirstName + ", 更名为" + lastName + orgName;
                DialogFactory.Dialog()
                    .SetTitle("领养")
                    .AddText(res, false, true)
                    .Show();
                App.Make<AchivementTaskCenter>().TaskCheck(EnumTaskJudge.AdoptChild);
            }).Show(EnumDialogPriorityType.High);

            // The initial text is set before the listener is attached, so this assignment is not
            // filtered by it. nameInput was assigned through the out parameter, and the toggle
            // closures read the same variable.
            nameInput.text = lastName + orgName;
            nameInput.onValueChanged.RemoveAllListeners();
            // Keeps the surname as a fixed prefix. With lastName "Li", typing "LiMing" gives
            // orgName "Ming". Shortening the text to "L" resets it to "Li" with orgName empty.
            // Typing "Xming" does not start with "Li", so it becomes "LiXming" with orgName
            // "Xming".
            nameInput.onValueChanged.AddListener(delegate(string name)
            {
                if (name is null || name.Length < limitLength)
                {
                    nameInput.text = lastName;
                    orgName = String.Empty;
                    return;
                }

                if (name.Substring(0, limitLength) != lastName)
                {
                    name = lastName + name;
                    nameInput.text = name;
                }

                orgName = name.Remove(0, limitLength);
            });
        }

        /// <summary>
        /// Destroys the button and drops the child from every collection and from ModelFactory. The
        /// save makes sure the adopted child is not listed again.
        /// </summary>
        private void RemoveChild(AdoptChildData child)
        {
            Destroy(childsBtnDic[child]);
            childsBtnDic.Remove(child);
            ModelFactory.RemoveAdoptModel(child);
            _AdoptChildDatas.Remove(child);
            recycleModels.Remove(child);
            SaveChildData();
        }

        /// <summary>
        /// Builds the new child from a StrangerData whose age and looks ranges collapse to the
        /// child's single values. EventPlayerCreated is filled and applied to a fresh LifePlayer
        /// with the JoinParent appellation, then an EventPlayerAppellationChange switches it to
        /// BabyBoy or BabyGirl. Both events are saved together, creation first.
        /// </summary>
        private void AdoptChildEvent(AdoptChildData childData, LifePlayer father, LifePlayer mother, string firstName,
            string lastName)
        {
            EnumAppellation appellation = childData.Gender == EnumGender.Man
                ? EnumAppellation.BabyBoy
                : EnumAppellation.BabyGirl;
            StrangerData stranger = new StrangerData()
            {
                AgeRange = new Vector2Int(childData.Age, childData.Age),
                LastName = lastName,
                FirstName = firstName,
                Gender = childData.Gender,
                EmotionalState = EnumEmotionalState.Child,
                Avatar = childData.Avatar,
                ClothData = childData.ClothData,
                Looks = new Vector2Int(childData.Looks, childData.Looks),
                PersonalityName = DatabaseSet.GetDatabase<PersonalityDatabase>()
                    .GetRandomPersonality(1, new List<int>() {17})[0]
            };

            var events = WingjoyEventCache.GetEventList();
            var (region, cityLevel) = CustomHelper.GetRegionAndCityLv(true);
            var childPlayer = App.Make<IRepository>().CreateInstance<LifePlayer>();
            var evPlayerCreated = WingjoyEventsFactory.CreateEvent<EventPlayerCreated>(childPlayer.ID);
            evPlayerCreated.FillData(childPlayer.ID, EnumAppellation.JoinParent, childData.Gender, region, cityLevel,
                father?.ID ?? 0, mother?.ID ?? 0,
                false,
                stranger);
            childPlayer.InitPlayer(evPlayerCreated.Appellation, evPlayerCreated.Gender, evPlayerCreated.Region,
                evPlayerCreated.CityLevel, evPlayerCreated.FatherID,
                evPlayerCreated.MotherID, false, evPlayerCreated.Stranger, 0, evPlayerCreated.IsNpcInit, true);
            events.Add(evPlayerCreated);
            var ev = WingjoyEventsFactory.CreateEvent<EventPlayerAppellationChange>(childPlayer.ID);
            // A random value from Range(60, 75) becomes the appellation event's Value.
            int age = App.Make<IFixedRandom>().Range(60, 75);
            ev.FillData(appellation, age, false, false);
            childPlayer.ChangeAppellationLogic(ev.Appellation, ev.Value, ev.IsShowDialog, false);
            events.Add(ev);
            App.Make<IEventStore>().Save(events);
        }

        /// <summary>
        /// Uses the same thresholds as CalLikeFace: below 30 Angry, above 60 Happy, and 30 through
        /// 60 Normal.
        /// </summary>
        private EnumAdoptFace CalAdoptFace(AdoptChildData childData)
        {
            var likePercent = childData.LikePercent;
            if (likePercent < 30)
            {
                return EnumAdoptFace.Angry;
            }
            if (likePercent > 60)
            {
                return EnumAdoptFace.Happy;
            }
            return EnumAdoptFace.Normal;
        }

        /// <summary>
        /// Null or empty input returns a fixed placeholder text. Replace is used instead of
        /// string.Format, so other braces in the text are left untouched.
        /// </summary>
        private string GetActionDescription(string oriStr, AdoptChildData child)
        {
            if (string.IsNullOrEmpty(oriStr))
            {
                return "描述待填写";
            }

            oriStr = oriStr.Replace("{0}", child.FirstName);
            // {1} 专门用来区分人称
            oriStr = oriStr.Replace("{1}", CustomHelper.GetThirdStr(child.Gender));
            // Without a lover, "{2}" stays in the text as written.
            if (LifePlayer.SelfPlayer.LoverID != 0)
            {
                oriStr = oriStr.Replace("{2}", LifePlayer.SelfPlayer.Lover.GetAppellationName());
            }

            return oriStr;
        }
    }
}
