/*
 * Shows a scrolling leaderboard fetched from the server for one ranking type, building only the
 * rows near the visible part of the list. OnOpen picks the type and, when it changed, OnOpenThis
 * sets the header text and unit, awaits GetRankData, sizes the content to fit every row and hooks
 * the scroll event to CheckShowOrHide. CheckShowOrHide works out the window of row indices on
 * screen, parks rows that left it in one of two pools and fills new rows from the shared
 * playerRankInfo lists. The first three ranks use a taller prefab and their own pool, and later
 * ranks use the regular one. Clicking a row loads that player's detail from the server and opens
 * one of the tombstone panels.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using SecondLife.API;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDeathReview;
using SecondLife.Game.LifeDialog;
using SecondLife.Helper;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;

namespace HotFixUIForm
{
    /// <summary>
    /// A UI form that recycles row objects: shown rows are keyed by rank index in nowShowItems, and
    /// hidden ones wait in objPool or objTopPool for reuse.
    /// </summary>
    public class RankingListPanel : UIFormBase
    {
        [SerializeField] private ScrollRect m_ScrollScrollRect;
        [SerializeField] private RectTransform m_ContentRectTransform;
        [SerializeField] private Button m_ReturnButton;
        [SerializeField] private TextMeshProUGUI m_RankLabelTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI m_NameLabelTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI m_ValueLabelTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI m_TitleLabelTextMeshProUGUI;

        /// <summary>
        /// Prefab for ranks from the fourth on, while rankTopButton is the prefab for the first
        /// three; both are loaded in OnInit and their heights are read there once.
        /// </summary>
        private GameObject rankButton;
        private GameObject rankTopButton;
        public List<string> rankListData;
        public float rankButtonH;
        public float rankTopButtonH;
        private float viewPortH;
        /// <summary>
        /// Maps a rank index to the row object shown for it; a null value is held briefly while
        /// that row is being built.
        /// </summary>
        private Dictionary<int, GameObject> nowShowItems;
        public List<GameObject> objPool;
        public List<GameObject> objTopPool;
        private List<LifeTombInfo> lifeTombInfos;
        private PlayerRankInfo playerRankInfo;

        private EnumRankType currentRankType;
        /// <summary>
        /// Suffix appended to scores, set by RefreshInfo; the lap-time rankings use an empty one.
        /// </summary>
        private string unit;
        /// <summary>
        /// Window of rank indices shown by the previous CheckShowOrHide pass; -1 means nothing is
        /// shown yet, so the release loops find no rows to park.
        /// </summary>
        private int oldMinIndex = -1;
        private int oldMaxIndex = -1;

        public override void InstallField()
        {
            base.InstallField();
            // Components are found by fixed hierarchy paths under this form; if a child is
            // renamed, Find returns null and the GetComponent call on it throws.
            m_ScrollScrollRect = Transform.Find("Root/Scroll").GetComponent<ScrollRect>();
            m_ContentRectTransform = Transform.Find("Root/Scroll/Viewport/Content").GetComponent<RectTransform>();
            m_ReturnButton = Transform.Find("Return").GetComponent<Button>();
            m_RankLabelTextMeshProUGUI = Transform.Find("TopBg/RankLabel").GetComponent<TextMeshProUGUI>();
            m_NameLabelTextMeshProUGUI = Transform.Find("TopBg/NameLabel").GetComponent<TextMeshProUGUI>();
            m_ValueLabelTextMeshProUGUI = Transform.Find("TopBg/ValueLabel").GetComponent<TextMeshProUGUI>();
            m_TitleLabelTextMeshProUGUI = Transform.Find("TopBg/TitleLabel").GetComponent<TextMeshProUGUI>();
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
            m_ContentRectTransform.anchoredPosition = new Vector2(0, 0);
            rankButton = DatabaseSet.GetAsset<GameObject>("RankButton");
            rankTopButton = DatabaseSet.GetAsset<GameObject>("RankTopButton");
            rankListData = new List<string>();
            lifeTombInfos = new List<LifeTombInfo>();
            currentRankType = (EnumRankType)512;
            // Both row heights come from the prefabs' RectTransforms and the viewport height from
            // the scroll rect, measured once here; row positions, content size and the visible
            // window all depend on them.
            rankButtonH = rankButton.GetComponent<RectTransform>().rect.height;
            rankTopButtonH = rankTopButton.GetComponent<RectTransform>().rect.height;
            viewPortH = m_ScrollScrollRect.GetComponent<RectTransform>().rect.height;
            objPool = new List<GameObject>();
            objTopPool = new List<GameObject>();
            nowShowItems = new Dictionary<int, GameObject>();
            // The return button closes this form through CoreHotFix.UI.
            CustomHelper.AddReturnListenerWithAudio(m_ReturnButton, () => { CoreHotFix.UI.Close(this); },
                GameObject);
        }

        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // Reload when there is no argument, when the ranking type changed, or on the first
            // open, where 512 is set in OnInit as the marker for nothing loaded yet. Otherwise the
            // existing rows and scroll position are kept. A null userData reloads the current type.
            if (userData == null || currentRankType != (EnumRankType)userData || (int)currentRankType == 512)
            {
                ClearAll();
                m_ContentRectTransform.anchoredPosition = new Vector2(0, 0);
                // A non-null argument must be a boxed EnumRankType. A null argument keeps the current
                // type, falling back to the life ranking when nothing was loaded yet.
                if (userData != null)
                {
                    currentRankType = (EnumRankType)userData;
                }
                else if ((int)currentRankType == 512)
                {
                    currentRankType = EnumRankType.LIFE;
                }
                // The fade-in runs together with OnOpenThis, which reloads and lays out the rows;
                // the else branch fades in over the rows already built.
                await UIAnim.ShowFade(GameObject, OnOpenThis());
            }
            else
            {
                await UIAnim.ShowFade(GameObject);
            }
        }

        public override void OnClose(object userData, System.Action closeComplete)
        {
            base.OnClose(userData, closeComplete);
            CustomHelper.ClearAssetsInPlace(this);
        }

        public void CheckShowOrHide()
        {
            // The scroll offset divided by a regular row plus its 20-unit gap gives the first
            // index on screen, and the offset plus the viewport height gives the last. The top
            // rows are taller, so this is an estimate, and one extra row is added on each side.
            // With rankButtonH 80, offset 450 and viewport 600: 450/100 gives 4, 1050/100 gives
            // 10, and after padding the window is 3 to 11.
            var minIndex = (int)(m_ContentRectTransform.anchoredPosition.y / (rankButtonH + 20f));
            var maxIndex = (int)((m_ContentRectTransform.anchoredPosition.y + viewPortH) / (rankButtonH + 20f)) + 1 - 1;
            minIndex--;
            maxIndex++;
            if (minIndex < 0)
            {
                minIndex = 0;
            }

            // Clamped to the last rank, so an empty list gives a window of 0 to -1 and no rows are
            // built.
            if (maxIndex >= playerRankInfo.Name.Count)
            {
                maxIndex = playerRankInfo.Name.Count - 1;
            }

            // Rows that fell off either end since the last pass are hidden and moved to the pool
            // for their prefab: indices up to 2 go to objTopPool, later ones to objPool.
            if (minIndex != oldMinIndex || maxIndex != oldMaxIndex)
            {
                for (int i = oldMinIndex; i < minIndex; i++)
                {
                    if (nowShowItems.ContainsKey(i) && nowShowItems[i] != null)
                    {
                        nowShowItems[i].SetActive(false);
                        if (i > 2)
                        {
                            objPool.Add(nowShowItems[i]);
                        }
                        else
                        {
                            objTopPool.Add(nowShowItems[i]);
                        }

                        nowShowItems.Remove(i);
                    }
                }

                for (int i = maxIndex + 1; i <= oldMaxIndex; i++)
                {
                    if (nowShowItems.ContainsKey(i) && nowShowItems[i] != null)
                    {
                        nowShowItems[i].SetActive(false);
                        if (i > 2)
                        {
                            objPool.Add(nowShowItems[i]);
                        }
                        else
                        {
                            objTopPool.Add(nowShowItems[i]);
                        }

                        nowShowItems.Remove(i);
                    }
                }
            }

            // Any index in the new window that has no row yet is built now; rows kept from the
            // previous pass are left as they are.
            oldMinIndex = minIndex;
            oldMaxIndex = maxIndex;
            for (int i = minIndex; i <= maxIndex; i++)
            {
                if (!nowShowItems.ContainsKey(i))
                {
                    // The index is copied so the click handler below keeps this row's rank rather
                    // than the loop variable.
                    int index = i;
                    nowShowItems.Add(index, null);
                    GameObject obj;
                    if (index > 2)
                    {
                        obj = GetObj();
                        // Regular rows sit below the three top rows. With rankTopButtonH 100 and
                        // rankButtonH 80, index 3 lands at -50-300-40-30 = -420 and index 4 at
                        // -520, one row plus a 20-unit gap lower.
                        obj.transform.localPosition = new Vector3(0,
                            -((index - 3) * rankButtonH) - rankTopButtonH / 2f - rankTopButtonH * 3f -
                            (index - 1) * 20 - 30f, 0);
                        var nameObj = obj.transform.Find("NameLabel").GetComponent<TextMeshProUGUI>();
                        nameObj.text = playerRankInfo.Name[index];
                        if (nameObj.text.Length > 8)
                        {
                            // A name longer than eight characters keeps its first seven characters
                            // and its last one, so a ten-character name drops the characters at
                            // positions 7 and 8.
                            nameObj.text = nameObj.text.Remove(7, nameObj.text.Length - 8);
                        }

                        // Money and donation scores are parsed as long and formatted by
                        // MoneyFormat. Lap-time scores are subtracted from 6000000 and shown as a
                        // time, and other scores are shown as sent. A score that does not parse
                        // throws and ends the pass.
                        if (currentRankType == EnumRankType.MONEY || currentRankType == EnumRankType.DONATE)
                        {
                            obj.transform.Find("ValueLabel").GetComponent<TextMeshProUGUI>().text =
                                CustomHelper.MoneyFormat(long.Parse(playerRankInfo.Score[index])) + unit;
                        }
                        else if (currentRankType == EnumRankType.TanalHalf ||
                                 currentRankType == EnumRankType.TanalHalfTheTown)
                        {
                            obj.transform.Find("ValueLabel").GetComponent<TextMeshProUGUI>().text =
                                GetTimeDisplay(6000000 - int.Parse(playerRankInfo.Score[index]));
                        }
                        else
                        {
                            obj.transform.Find("ValueLabel").GetComponent<TextMeshProUGUI>().text =
                                playerRankInfo.Score[index] + unit;
                        }

                        obj.transform.Find("RankLabel").GetComponent<TextMeshProUGUI>().text = (index + 1).ToString();
                    }
                    else
                    {
                        obj = GetTopObj();
                        // Top rows are stacked from the top of the content. With rankTopButtonH
                        // 100, index 0 lands at -50+20-25 = -55, index 1 at -175 and index 2 at
                        // -295, 120 apart.
                        obj.transform.localPosition = new Vector3(0,
                            -index * rankTopButtonH - rankTopButtonH / 2f - (index - 1) * 20 - 25f, 0);
                        var nameObj = obj.transform.Find("NameLabel").GetComponent<TextMeshProUGUI>();
                        nameObj.text = playerRankInfo.Name[index];
                        if (nameObj.text.Length > 8)
                        {
                            nameObj.text = nameObj.text.Remove(7, nameObj.text.Length - 8);
                        }

                        if (currentRankType == EnumRankType.MONEY || currentRankType == EnumRankType.DONATE)
                        {
                            obj.transform.Find("ValueLabel").GetComponent<TextMeshProUGUI>().text =
                                CustomHelper.MoneyFormat(long.Parse(playerRankInfo.Score[index])) + unit;
                        }
                        else if (currentRankType == EnumRankType.TanalHalf ||
                                 currentRankType == EnumRankType.TanalHalfTheTown)
                        {
                            obj.transform.Find("ValueLabel").GetComponent<TextMeshProUGUI>().text =
                                GetTimeDisplay(6000000 - int.Parse(playerRankInfo.Score[index]));
                        }
                        else
                        {
                            obj.transform.Find("ValueLabel").GetComponent<TextMeshProUGUI>().text =
                                playerRankInfo.Score[index] + unit;
                        }

                        // Only the medal icon whose number matches the rank index is shown, so a
                        // reused top row drops the icon of the rank it showed before.
                        for (int j = 0; j < 3; j++)
                        {
                            if (j == index)
                            {
                                obj.transform.Find($"RankIcon{j}").gameObject.SetActive(true);
                            }
                            else
                            {
                                obj.transform.Find($"RankIcon{j}").gameObject.SetActive(false);
                            }
                        }
                    }

                    // The click looks the player up by the name at this rank. A null reply shows
                    // an error dialog; otherwise the detail's TombstoneIdx picks the panel to
                    // open.
                    CustomHelper.AddListenerWithAudio(obj.transform.GetComponent<Button>(),
                        async () =>
                        {
                            var detailInfo = await ServerHelper.GetDetailInfo(playerRankInfo.Name[index]);
                            if (detailInfo == null)
                            {
                                DialogFactory.Dialog(animType: EnumAnimType.NONE)
                                    .SetTitle("异常").AddText("存档无数据！").Show();
                            }
                            else
                            {
                                OpenTombstoneByIdx(detailInfo, detailInfo.TombstoneIdx);
                            }
                        }, false);
                    if (nowShowItems.ContainsKey(index))
                    {
                        nowShowItems[index] = obj;
                    }
                    else
                    {
                        obj.SetActive(false);
                        if (index > 2)
                        {
                            objPool.Add(obj);
                        }
                        else
                        {
                            objTopPool.Add(obj);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获取排行数据
        /// </summary>
        public async UniTask GetRankData()
        {
            // playerRankInfo stays null until this finishes. CheckShowOrHide dereferences it,
            // which is why the scroll listener and the first layout pass are attached and run after
            // it.
            PlayerRankInfo en = await ServerHelper.GetRankInfo(currentRankType);
            // rankListData ends up as the same list object as playerRankInfo.Name, so OnOpenThis
            // can size the content from either.
            playerRankInfo = en;
            rankListData = playerRankInfo.Name;
        }

        private string GetEnumRankTypeName(EnumRankType rankType)
        {
            // Maps the four main ranking types to their titles; any other type, including the
            // lap-time ones, falls back to the life ranking title.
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
                default:
                    return "寿命榜";
            }
        }

        private void RefreshInfo(EnumRankType rankType)
        {
            // Sets the panel title, the value column header and the unit for the type; for a type
            // not listed, the labels and unit keep their previous values.
            switch (rankType)
            {
                case EnumRankType.LIFE:
                    m_TitleLabelTextMeshProUGUI.text = "寿命榜";
                    m_ValueLabelTextMeshProUGUI.text = "寿命";
                    unit = "岁";
                    break;
                case EnumRankType.MONEY:
                    m_TitleLabelTextMeshProUGUI.text = "财富榜";
                    m_ValueLabelTextMeshProUGUI.text = "金钱";
                    unit = "元";
                    break;
                case EnumRankType.CHILDREN:
                    m_TitleLabelTextMeshProUGUI.text = "子女榜";
                    m_ValueLabelTextMeshProUGUI.text = "子女数";
                    unit = "个";
                    break;
                case EnumRankType.DONATE:
                    m_TitleLabelTextMeshProUGUI.text = "公益榜";
                    m_ValueLabelTextMeshProUGUI.text = "捐赠总金额";
                    unit = "元";
                    break;
                case EnumRankType.TanalHalf:
                    m_TitleLabelTextMeshProUGUI.text = "海山圈速排行";
                    m_ValueLabelTextMeshProUGUI.text = "最快圈速";
                    unit = "";
                    break;
                case EnumRankType.TanalHalfTheTown:
                    m_TitleLabelTextMeshProUGUI.text = "江平圈速排行";
                    m_ValueLabelTextMeshProUGUI.text = "最快圈速";
                    unit = "";
                    break;
            }
        }

        private GameObject GetObj()
        {
            // Takes the last pooled row and reactivates it; with an empty pool, a new row is
            // instantiated under the content so it scrolls with it.
            if (objPool != null && objPool.Count > 0)
            {
                GameObject _result = objPool[objPool.Count - 1];
                objPool.Remove(_result);
                _result.SetActive(true);
                return _result;
            }
            else
            {
                return Object.Instantiate(rankButton, m_ContentRectTransform);
            }
        }

        private GameObject GetTopObj()
        {
            if (objTopPool != null && objTopPool.Count > 0)
            {
                GameObject _result = objTopPool[objTopPool.Count - 1];
                objTopPool.Remove(_result);
                _result.SetActive(true);
                return _result;
            }
            else
            {
                return Object.Instantiate(rankTopButton, m_ContentRectTransform);
            }
        }

        private void ClearAll()
        {
            // The pools and the shown-row map only hold children of the content, so they are
            // emptied together with it. Resetting the old window to -1 makes the next
            // CheckShowOrHide treat every row as new.
            objPool.Clear();
            objTopPool.Clear();
            nowShowItems.Clear();
            CustomHelper.ClearChilds(m_ContentRectTransform);
            oldMinIndex = -1;
            oldMaxIndex = -1;
        }

        private async UniTask OnOpenThis()
        {
            RefreshInfo(currentRankType);
            // The scroll listener added by an earlier load is removed before the fetch, so
            // scrolling during the await runs no layout pass over the old data.
            m_ScrollScrollRect.onValueChanged.RemoveAllListeners();
            await GetRankData();
            m_ScrollScrollRect.onValueChanged.AddListener((Vector2 value) => { CheckShowOrHide(); });
            // The content height holds three top rows, the remaining regular rows, a 20-unit gap
            // between each pair of rows and 50 units of margin. With 10 ranks, rankTopButtonH 100
            // and rankButtonH 80: 300 + 560 + 180 + 50 = 1090. With three or fewer ranks, every
            // row is a top row.
            if (playerRankInfo.Name.Count > 3)
            {
                m_ContentRectTransform.sizeDelta = new Vector2(0,
                    3f * rankTopButtonH + (rankListData.Count - 3) * rankButtonH + (rankListData.Count - 1) * 20 + 50f);
            }
            else
            {
                m_ContentRectTransform.sizeDelta = new Vector2(0,
                    rankListData.Count * rankTopButtonH + (rankListData.Count - 1) * 20 + 50f);
            }
            // This first pass builds the rows visible at the top without waiting for a scroll
            // event.
            CheckShowOrHide();
        }

        public void OpenTombstoneByIdx(LifeTombInfo data, int idx){
            // Indices 0 to 4 each open a different tombstone panel with the same detail data; any
            // other value opens TombstonePanel, as 0 does.
            switch (idx)
            {
                case 0:
                    CoreHotFix.UI.Open<TombstonePanel>(OpenMode.TopSwitch, data);
                    break;
                 case 1:
                    CoreHotFix.UI.Open<TombstoneArchivesPanel>(OpenMode.TopSwitch, data);
                    break;
                case 2:
                     CoreHotFix.UI.Open<TombstoneCrystalBallPanel>(OpenMode.TopSwitch, data);
                    break;
                case 3:
                     CoreHotFix.UI.Open<TombstoneProjectionHallPanel>(OpenMode.TopSwitch, data);
                    break;
                case 4:
                     CoreHotFix.UI.Open<TombstoneTapePanel>(OpenMode.TopSwitch, data);
                    break;
                default:
                   CoreHotFix.UI.Open<TombstonePanel>(OpenMode.TopSwitch, data);
                    break;
            }
        }
        /// <summary>
        /// 圈速转换
        /// </summary>
        private string GetTimeDisplay(int time)
        {
            // Splits milliseconds into minutes, seconds and remaining milliseconds; for example,
            // 83456 gives 1 minute, 23 seconds and 456, shown as "01:23.456".
            float minute = Mathf.FloorToInt(time / 60000f);
            float seconds = Mathf.FloorToInt((time - minute * 60000f) / 1000f);
            float remainingMilliseconds = Mathf.FloorToInt(time - minute * 60000f - seconds * 1000f);
            return $"{minute:00}:{seconds:00}.{remainingMilliseconds:000}";
        }
    }
}
