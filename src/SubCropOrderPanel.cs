/*
 * Builds a panel where the player picks harvested crop batches from the warehouse to fill the
 * current crop order, then submits them. Opening clears the panel and wires the submit button,
 * builds one row per held batch whose crop name the order needs, and refreshes the order summary.
 * Each row opens a quantity dialog whose result is stored in selectedCrops. The summary totals the
 * selected amounts per crop name, checks them against the order, and enables submit only when
 * every need is met and the order is still taking deliveries. Submitting sells each selected
 * amount, marks the order Done, and closes the panel.
 */
using Cysharp.Threading.Tasks;
using SecondLife.Helper;
using SecondLife.Data;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeDialog;
using System;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.UI;
using SecondLife.UI;
using UnityEngine.UI;
using TMPro;
using SecondLife.Game.LifeDatabase;
using UnityEngine;
using System.Collections.Generic;
using SecondLife.Game.LifeFarm;

namespace HotFixUIForm
{
    [UIPrefabName(Name = "SubCropOrderPanel")]
    public class SubCropOrderPanel : Wingjoy.Framework.Runtime.HotFix.UI.UIFormBase
    {
        [SerializeField]
        private RectTransform m_ContentRectTransform;
        [SerializeField]
        private TextMeshProUGUI m_LableTitleTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_LableDesTextMeshProUGUI;
        [SerializeField]
        private Button m_ButtonButton;
        [SerializeField]
        private Button m_ReturnButton;
        /// <summary>
        /// Row and empty-row prefabs plus the crop database, loaded once in OnInit and reused on
        /// every open.
        /// </summary>
        public GameObject acquisitionItem;
        public FarmingSeriesDatabase farmingSeriesDatabase;
        /// <summary>
        /// Maps each chosen batch to the amount to deliver; only amounts above zero are kept, and
        /// the map is emptied on close.
        /// </summary>
        public Dictionary<CropsHarvestData, int> selectedCrops;
        public GameObject warehouseEmptyItem;
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            acquisitionItem = DatabaseSet.GetAsset<GameObject>("AcquisitionItem");
            warehouseEmptyItem = DatabaseSet.GetAsset<GameObject>("WarehouseEmptyItem");
            farmingSeriesDatabase = DatabaseSet.GetDatabase<FarmingSeriesDatabase>();
            selectedCrops = new Dictionary<CropsHarvestData, int>();
            // The return button closes the panel; the listener is added once here, not on each
            // open.
            CustomHelper.AddReturnListenerWithAudio(m_ReturnButton, () => { CoreHotFix.UI.Close(this); }, GameObject);
        }
        /// <summary>
        /// Submit starts disabled and is rewired before the rows and summary are built, so
        /// RefreCropOrderDes decides whether it becomes clickable.
        /// </summary>
        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);
            m_ButtonButton.interactable = false;
            OnSubBtn();
            LoadMarketItems();
            RefreCropOrderDes();
            await UIAnim.ShowFade(GameObject);
        }

        public override void OnClose(object userData, Action closeComplete)
        {
            base.OnClose(userData, closeComplete);
            CustomHelper.ClearAssetsInPlace(this);
            // Clearing the selection means a reopened panel starts from zero, matching the rows,
            // which all show "0" again.
            selectedCrops.Clear();
        }

        /// <summary>
        /// Rebuilds the list from scratch on each open, since ClearChilds removes the rows left
        /// from the last time the panel was shown.
        /// </summary>
        private void LoadMarketItems()
        {
            // Despite its name, this stays true only while no row has been added, and then
            // triggers the empty-warehouse placeholder.
            bool anyCrops = true;
            m_ContentRectTransform.ClearChilds();
            // When the order is no longer in the Orders state, the rows are still listed, but
            // submit stays off and the description shows the completed-order text.
            if (LifePlayer.SelfPlayer.HoldFarmData.HoldOrderData.CropsOrderState != SecondLife.Game.LifeCropsOrder.EnumCropsOrderState.Orders)
            {
                m_ButtonButton.interactable = false;
                m_LableDesTextMeshProUGUI.text = "今年订单已经完成";
            }
            LifePlayer player = LifePlayer.SelfPlayer;
            for (int i = 0; i < player.HoldCropsHarves.Count; i++)
            {
                CropsHarvestData data = LifePlayer.SelfPlayer.HoldCropsHarves[i];
                string unit = farmingSeriesDatabase.GetCropsUnit(data.CropsType);
                // Batches whose crop name is not a key of the order's needs are skipped.
                if (LifePlayer.SelfPlayer.HoldFarmData.HoldOrderData.CropsNeeds.ContainsKey(data.Name))
                {
                    Crops info = farmingSeriesDatabase.GetCropsDataByName(data.Name);
                    Transform objTra = GameObject.Instantiate(acquisitionItem, m_ContentRectTransform).transform;
                    CustomHelper.LoadSprite(info.Icon, objTra.Find("IconBg/Icon").GetComponent<Image>(), new Vector2(143, 123)).Forget();
                    string name = string.Empty;
                    // Age 0, 1 and 2 get dedicated year labels; any older age puts the number in
                    // the label, so age 5 reads as five years before.
                    if (data.Age == 0)
                        name = $"今年产{data.Name}";
                    else if (data.Age == 1)
                        name = $"去年产{data.Name}";
                    else if (data.Age == 2)
                        name = $"前年产{data.Name}";
                    else
                        name = $"{data.Age}年前产{data.Name}";
                    objTra.Find("NameLable").GetComponent<TextMeshProUGUI>().text = name;
                    objTra.Find("CountLable").GetComponent<TextMeshProUGUI>().text = $"{data.HarvestCount}{unit}";
                    objTra.Find("SelectedCountBg/Lable").GetComponent<TextMeshProUGUI>().text = "0";
                    // The captured name, data, info and row object tie this row's button to its
                    // own batch and its own selected-count label.
                    CustomHelper.AddListenerWithAudio(objTra.Find("Button").GetComponent<Button>(), () => { ShowDiaChooseCrops(name, data, info, CustomHelper.Round(Life.CurrentLife.CropsPriceTrend[data.Name][1]), objTra.gameObject); });
                    anyCrops = false;
                }
            }
            if (anyCrops)
            {
                Transform objTra = GameObject.Instantiate(warehouseEmptyItem, m_ContentRectTransform).transform;
                objTra.Find("Lable").GetComponent<TextMeshProUGUI>().text = "当前没有可提交作物";
            }
        }

        /// <summary>
        /// The dialog's counter starts from the row's current label and is capped by
        /// GetSelectedCount, and each change is written straight into that label. OK then reads the
        /// label back as the chosen amount.
        /// </summary>
        private void ShowDiaChooseCrops(string name, CropsHarvestData data, Crops info, int price, GameObject obj)
        {
            string unit = farmingSeriesDatabase.GetCropsUnit(data.CropsType);
            TextMeshProUGUI countLable = obj.transform.Find("SelectedCountBg/Lable").GetComponent<TextMeshProUGUI>();
            DialogFactory.Dialog().
            SetTitle($"出售").
            AddImageReferenceWithStyle(info.Icon, SecondLife.API.EnumDialogStyle.LegendGreen).
            AddText($"当前拥有{data.HarvestCount}{unit}{name},请问此次要提交多少{unit}?").
            AddText("请选择数量:").
            AddCountControl(int.Parse(countLable.text), 0, GetSelectedCount(data, info), count => { countLable.text = count.ToString(); }, out var countControl, 1).
            AddOption(ConstantVariable.Constant.LocStr.OK, () => {
                // The selected-count badge is shown only for a positive amount, so a zero clears
                // it from view.
                int value = int.Parse(countLable.text);
                if (value > 0)
                {
                    obj.transform.Find("SelectedCountBg").gameObject.SetActive(true);
                }
                else
                {
                    obj.transform.Find("SelectedCountBg").gameObject.SetActive(false);
                }
                // Both branches end with the same state: a positive amount is stored under this
                // batch, and zero or less removes the entry.
                if (selectedCrops.ContainsKey(data))
                {
                    selectedCrops[data] = value;
                    if (value <= 0)
                    {
                        selectedCrops.Remove(data);
                    }
                }
                else
                {
                    selectedCrops.Add(data, value);
                    if (value <= 0)
                    {
                        selectedCrops.Remove(data);
                    }
                }
                // The order summary and submit button are recomputed after every change.
                RefreCropOrderDes();
            }, SecondLife.API.EnumEventType.AddOption_OK).
            Show(sfxAudio: SecondLife.Game.LifeAudio.EnumSfxAudio.DialogDecideAudio);
        }

        /// <summary>
        /// Sums the selected amounts per crop name, because several batches of the same crop from
        /// different years count toward one need. Need 10 with batches of 6 and 5 gives 11/10,
        /// which is drawn in red and counts as met.
        /// </summary>
        private void RefreCropOrderDes()
        {
            bool meet = true;
            Dictionary<string, int> cache = new Dictionary<string, int>();
            foreach (var crops in selectedCrops)
            {
                if (cache.ContainsKey(crops.Key.Name))
                {
                    cache[crops.Key.Name] += crops.Value;
                }
                else
                {
                    cache[crops.Key.Name] = crops.Value;
                }
            }
            string des = "需要：";
            foreach(var needed in LifePlayer.SelfPlayer.HoldFarmData.HoldOrderData.CropsNeeds)
            {
                if (cache.ContainsKey(needed.Key))
                {
                    // Only the first value of each need list is used as the required amount.
                    if (cache[needed.Key] >= needed.Value[0])
                    {
                        des += needed.Key + $"<color=red>{cache[needed.Key]}</color>/{needed.Value[0]} ";
                    }
                    else
                    {
                        des += needed.Key + $"{cache[needed.Key]}/{needed.Value[0]} ";
                        meet = false;
                    }
                }
                else
                {
                    // A needed crop with nothing selected shows as zero of the target and blocks
                    // submission.
                    des += needed.Key + $"0/{needed.Value[0]} ";
                    meet = false;
                }
            }
            // Being in the Orders state is required to both show the summary and enable submit,
            // even if the selected amounts would meet the order.
            bool ordering = LifePlayer.SelfPlayer.HoldFarmData.HoldOrderData.CropsOrderState == SecondLife.Game.LifeCropsOrder.EnumCropsOrderState.Orders;
            m_LableDesTextMeshProUGUI.text = ordering ? des : "今年订单已经完成";
            m_ButtonButton.interactable = meet && ordering;
            m_LableTitleTextMeshProUGUI.text = LifePlayer.SelfPlayer.HoldFarmData.HoldOrderData.Name;
        }

        /// <summary>
        /// Removing old listeners first keeps repeated opens from stacking several submit handlers
        /// on the one button.
        /// </summary>
        private void OnSubBtn()
        {
            m_ButtonButton.onClick.RemoveAllListeners();
            CustomHelper.AddListenerWithAudio(m_ButtonButton, () =>
            {
                // Each selected batch is reported as a sale by its GUID, name, TimeOut and amount,
                // with the remote flag set.
                foreach(var crops in selectedCrops)
                {
                    CropsHarvestData data = crops.Key;
                    int count = crops.Value;
                    LifeEventHelper.FarmSellHarvestModifyEvent(LifePlayer.SelfPlayer, data.GUID, data.Name, data.TimeOut, count, 0, toRemote: true);
                }
                // The order is marked Done only after every selected batch has been sent, and then
                // the panel closes.
                LifeEventHelper.CropOrderEvent(LifePlayer.SelfPlayer, SecondLife.Game.LifeCropsOrder.EnumCropsOrderState.Done);
                CoreHotFix.UI.Close(this);
            });
        }

        /// <summary>
        /// Gives the dialog's upper limit for one batch: the order's need, minus what other batches
        /// of the same crop already cover, capped at what this batch holds. Need 10 with 4 chosen
        /// from another batch and 5 held gives 6, then 5.
        /// </summary>
        private int GetSelectedCount(CropsHarvestData data, Crops info)
        {
            int current = data.HarvestCount;
            Dictionary<string, List<int>> needs = LifePlayer.SelfPlayer.HoldFarmData.HoldOrderData.CropsNeeds;
            int curValue = 0;
            foreach (var crops in selectedCrops)
            {
                // A different TimeOut marks a different batch, so this batch's own earlier choice
                // is left out and can be re-edited up to the full limit.
                if (crops.Key.Name == data.Name && crops.Key.TimeOut != data.TimeOut)
                {
                    curValue += crops.Value;
                }
            }
            int remain = needs[info.Name][0] - curValue;
            if(remain > current)
            {
                remain = current;
            }
            return remain;
        }

        /// <summary>
        /// Looks up the serialized UI references by hierarchy path; renaming or moving these
        /// children in the prefab breaks the lookups.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            m_ContentRectTransform = Transform.Find("Root/Scroll/Viewport/Content").GetComponent<RectTransform>();
            m_LableTitleTextMeshProUGUI = Transform.Find("Root/CropOrderBg/LableTitle").GetComponent<TextMeshProUGUI>();
            m_LableDesTextMeshProUGUI = Transform.Find("Root/CropOrderBg/LableDes").GetComponent<TextMeshProUGUI>();
            m_ButtonButton = Transform.Find("Root/CropOrderBg/Button").GetComponent<Button>();
            m_ReturnButton = Transform.Find("Return").GetComponent<Button>();
        }

        /// <summary>
        /// These sub-group overrides only forward to the base class.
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
