/*
 * Shows one achievement union's cards in a scrolling list, along with the player's diamond total
 * and the union's name and icon. InstallField binds the serialized fields by hierarchy path.
 * OnInit wires the return button and caches the card template and the task center. OnOpen rebuilds
 * every row from the AchievementUnion passed as userData. RefreshUI reads the cached template and
 * task center, so OnInit has to run before the first OnOpen.
 */
using CatLib;
using Cysharp.Threading.Tasks;
using SecondLife.Data.AchievementTask;
using SecondLife.Game.LifeAchievement;
using SecondLife.Game.LifeDatabase;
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
	[UIPrefabName(Name = "CollectCardsPanel")]
	public class CollectCardsPanel : UIFormBase
	{
		[SerializeField]
		private Image m_UnionBtnTagImage;
		[SerializeField]
		private Image m_UnionBtnTag1Image;
		[SerializeField]
		private TextMeshProUGUI m_NameTextMeshProUGUI;
		[SerializeField]
		private TextMeshProUGUI m_DiamondNumTextMeshProUGUI;
		[SerializeField]
		private ScrollRect m_CardsScrollScrollRect;
		[SerializeField]
		private Button m_ReturnButton;
        
		/// <summary>
		/// Transform.Find returns null for a path that no longer exists, so a renamed node in the
		/// prefab shows up here as a NullReferenceException from GetComponent.
		/// </summary>
		public override void InstallField()
		{
			base.InstallField();
			m_UnionBtnTagImage = Transform.Find("UnionInfo/Mask/UnionBtnTag").GetComponent<Image>();
			m_UnionBtnTag1Image = Transform.Find("UnionInfo/Mask/UnionBtnTag1").GetComponent<Image>();
			m_NameTextMeshProUGUI = Transform.Find("UnionInfo/Name").GetComponent<TextMeshProUGUI>();
			m_DiamondNumTextMeshProUGUI = Transform.Find("DiamindRoot/DiamondNum").GetComponent<TextMeshProUGUI>();
			m_CardsScrollScrollRect = Transform.Find("ItemRoot/CardsScroll").GetComponent<ScrollRect>();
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

        /// <summary>
        /// Template that GenerateCards clones once per card; it is loaded by InitResourceCache.
        /// </summary>
        private GameObject _achieveCardItem;

        /// <summary>
        /// Supplies the diamond total shown at the top of the panel.
        /// </summary>
        private AchivementTaskCenter achivementTaskCenter;
        public override void OnInit(object userData)
		{
			base.OnInit(userData);
			m_ReturnButton.AddReturnListenerWithAudio(() =>
			{
				CoreHotFix.UI.Close(this);
			});
            InitResourceCache();
        }
        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // userData must be an AchievementUnion. Any other type throws InvalidCastException,
            // and null passes the cast but fails at the first member access in RefreshUI.
            AchievementUnion achievementUnion = (AchievementUnion)userData;
            RefreshUI(achievementUnion);
        }

        private void InitResourceCache()
        {
            _achieveCardItem = DatabaseSet.GetAsset<GameObject>("AchieveCardItem");
            achivementTaskCenter = App.Make<AchivementTaskCenter>();
        }

        private void RefreshUI(AchievementUnion achievementUnion)
        {
            // Old rows are removed first, so reopening the form for another union does not append
            // to the previous list.
            CustomHelper.ClearChilds(m_CardsScrollScrollRect.content);
            m_DiamondNumTextMeshProUGUI.text = CustomHelper.MoneyFormat(achivementTaskCenter.DiamondNum);
            m_NameTextMeshProUGUI.text = achievementUnion.Name;
            // LoadSprite runs asynchronously and Forget discards the task, so both icons, each
            // requested at 180 by 180, may appear only after RefreshUI has returned.
            CustomHelper.LoadSprite(achievementUnion.Icon, m_UnionBtnTagImage, new Vector2(180, 180)).Forget();
            CustomHelper.LoadSprite(achievementUnion.Icon, m_UnionBtnTag1Image, new Vector2(180, 180)).Forget();
            GenerateCards(achievementUnion);
        }

        private void GenerateCards(AchievementUnion achievementUnion)
        {
            var cards = achievementUnion.AchievementCards;
            CustomHelper.ClearChilds(m_CardsScrollScrollRect.content);
            // Adds one row per card in list order, and an empty list leaves the scroll content
            // empty. The level label is prefixed, so level 3 reads Lv3. GetNextLvTargetDesc yields
            // the description and progress texts as a pair.
            foreach (var card in cards)
            {
                Transform it = UnityEngine.Object.Instantiate(_achieveCardItem, m_CardsScrollScrollRect.content).transform;
                it.Find("Name").GetComponent<TextMeshProUGUI>().text = card.Name;
                it.Find("LV").GetComponent<TextMeshProUGUI>().text = $"Lv{card.GetCurCardLevel()}";
                var (desc, progress) = card.GetNextLvTargetDesc();
                it.Find("Desc").GetComponent<TextMeshProUGUI>().text = desc;
                it.Find("Progress").GetComponent<TextMeshProUGUI>().text = progress;
            }
        }
    }
}
