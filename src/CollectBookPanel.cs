/*
 * Shows the collection book: a scrolling list with one button per table in the achievement
 * database, plus the player's diamond count. OnInit wires the return button and caches the item
 * prefab, the database and the task center. Each OnOpen then rebuilds the list from those cached
 * references, so InitResourceCache must run before RefreshUI. Clicking an entry opens
 * CollectCardsPanel with that table as its user data.
 */
using CatLib;
using Cysharp.Threading.Tasks;
using Wingjoy.Framework.Runtime.UI;
using Wingjoy.Framework.Runtime;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using SecondLife.Helper;
using SecondLife.Game.LifeDatabase;
using SecondLife.Data;
using SecondLife.Data.AchievementTask;
using SecondLife.Game.LifeAchievement;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
namespace HotFixUIForm
{
    /// <summary>
    /// 基础表单面板
    /// </summary>
    [UIPrefabName( Name= "CollectBookPanel")]
    public class CollectBookPanel  : Wingjoy.Framework.Runtime.HotFix.UI.UIFormBase
	{
      
	  [SerializeField]
	  private ScrollRect m_ScrollScrollRect= null;
	  
	  [SerializeField]
	  private Button m_ReturnButton= null;
	  
	  [SerializeField]
	  private TextMeshProUGUI m_DiamondNumTextMeshProUGUI= null;
	  
	  private GameObject achievementUnionItem;
	  private AchievementDatabase achievementDatabase;
	  private AchivementTaskCenter achivementTaskCenter;
	  /// <summary>
	  /// Binds the serialized fields by child path under the panel's Transform. If a child is
	  /// renamed, Find returns null and the GetComponent call after it throws.
	  /// </summary>
	  public override void InstallField()
	  {
		  base.InstallField();
		  
		  m_ScrollScrollRect=Transform.Find("Scroll").GetComponent<ScrollRect>();
		  
		  m_ReturnButton=Transform.Find("Return").GetComponent<Button>();
		  
		  m_DiamondNumTextMeshProUGUI=Transform.Find("DiamindRoot/DiamondNum").GetComponent<TextMeshProUGUI>();
		  
	  }
      #region SubUIGroup
        /// <summary>
        /// 初始化子界面组
        /// </summary>
        /// <param name="userData">参数</param>
        public override void InitSubUIGroup(object userData)
            {
                base.InitSubUIGroup(userData);
			
            }
        /// <summary>
        /// 更新子界面组
        /// </summary>
        public override void UpdateSubUIGroup()
            {
                base.UpdateSubUIGroup();
			
            }
        /// <summary>
        /// 打开子界面组
        /// </summary>
        /// <param name="userData">参数</param>
        public override void OpenSubUIGroup(object userData)
            {
                base.OpenSubUIGroup(userData);
			
            }
        /// <summary>
        /// 关闭子界面组
        /// </summary>
        public override void DisposeSubUIGroup()
            {
                base.DisposeSubUIGroup();
		       
            }
        #endregion
        /// <summary>
        /// 界面初始化时调用
        /// </summary>
        /// <param name="userData">用户自定义数据</param>
        public override void OnInit(object userData)
        {         
            base.OnInit(userData);
            InitBtns();
            InitResourceCache();
        }
        /// <summary>
        /// 界面打开时调用
        /// </summary>
        /// <param name="userData">用户自定义数据</param>
        public override void OnOpen(object userData)
        {
            // The list is rebuilt before the base open runs, so the panel is already filled when
            // the base class shows it.
            RefreshUI();
            base.OnOpen( userData);
        }


        #region 初始化按钮
        private void InitBtns()
        {
            m_ReturnButton.AddReturnListenerWithAudio(() => { CoreHotFix.UI.Close(this); });
        }

        #endregion

        /// <summary>
        /// 初始化资源缓存
        /// </summary>
        void InitResourceCache()
        {
            // Cached once at init. RefreshUI instantiates this prefab once per table on every
            // open.
            achievementUnionItem = DatabaseSet.GetAsset<GameObject>("AchievementUnionItem");
            achievementDatabase = DatabaseSet.GetDatabase<AchievementDatabase>();
            achivementTaskCenter = App.Make<AchivementTaskCenter>();
        }

        #region 刷新UI
        private void RefreshUI()
        {
            // Clears the previous open's entries, so the list is rebuilt from scratch each time.
            m_ScrollScrollRect.content.ClearChilds();
            // The diamond count is read again on each open, so it reflects changes made while the
            // panel was closed.
            m_DiamondNumTextMeshProUGUI.text = achivementTaskCenter.DiamondNum.MoneyFormat();

            //生成完整的卡组列表
            foreach(var achievementUnion in achievementDatabase.Tables)
            {
                var Btn = GameObject.Instantiate(achievementUnionItem, m_ScrollScrollRect.content).GetComponent<Button>();
                Btn.transform.Find("Name").GetComponent<TextMeshProUGUI>().text = achievementUnion.Name;
                // Both tag images get the same icon at 180 by 180. The loads are not awaited, so
                // an entry can appear before its icons arrive.
                CustomHelper.LoadSprite(achievementUnion.Icon, Btn.transform.Find("Mask/UnionBtnTag").GetComponent<Image>(), new Vector2(180, 180)).Forget();
                CustomHelper.LoadSprite(achievementUnion.Icon, Btn.transform.Find("Mask/UnionBtnTag1").GetComponent<Image>(), new Vector2(180, 180)).Forget();
                // The foreach variable is captured per iteration, so each button opens the cards
                // panel for its own table rather than the last one.
                Btn.AddOpenPanelButtonListener(() => { 
                    Debug.Log("点击了" + achievementUnion.Name+"卡组");
                CoreHotFix.UI.Open<CollectCardsPanel>(OpenMode.TopSwitch, achievementUnion);
                });
            }
        }

        #endregion
    }
}
