/*
 * Builds a list of buttons: one for each rank type except PigeonFlyDistance, each opening that
 * type's ranking list, plus a final button for renaming the saved ranking name. OnOpen rebuilds
 * the list through LoadItems every time the form opens. The rename dialog is prefilled with the
 * stored name, or with the player's full name when none is stored. Its OK handler runs a first
 * check and passes accepted text to OnConfirmNameClick, which checks again and writes the name to
 * PlayerPrefs under the key the dialog reads.
 */
using System;
using CatLib;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDeathReview;
using SecondLife.Game.LifeDialog;
using SecondLife.Helper;
using TMPro;
using UnityEngine;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime.UI;

namespace HotFixUIForm
{
    [UIPrefabName("GeneralActivityUIForm")]
    public class RankMainPanelLogic : GeneralActivityUIForm
    {
        /// <summary>
        /// Title shared by every prompt that OnConfirmNameClick shows.
        /// </summary>
        private readonly string PanelDialogTitle = "排行榜记录";
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            // Set once at init because the title does not depend on userData.
            m_TitleLabelTextMeshProUGUI.text = "排行榜"; 
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // Runs on every open, so the button list reflects the current enum rather than a
            // cached build.
            LoadItems();
        }

        private void LoadItems()
        {
            // Clearing first keeps a reopened form from stacking a second set of buttons under the
            // first.
            ClearScrollAndCache();
            // Buttons appear in the order Enum.GetValues returns the EnumRankType values.
            var Enums = Enum.GetValues(typeof(EnumRankType));
            for (int i = 0; i < Enums.Length; i++)
            {
                var rankType = (EnumRankType)Enums.GetValue(i);
                // PigeonFlyDistance gets no button.
                if (rankType == EnumRankType.PigeonFlyDistance)
                {
                    continue;
                }
                // The sprite key comes from the enum name, so LIFE looks up "Img_LIFE".
                // TanalHalfTheTown is the single override below.
                string imgKey = string.Format("Img_{0}", rankType);
                if (rankType == EnumRankType.TanalHalfTheTown)
                {
                    imgKey = "Img_CarRaceHaiShan";
                }
                // rankType is declared inside the loop body, so each click lambda captures its own
                // value and passes it as userData to RankingListPanel.
                LoadGenericButton(iconAtlas.GetSprite(imgKey), GetEnumRankTypeName(rankType), () =>
                {
                    App.Make<AudioManager>().Play(EnumSfxAudio.Audio_Click_Normal);
                    CoreHotFix.UI.Open<RankingListPanel>(OpenMode.TopSwitch, rankType);
                });
            }
            LoadGenericButton(iconAtlas.GetSprite("Img_ChangeRankName"), "修改记录名称", () =>
            {
                TMP_InputField inputField;
                string resultName = string.Empty;
                // "12345678" is only the fallback for a missing key, and the comparison below
                // treats it as "no name saved yet".
                string playerName = PlayerPrefs.GetString("PlaySaveName", "12345678");
                if (playerName == "12345678")
                {
                    playerName = LifePlayer.SelfPlayer.FullName;
                }
                // AddInputField assigns inputField through its out parameter while the chain
                // builds the dialog, so the OK lambda and the line after Show both see it set.
                DialogFactory.Dialog().SetTitle("修改名称").
                AddText("修改排行榜记录名称将在下一次上传时生效").
                AddInputField(string.Empty, out inputField, null, a => { resultName = a; }).
                AddOption(Constant.LocStr.OK, () =>
                {
                    // When the dialog-level check fails, the field is emptied and nothing is
                    // saved; OnConfirmNameClick is reached only on success.
                    if (!inputField.text.CheckInput("名称非法", 5, "名字最多五个字符", "请输入合法名称"))
                    {
                        inputField.text = string.Empty;
                    }
                    else
                    {
                        OnConfirmNameClick(inputField.text);
                    }
                }).
                AddOption(Constant.LocStr.Cancel).
                Show();
                // Prefills the field once the dialog is shown.
                inputField.text = playerName;
            });
        }

        /// <summary>
        /// Any value without a case, including PigeonFlyDistance, falls back to the LIFE label.
        /// </summary>
        private string GetEnumRankTypeName(EnumRankType rankType)
        {
            switch (rankType)
            {
                case EnumRankType.LIFE:
                    return "寿命榜";
                case EnumRankType.MONEY:
                    return "财富榜";
                case EnumRankType.CHILDREN:
                    return "子女榜";
                case EnumRankType.DONATE:
                    return "公益榜";
                case EnumRankType.TanalHalf:
                    return "海山圈速榜";
                case EnumRankType.TanalHalfTheTown:
                    return "江平圈速榜";
            }
            return "寿命榜";
        }

        /// <summary>
        /// Runs four checks in a fixed order: empty, illegal characters, sensitive words, and then
        /// length. The first failure shows a prompt and returns before PlayerPrefs is touched.
        /// </summary>
        private void OnConfirmNameClick(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                DialogFactory.Dialog(EnumDialogType.Prompt).SetTitle(PanelDialogTitle)
                    .AddText(CoreMain.Loc.GS("[Pet.ChangeNameTip]"))
                    .Show();
                return;
            }
            if (!name.NoIllegalCharacterCheck())
            {
                DialogFactory.Dialog(EnumDialogType.Prompt).SetTitle(PanelDialogTitle)
                    .AddText(CoreMain.Loc.GS("[Pet.ChangeNameInvild]"))
                    .Show();
                return;
            }

            string filteredName = SensitiveWordFilterHelper.Filter(name);
            // The filter's output is only tested for masking and is never stored; the raw name is
            // what gets saved.
            if (filteredName.Contains("*"))
            {
                DialogFactory.Dialog(EnumDialogType.Prompt).SetTitle(PanelDialogTitle)
                    .AddText(CoreMain.Loc.GS("[Pet.ChangeNameInvild]"))
                    .Show();
                return;
            }

            // Length counts UTF-16 chars, so an 8-character name such as "ABCDEFGH" is rejected
            // here.
            if (name.Length > 7)
            {
                DialogFactory.Dialog(EnumDialogType.Prompt).SetTitle(PanelDialogTitle)
                    .AddText("最多7个字符!")
                    .Show();
                return;
            }
            DialogFactory.Dialog(EnumDialogType.Prompt).SetTitle(PanelDialogTitle)
                .AddText(string.Format("排行榜记录名称已改为{0}", name))
                .Show();
            // Reached only after every check passes; the next rename dialog and ranking uploads
            // read this key.
            PlayerPrefs.SetString("PlaySaveName", name);
        }
    }
}
