/*
 * Shows a scrollable list of saved lives that the player can view, load or delete. On open it
 * reads a JSON list of blocked world IDs from PlayerPrefs and adds one item for the running life.
 * It then adds one item for each recorded world in the SQLite event store, except the current one.
 * Each item's click handler shows a dialog built from the values captured when the item was
 * created. Loading a world tears down the running game, switches the event store to that world and
 * awaits a fresh game load.
 */
using CatLib;
using CatLib.EventDispatcher;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using SecondLife.API;
using SecondLife.CatlibBridge;
using SecondLife.Data;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeFacial;
using SecondLife.Game.LifeModel;
using SecondLife.Helper;
using SecondLife.Systems;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime.UI;
using WingjoyEventSource.Runtime.API;
using WingjoyEventSource.Runtime.Implement;

namespace HotFixUIForm
{
    [UIPrefabName(Name = "TimeMachinePanel")]
    public class TimeMachinePanel : UIFormBase
    {
        [SerializeField]
        private ScrollRect m_ScrollScrollRect;
        [SerializeField]
        private RectTransform m_ContentRectTransform;
        [SerializeField]
        private Button m_ReturnButton;

        /// <summary>
        /// Prefab cloned once per list entry; it is fetched in OnInit, so OnOpen must not run
        /// before OnInit.
        /// </summary>
        private GameObject m_TimeMachineItem;

        /// <summary>
        /// World IDs that may only be deleted, not loaded; rebuilt on every open, and the running
        /// life is looked up here under -1.
        /// </summary>
        List<int> BlockWorlds;

        /// <summary>
        /// Resolves the serialized references by hierarchy path, so renaming those children breaks
        /// the lookups.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();

            m_ScrollScrollRect = Transform.Find("Root/Scroll").GetComponent<ScrollRect>();
            m_ContentRectTransform = Transform.Find("Root/Scroll/Viewport/Content").GetComponent<RectTransform>();
            m_ReturnButton = Transform.Find("Return").GetComponent<Button>();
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

        public override void OnInit(object userData)
        {
            base.OnInit(userData);

            m_TimeMachineItem = DatabaseSet.GetAsset<GameObject>("TimeMachineItem");
            // The return button closes this panel through the UI manager rather than deactivating
            // it, so the normal close path runs.
            CustomHelper.AddReturnListenerWithAudio(m_ReturnButton, () =>
            {
                CoreHotFix.UI.Close(this);
            }, this.GameObject);
        }

        /// <summary>
        /// async void, so nothing awaits this; the list is built only after the fade-in finishes.
        /// </summary>
        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);

            await UIAnim.ShowFade(GameObject);

            // Clears entries from earlier openings so reopening doesn't duplicate items.
            m_ScrollScrollRect.content.ClearChilds();
            // A missing key or JSON that won't parse both leave BlockWorlds empty, so no world is
            // blocked.
            string db = PlayerPrefs.GetString("SaveDB120", string.Empty);
            if (!string.IsNullOrEmpty(db))
            {
                try
                {
                    BlockWorlds = JsonConvert.DeserializeObject<List<int>>(db);
                }
                catch (System.Exception)
                {
                    BlockWorlds = new List<int>();
                }
            }
            else
            {
                BlockWorlds = new List<int>();
            }
            
            // The running life comes first, built from live player state; a null worldInfo marks
            // it as current and leaves career clothing allowed.
            GenerateItem(null, LifePlayer.SelfPlayer.FullName, LifePlayer.SelfPlayer.Age.Value, LifePlayer.SelfPlayer.CurrentArea,
                LifePlayer.SelfPlayer.GetJobInfo(), LifePlayer.SelfPlayer.Avatar.Clone(), LifePlayer.SelfPlayer.CurrentCloth);
            SQLLiteEventStore sQLLiteEventStore = App.Make<IEventStore>() as SQLLiteEventStore;
            // Keys are sorted ascending and then walked from the end, so the highest world ID is
            // listed first, e.g. keys {3,1,2} list 3, 2, 1.
            var keys = sQLLiteEventStore.RecordWorlds.Keys.ToList();
            keys.Sort();
            for (int i = keys.Count - 1; i >= 0; i--)
            {
                // Skips the world that is loaded, since it is already shown from live data.
                if (sQLLiteEventStore.CurrentWorldID != keys[i])
                {
                    var info = sQLLiteEventStore.RecordWorlds[keys[i]];
                    // PlayerInfo may be null, so location, job, avatar and cloth are all passed
                    // null-conditionally.
                    GenerateItem(info, info.Name, info.Age, info.PlayerInfo?.CurrentPlace, info.PlayerInfo?.Job, info.PlayerInfo?.Avatar, info.PlayerInfo?.Cloth, false);
                }
            }
        }

        /// <summary>
        /// Builds one list item and wires its click. worldInfo is null only for the running life,
        /// and that null decides the Current badge, the blocked-list key and which dialog is shown.
        /// </summary>
        public void GenerateItem(SQLLiteEventStore.WorldInfo worldInfo, string name, int age, AreaData areaData,
            string career, LifeAvatar lifeAvatar, LifePlayer.ClothData cloth, bool canUseCareerCloth = true)
        {
            GameObject timeMachineItem = GameObject.Instantiate(m_TimeMachineItem, m_ScrollScrollRect.content);
            timeMachineItem.transform.Find("Name").GetComponent<TextMeshProUGUI>().text = name;
            timeMachineItem.transform.Find("Age").GetComponent<TextMeshProUGUI>().text = $"{age}岁";
            // An empty or null career shows the fallback label in both the item and the dialogs.
            string careerStr = string.IsNullOrEmpty(career) ? "无" : career;
            timeMachineItem.transform.Find("Career").GetComponent<TextMeshProUGUI>().text = $"职业：{careerStr}";
            RawImage raw = timeMachineItem.transform.Find("HeadIconRoot/Head/PersonHead").GetComponent<RawImage>();
            // The area icon loads in the background and is skipped when the area or its scenic
            // data is null.
            areaData?.CurrentScenicAreass?.LoadSprite(timeMachineItem.transform.Find("Mask/Icon").GetComponent<Image>()).Forget();
            timeMachineItem.transform.Find("HeadIconRoot/Current").gameObject.SetActive(worldInfo == null);
            // For recorded worlds, a career outfit is swapped for the clothing-shop default that
            // matches the avatar's life stage and gender.
            if (cloth != null && !canUseCareerCloth && cloth.IsCareerCloth)
            {
                cloth = DatabaseSet.GetDatabase<ClothDatabase>().GetClothDataForClothShopByModelAndVersion(lifeAvatar.LifeStage, lifeAvatar.Gender, 0, 0);
            }
            raw.LoadAsyncTextureByAvatarAndCloth(lifeAvatar, cloth).Forget();
            // The closure captures this item's values, so each dialog shows data from when the
            // list was built, not from later changes.
            timeMachineItem.GetComponent<Button>().onClick.AddListener(() =>
            {
                // A blocked world gets a dialog with only delete and acknowledge options, with no
                // way to load it.
                if (BlockWorlds.Contains(worldInfo == null ? -1 : worldInfo.WorldID))
                {
                    DialogFactory.Dialog().SetTitle("时光机").AddHeadRawAfterTitle(lifeAvatar, cloth).AddText($"选择该人生？\n姓名：{name}\n年龄：{age}岁\n居住地：{areaData?.FullAreaName}\n职业：{careerStr}")
                        .AddText("此存档版本过旧，请选择其他存档或开始新人生")
                        .AddOption("删除此生", () =>
                        {
                            var dialog = DialogFactory.Dialog().SetTitle("删除人生").AddText("确定删除该人生？");
                            dialog.AddOption(Constant.LocStr.OK, () =>
                            {
                                (App.Make<IEventStore>() as SQLLiteEventStore).DeleteWorld(worldInfo.WorldID);
                                // Destroys the item right after the world is deleted, so the list
                                // updates without reopening the panel.
                                GameObject.Destroy(timeMachineItem);
                            });
                            dialog.AddOption(Constant.LocStr.LetMeThink);
                            dialog.Show();
                        }).AddOption(Constant.LocStr.IKnow).Show();
                }
                else
                {
                    DialogObject dialogObject = DialogFactory.Dialog().SetTitle("时光机").AddHeadRawAfterTitle(lifeAvatar, cloth);
                    if (worldInfo != null)
                    {
                        // Loading runs in a fixed order: caches and models are released, behavior
                        // data is saved while the old world is still active, the store switches
                        // worlds and systems are reset.
                        dialogObject.AddText($"选择该人生？\n姓名：{name}\n年龄：{age}岁\n居住地：{areaData?.FullAreaName}\n职业：{careerStr}").AddOption("载入", async () =>
                        {
                            App.Make<PhotoHelper>().ReleaseCaches();
                            App.Make<IEventDispatcher>().Raise(PlayerSystem.InitGame, false);
                            ModelFactory.ClearAllModels();
                            App.Make<Main>().SaveBehaviorData();
                            (App.Make<IEventStore>() as SQLLiteEventStore).LoadAnotherWorld(worldInfo.WorldID);
                            Main main = GameObject.FindObjectOfType<Main>();
                            main.ResetSystems();
                            // The static life and player are cleared before GameLoad, so the load
                            // starts without the previous life's objects.
                            Life.CurrentLife = null;
                            LifePlayer.SelfPlayer = null;
                            await main.GameLoad();
                            // InitGameDone is raised only after GameLoad completes, and the new
                            // world is recorded after that.
                            App.Make<IEventDispatcher>().Raise(PlayerSystem.InitGameDone, this);
                            (App.Make<IEventStore>() as SQLLiteEventStore).RecordCurrentWorld();
                            // Local review photos are fetched again because their caches were
                            // released at the start of the load.
                            await App.Make<PhotoHelper>().GetLocalReviewPhotos();
                        }).AddOption("删除此生", () =>
                        {
                            var dialog = DialogFactory.Dialog().SetTitle("删除人生").AddText("确定删除该人生？");
                            dialog.AddOption(Constant.LocStr.OK, () =>
                            {
                                (App.Make<IEventStore>() as SQLLiteEventStore).DeleteWorld(worldInfo.WorldID);
                                GameObject.Destroy(timeMachineItem);
                            });
                            dialog.AddOption(Constant.LocStr.LetMeThink);
                            dialog.Show();
                        }).AddOption(Constant.LocStr.LetMeThink).Show();
                    }
                    else
                    {
                        // The running life only gets an info dialog, because it cannot be loaded
                        // or deleted from here.
                        dialogObject.AddText($"姓名：{name}\n年龄：{age}岁\n居住地：{areaData?.FullAreaName}\n职业：{careerStr}").AddOption(Constant.LocStr.OK).Show();

                    }


                }

            });

        }

            

        public override void OnClose(object userData, System.Action closeComplete)
        {
            base.OnClose(userData, closeComplete);
        }
    }
}
