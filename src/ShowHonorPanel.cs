/*
 * Presents the honors earned this year as a list of reward cards, with a confirm button that fades
 * the panel out and closes it. InstallField binds the fields, including a template under temp that
 * is cloned once for each reward. OnInit sets the localized title and button label. OnOpen expects
 * a List<LifeReward> as userData, builds the count line and the cards, and only then fades the
 * panel in. OnClose passes this form to CustomHelper.ClearAssetsInPlace after the base close.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeCareer;
using SecondLife.Helper;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using WingjoyUtility;
using WingjoyUtility.Runtime;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime.UI;
using UnityExtensionRectTransform = WingjoyUtility.Runtime.UnityExtension;

namespace HotFixUIForm
{
	[UIPrefabName(Name = "ShowHonorPanel")]
	public class ShowHonorPanel : UIFormBase
	{
		[SerializeField]
		private RectTransform m_RootRectTransform;
		[SerializeField]
		private TextMeshProUGUI m_HornorTitleTextMeshProUGUI;
		[SerializeField]
		private TextMeshProUGUI m_AllRewardContentTextMeshProUGUI;
		[SerializeField]
		private ScrollRect m_AllRewardScrollScrollRect;
		[SerializeField]
		private Button m_YearRewardConfirmButton;
		[SerializeField]
		private TextMeshProUGUI m_YearConfirmLabelTextMeshProUGUI;
		[SerializeField]
		private RectTransform m_RewardPrefabRectTransform;
        
		public override void OnInit(object userData)
		{
			base.OnInit(userData);
			m_HornorTitleTextMeshProUGUI.text = Constant.LocStr.HornorThisYear;
			m_YearConfirmLabelTextMeshProUGUI.text = Constant.LocStr.OK;
			// Existing listeners are removed before the handler is added, so repeated
			// initialization cannot stack several close handlers on the button.
			m_YearRewardConfirmButton.onClick.RemoveAllListeners();
			m_YearRewardConfirmButton.AddListenerWithAudio(async () =>
			{
				// The fade-out is awaited first, so the form closes only after the hide animation
				// finishes.
				await UIAnim.HideFade(GameObject);
                CoreHotFix.UI.Close(this);
			});
		}
        
		/// <summary>
		/// The cast throws InvalidCastException for any other userData type. The content is built
		/// synchronously before the fade-in starts, so the panel appears already filled.
		/// </summary>
		public override async void OnOpen(object userData)
		{
			base.OnOpen(userData);
			InitUI((List<LifeReward>)userData);
            await UIAnim.ShowFade(GameObject);
        }

		public override void OnClose(object userData, System.Action closeComplete)
		{
			base.OnClose(userData, closeComplete);
			// The sprites requested in GenerateReward received this form as their last argument,
			// the same object passed here.
			CustomHelper.ClearAssetsInPlace(this);
		}
        
		private void InitUI(List<LifeReward> rewards)
		{
			// The format string comes from the localization table and receives the reward count
			// after CustomHelper.ArabToChinese converts it.
			m_AllRewardContentTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[ShowYearRewardUIGroupLogic.totalHonorThisYearFormat]"), CustomHelper.ArabToChinese(rewards.Count));
			// Previous cards are cleared, so reopening shows only the new list. An empty list
			// leaves the scroll empty while the count line still receives zero.
			CustomHelper.ClearChilds(m_AllRewardScrollScrollRect.content.transform);

			for (int i = 0; i < rewards.Count; i++)
			{
				GenerateReward(rewards[i]);
			}
		}

		private void AdjustLayout(int rewardsNum)
		{
			// Picks the scroll size from the reward count at a fixed width of 843.6. Zero or one
			// reward gives a height of 630, and two or more give 1290, so three rewards yield
			// 843.6 by 1290.
			m_AllRewardScrollScrollRect.RectTransform().sizeDelta = rewardsNum < 2 ? new Vector2(843.6f, 630f) : new Vector2(843.6f, 1290f);
		}
        
		private void GenerateReward(LifeReward reward)
		{
			GameObject rewardPanel = UnityEngine.Object.Instantiate(m_RewardPrefabRectTransform.gameObject, m_AllRewardScrollScrollRect.content.transform);
			AssetReferenceSprite backGround = reward.BackGround;
			
			// The background is loaded at 806.4 by 547.2 without awaiting, so the image fills in
			// after the card already exists.
			CustomHelper.LoadSprite(backGround, rewardPanel.transform.Find("RewardIcon").GetComponent<Image>(), new Vector2(806.4f, 547.2f), null, default, this).Forget();
			rewardPanel.transform.Find("RewardIcon/RewardLabel").GetComponent<TextMeshProUGUI>().text = reward.Name;
			rewardPanel.transform.Find("RewardDesc").GetComponent<TextMeshProUGUI>().text = reward.Name;
		}
	

		public override void InstallField()
		{
			base.InstallField();
			m_RootRectTransform = Transform.Find("Root").GetComponent<RectTransform>();
			m_HornorTitleTextMeshProUGUI = Transform.Find("Root/Flower/HornorTitle").GetComponent<TextMeshProUGUI>();
			m_AllRewardContentTextMeshProUGUI = Transform.Find("Root/AllRewardContent").GetComponent<TextMeshProUGUI>();
			m_AllRewardScrollScrollRect = Transform.Find("Root/AllRewardScroll").GetComponent<ScrollRect>();
			m_YearRewardConfirmButton = Transform.Find("Root/YearRewardConfirm").GetComponent<Button>();
			m_YearConfirmLabelTextMeshProUGUI = Transform.Find("Root/YearRewardConfirm/YearConfirmLabel").GetComponent<TextMeshProUGUI>();
			// The reward template sits outside the scroll under temp and serves only as the source
			// for Instantiate.
			m_RewardPrefabRectTransform = Transform.Find("temp/RewardPrefab").GetComponent<RectTransform>();
		}
        
		/// <summary>
		/// The sub UI group overrides only forward to the base class.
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
