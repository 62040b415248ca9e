/*
 * Binds every serialized field of the panel by finding child objects under the panel root by path
 * and taking the matching component, so the paths must mirror the prefab hierarchy named by the
 * UIPrefabName attribute. Some nodes, such as PackBg, Display/Scroll, Guide/SlideArea and its
 * Touch child, supply two components to two fields. If a path is missing, Find returns null and
 * the chained GetComponent call throws, so renaming prefab nodes needs matching edits here.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace HotFixUIForm
{
	[Wingjoy.Framework.Runtime.UI.UIPrefabName(Name = "OpenCardPackPanel")]
	public partial class OpenCardPackPanel : Wingjoy.Framework.Runtime.HotFix.UI.UIFormBase
{
		public override void InstallField()
		{
			// Base installation runs first, before any lookup below.
			base.InstallField();
			m_PackBgRectTransform = Transform.Find("PackBg").GetComponent<RectTransform>();
			m_PackBgAnimator = Transform.Find("PackBg").GetComponent<Animator>();
			m_LineDaiAnimator = Transform.Find("PackBg/LineDai").GetComponent<Animator>();
			m_WhiteLightRectTransform = Transform.Find("PackBg/WhiteLight").GetComponent<RectTransform>();
			m_GoldLightRectTransform = Transform.Find("PackBg/GoldLight").GetComponent<RectTransform>();
			m_DisplayRectTransform = Transform.Find("Display").GetComponent<RectTransform>();
			m_LeftImage = Transform.Find("Display/Left").GetComponent<Image>();
			m_RightImage = Transform.Find("Display/Right").GetComponent<Image>();
			m_NameTextMeshProUGUI = Transform.Find("Display/Name").GetComponent<TextMeshProUGUI>();
			m_RarityDescTextMeshProUGUI = Transform.Find("Display/RarityDesc").GetComponent<TextMeshProUGUI>();
			m_IndexRootRectTransform = Transform.Find("Display/IndexRoot").GetComponent<RectTransform>();
			m_PriceLabelTextMeshProUGUI = Transform.Find("Display/PriceLabel").GetComponent<TextMeshProUGUI>();
			m_ScrollRectTransform = Transform.Find("Display/Scroll").GetComponent<RectTransform>();
			m_ScrollScrollRect = Transform.Find("Display/Scroll").GetComponent<ScrollRect>();
			m_SkipButton = Transform.Find("Display/Skip").GetComponent<Button>();
			m_GuideImage = Transform.Find("Guide").GetComponent<Image>();
			m_ArrowImage = Transform.Find("Guide/Arrow").GetComponent<Image>();
			m_SlideAreaOpenCardPackSlideCtrl = Transform.Find("Guide/SlideArea").GetComponent<OpenCardPackSlideCtrl>();
			m_SlideAreaImage = Transform.Find("Guide/SlideArea").GetComponent<Image>();
			m_TouchRectTransform = Transform.Find("Guide/SlideArea/Touch").GetComponent<RectTransform>();
			m_TouchImage = Transform.Find("Guide/SlideArea/Touch").GetComponent<Image>();
			m_ReturnButton = Transform.Find("Guide/Return").GetComponent<Button>();
			// The template cloned once per card in LoadCardsUI; it sits under a temp node rather
			// than in the scroll content.
			m_ContainerRectTransform = Transform.Find("temp/Container").GetComponent<RectTransform>();
		}
	}
}
