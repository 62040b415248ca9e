/*
 * Builds a relationship panel with tabs for relatives, family members and friends of
 * LifePlayer.SelfPlayer, plus a grid of pets that ends with an add-pet entry. OnInit loads the
 * prefabs and binds the toggles and message receivers. OnOpen runs LoadRelationshipPanel, which
 * refetches the lists, picks a tab from LastInteractPlayer, TogglePet and the list sizes, and
 * rebuilds that tab. Every rebuild starts with ClearBeforeGenerate, which recycles model cameras
 * and empties the lookup dictionaries that favor and name events use to update rows in place.
 * Clicking a row records the player, so the next reload returns to the same tab.
 */
using CatLib;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using SecondLife;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Helper;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.Events;
using UnityEngine.UI;
using WingjoyEventSource.Runtime.API;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using SecondLife.Model3D;
using Wingjoy.Framework.Runtime.HotFix.UI;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeEvent;
using SecondLife.UI;

namespace HotFixUIForm
{
    /// <summary>
    /// Panel state lives in fields shared by all the generate methods, so only one tab's rows are
    /// tracked at a time.
    /// </summary>
    public class RelationshipPanel : UIFormBase
    {
        /// <summary>
        /// Models and pets whose render cameras were taken while building rows; RecycleUsedCam
        /// returns these cameras and empties both lists.
        /// </summary>
        private List<ModelData> recycleModels = new();
        private List<PetModelData> recyclePets = new();

        /// <summary>
        /// 当前游戏日期
        /// </summary>
        private int GameTime = -1;

        /// <summary>
        /// Refilled by FetchPlayers on each load, with living players placed before dead ones.
        /// </summary>
        private List<LifePlayer> relatives;
        private List<LifePlayer> families;
        private List<LifePlayer> friends;

        /// <summary>
        /// 养宠数组
        /// </summary>
        private List<LifePlayer.PetData> pets;

        /// <summary>
        /// Prefabs for a person row, a pet cell and the trailing add-pet cell, loaded once in
        /// OnInit and instantiated on every rebuild.
        /// </summary>
        private GameObject relationshipItem;
        private GameObject relaPetItem;
        private GameObject addPetItem;

        /// <summary>
        /// 各个亲友的好感条（NPC）
        /// </summary>
        private Dictionary<int, Image> favorImgDic;

        /// <summary>
        /// 各个亲友的好感输入框（NPC）
        /// </summary>
        private Dictionary<int, TextMeshProUGUI> favorTextMeshProDic;

        /// <summary>
        /// 各个宠物的好感价条
        /// </summary>
        private Dictionary<string, Image> petsFavorImgDic;

        /// <summary>
        /// 各个宠物的名字（NPC）
        /// </summary>
        private Dictionary<string, TextMeshProUGUI> petsNameTextDic;

        private SpriteAtlas generalAtlas;
        /// <summary>
        /// Player whose tab should be reselected on the next load. It is set to the first entry
        /// when a person tab is switched on and to the clicked player when a row opens the
        /// interaction panel, and cleared on the pets tab or when the game date changes.
        /// </summary>
        private LifePlayer LastInteractPlayer;
        /// <summary>
        /// True when the pets tab was the last one chosen. It is used only when LastInteractPlayer
        /// is null.
        /// </summary>
        private bool TogglePet;
        private Material hpMat;

        [SerializeField] private Toggle m_RelativesToggle;

        [SerializeField] private Toggle m_FamilyToggle;

        [SerializeField] private Toggle m_FriendsToggle;
        [SerializeField] private Toggle m_PetsToggle;

        [SerializeField] private ScrollRect m_ScrollScrollRect;

        [SerializeField] private ScrollRect m_PetsScrollScrollRect;

        [SerializeField] private Button m_ReturnButton;

        /// <summary>
        /// Sets up the panel once: loads assets, creates the lookup dictionaries, binds the toggle
        /// handlers and registers the message receivers.
        /// </summary>
        public override void OnInit(object userData)
        {
            base.OnInit(userData);

            relationshipItem = DatabaseSet.GetAsset<GameObject>("RelationshipItem");
            relaPetItem = DatabaseSet.GetAsset<GameObject>("RelaPetItem");
            addPetItem = DatabaseSet.GetAsset<GameObject>("AddPetItem");
            generalAtlas = DatabaseSet.GetAsset<SpriteAtlas>("GeneralAtlas");
            hpMat = DatabaseSet.GetAsset<Material>("HpMat");
            favorImgDic = new Dictionary<int, Image>();
            favorTextMeshProDic = new Dictionary<int, TextMeshProUGUI>();
            petsFavorImgDic = new Dictionary<string, Image>();
            petsNameTextDic = new Dictionary<string, TextMeshProUGUI>();

            // BindToggle removes all existing listeners first, so the handlers are never attached
            // twice.
            BindToggle();
            RegistryUIMsg();
            // The return button only closes this panel; cleanup happens in OnClose.
            m_ReturnButton.AddReturnListenerWithAudio(() =>
            {
                CoreHotFix.UI.Close(this);
            },GameObject);
        }

        /// <summary>
        /// LoadRelationshipPanel() is called here, so loading starts at once, and its task is
        /// handed to ShowFade along with the panel object.
        /// </summary>
        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);
            await UIAnim.ShowFade(GameObject, LoadRelationshipPanel(), true, false, true);
        }

        /// <summary>
        /// Cameras are returned before base.OnClose runs, while recycleModels and recyclePets still
        /// hold the models from the last rebuild.
        /// </summary>
        public override void OnClose(object userData, Action closeComplete)
        {
            RecycleUsedCam();
            base.OnClose(userData, closeComplete);
            CustomHelper.ClearAssetsInPlace(this);
        }


        /// <summary>
        /// Hands back the default camera of every model and pet that a row load registered, then
        /// empties both lists so no camera is recycled twice.
        /// </summary>
        private void RecycleUsedCam()
        {
            foreach (var model in recycleModels)
            {
                model.RecycleCamera(EnumPlayerModelCamera.Default);
            }

            recycleModels.Clear();
            foreach (var pet in recyclePets)
            {
                pet.RecycleCamera(EnumPetModelCamera.Default);
            }

            recyclePets.Clear();
        }

        /// <summary>
        /// Registers two UI messages and a pets-changed event for the player and for each parent,
        /// so a pet change anywhere in that family refreshes the grid.
        /// </summary>
        private void RegistryUIMsg()
        {
            // A full reload refetches every list and rebuilds the selected tab.
            RegisterUIMessageReceiver("ReLoadRelationshipPanel", (data) =>
            {
                LoadRelationshipPanel().Forget();
            });
            // The payload must be a KeyValuePair<int,int> of player ID and favor. For example,
            // (42, 75) sets player 42's bar fill to 0.75 and its label to "75". Players without a
            // row are ignored.
            RegisterUIMessageReceiver("RefreshRelaItemFavor", (data) =>
            {
                KeyValuePair<int, int> playerData = (KeyValuePair<int, int>)data;
                // The dictionaries are empty while the pets tab is shown, because
                // ClearBeforeGenerate empties them and only person rows refill them.
                if (favorImgDic == null || favorImgDic.Count == 0)
                {
                    return;
                }

                if (favorImgDic.TryGetValue(playerData.Key, out var img))
                {
                    img.SetFavorFill(playerData.Value * 1f / 100);
                }

                if (favorTextMeshProDic == null || favorTextMeshProDic.Count == 0)
                {
                    return;
                }

                if (favorTextMeshProDic.TryGetValue(playerData.Key, out var tm))
                {
                    tm.text = $"{playerData.Value}";
                }
            });
            CustomHelper.LifeEventDispatcherRegiter(String.Format(Constant.UIMsg.HoldPetsChangeFormat,
                LifePlayer.SelfPlayer.ID), OnHoldPetChange, true);
            // A FatherID or MotherID of 0 means there is no parent, so no listener is registered
            // for one.
            if (LifePlayer.SelfPlayer.FatherID != 0)
            {
                CustomHelper.LifeEventDispatcherRegiter(String.Format(Constant.UIMsg.HoldPetsChangeFormat,
                    LifePlayer.SelfPlayer.Father.ID), OnHoldPetChange, true);
            }

            if (LifePlayer.SelfPlayer.MotherID != 0)
            {
                CustomHelper.LifeEventDispatcherRegiter(String.Format(Constant.UIMsg.HoldPetsChangeFormat,
                    LifePlayer.SelfPlayer.Mother.ID), OnHoldPetChange, true);
            }
        }

        /// <summary>
        /// Each person handler points LastInteractPlayer at the first entry of its list, so a later
        /// reload returns to that tab. The handlers act only when a toggle turns on, which ignores
        /// the off events of the toggle being left.
        /// </summary>
        private void BindToggle()
        {
            m_RelativesToggle.onValueChanged.RemoveAllListeners();
            m_RelativesToggle.onValueChanged.AddListener(async (b) =>
            {
                if (b)
                {
                    // If the list is empty, LastInteractPlayer and TogglePet keep their old
                    // values.
                    if (relatives.Count > 0)
                    {
                        TogglePet = false;
                        LastInteractPlayer = relatives[0];
                    }
                    App.Make<AudioManager>().Play(EnumSfxAudio.SfxUiClick);
                    await UIAnim.ShowFade(GameObject, GeneratePerson(relatives), false, false, false);
                }
            });
            m_FamilyToggle.onValueChanged.RemoveAllListeners();
            m_FamilyToggle.onValueChanged.AddListener(async (b) =>
            {
                if (b)
                {
                    if (families.Count > 0)
                    {
                        TogglePet = false;
                        LastInteractPlayer = families[0];
                    }
                    App.Make<AudioManager>().Play(EnumSfxAudio.SfxUiClick);
                    // The family tab does not draw from the families field; it rebuilds from
                    // SelfPlayer so partners and children can be nested in.
                    await UIAnim.ShowFade(GameObject, Generatefamilyembers(LifePlayer.SelfPlayer), false, false, false);
                }
            });
            m_FriendsToggle.onValueChanged.RemoveAllListeners();
            m_FriendsToggle.onValueChanged.AddListener(async (b) =>
            {
                if (b)
                {
                    if (friends.Count > 0)
                    {
                        LastInteractPlayer = friends[0];
                        TogglePet = false;
                    }

                    App.Make<AudioManager>().Play(EnumSfxAudio.SfxUiClick);
                    await UIAnim.ShowFade(GameObject, GeneratePerson(friends), false, false, false);
                }
            });
            m_PetsToggle.onValueChanged.RemoveAllListeners();
            // The pets tab clears LastInteractPlayer, so TogglePet alone decides that this tab is
            // restored on the next load.
            m_PetsToggle.onValueChanged.AddListener((b) =>
            {
                if (b)
                {
                    LastInteractPlayer = null;
                    TogglePet = true;
                    App.Make<AudioManager>().Play(EnumSfxAudio.SfxUiClick);
                    GenertaPets().Forget();
                }
            });
        }


        /// <summary>
        /// Order matters: the lists must be fetched before SetToggleGroupState reads their counts
        /// and contents, and the toggles must be settled before CheckWhichToggleRegenerate reads
        /// them to decide what to build.
        /// </summary>
        public async UniTask LoadRelationshipPanel()
        {
            Debug.Log("刷新亲友");
            var apiTime = App.Make<ILifeDashboard>().GameTime;
            // The remembered selection lasts only within one game date. GameTime starts at -1, so
            // the first load (for example, when the dashboard reports 5) always resets it and the
            // default tab is used.
            if (GameTime != apiTime)
            {
                GameTime = apiTime;
                LastInteractPlayer = null;
                TogglePet = false;
            }

            FetchPlayers();
            FetchPets();
            SetToggleGroupState();
            await CheckWhichToggleRegenerate();
        }

        /// <summary>
        /// Friends are ordered by appellation first. PlayerDeadSort then moves dead players to the
        /// end of each list.
        /// </summary>
        private void FetchPlayers()
        {
            relatives = GetPlayerByName(Constant.LocStr.Relative);
            families = GetPlayerByName(Constant.LocStr.FamilyMember);
            friends = GetPlayerByName(Constant.LocStr.Friend);
            CustomHelper.OrderByAppellation(friends);
            PlayerDeadSort(relatives);
            PlayerDeadSort(families);
            PlayerDeadSort(friends);
        }

        /// <summary>
        /// Scratch lists reused by PlayerDeadSort, so it must not be re-entered while it runs.
        /// </summary>
        private List<LifePlayer> deadList = new List<LifePlayer>();
        private List<LifePlayer> liveList = new List<LifePlayer>();

        /// <summary>
        /// Sorts the list in place into a stable split with the living first. For example, [A dead,
        /// B, C dead, D] becomes [B, D, A, C].
        /// </summary>
        private void PlayerDeadSort(List<LifePlayer> players)
        {
            deadList.Clear();
            liveList.Clear();
            foreach (var player in players)
            {
                if (player.IsDead)
                {
                    deadList.Add(player);
                }
                else
                {
                    liveList.Add(player);
                }
            }

            players.Clear();
            players.AddRange(liveList);
            players.AddRange(deadList);
            deadList.Clear();
            liveList.Clear();
        }

        /// <summary>
        /// Takes every pet that SelfPlayer.GetAllPlayerPets returns. Cells whose owner is not the
        /// self player get the family background in GenertaPets.
        /// </summary>
        private void FetchPets()
        {
            pets = LifePlayer.SelfPlayer.GetAllPlayerPets();
        }

        /// <summary>
        /// 设置管理Toggle组
        /// </summary>
        private void SetToggleGroupState()
        {
            // Does nothing until FetchPlayers has filled all three lists.
            if (relatives == null || families == null || friends == null)
            {
                return;
            }

            // The counts are taken first because the selection step below can switch on a toggle
            // whose tab is about to be hidden.
            bool familyHasMember = families.Count > 0;
            bool friendsHasMember = friends.Count > 0;
            // Priority: the tab that holds the remembered player, then the pets tab, then family
            // if it has members, then relatives. If the remembered player is in none of the lists,
            // no toggle is changed.
            if (LastInteractPlayer != null)
            {
                if (families.Contains(LastInteractPlayer))
                {
                    m_FamilyToggle.isOn = true;
                }
                else if (relatives.Contains(LastInteractPlayer))
                {
                    m_RelativesToggle.isOn = true;
                }
                else if (friends.Contains(LastInteractPlayer))
                {
                    m_FriendsToggle.isOn = true;
                }
            }
            else if (TogglePet)
            {
                m_PetsToggle.isOn = true;
            }
            else if (families.Count > 0)
            {
                m_FamilyToggle.isOn = true;
            }
            else
            {
                m_RelativesToggle.isOn = true;
            }

            // An empty family tab is hidden, and if it was selected, the selection moves to
            // relatives. An inactive family toggle is shown again as soon as the family list has
            // members.
            if (m_FamilyToggle.gameObject.activeSelf)
            {
                if (!familyHasMember)
                {
                    if (m_FamilyToggle.isOn)
                    {
                        m_FamilyToggle.isOn = false;
                        m_RelativesToggle.isOn = true;
                    }

                    // Setting isOn to a new value fires the handler from BindToggle, so these
                    // switches also start a rebuild of their own.
                    m_FamilyToggle.gameObject.SetActive(false);
                }
            }
            else
            {
                // Same hide-or-show rule as the family tab, applied to friends below.
                m_FamilyToggle.gameObject.SetActive(familyHasMember);
            }

            if (m_FriendsToggle.gameObject.activeSelf)
            {
                if (!friendsHasMember)
                {
                    if (m_FriendsToggle.isOn)
                    {
                        m_FriendsToggle.isOn = false;
                        m_RelativesToggle.isOn = true;
                    }

                    m_FriendsToggle.gameObject.SetActive(false);
                }
            }
            else
            {
                m_FriendsToggle.gameObject.SetActive(friendsHasMember);
            }
        }

        /// <summary>
        /// 检查哪个节点需要重开
        /// </summary>
        private async UniTask CheckWhichToggleRegenerate()
        {
            // Prisoners get no pets tab, and a selected pets tab falls back to relatives.
            if (LifePlayer.SelfPlayer.IsPrisoner())
            {
                if (m_PetsToggle.isOn) { m_RelativesToggle.isOn = true; }

                m_PetsToggle.gameObject.SetActive(false);
            }
            else
            {
                m_PetsToggle.gameObject.SetActive(true);
            }

            // Only the first toggle that is on is rebuilt, checked in the order relatives, family,
            // friends, pets.
            if (m_RelativesToggle.isOn)
            {
                if (relatives == null)
                {
                    return;
                }

                await GeneratePerson(relatives);
            }
            else if (m_FamilyToggle.isOn)
            {
                await Generatefamilyembers(LifePlayer.SelfPlayer);
            }
            else if (m_FriendsToggle.isOn)
            {
                await GeneratePerson(friends);
            }
            else if (m_PetsToggle.isOn)
            {
                // The pet build runs on its own and is not awaited, so LoadRelationshipPanel can
                // finish before the pet models load.
                GenertaPets().Forget();
            }
        }

        /// <summary>
        /// 生成亲友
        /// </summary>
        /// <param name="players"></param>
        private async UniTask GeneratePerson(List<LifePlayer> players)
        {
            // Builds one row per player in list order: name, appellation, area tag, favor bar and
            // avatar.
            Debug.Log("生成玩家：" + players.Count);
            m_ScrollScrollRect.gameObject.SetActive(true);
            m_PetsScrollScrollRect.gameObject.SetActive(false);
            // Clears the old rows, the dictionaries and the cameras, so the duplicate check below
            // covers only this build.
            ClearBeforeGenerate();

            foreach (var player in players)
            {
                // Players with appellation EnumAppellation.调解师 never get a row.
                if (player.Appellation == EnumAppellation.调解师)
                {
                    continue;
                }

                //如果重复生成了，则不处理
                if (favorImgDic.ContainsKey(player.ID))
                {
                    // Dictionary.Add below would throw on a repeated ID, so a player listed twice
                    // gets only one row.
                    continue;
                }

                // The local named transform hides the component's Transform property inside this
                // loop.
                var transform = UnityEngine.Object.Instantiate(relationshipItem, m_ScrollScrollRect.content).transform;
                // The area tag appears only for a living player whose region or city differs from
                // the self player's. Dead players never show it.
                var sameArea = player.CurrentArea.Region == LifePlayer.SelfPlayer.CurrentArea.Region &&
                               player.CurrentArea.CityName == LifePlayer.SelfPlayer.CurrentArea.CityName;
                sameArea = sameArea || player.IsDead;
                transform.Find("NameRoot/NameAndAppellationLabel/AreaTag").gameObject
                    .SetActive(!sameArea);
                transform.Find("NameRoot/NameAndAppellationLabel").GetComponent<TextMeshProUGUI>().text =
                    player.GetNameAndAppellation();
                //好感度

                transform.Find("Favor/FavorLabel").GetComponent<TextMeshProUGUI>().text =
                    CoreMain.Loc.GS("[ToggleGroupUIGroupLogic.favority]");

                var isDead = player.IsDead;
                // Dead players count as favor 0. For a living player at 60, the bar fills to 0.6
                // and the label reads "60".
                var favor = isDead ? 0 : player.Favorability.Value;
                var favorImg = transform.Find("Favor/Progress/Value").GetComponent<Image>();
                favorImg.SetFavorFill(favor * 1f / 100);
                var favorTextMeshProUGUI = transform.Find("Favor/ValueLabel").GetComponent<TextMeshProUGUI>();
                favorTextMeshProUGUI.text = $"{favor}";
                // These entries let the RefreshRelaItemFavor message update this row later without
                // a rebuild.
                favorImgDic.Add(player.ID, favorImg);
                favorTextMeshProDic.Add(player.ID, favorTextMeshProUGUI);

                transform.Find("Head/ApplationRoot/Applation").GetComponent<TextMeshProUGUI>().text =
                    player.GetAppellationDescribe();
                RawImage rawImage = transform.Find("Head/Mask/RawImage").GetComponent<RawImage>();
                // A living player's model is rendered into the RawImage, and the model is added to
                // recycleModels. A dead player gets the shared Death texture and the favor block
                // is hidden.
                if (!isDead)
                {
                    //加载模型
                    CustomHelper.AsyncLoadPlayer(player, rawImage, recycleModels);
                    transform.Find("Favor").gameObject.SetActive(true);
                }
                else
                {
                    CustomHelper.LoadTexture2DRawImage(DatabaseSet.GetDatabase<AvatarDatabase>().Death, rawImage);
                    transform.Find("Favor").gameObject.SetActive(false);
                }

                // Recording the clicked player makes the next reload, for example after the
                // interaction panel closes, reselect this tab.
                CustomHelper.AddOpenPanelButtonListener(transform.GetComponent<Button>(),
                    () =>
                    {
                        LastInteractPlayer = player;
                        CoreHotFix.UI.Open<RelationshipInteractionPanel>(OpenMode.TopSwitch, player);
                    }, GameObject, EnumSfxAudio.SfxUiOpenPanel);
            }
        }

        /// <summary>
        /// Builds the family tab by walking SelfPlayer's family appellation group in depth order
        /// through SortGeneratefamilyembers.
        /// </summary>
        private async UniTask Generatefamilyembers(LifePlayer lifePlayer)
        {
            m_ScrollScrollRect.gameObject.SetActive(true);
            m_PetsScrollScrollRect.gameObject.SetActive(false);
            ClearBeforeGenerate();
            // The group is looked up with the same key FetchPlayers uses for families.
            List<EnumAppellation>
                enumAppellations = DatabaseSet.GetDatabase<FamilyDatabase>()
                    .GetAppellationGroupByName(Constant.LocStr.FamilyMember);
            var players = lifePlayer.GetPlayers(enumAppellations);
            foreach (var player in players)
            {
                // Each call is awaited in turn, so rows appear in the order of the walk.
                await SortGeneratefamilyembers(player);
            }
        }

        /// <summary>
        /// Adds a row for the player, then, for partner-type appellations, recurses into the
        /// partner and each child, so they sit directly under the player.
        /// </summary>
        private async UniTask SortGeneratefamilyembers(LifePlayer player)
        {
            //如果重复生成了，则不处理
            if (favorImgDic.ContainsKey(player.ID))
            {
                return;
            }

            // Unlike GeneratePerson, the duplicate check comes before the appellation skip. Both
            // checks end the call before any row is made.
            if (player.Appellation == EnumAppellation.调解师)
            {
                return;
            }

            // The row is filled the same way as in GeneratePerson.
            var transform = UnityEngine.Object.Instantiate(relationshipItem, m_ScrollScrollRect.content).transform;
            var sameArea = player.CurrentArea.Region == LifePlayer.SelfPlayer.CurrentArea.Region &&
                           player.CurrentArea.CityName == LifePlayer.SelfPlayer.CurrentArea.CityName;
            sameArea = sameArea || player.IsDead;
            transform.Find("NameRoot/NameAndAppellationLabel/AreaTag").gameObject.SetActive(!sameArea);
            transform.Find("NameRoot/NameAndAppellationLabel").GetComponent<TextMeshProUGUI>().text =
                player.GetNameAndAppellation();

            //好感度
            transform.Find("Favor/FavorLabel").GetComponent<TextMeshProUGUI>().text =
                CoreMain.Loc.GS("[ToggleGroupUIGroupLogic.favority]");
            var isDead = player.IsDead;
            var favor = isDead ? 0 : player.Favorability.Value;
            var favorImg = transform.Find("Favor/Progress/Value").GetComponent<Image>();
            favorImg.SetFavorFill(favor * 1f / 100);
            var favorTextMeshProUGUI = transform.Find("Favor/ValueLabel").GetComponent<TextMeshProUGUI>();
            favorTextMeshProUGUI.text = $"{favor}";
            // Registering the ID before any recursion is what ends cycles. If A's lover is B and
            // B's lover is A, the call for B finds A already in favorImgDic and returns.
            favorImgDic.Add(player.ID, favorImg);
            favorTextMeshProDic.Add(player.ID, favorTextMeshProUGUI);

            transform.Find("Head/ApplationRoot/Applation").GetComponent<TextMeshProUGUI>().text =
                player.GetAppellationDescribe();

            RawImage rawImage = transform.Find("Head/Mask/RawImage").GetComponent<RawImage>();
            if (!isDead)
            {
                //加载模型
                CustomHelper.AsyncLoadPlayer(player, rawImage, recycleModels);
            }
            else
            {
                CustomHelper.LoadTexture2DRawImage(DatabaseSet.GetDatabase<AvatarDatabase>().Death, rawImage);
            }

            CustomHelper.AddOpenPanelButtonListener(transform.GetComponent<Button>(),
                () =>
                {
                    LastInteractPlayer = player;
                    CoreHotFix.UI.Open<RelationshipInteractionPanel>(OpenMode.TopSwitch, player);
                }, GameObject, EnumSfxAudio.SfxUiOpenPanel);

            // Recursion happens only for the appellations listed below, and only when the player
            // has a Lover.
            if (player.Lover != null)
            {
                if (player.Appellation == EnumAppellation.老公 ||
                    player.Appellation == EnumAppellation.老婆 ||
                    player.Appellation == EnumAppellation.情侣 ||
                    player.Appellation == EnumAppellation.同居者 ||
                    player.Appellation == EnumAppellation.儿媳 ||
                    player.Appellation == EnumAppellation.女婿 ||
                    player.Appellation == EnumAppellation.孙媳 ||
                    player.Appellation == EnumAppellation.孙婿 ||
                    player.Appellation == EnumAppellation.曾孙媳 ||
                    player.Appellation == EnumAppellation.曾孙婿 ||
                    player.Appellation == EnumAppellation.夫 ||
                    player.Appellation == EnumAppellation.妻)
                {
                    // A player already placed here is skipped when the outer loop in
                    // Generatefamilyembers reaches it later.
                    await SortGeneratefamilyembers(player.Lover);
                    var children = player.Children;
                    for (int i = 0; i < children.Count; i++)
                    {
                        await SortGeneratefamilyembers(children[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Switches to the pet grid and builds one cell per pet, followed by the add-pet cell. Cell
        /// buttons stay disabled until every pet model has loaded.
        /// </summary>
        private async UniTask GenertaPets()
        {
            m_ScrollScrollRect.gameObject.SetActive(false);
            m_PetsScrollScrollRect.gameObject.SetActive(true);
            // With no pets, only the add-pet cell remains, and it is left-aligned with 60 units of
            // left padding. Otherwise the cells are centered with no padding.
            m_PetsScrollScrollRect.content.GetComponent<GridLayoutGroup>().childAlignment =
                pets.Count == 0 ? TextAnchor.UpperLeft : TextAnchor.UpperCenter;
            m_PetsScrollScrollRect.content.GetComponent<GridLayoutGroup>().padding.left =
                pets.Count == 0 ? 60 : 0;
            ClearBeforeGenerate();
            var btns = new List<Button>();
            // One load task is kept per pet, so WhenAll at the end waits for all of them.
            var tasks = new UniTask[pets.Count];
            for (var index = 0; index < pets.Count; index++)
            {
                var pet = pets[index];
                var transform = UnityEngine.Object.Instantiate(relaPetItem, m_PetsScrollScrollRect.content).transform;
                //描述
                var descTextMeshProUGUI = transform.Find("Desc").GetComponent<TextMeshProUGUI>();
                descTextMeshProUGUI.text = pet.GetDesc();
                // Keys join OwnerId and Id as text. For example, owner 12 with pet 3 gives "123".
                // The two receivers below rebuild the same key.
                petsNameTextDic.Add($"{pet.OwnerId}{pet.Id}", descTextMeshProUGUI);
                // Per-pet name and favor listeners are registered on every rebuild.
                // ClearBeforeGenerate removes the ones keyed by SelfPlayer.HoldPets.
                CustomHelper.LifeEventDispatcherRegiter(String.Format(Constant.UIMsg.PetNameChangeFormat, pet.OwnerId, pet.Id),PetNameChangeReceiver,true);

                //计算好感描述
                var favorImg = transform.Find("Progress/Value").GetComponent<Image>();
                favorImg.SetFavorFill(pet.Favorbility.Value * 1f / 100);
                petsFavorImgDic.Add($"{pet.OwnerId}{pet.Id}", favorImg);
                CustomHelper.LifeEventDispatcherRegiter(String.Format(
                        Constant.UIMsg.PetFavorbilityChangeFormat, pet.OwnerId, pet.Id),PetFavorbilityChangeReceiver,true);

                // Pets the self player owns get one background sprite, and pets from other family
                // members get the other.
                transform.Find("Bg").GetComponent<Image>().sprite =
                    generalAtlas.GetSprite(pet.OwnerId == LifePlayer.SelfPlayer.ID
                        ? "Button_PetsPanel_UniversalPetsPanel"
                        : "Button_PetsPanel_FamilyPetsPanel");

                tasks[index] = CustomHelper.AsyncLoadPet(pet,
                                            transform.Find("Raw").GetComponent<RawImage>(), recyclePets);

                // The button is disabled here and enabled again only after WhenAll completes.
                Button button = transform.GetComponent<Button>();
                button.enabled = false;//防止加载未完成模型就被点击
                btns.Add(button);
                // Dead pets get no click listener, so their cell does nothing when clicked even
                // after it is enabled.
                if (!pet.isDead)
                {
                    CustomHelper.AddOpenPanelButtonListener(button, () =>
                    {
                        LastInteractPlayer = null;
                        CoreHotFix.UI.Open<PetInteractionPanel>(OpenMode.TopSwitch, pet);

                    }, GameObject, EnumSfxAudio.SfxUiOpenPanel);
                }
            }

            //添加宠物
            var addPetBtn = UnityEngine.Object.Instantiate(addPetItem, m_PetsScrollScrollRect.content).transform;
            // The add-pet cell is created after all pet cells, so it is always last in the grid.
            CustomHelper.AddListenerWithAudio(addPetBtn.GetComponent<Button>(), async () =>
            {
                // When CustomHelper.DebugClose is set, a player under 18 gets a dialog instead of
                // the market.
                if (CustomHelper.DebugClose && LifePlayer.SelfPlayer.Age.Value < 18)
                {
                    DialogFactory.Dialog(EnumDialogType.结果性,EnumDialogStyle.标准,EnumActivitiesType.右侧显示,EnumAnimType.弹出关闭,0).SetTitle(Constant.LocStr.PetMarket).
                        AddText(CoreMain.Loc.GS("[Pet.OnlyAdultGoPetMarket]")).Show();
                    return;
                }

                // The panel fades out before PetMarketPanel opens.
                await UIAnim.HideFade(GameObject);
                CoreHotFix.UI.Open<PetMarketPanel>(OpenMode.TopSwitch);
            }, false);
            // Waits for all pet model loads; only then are the stored buttons enabled.
            await UniTask.WhenAll(tasks);
            foreach (Button btn in btns)
            {
                btn.enabled = true;
            }
        }

        /// <summary>
        /// Shared reset run before every rebuild. It recycles model cameras, empties all four
        /// lookup dictionaries, drops pet listeners and empties both scroll contents.
        /// </summary>
        private void ClearBeforeGenerate()
        {
            RecycleUsedCam();
            favorImgDic.Clear();
            favorTextMeshProDic.Clear();
            petsFavorImgDic.Clear();
            petsNameTextDic.Clear();
            // Listeners are removed for each of SelfPlayer.HoldPets, using the same format strings
            // GenertaPets used to register them.
            foreach (var petData in LifePlayer.SelfPlayer.HoldPets)
            {
                CustomHelper.LifeEventRemoveListener(String.Format(Constant.UIMsg.PetFavorbilityChangeFormat, petData.OwnerId, petData.Id),PetFavorbilityChangeReceiver);
                CustomHelper.LifeEventRemoveListener(String.Format(Constant.UIMsg.PetNameChangeFormat, petData.OwnerId, petData.Id),PetNameChangeReceiver);
            }
            // Both grids are emptied, so switching between person and pet tabs leaves no old cells
            // behind.
            CustomHelper.ClearChilds(m_PetsScrollScrollRect.content);
            CustomHelper.ClearChilds(m_ScrollScrollRect.content);
        }

        /// <summary>
        /// 根据名字获取对应的玩家
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public List<LifePlayer> GetPlayerByName(string name)
        {
            // Turns a group name into its set of appellations and returns SelfPlayer's players
            // that have them.
            List<EnumAppellation>
                enumAppellations = DatabaseSet.GetDatabase<FamilyDatabase>().GetAppellationGroupByName(name);
            return LifePlayer.SelfPlayer.GetPlayers(enumAppellations);
        }

        /// <summary>
        /// Always refreshes the pets list, but rebuilds the grid only while the pets tab is
        /// selected. Otherwise the new list is used the next time that tab opens.
        /// </summary>
        private void OnHoldPetChange(object sender, EventArgs eventArgs)
        {
            FetchPets();
            if (m_PetsToggle.isOn)
            {
                GenertaPets().Forget();
            }
        }

        /// <summary>
        /// The event payload must be the changed PetData. A pet with no cell in the current grid is
        /// ignored; for example, favor 40 sets the fill to 0.4.
        /// </summary>
        private void PetFavorbilityChangeReceiver(object data, EventArgs args)
        {
            LifePlayer.PetData petData = (LifePlayer.PetData)data;
            // Must match the key format used in GenertaPets, or the lookup will miss.
            var key = $"{petData.OwnerId}{petData.Id}";
            if (petsFavorImgDic.TryGetValue(key, out var img))
            {
                img.SetFavorFill(petData.Favorbility.Value * 1f / 100);
            }
        }

        /// <summary>
        /// Replaces the cell's text with the pet's current GetDesc output, the same text
        /// GenertaPets sets when the cell is built.
        /// </summary>
        private void PetNameChangeReceiver(object data, EventArgs args)
        {
            LifePlayer.PetData petData = (LifePlayer.PetData)data;
            var key = $"{petData.OwnerId}{petData.Id}";
            if (petsNameTextDic.TryGetValue(key, out var tome))
            {
                tome.text = petData.GetDesc();
            }
        }

        /// <summary>
        /// Resolves every serialized reference by a fixed path under the panel's Transform, so
        /// renaming a child in the prefab breaks these lookups.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            m_RelativesToggle = Transform.Find("Root/ToggleGroup/Relatives").GetComponent<Toggle>();
            m_FamilyToggle = Transform.Find("Root/ToggleGroup/Family").GetComponent<Toggle>();
            m_FriendsToggle = Transform.Find("Root/ToggleGroup/Friends").GetComponent<Toggle>();
            m_PetsToggle = Transform.Find("Root/ToggleGroup/Pets").GetComponent<Toggle>();
            m_ScrollScrollRect = Transform.Find("Root/Scroll").GetComponent<ScrollRect>();
            m_PetsScrollScrollRect = Transform.Find("Root/PetsScroll").GetComponent<ScrollRect>();
            m_ReturnButton = Transform.Find("Return").GetComponent<Button>();
        }

        /// <summary>
        /// The sub-UI-group overrides below only pass through to the base class.
        /// </summary>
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

    }
}
