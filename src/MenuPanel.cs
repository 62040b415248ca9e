/*
 * Fills an activity-style form with a menu of icon buttons. On init it sets the title and builds
 * the button list once; each click handler opens another panel through CoreHotFix.UI, and most
 * first play the open-UI sound. On every open it re-checks UnlockData so that the tombstone-switch
 * button and the "天赋" button appear or hide according to the current unlock state. CheckBtns
 * relies on LoadBtns having already run, because it finds its button by the label text that
 * LoadBtns used.
 */
using CatLib;
using SecondLife;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeWeekOrder;
using SecondLife.Helper;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime.UI;

namespace HotFixUIForm
{
    [UIPrefabName("GeneralActivityUIForm")]
    public class MenuPanel : GeneralActivityUIForm
    {
        /// <summary>
        /// Assigned only in LoadBtns from the value returned by LoadGenericButton, so that OnOpen
        /// can toggle this one button later.
        /// </summary>
        private Button SwitchTombstoneBtn;

        public override void OnInit(object userData)
        {
            base.OnInit(userData);

            m_TitleLabelTextMeshProUGUI.text = "菜单";

            LoadBtns();
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);

            // The null check leaves visibility unchanged if no button was stored.
            if (SwitchTombstoneBtn != null)
            {
                // This runs on every open rather than once at init, so an unlock gained between
                // openings shows up the next time the panel opens.
                if (App.Make<UnlockData>().UnLockTombStoneChange)
                {
                    SwitchTombstoneBtn.gameObject.SetActive(true);
                }
                else
                {
                    SwitchTombstoneBtn.gameObject.SetActive(false);
                }
            }

            CheckBtns();
        }

        private void LoadBtns()
        {
            ClearScrollAndCache();
            // If talent is unlocked, the player goes to StarMapPreditPanel first; otherwise the
            // life starts or continues directly. Unlike most buttons, this one plays no open
            // sound.
            LoadGenericButton(iconAtlas.GetSprite("Img_MenuPanel_StartNewLife"), "开始新人生", () =>
            {
                if (App.Make<UnlockData>().UnLockTalent)
                {
                    CoreHotFix.UI.Open<StarMapPreditPanel>();
                }
                else
                {
                    LifePlayer.SelfPlayer.ContinueOrNewLife();
                }
            });
            // This is the only label fetched through localization; the others are literal strings.
            LoadGenericButton(iconAtlas.GetSprite("Img_TimeMachine"), CoreMain.Loc.GS("[DebugPanelLogic.TimeMachine]"),
                () => { CoreHotFix.UI.Open<TimeMachinePanel>(); });
            // The bool after the background colour is true only for this button and the next one.
            LoadGenericButton(iconAtlas.GetSprite("Img_MenuPanel_Talent"), "签到奖励",
                () =>
                {
                    App.Make<AudioManager>().Play(EnumSfxAudio.Sfx_OpenUI);
                    CoreHotFix.UI.Open<SignPanel>();
                }, EnumGenericButtonBg.Yellow, true, 470f, 60, TextAlignmentOptions.Left, false, true);
            LoadGenericButton(iconAtlas.GetSprite("Img_MenuPanel_Talent"), "天赋",
                () =>
                {
                    App.Make<AudioManager>().Play(EnumSfxAudio.Sfx_OpenUI);
                    CoreHotFix.UI.Open<TalentPanel>();
                }, EnumGenericButtonBg.Yellow, true, 470f, 60, TextAlignmentOptions.Left, false, true);
            LoadGenericButton(iconAtlas.GetSprite("Img_MenuPanel_CollectBook"), "人生成就",
                () =>
                {
                    App.Make<AudioManager>().Play(EnumSfxAudio.Sfx_OpenUI);
                    CoreHotFix.UI.Open<CollectBookPanel>();
                }, EnumGenericButtonBg.Yellow, false, 470f, 60, TextAlignmentOptions.Left, false, true);
            LoadGenericButton(iconAtlas.GetSprite("Img_WeekOrderPanel"), "周目奖励", () =>
            {
                App.Make<AudioManager>().Play(EnumSfxAudio.Sfx_OpenUI);

                CoreHotFix.UI.Open<WeekOrderPanel>();
            }, EnumGenericButtonBg.Yellow, false, 470f, 60, TextAlignmentOptions.Left, false, true);
            LoadGenericButton(iconAtlas.GetSprite("Img_RankList"), "排行榜",
                () =>
                {
                    App.Make<AudioManager>().Play(EnumSfxAudio.Sfx_OpenUI);
                    CoreHotFix.UI.Open<RankMainPanelLogic>();
                }, EnumGenericButtonBg.Yellow, false, 470f, 60, TextAlignmentOptions.Left, false, true);
            // The return value is kept so that OnOpen can show or hide this button.
            SwitchTombstoneBtn = LoadGenericButton(iconAtlas.GetSprite("icon_ChangeIcon"), "更换墓碑",
                () =>
                {
                    App.Make<AudioManager>().Play(EnumSfxAudio.Sfx_OpenUI);
                    CoreHotFix.UI.Open<SwitchTombstonePanel>();
                }, EnumGenericButtonBg.Yellow, false, 470f, 60, TextAlignmentOptions.Left, false, true);
            LoadGenericButton(iconAtlas.GetSprite("Img_MenuPanel_Setting"), "设置",
                () =>
                {
                    App.Make<AudioManager>().Play(EnumSfxAudio.Sfx_OpenUI);
                    // Settings and contact open with OpenMode.Cover and use LoadGenericButton's
                    // default styling.
                    CoreHotFix.UI.Open<SettingPanel>(OpenMode.Cover);
                });
            LoadGenericButton(iconAtlas.GetSprite("Img_MenuPanel_ContactUS"), "联系我们", () =>
            {
                App.Make<AudioManager>().Play(EnumSfxAudio.Sfx_OpenUI);
                CoreHotFix.UI.Open<ContactUSPanel>(OpenMode.Cover);
            });
        }


        private void CheckBtns()
        {
            var tmp = App.Make<UnlockData>().UnLockTalent;
            // The button shows if talent is unlocked or if CustomHelper.DebugClose is false. For
            // example, with talent locked and DebugClose false, it still shows. The key must match
            // the label that LoadBtns passed.
            CacheItems["天赋"].gameObject.SetActive(tmp || !CustomHelper.DebugClose);
        }
    }
}
