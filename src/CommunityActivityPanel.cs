/*
 * Shows the community activities in the general activity form and lets the player take part in
 * one. On each open, the activity list is either drawn anew and stored as JSON in the current
 * life's behavior record, or read back from that record, so the same list is shown between
 * openings. The list is then rebuilt as item rows. Each row's button checks a participation flag
 * and then the activity's own condition before applying its result.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeServiceCenter;
using SecondLife.Helper;
using UnityEngine;
using Wingjoy.Framework.Runtime.UI;

namespace HotFixUIForm
{
    [UIPrefabName("GeneralActivityUIForm")]
    public class CommunityActivityPanel : GeneralActivityUIForm
    {
        private GameObject _communityActivityItem;
        //社区活动
        private List<CommunityBenefitData> _datas;

        /// <summary>
        /// The row prefab is loaded once per form instance. _datas starts as an empty list, so it
        /// is not null before the first open.
        /// </summary>
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            _communityActivityItem = DatabaseSet.GetAsset<GameObject>("CommunityActivityItem");
            m_TitleLabelTextMeshProUGUI.text = "社区活动";
            _datas = new List<CommunityBenefitData>();
        }

        /// <summary>
        /// UpdateActivityData must run before LoadActivity, because LoadActivity builds rows from
        /// _datas. The fade is awaited only after the rows exist.
        /// </summary>
        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);
            UpdateActivityData();
            LoadActivity();
            await UIAnim.ShowFade(this.GameObject);
        }

        private void UpdateActivityData()
        {
            // A fresh set is drawn when nothing is stored for this period; otherwise the stored
            // set is loaded.
            if (!Life.CurrentLife.IsBehaviorTriggered("GetCommunityActivityData"))
            {
                // The drawn list is serialized at once and stored as the behavior's user data. The
                // else branch reads it back as the same list type.
                _datas = DatabaseSet.GetDatabase<CommunityBenefitDatabase>().DrawBenefitDatas();
                Life.CurrentLife.TriggerBehavior("GetCommunityActivityData", JsonConvert.SerializeObject(_datas));
            }
            else
            {
                // The cast expects the stored user data to be the JSON string written in the
                // branch above.
                string data = (string)Life.CurrentLife.GetTriggerBehaviorUserData("GetCommunityActivityData");
                _datas = JsonConvert.DeserializeObject<List<CommunityBenefitData>>(data);
            }
        }

        private void LoadActivity()
        {
            // Old rows are removed first, so repeated opens do not stack duplicate rows.
            CustomHelper.ClearChilds(m_ScrollScrollRect.content);
            foreach (var data in _datas)
            {
                // Each label is found by child name, so the prefab needs children named Name, Desc
                // and ConditionDesc.
                Transform item = GameObject.Instantiate(_communityActivityItem, m_ScrollScrollRect.content).GetComponent<Transform>();
                item.Find("Name").GetComponent<TMPro.TextMeshProUGUI>().text = data.Name;
                item.Find("Desc").GetComponent<TMPro.TextMeshProUGUI>().text = data.Desc;
                item.Find("ConditionDesc").GetComponent<TMPro.TextMeshProUGUI>().text = data.ConditionDesc;

                item.GetComponent<UnityEngine.UI.Button>().onClick.RemoveAllListeners();
                // The foreach variable is fresh on each iteration, so each listener acts on its
                // own row's activity.
                item.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
                {
                    // This check comes first. Once GoCommunityActivity is set, no row's condition
                    // is checked and no result is applied.
                    if (Life.CurrentLife.IsBehaviorTriggered("GoCommunityActivity"))
                    {
                        DialogFactory.Dialog(EnumDialogType.Custom)
                                     .SetTitle("社区活动")
                                     .AddText("今年已经参加过社区活动了，明年再来吧！")
                                     .Show();
                        return;
                    }
                    // ApplyResult runs only when CheckCondition passes. Otherwise the activity's
                    // own failure text is shown and nothing is applied.
                    if (data.CheckCondition())
                    {
                        data.ApplyResult();
                        DialogFactory.Dialog(EnumDialogType.Custom)
                                     .SetTitle("社区活动")
                                     .AddText("参与了公益活动" + data.Name + "之后，你感觉心情舒畅，就连路边的蚂蚁都顺眼了许多")
                                     .Show();
                    }
                    else
                    {
                        DialogFactory.Dialog(EnumDialogType.Custom)
                                     .SetTitle("社区活动")
                                     .AddText(data.FailConditionDesc)
                                     .Show();
                    }
                });
            }
        }
    }
}
