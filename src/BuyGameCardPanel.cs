/*
 * Runs a card shop whose stock is drawn once and then kept as JSON under the behavior key
 * "GameCardStoreDataDic". On open, CheckUpdateStoreData either draws and saves a new stock or
 * reads back the saved one, and then LoadCardUI builds one button per card. Clicking an unsold
 * card opens a detail dialog. A successful purchase records the sale, saves the store again and
 * rebuilds the list. storeData is the shared state for all of this and must be set before
 * LoadCardUI runs.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeCardGame;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeItem;
using SecondLife.Helper;
using SecondLife.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.UI;
using Debug = UnityEngine.Debug;

namespace HotFixUIForm
{
    [UIPrefabName("GeneralActivityUIForm")]
    public class BuyGameCardPanel : GeneralActivityUIForm
    {
        /// <summary>
        /// Prefab cloned once per listed card by LoadCardUI; it must contain the SoldOut, Label,
        /// PriceBg and PriceBg/Price children that are looked up by path.
        /// </summary>
        private GameObject gameCardProductItem;

        private CardGameDatabase cardGameDatabase;

        /// <summary>
        /// Holds the current stock and its sold records; it stays null until CheckUpdateStoreData
        /// runs, and WriteCardStoreData saves it as a whole.
        /// </summary>
        private GameCardStore storeData;


        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            gameCardProductItem = DatabaseSet.GetAsset<GameObject>("GameCardProductItem");
            cardGameDatabase = DatabaseSet.GetDatabase<CardGameDatabase>();
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            m_TitleLabelTextMeshProUGUI.text = "购买卡片";
            // This runs on every open, so the list always reflects the saved sold state and not
            // leftover buttons.
            CheckUpdateStoreData();
        }

        private void CheckUpdateStoreData()
        {
            // When the key is not triggered yet, a fresh stock is drawn and written under that
            // key; otherwise the JSON stored under the same key is read back.
            if (!Life.CurrentLife.IsBehaviorTriggered("GameCardStoreDataDic"))
            {
                List<GameCardItemData> gameCardStoreItemDatas = cardGameDatabase.StoreDrawCards();
                // The drawn cards are logged only when debug output is not switched off.
                if (!CustomHelper.DebugClose)
                {
                    foreach (GameCardItemData itemData in gameCardStoreItemDatas)
                    {
                        Debug.Log($"{itemData.CardRarity}{itemData.CardName}");
                    }
                }

                storeData = new GameCardStore(gameCardStoreItemDatas);
                // The new draw is saved right away so that a later open reads it back instead of
                // drawing again.
                WriteCardStoreData();
            }
            else
            {
                GetLateastStoreData();
            }

            LoadCardUI();
        }

        /// <summary>
        /// Marks the card as sold and saves the whole store, so the sold state survives the panel
        /// being closed and reopened.
        /// </summary>
        private void RecoredItemData(GameCardItemData data)
        {
            storeData.RecordSell(data);
            WriteCardStoreData();
        }

        private void WriteCardStoreData()
        {
            if (storeData != null)
            {
                Life.CurrentLife.TriggerBehavior("GameCardStoreDataDic", JsonConvert.SerializeObject(storeData), false);
            }
        }

        private void GetLateastStoreData()
        {
            // The user data must be the JSON string written by WriteCardStoreData, because it is
            // cast straight to string.
            storeData = JsonConvert.DeserializeObject<GameCardStore>((string)Life.CurrentLife.GetTriggerBehaviorUserData("GameCardStoreDataDic"));
        }

        public void LoadCardUI()
        {
            // Earlier buttons are cleared so that a rebuild after a purchase does not list cards
            // twice.
            ClearScroll();
            foreach (GameCardItemData itemCardData in storeData.Cards)
            {
                CardData config = itemCardData.CardConfig;
                Button commodityButton = Instantiate(gameCardProductItem, m_ScrollScrollRect.content).GetComponent<Button>();
                // Sold cards stay in the list, but they show the SoldOut marker and the disabled
                // sprite, have no price and no click handler, and their button is disabled.
                bool haveSold = storeData.CheckSold(itemCardData);
                commodityButton.transform.Find("SoldOut").gameObject.SetActive(haveSold);
                if (haveSold)
                {
                    commodityButton.GetComponent<Image>().sprite = iconAtlas.GetSprite("Store_Commodity_Disable");
                }

                CustomHelper.LoadGameCardUI(itemCardData, commodityButton.transform, new Vector3(0.5f, 0.5f, 1f),
                    new Vector2(-364.8f, 7.6f), null, true, false, SpriteMaskInteraction.None);
                commodityButton.transform.Find("Label").GetComponent<TextMeshProUGUI>().text = config.Name;
                commodityButton.transform.Find("PriceBg").gameObject.SetActive(!haveSold);
                if (!haveSold)
                {
                    commodityButton.transform.Find("PriceBg/Price").GetComponent<TextMeshProUGUI>().text = $"{CustomHelper.MoneyFormat(itemCardData.BuyPrice)}{Constant.LocStr.Yuan}";
                }

                commodityButton.enabled = !haveSold;
                if (haveSold)
                {
                    // Skipping here leaves sold buttons without any listener.
                    continue;
                }

                // Each button has its own flag, captured by its closure, which ignores a second
                // click while OnItemClick is still running.
                var clicking = false;
                // Old listeners are removed first so a click never fires more than one handler.
                commodityButton.onClick.RemoveAllListeners();
                CustomHelper.AddListenerWithAudio(commodityButton, () =>
                {
                    if (clicking)
                    {
                        return;
                    }

                    clicking = true;
                    Debug.Log($"显示{config.Name}商品信息");
                    OnItemClick(itemCardData);
                    clicking = false;
                }, false);
            }
        }

        private void OnItemClick(GameCardItemData data)
        {
            CardData config = data.CardConfig;

            // The stock line is always formatted with 1, so each listing is shown as a single
            // copy.
            DialogFactory.Dialog(EnumDialogType.None, EnumDialogStyle.Half, EnumActivitiesType.卡牌游戏, EnumAnimType.Up)
                         .SetTitle(data.CardName)
                         .AddGameCardUI(data, new Vector3(1.5f, 1.5f, 1f))
                         .AddText(config.Description)
                         .AddText(string.Format(CoreMain.Loc.GS("[RealEstatePanel.SellPriceFormat]"), CustomHelper.MoneyFormat(data.BuyPrice)), "ItemPriceBox")
                         .AddText(string.Format(CoreMain.Loc.GS("[BookStore.StockFormat]") + CoreMain.Loc.GS("[BuyGameCardPanel.UnitZhang]"), 1))
                         .AddOption(Constant.LocStr.Buy, () =>
                         {
                             // Only a successful purchase records the sale, rebuilds the list and
                             // shows the confirmation; on failure nothing changes and no further
                             // dialog appears.
                             bool buySucceed = Life.CurrentLife.StoreBuyGameCard(data);
                             if (buySucceed)
                             {
                                 RecoredItemData(data);
                                 LoadCardUI();
                                 DialogFactory.Dialog(EnumDialogType.OK, EnumDialogStyle.Half, EnumActivitiesType.卡牌游戏, EnumAnimType.Up)
                                              .SetTitle(CoreMain.Loc.GS("[BuyGameCardPanel.CardShopT]"))
                                              .AddGameCardUI(data, new Vector3(1.5f, 1.5f, 1f))
                                              .AddText(CoreMain.Loc.GS("[BuyGameCardPanel.SuccessfulBuyZhang]") + CustomHelper.GetEnumTextName(data.CardRarity) + data.CardName)
                                              .Show(EnumDialogPriorityType.Middle, sfxAudio: EnumSfxAudio.Button_1);
                             }
                         })
                         .AddOption(Constant.LocStr.LetMeThink)
                         .Show(EnumDialogPriorityType.Middle, sfxAudio: EnumSfxAudio.Button_1);
        }
    }
}
