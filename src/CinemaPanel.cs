/*
 * Runs a two-page cinema screen. The main page lists a few generated strangers, and the second
 * page lists films the player can pick to see with chosen companions. Both lists are generated
 * once and stored as user data on named behaviors of Life.CurrentLife, so later opens rebuild the
 * same strangers and films while those behaviors stay triggered. Clicking a stranger opens dialogs
 * for a film-guessing game, a phone-number request or an ad-gated friendship, and each path sets
 * its own behavior flag so it runs once per stranger. InstallField binds the widgets, OnInit
 * caches assets and wires the buttons, OnOpen fades in while strangers load, and OnClose recycles
 * the stranger model cameras.
 */
using System;
using System.Collections.Generic;
using CatLib;
using Cysharp.Threading.Tasks;
using HotFixUIForm.CinemaPanelNS;
using SecondLife.API;
using SecondLife.Commands;
using SecondLife.Data;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeEvent;
using SecondLife.Game.LifeMarket;
using SecondLife.Game.LifeModel;
using SecondLife.Helper;
using SecondLife.Model3D;
using SecondLife.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using WingjoyEventSource.Runtime.API;
using Object = UnityEngine.Object;

namespace HotFixUIForm
{
    /// <summary>
    /// The two pages are m_RootRectTransform (strangers) and m_Root1RectTransform (films); they are
    /// swapped with SetActive rather than opened as separate forms.
    /// </summary>
    public class CinemaPanel : UIFormBase
    {
        /// <summary>
        /// Strangers currently shown. SaveNpcData writes this list under "CinemaGenerateNpc", and
        /// GetNpcDataThisYear reloads it from there when it is empty.
        /// </summary>
        List<SpecificStrangerData> npcThisYear;
        /// <summary>
        /// Stranger models whose Cinema camera must be given back. LoadNpcUI passes this dictionary
        /// to AsyncLoadStranger, and RecycaleCam walks and empties it.
        /// </summary>
        Dictionary<SpecificStrangerData, ModelData> recycleModels = new();
        GameObject npcButton;
        GameObject movieButton;
        List<Movie> lisMovies;
        /// <summary>
        /// Maps each stranger to its spawned button so RemoveNpc and ClearInstantiatedBtns can
        /// destroy it. Dictionary.Add throws on a repeated key, so this is cleared before every
        /// rebuild.
        /// </summary>
        Dictionary<SpecificStrangerData, GameObject> npcBtnDic;
        private string PanelDialogTitle => CoreMain.Loc.GS("[Constant.LocStr.Cinema]");
        IRepository Repository => App.Make<IRepository>();
        ILifeDashboard Dashboard => App.Make<ILifeDashboard>();
        IFixedRandom FixedRandom => App.Make<IFixedRandom>();
        IMessageBus MessageBus => App.Make<IMessageBus>();
        ItemDatabase itemDatabase;
        CinemaDatabase cinemaDatabase;
        public GameObject invitePeopleItem;
        FamilyDatabase familyDatabase;
        public List<LifePlayer> ChoosedPlayers;
        public List<LifePlayer> CanChooseRelatives;
        public List<LifePlayer> CanChooseFamilyMembers;
        public List<LifePlayer> CanChooseFriends;
        /// <summary>
        /// Only emptied in RefreshPlayersData; nothing else in this class reads it.
        /// </summary>
        Dictionary<int, GameObject> peopleDic;
        UnityEngine.U2D.SpriteAtlas iconAtlas;
        /// <summary>
        /// Field initializers run when the instance is created, so both titles are looked up before
        /// OnInit.
        /// </summary>
        public string WatchCinemaTitle = CoreMain.Loc.GS("[WatchCinema.CinemaTitle]");
        public string GuessCinemaTitle = CoreMain.Loc.GS("[WatchCinema.Guess]");
        DescriptionDatabase descriptionDatabase;
        /// <summary>
        /// Caches prefabs, the icon atlas and the databases once per form instance, then wires the
        /// buttons. Later steps such as LoadNpcUI and LoadMovieBtn use npcButton, movieButton,
        /// iconAtlas and cinemaDatabase without null checks, so this must run first.
        /// </summary>
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            npcThisYear = new List<SpecificStrangerData>();
            npcButton=DatabaseSet.GetAsset<GameObject>("NpcButton");
            movieButton = DatabaseSet.GetAsset<GameObject>("GeneralGymButton");
            iconAtlas = DatabaseSet.GetAsset<UnityEngine.U2D.SpriteAtlas>("IconAtlas");
            itemDatabase = DatabaseSet.GetDatabase<ItemDatabase>();
            cinemaDatabase = DatabaseSet.GetDatabase<CinemaDatabase>();
            npcBtnDic = new Dictionary<SpecificStrangerData, GameObject>();
            lisMovies = new List<Movie>();
            familyDatabase = DatabaseSet.GetDatabase<FamilyDatabase>();
            invitePeopleItem = DatabaseSet.GetAsset<GameObject>("InvitePeopleItem");
            ChoosedPlayers = new List<LifePlayer>();
            CanChooseRelatives = new List<LifePlayer>();
            CanChooseFamilyMembers = new List<LifePlayer>();
            CanChooseFriends = new List<LifePlayer>();
            peopleDic = new Dictionary<int, GameObject>();
            descriptionDatabase = DatabaseSet.GetDatabase<DescriptionDatabase>();
            BindBtns();
        }

        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // The stranger list starts loading at once and its task is handed to ShowFade. Because
            // the method is async void, the form lifecycle does not wait for either.
            await UIAnim.ShowFade(GameObject, GetNpcDataThisYear());
        }

        public override void OnClose(object userData, Action closeComplete)
        {
            // Every camera held in recycleModels is returned before the base close runs, and the
            // dictionary is emptied so the next open starts with none.
            RecycaleCam();
            base.OnClose(userData, closeComplete);
        }
        /// <summary>
        /// Rebuilds the invitable lists. The old list objects are emptied before the fields point
        /// to new ones, so any code still holding an old list sees it empty, not stale.
        /// ChoosedPlayers and peopleDic are only cleared.
        /// </summary>
        public void RefreshPlayersData()
        {
            ChoosedPlayers.Clear();
            CanChooseRelatives.Clear();
            CanChooseFamilyMembers.Clear();
            CanChooseFriends.Clear();
            peopleDic.Clear();
            CanChooseRelatives = GetAvaliablePlayers(Constant.LocStr.Relative);
            CanChooseFamilyMembers = GetAvaliablePlayers(Constant.LocStr.FamilyMember);
            CanChooseFriends = SortFriends(GetAvaliablePlayers(Constant.LocStr.Friend));
        }

        /// <summary>
        /// Looks up the appellation group named moduleName and resolves it to players. It keeps
        /// only those who are not 玩家 or 伴侣, not dead, and in the player's current area. An empty
        /// group gives an empty list.
        /// </summary>
        List<LifePlayer> GetAvaliablePlayers(string moduleName)
        {
            var lifePlayers = familyDatabase.GetAppellationGroupByName(moduleName);
            return LifePlayer.SelfPlayer.GetPlayers(lifePlayers).FindAll(o => o.Appellation != EnumAppellation.玩家 && o.Appellation != EnumAppellation.伴侣 && !o.IsDead && LifePlayer.SelfPlayer.IsPlayerSameCurrentArea(o));
        }
        /// <summary>
        /// Stable reordering that moves 单恋对象 and 暗恋对象 to the front and keeps the original order
        /// within each part. For example, [A (friend), B (单恋对象), C (friend)] becomes [B, A, C].
        /// </summary>
        List<LifePlayer> SortFriends(List<LifePlayer> players)
        {
            List<LifePlayer> result = new List<LifePlayer>();
            foreach (var player in players)
            {
                if (player.Appellation==EnumAppellation.单恋对象||player.Appellation==EnumAppellation.暗恋对象)
                {
                    result.Add(player);
                }
            }
            foreach (var player in players)
            {
                // Contains stops entries from the first pass being added twice, so the result has
                // the same members as the input.
                if (!result.Contains(player))
                {
                    result.Add(player);
                }
            }
            return result;
        }
        /// <summary>
        /// Walks recycleModels and returns each model's Cinema camera, then clears the dictionary.
        /// RemoveNpc drops its stranger from the dictionary without this call.
        /// </summary>
        private void RecycaleCam()
        {
            foreach (var pair in recycleModels)
            {
                pair.Value.RecycleCamera(EnumPlayerModelCamera.Cinema);
            }
            recycleModels.Clear();
        }
        /// <summary>
        /// Generates strangers on the first call, when the "CinemaGenerateNpc" behavior is not yet
        /// triggered. It stores them with SaveNpcData and builds their buttons. On later calls it
        /// reuses the in-memory list, or restores it from the behavior's user data if the list is
        /// empty.
        /// </summary>
        async UniTask GetNpcDataThisYear()
        {
            //没有数据则随机创建
            if (!Life.CurrentLife.IsBehaviorTriggered("CinemaGenerateNpc"))
            {
                npcThisYear.Clear();

                // The stranger count is drawn between 3 and 5. The same count sizes the
                // personality request, and personalitys is indexed with i below, so one
                // personality is needed per stranger.
                var num = FixedRandom.Range(3, 5, false);
                var personalitys = DatabaseSet.GetDatabase<PersonalityDatabase>().GetRandomPersonality(num, new List<int>() { 17 });
                for (int i = 0; i < num; i++)
                {
                    // A coin flip picks the age upper bound, 26 or 45, before the age itself is
                    // drawn from 18 upward.
                    var age = FixedRandom.Range(18, CustomHelper.SatisfyProbility(50f) ? 26 : 45);
                    var gender = CustomHelper.SatisfyProbility(50f) ? EnumGender.Male : EnumGender.Female;
                    var like = AlgorithmHelper.CalLikePercent(gender, EnumActivitiesType.Cinema);
                    var estimatedBudget = FixedRandom.Range(25, 90);
                    // insertToDatabase is false, so the stranger lives only in npcThisYear and the
                    // saved behavior data.
                    SpecificStrangerData npc = CustomHelper.GetSpecificStrangerData(age, gender, like, personalitys[i], estimatedBudget, false, false,insertToDatabase:false);
                    PersonalityMovieData personalityMovieData = null;
                    // Every entry is scanned without a break, so when several entries list the
                    // personality, the last one wins. If none list it, entry 0 is used as the
                    // favourite-movie data.
                    for (int j = 0; j < cinemaDatabase.PersonalityMoviesDic.Count; j++)
                    {
                        if (cinemaDatabase.PersonalityMoviesDic[j].Personality.Contains(npc.data.PersonalityName))
                        {
                            personalityMovieData = cinemaDatabase.PersonalityMoviesDic[j];
                        }
                    }
                    npc.FavorMovieData = personalityMovieData ?? cinemaDatabase.PersonalityMoviesDic[0];

                    npcThisYear.Add(npc);
                }
                // The list is saved before the UI is built so that a later open finds the behavior
                // triggered and reuses these strangers.
                SaveNpcData();
                await LoadNpcUI();
            }
            else
            {
                if (npcThisYear.Count==0)
                {
                    // The cast assumes the stored user data is the List<SpecificStrangerData> that
                    // SaveNpcData wrote.
                    npcThisYear = (List<SpecificStrangerData>)Life.CurrentLife.GetTriggerBehaviorUserData("CinemaGenerateNpc");
                }
                await LoadNpcUI();
            }
        }
        private void SaveNpcData()
        {
            Life.CurrentLife.TriggerBehavior("CinemaGenerateNpc", npcThisYear, false);
        }
        /// <summary>
        /// Rebuilds one button per stranger. Each button gets a three-slot answer list with the
        /// favourite film at a random position, plus a hint line taken from a neighbouring film.
        /// The click handler captures the answer list, the hint and the correct position and passes
        /// them to OnTalkAboutMovie.
        /// </summary>
        async UniTask LoadNpcUI()
        {
            // Both the scroll content children and the tracked buttons are cleared, so repeat
            // calls do not stack buttons or hit duplicate keys in npcBtnDic.
            CustomHelper.ClearChilds(m_ScrollScrollRect.content);
            ClearInstantiatedBtns();
            for (int i = 0; i < npcThisYear.Count; i++)
            {
                var npc = npcThisYear[i];

                var btn = Object.Instantiate(npcButton, m_ScrollScrollRect.content).GetComponent<Button>();

                string npcFullName = npc.data.LastName + npc.data.FirstName;
                btn.transform.Find("Name").GetComponent<TextMeshProUGUI>().text = npcFullName;
                CustomHelper.AsyncLoadStranger(npc, btn.transform.Find("Icon/RawImage").GetComponent<RawImage>(), recycleModels);
                // The answer slots start as null. Only the correct one is filled here;
                // OnTalkAboutMovie fills the rest the first time it runs.
                List<Movie> movies = new List<Movie> { null, null, null };
                int idx = FixedRandom.Range(0, 2);
                Debug.Log(string.Format("第{0}个是正确答案", idx + 1));
                // The hint comes from the film next to the right one in the favourite list. With 4
                // films, rightKeyIdx 3 gives randOtherIdx 2, rightKeyIdx 0 gives 1, and
                // rightKeyIdx 1 gives 0 or 2 on a coin flip.
                int rightKeyIdx = FixedRandom.Range(0, npc.FavorMovieData.Movies.Count - 1);
                movies[idx] = npc.FavorMovieData.Movies[rightKeyIdx];
                int randOtherIdx;
                if (rightKeyIdx == npc.FavorMovieData.Movies.Count - 1)
                {
                    randOtherIdx = rightKeyIdx - 1;
                }
                else if (rightKeyIdx == 0)
                {
                    randOtherIdx = rightKeyIdx + 1;
                }
                else
                {
                    randOtherIdx = CustomHelper.SatisfyProbility(50f) ? rightKeyIdx + 1 : rightKeyIdx - 1;
                }
                // A random content line of the neighbouring film becomes the hint. It is used as a
                // format string with the stranger's full name as argument 0.
                string movieDes = npc.FavorMovieData.Movies[randOtherIdx].ContentList[FixedRandom.Range(0, npc.FavorMovieData.Movies[randOtherIdx].ContentList.Count - 1)];             
                npcBtnDic.Add(npc, btn.gameObject);
                
                // Clearing first means each rebuilt button carries only the listener added below.
                btn.onClick.RemoveAllListeners();

                // The dialog always offers the film game and a close option. Its middle option
                // depends on state: once the phone request for this stranger has been made and the
                // AdBeFriendFormat behavior is not yet set, an ad option makes them a friend
                // outright; otherwise the phone request is offered.
                CustomHelper.AddListenerWithAudio(btn, async () =>
                {           
                    //先显示基本的对话内容
                    var builder = DialogFactory.Dialog()
                        .SetTitle(npcFullName)
                        .AddStrangerHeadRawImageAfterTitle(npc)
                        .AddText(string.Format(movieDes, npcFullName))
                        .AddOption(CoreMain.Loc.GS("[WatchCinema.InviteCinema]"), () =>
                        {
                            OnTalkAboutMovie(npc, movies,movieDes,idx);
                        });
                    if (Life.CurrentLife.IsBehaviorTriggered("OnRequestPhoneClick" + npcFullName + "Number") && !Life.CurrentLife.IsBehaviorTriggered(Constant.YearBehavior.AdBeFriendFormat))
                    {
                        builder.AddAdOption(string.Format(Constant.LocStr.AdBeFriend,npcFullName),"电影院交友", () =>
                        {
                            BecomeFriend(npc);
                            // Setting this behavior hides the ad option for every stranger,
                            // because its key does not include a name.
                            Life.CurrentLife.TriggerBehavior(Constant.YearBehavior.AdBeFriendFormat, null, false);
                        });
                    }
                    else
                    {
                        builder.AddOption(Constant.LocStr.RequestPhone, () =>
                        {
                            OnRequestPhoneClick(npc);
                        });
                    }
                    builder.AddOption(CoreMain.Loc.GS("[WatchCinema.DoNothing]")).Show();
                    
                    
                });
            }
        }

        /// <summary>
        /// Destroys every button in npcBtnDic and empties it; LoadNpcUI calls it before spawning
        /// new ones.
        /// </summary>
        void ClearInstantiatedBtns()
        {
            foreach (var pair in npcBtnDic)
            {
                Object.Destroy(pair.Value);
            }
            npcBtnDic.Clear();
        }
        /// <summary>
        /// Fills the film page. On the first call, when "lisMovieYear" is not triggered, it picks
        /// distinct random films and saves them under that behavior; later calls rebuild the same
        /// buttons from the saved list. A film whose "MovieBtn"+name behavior is already set shows
        /// a notice instead of opening the companion picker.
        /// </summary>
        public void LoadMovieBtn()
        {

            if (!Life.CurrentLife.IsBehaviorTriggered("lisMovieYear"))
            {
                CustomHelper.ClearChilds(m_Scroll1ScrollRect.content);
                lisMovies.Clear();
                var num = FixedRandom.Range(3, 5);
                for (int i = 0; i < num; i++)
                {
                    // With fewer than 3 personality entries, the method returns before saving, so
                    // "lisMovieYear" stays unset and the next call tries again.
                    if (cinemaDatabase.PersonalityMoviesDic.Count<3)
                    {
                        return;
                    }
                    // Each film comes from a random personality entry and then a random film
                    // within it, both drawn with an upper bound of Count - 1.
                    var dicMovies = cinemaDatabase.PersonalityMoviesDic[FixedRandom.Range(0, cinemaDatabase.PersonalityMoviesDic.Count-1)].Movies;
                    Movie movieInfo = dicMovies[FixedRandom.Range(0, dicMovies.Count - 1)];
                    // A repeat film is skipped by stepping i back, so the loop runs until num
                    // distinct films are picked.
                    if (lisMovies.Contains(movieInfo))
                    {
                        i--;
                        continue;
                    }
                    GameObject button = Object.Instantiate(movieButton, m_Scroll1ScrollRect.content);
                    button.transform.Find("Icon").GetComponent<Image>().sprite = iconAtlas.GetSprite("img_cinema_ClassicReview");
                    button.transform.Find("Label").GetComponent<TextMeshProUGUI>().text = movieInfo.Name;
                    // The lambda captures this iteration's movieInfo, so each button opens the
                    // picker for its own film.
                    CustomHelper.AddListenerWithAudio(button.GetComponent<Button>(), () =>
                    {
                        if (!Life.CurrentLife.IsBehaviorTriggered("MovieBtn" + movieInfo.Name))
                        {
                            OpenChoosePeopleWindow(movieInfo);
                        }
                        else
                        {
                            //Movie调用次数上限为1
                            DialogFactory.Dialog(EnumDialogType.option)
                                .SetTitle(WatchCinemaTitle)
                                .AddText(CoreMain.Loc.GS("[WatchCinema.WatchedThis]")).Show();
                        }
                        
                    });
                    lisMovies.Add(movieInfo);
                }
                // lisMovies itself is stored as the user data, and the else branch reads the
                // stored list back.
                Life.CurrentLife.TriggerBehavior("lisMovieYear", lisMovies, false);
            }
            else
            {
                CustomHelper.ClearChilds(m_Scroll1ScrollRect.content);
                // lisMovies is not refilled on this path; only the buttons are rebuilt from the
                // stored list.
                foreach (var item in (List<Movie>)Life.CurrentLife.GetTriggerBehaviorUserData("lisMovieYear"))
                {
                    GameObject button = Object.Instantiate(movieButton, m_Scroll1ScrollRect.content);
                    button.transform.Find("Icon").GetComponent<Image>().sprite = iconAtlas.GetSprite("img_cinema_ClassicReview");
                    button.transform.Find("Label").GetComponent<TextMeshProUGUI>().text = item.Name;
                    CustomHelper.AddListenerWithAudio(button.GetComponent<Button>(), () =>
                    {
                        if (!Life.CurrentLife.IsBehaviorTriggered("MovieBtn" + item.Name))
                        {
                            OpenChoosePeopleWindow(item);
                        }
                        else
                        {
                            //Movie调用次数上限为1
                            DialogFactory.Dialog(EnumDialogType.option)
                                .SetTitle(WatchCinemaTitle)
                                .AddText(CoreMain.Loc.GS("[WatchCinema.WatchedThis]")).Show();
                        }
                        
                    });
                }
            }
        }

        /// <summary>
        /// Hands the chosen film to the ChoosePeople sub group, which takes over the ticket flow.
        /// </summary>
        void OpenChoosePeopleWindow(Movie item)
        {
            m_ChoosePeopleUIGroup.Open(item);
        }
        /// <summary>
        /// Removes a stranger after they become a friend: it destroys the button, drops the model
        /// and the dictionary entries, and saves the shorter list. The npcBtnDic indexer throws
        /// KeyNotFoundException if the stranger has no button.
        /// </summary>
        void RemoveNpc(SpecificStrangerData npc)
        {
            //移除当前NPC按钮UI
            Object.Destroy(npcBtnDic[npc]);
            npcBtnDic.Remove(npc);

            ModelFactory.RemoveStrangerModel(npc);
            recycleModels.Remove(npc);
            npcThisYear.Remove(npc);
            SaveNpcData();
        }

        /// <summary>
        /// Wires the page buttons. Return closes the form, Return1 and counter swap the two pages,
        /// and classic offers a one-time ad reward.
        /// </summary>
        void BindBtns()
        {
            //游戏返回按钮
            m_ReturnButton.AddReturnListenerWithAudio(() => { CoreHotFix.UI.Close(this); }, GameObject);
            m_Return1Button.AddListenerWithAudio(() =>
            {
                m_Root1RectTransform.gameObject.SetActive(false);
                m_RootRectTransform.gameObject.SetActive(true);
            });
            
            // The film list is built before Root1 is shown, so the page appears already filled.
            // The fade is not awaited.
            m_counterButton.AddListenerWithAudio(() =>
            {
                LoadMovieBtn();
                UIAnim.ShowFade(GameObject);
                m_Root1RectTransform.gameObject.SetActive(true);
                m_RootRectTransform.gameObject.SetActive(false);
            });
            m_classicButton.AddListenerWithAudio(() =>
            {
                // "LookAdMovie" is set only after the ad option is taken, so cancelling leaves the
                // offer available.
                if (!Life.CurrentLife.IsBehaviorTriggered("LookAdMovie"))
                {
                    var builder = DialogFactory.Dialog()
                        .SetTitle(CoreMain.Loc.GS("[CinemaPanel.AdMovieT]"))
                        .AddText(CoreMain.Loc.GS("[CinemaPanel.AdMovieTip]"));
                    builder.AddAdOption(Constant.LocStr.OK, "经典放映",() =>
                    {
                        Life.CurrentLife.TriggerBehavior("LookAdMovie", null, false);
                        // A 25/25/-1/-1 Mood change on the player is sent as an event before the
                        // result dialog opens.
                        LifeEventHelper.ModifyPropertyValueEvent(LifePlayer.SelfPlayer, "Mood", 25, 25, -1, -1);
                        DialogFactory.Dialog(EnumDialogType.option)
                            .SetTitle(CoreMain.Loc.GS("[CinemaPanel.AdMovieT]"))
                            .AddText(CoreMain.Loc.GS("[CinemaPanel.AdMovieResult]")).Show();
                    });
                    builder.AddOption(Constant.LocStr.Cancel).Show();
                }
                else
                {
                    var builder = DialogFactory.Dialog(EnumDialogType.option)
                        .SetTitle(CoreMain.Loc.GS("[CinemaPanel.AdMovieT]"))
                        .AddText(CoreMain.Loc.GS("[CinemaPanel.AdMovieWatched]"));
                    builder.Show();
                }           
            });
        }
        /// <summary>
        /// Makes the stranger a friend with appellation 暧昧对象 and a value drawn between 25 and 45,
        /// then removes them from the cinema list. It also sends a command changing the player's EQ
        /// with bounds 1 and 10 and result bounds of -1.
        /// </summary>
        void BecomeFriend(SpecificStrangerData npc)
        {
            App.Make<Influence>().BecomeFriend(npc.data, EnumAppellation.暧昧对象, FixedRandom.Range(25, 45));
            RemoveNpc(npc);
            var command = new CommandModifyIntProperty
            {
                TargetID = LifePlayer.SelfPlayer.ID,
                ModifyPropertyName = "EQ",
                ModifyValueMin = 1,
                ModifyValueMax = 10,
                ResultValueMin = -1,
                ResultValueMax = -1
            };
            MessageBus.SendCommand(command);
        }
        /// <summary>
        /// rightKeyIdx here is the slot of the correct film in movies, the idx chosen in LoadNpcUI,
        /// not an index into the favourite list. The guess runs once per stranger, keyed on
        /// "OnInviteWatch" + full name.
        /// </summary>
        void OnTalkAboutMovie(SpecificStrangerData npc, List<Movie> movies,string movieDes, int rightKeyIdx)
        {
            var fullName = npc.GetFullName();
            if (!Life.CurrentLife.IsBehaviorTriggered("OnInviteWatch" + fullName))
            {
                CustomHelper.GetThirdStr(npc.data.Gender);
                //这里是没看过正确的电影,所以需要随机生成其他两部不同的电影,但还是得有正确答案
                for (int i = 0; i < movies.Count; i++)
                {
                    // A random entry and film are drawn on every pass, but they are only used
                    // where a slot is still null.
                    var personalityMoviesData = cinemaDatabase.PersonalityMoviesDic[FixedRandom.Range(0, cinemaDatabase.PersonalityMoviesDic.Count - 1)];
                    var movieList= personalityMoviesData.Movies;
                    var movie = movieList[FixedRandom.Range(0, movieList.Count - 1)];
                    // Empty slots only take films from entries other than the stranger's own and
                    // not already in the list; otherwise i steps back and the slot is drawn again.
                    // Because movies is the list the click handler captured, the filled choices
                    // persist if the dialog is reopened.
                    if (movies[i] == null)
                    {
                        if (personalityMoviesData != npc.FavorMovieData && !movies.Contains(movie))
                        {
                            movies[i] = movie;
                        }
                        else
                        {
                            i--;
                        }                      
                    }
                }
                DialogObject dialogObject = DialogFactory.Dialog()
                    .SetTitle(CoreMain.Loc.GS("[WatchCinema.InviteCinema]"))
                    .AddText(string.Format(movieDes,fullName));
                // Every film becomes an option. Both right and wrong picks set the "OnInviteWatch"
                // behavior, so the game ends after one answer.
                for (int i = 0; i < movies.Count; i++)
                {
                    if (i == rightKeyIdx)
                    {
                        dialogObject.AddOption(movies[i].Name, () =>
                        {
                            DialogFactory.Dialog(EnumDialogType.option)
                                .SetTitle(WatchCinemaTitle)
                                .AddText(string.Format(CoreMain.Loc.GS("[WatchCinema.GuessSuccess]"), fullName)).Show();
                            // A right guess raises LikePercent by 1 to 10, and saving keeps that
                            // gain in the stored stranger data. LikePercent is later the success
                            // chance in OnRequestPhoneClick.
                            npc.LikePercent +=FixedRandom.Range(1, 10);
                            SaveNpcData();
                            Life.CurrentLife.TriggerBehavior("OnInviteWatch" + fullName, null, false);
                        });
                    }
                    else
                    {
                        dialogObject.AddOption(movies[i].Name, () =>
                        {
                            DialogFactory.Dialog(EnumDialogType.option)
                                .SetTitle(CoreMain.Loc.GS("[WatchCinema.InviteCinema]"))
                                .AddText(string.Format(CoreMain.Loc.GS("[WatchCinema.GuessFailed]"), fullName)).Show();
      
                            Life.CurrentLife.TriggerBehavior("OnInviteWatch" + fullName, null, false);
                        });
                    }
                }
                // This option sets no behavior, so the player can back out and try again later.
                dialogObject.AddOption(Constant.LocStr.LetMeThink).Show();
            }
            else
            {
                DialogFactory.Dialog(EnumDialogType.option)
                    .SetTitle(WatchCinemaTitle)
                    .AddText(string.Format(CoreMain.Loc.GS("[BookStore.HadCharWithFormat]"), npc.GetFullName())).Show();
            }
        }
        /// <summary>
        /// One phone request per stranger, keyed on "OnRequestPhoneClick" + last name + first name.
        /// Success chance is the stranger's LikePercent, so a LikePercent of 40 succeeds in about
        /// 40 of 100 tries.
        /// </summary>
        void OnRequestPhoneClick(SpecificStrangerData npc)
        {
            var fullName = npc.data.LastName + npc.data.FirstName;
            if (!Life.CurrentLife.IsBehaviorTriggered("OnRequestPhoneClick" + fullName + "Number"))
            {
                //数值是根据下属人物的喜爱度和当前好感度计算所得
                if (CustomHelper.SatisfyProbility(npc.LikePercent))
                {
                    // On success the stranger becomes a friend at once and is removed from the
                    // list.
                    BecomeFriend(npc);
                }
                else
                {
                    DialogFactory.Dialog(EnumDialogType.option)
                        .SetTitle(Constant.LocStr.RequestPhone)
                        .AddText(string.Format(CoreMain.Loc.GS("[BookStore.RefuseNumberFormat]"), fullName)).Show();
                }
                // The behavior is set whether the stranger accepted or refused. LoadNpcUI checks
                // the same key to offer the ad friendship option.
                Life.CurrentLife.TriggerBehavior("OnRequestPhoneClick" + fullName + "Number", null, false);
            }
            else
            {
                DialogFactory.Dialog(EnumDialogType.option)
                    .SetTitle(Constant.LocStr.RequestPhone)
                    .AddText(CoreMain.Loc.GS("[BookStore.HadAskNumber]")).Show();
            }
        }
        /// <summary>
        /// With a 25% chance, or whenever CustomHelper.DebugClose is false, shows a snack dialog
        /// before dailog and returns true. Otherwise it returns false and leaves dailog unshown.
        /// </summary>
        public bool MakeCinemaDoubleHappiness(DialogObject dailog)
        {
            if (CustomHelper.SatisfyProbility(25)|| !CustomHelper.DebugClose)
            {
                var builder = DialogFactory.Dialog()
                    .SetTitle(CoreMain.Loc.GS("[WatchCinema.DoubleHappiness]"))
                    .AddText(CoreMain.Loc.GS("[WatchCinema.ChooseSnack]"));
                var doubleHappinesses = cinemaDatabase.DoubleHappinesses;
                for (int i = 0; i < doubleHappinesses.Count; i++)
                {
                    var hData = doubleHappinesses[i];
                    // Each snack shows dailog first and then applies that snack's results; a
                    // missing name becomes an empty label.
                    builder.AddOption(hData.Name ?? "", () =>
                    {
                        dailog.Show();
                        App.Make<Influence>().GetResult(hData.Results);
                    });
                }
                // Skipping still shows dailog, so every path out of the snack dialog leads to it.
                builder.AddOption(CoreMain.Loc.GS("[WatchCinema.DoubleHappinessSkip]"), () => { dailog.Show(); });
                builder.Show();
                return true;
            }
            else
            {
                return false;
            }
        }
        
        #region UIGroup

        //购票界面
        [SerializeField]
        CinemaPanelNS.ChoosePeopleUIGroup m_ChoosePeopleUIGroup = null;
        //主界面
        [SerializeField]
        RectTransform m_RootRectTransform = null;
        [SerializeField]
        ScrollRect m_ScrollScrollRect = null;
        [SerializeField]
        Button m_counterButton = null;
        [SerializeField]
        Button m_ReturnButton = null;
        //电影选择界面
        [SerializeField]
        RectTransform m_Root1RectTransform = null;
        [SerializeField]
        ScrollRect m_Scroll1ScrollRect = null;
        [SerializeField]
        Button m_classicButton = null;
        [SerializeField]
        Button m_Return1Button = null;
        /// <summary>
        /// Finds each widget by its path under this form's Transform, so renaming or moving a child
        /// in the prefab breaks the matching Find. The ChoosePeople group is created here and given
        /// its GameObject and this panel as parent.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            m_ChoosePeopleUIGroup = new CinemaPanelNS.ChoosePeopleUIGroup();
            m_ChoosePeopleUIGroup.BindGameObject(Transform.Find("ChoosePeople").gameObject);
            m_ChoosePeopleUIGroup.BindParent(this);
            m_RootRectTransform = Transform.Find("Root").GetComponent<RectTransform>();
            m_ScrollScrollRect = Transform.Find("Root/Scroll").GetComponent<ScrollRect>();
            m_counterButton = Transform.Find("Root/Scroll/counter").GetComponent<Button>();
            m_ReturnButton = Transform.Find("Root/Return").GetComponent<Button>();
            m_Root1RectTransform = Transform.Find("Root1").GetComponent<RectTransform>();
            m_Scroll1ScrollRect = Transform.Find("Root1/Scroll1").GetComponent<ScrollRect>();
            m_classicButton = Transform.Find("Root1/Scroll1/classic").GetComponent<Button>();
            m_Return1Button = Transform.Find("Root1/Return1").GetComponent<Button>();
        }
        public override void InitSubUIGroup(object userData)
        {
            // Each sub-group hook calls the base first and then forwards the same lifecycle step
            // to m_ChoosePeopleUIGroup.
            base.InitSubUIGroup(userData); m_ChoosePeopleUIGroup.OnInit(userData);
        }
        public override void UpdateSubUIGroup()
        {
            base.UpdateSubUIGroup();
            m_ChoosePeopleUIGroup.OnUpdate();
        }
        public override void OpenSubUIGroup(object userData)
        {
            base.OpenSubUIGroup(userData);
            m_ChoosePeopleUIGroup.OnFormOpen(userData);
        }
        public override void DisposeSubUIGroup()
        {
            base.DisposeSubUIGroup();
            // Releasing the sub group is part of disposing the sub groups, after the base dispose.
            m_ChoosePeopleUIGroup.Release();
        }
        #endregion

    }
}
