/*
 * Shows one pet's details and the projects of one grooming module, lets the player mark a single
 * project, and confirms it with a dialog that charges the price for the pet's size. OnOpen
 * receives the pet and the module as a key-value pair. Setting the pet refreshes the header and
 * resets the cached module, so a non-null module set next always rebuilds the project list. Each
 * project row gets one price per size tier, derived from the parent's price table, and a click
 * picks the tier that fits the current pet. The choose marks are kept in a list so selection stays
 * exclusive and can be cleared on close.
 */
using DG.Tweening;
using SecondLife.API;
using static SecondLife.Data.Life;
using static SecondLife.Data.LifePlayer;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifePet;
using SecondLife.Helper;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix.UI;

namespace HotFixUIForm.PetGroomingPanelNS
{
    /// <summary>
    /// 子组  类型：ChooseProjectUIGroup
    /// </summary>    
    public class ChooseProjectUIGroup : UIGroupBase
    {
        /// <summary>
        /// Supplies GroomingProjectPriceDic; it is set through BindParent.
        /// </summary>
        [SerializeField] private PetGroomingPanel                       m_Parent;
    
        #region 组件变量
        [SerializeField] private TextMeshProUGUI                        m_PetNameTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI                        m_PetInfoTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI                        m_PetTagTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI                        m_ProjectModuleNameTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI                        m_LvSmallTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI                        m_LvMiddleTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI                        m_LvLargeTextMeshProUGUI;
        [SerializeField] private ScrollRect                             m_ProjectScrollScrollRect;
        [SerializeField] private Button                                 m_SwithPetButton;
        [SerializeField] private Button                                 m_btnDefineButton;
        #endregion
        #region 业务变量
        private PetDatabase                     petDatabase;
        /// <summary>
        /// Row prefab, loaded by name in InitResourceCache and cloned once per project.
        /// </summary>
        private GameObject                      petGroomingItem;

        private PetData                         curPet;
        /// <summary>
        /// The setter reacts only to a different reference; OnPetChanged then refreshes the header
        /// and clears the cached module.
        /// </summary>
        private PetData                         CurPet
        {
            get
            {
                return curPet;
            }
            set
            {
                if (value != curPet) 
                {
                    curPet = value;
                    OnPetChanged();
                }  
            }
        }

        private GameObject                      selectedGroomingItem;

        private PetGrooming                     curPetGrooming;
        private PetGrooming                     CurPetGrooming 
        {
            get 
            {
                return curPetGrooming;
            }
            set 
            {
                // Reopening with the same pet and grooming module skips the rebuild, so the old list and
                // its marks stay as they were; OnClose has already hidden the marks.
                if (value != curPetGrooming) 
                {
                    curPetGrooming = value;
                    OnGroomingProjectsChanged();
                }
            }
        }

        /// <summary>
        /// Number of size labels for the species, 3 or 2, as set by LoadPetInfo.
        /// </summary>
        private int                             tagsNum;

        /// <summary>
        /// One ChooseMark per row, in row order. It is rebuilt together with the rows and used to
        /// keep only one mark shown.
        /// </summary>
        private List<GameObject>                chooseMarkList;

        private Action                          recycleCamCallback;

        #endregion


        /// <summary>
        /// 初始化组件
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            m_PetNameTextMeshProUGUI            = Transform.Find("Top/PetName").GetComponent<TextMeshProUGUI>();
            m_PetInfoTextMeshProUGUI            = Transform.Find("Top/PetInfo").GetComponent<TextMeshProUGUI>();
            m_PetTagTextMeshProUGUI             = Transform.Find("Top/PetTag").GetComponent<TextMeshProUGUI>();
            m_ProjectModuleNameTextMeshProUGUI  = Transform.Find("ProjectModuleName").GetComponent<TextMeshProUGUI>();
            m_LvSmallTextMeshProUGUI            = Transform.Find("ProjectRoot/ListTop/LvSmall").GetComponent<TextMeshProUGUI>();
            m_LvMiddleTextMeshProUGUI           = Transform.Find("ProjectRoot/ListTop/LvMiddle").GetComponent<TextMeshProUGUI>();
            m_LvLargeTextMeshProUGUI            = Transform.Find("ProjectRoot/ListTop/LvLarge").GetComponent<TextMeshProUGUI>();
            m_ProjectScrollScrollRect           = Transform.Find("ProjectRoot/ProjectScroll").GetComponent<ScrollRect>();
            m_SwithPetButton                    = Transform.Find("SwithPet").GetComponent<Button>();
            m_btnDefineButton                   = Transform.Find("btnDefine").GetComponent<Button>();
        }

        /// <summary>
        /// 初始化动态列表子Item
        /// </summary>
        public override void InitSubUIGroup(object userData)
        {
            base.InitSubUIGroup(userData);
        }

        /// <summary>
        /// 更新子Item界面
        /// </summary>
        public override void UpdateSubUIGroup()
        {
            base.UpdateSubUIGroup();
        }

        /// <summary>
        /// 打开子组
        /// </summary>
        public override void OpenSubUIGroup(object userData)
        {
            base.OpenSubUIGroup(userData);
        }

        /// <summary>
        /// 隐藏子组
        /// </summary>
        public override void DisposeSubUIGroup()
        {
            base.DisposeSubUIGroup();
        }
        
        /// <summary>
        /// 关联Parent面板
        /// </summary>
        public virtual void BindParent(PetGroomingPanel parent)
        {
            m_Parent = parent;
        }

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            InitResourceCache();
            BindBtns();
        }

        /// <summary>
        /// userData must be a KeyValuePair of pet and grooming module, or the cast throws. The
        /// define button starts disabled until a project is marked. The pet must be set before the
        /// module, because a new pet clears the cached module and that forces the module setter to
        /// rebuild the rows.
        /// </summary>
        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            m_btnDefineButton.interactable = false;
            var kv = (KeyValuePair<PetData, PetGrooming>)userData;
            CurPet                      = kv.Key;   
            CurPetGrooming              = kv.Value;
        }

        public override void OnClose(object userData)
        {
            base.OnClose(userData);
            // Marks are hidden here and the define button is disabled again in OnOpen, so the two
            // agree after a reopen that keeps the rows.
            ResetAllMark();
            recycleCamCallback?.Invoke();
            recycleCamCallback          = null;
        }

        /// <summary>
        /// Header text for the current pet. The size labels come from GetPetSpeciesLvDesc: three
        /// for dogs and two for cats, so the large label is hidden for a cat. For any other species
        /// the array is null and the labels keep their previous text.
        /// </summary>
        private void LoadPetInfo() 
        {
            m_PetNameTextMeshProUGUI.text = CurPet.Name;
            m_PetInfoTextMeshProUGUI.text = CurPet.GetAgeBreedDesc();
            m_PetTagTextMeshProUGUI.text = GetPetTag();
            var arrayDesc = GetPetSpeciesLvDesc();
            if (arrayDesc != null) 
            {
                tagsNum = arrayDesc.Length;
                m_LvSmallTextMeshProUGUI.text = arrayDesc[0];
                m_LvMiddleTextMeshProUGUI.text = arrayDesc[1];
                m_LvLargeTextMeshProUGUI.gameObject.SetActive(tagsNum == 3);
                if (tagsNum == 3) 
                {
                    m_LvLargeTextMeshProUGUI.text = arrayDesc[2];
                }
            }
        }

        private void LoadGroomingProjects()
        {
            // The mark list is cleared together with the row children so its entries line up with
            // the new rows.
            chooseMarkList.Clear();
            CustomHelper.ClearChilds(m_ProjectScrollScrollRect.content);
            m_ProjectModuleNameTextMeshProUGUI.text = CurPetGrooming.Name;
            
            foreach (var project in CurPetGrooming.PetGroomingProjects) 
            {
                var itemButton                      = UnityEngine.Object.Instantiate(petGroomingItem,m_ProjectScrollScrollRect.content).GetComponent<Button>();

                itemButton.transform.Find("Name").GetComponent<TextMeshProUGUI>().text = project.Name;
                #region 价格设置
                // The base price is read from the parent's table by project GUID, so a project
                // missing from it makes the dictionary indexer throw. Example: a dog project with
                // DifferentPriceBySize and a base of 100 yields 100, 150 and 200.
                var priceInts                       = GetProjectPrice(project.DifferentPriceBySize, m_Parent.GroomingProjectPriceDic[project.GUID]);
                
                var priceText                       = itemButton.transform.Find("LvSmallPrice").GetComponent<TextMeshProUGUI>();
                // Each of the three price columns is shown only when the array has a value for it,
                // so a cat's two prices leave the large column hidden.
                priceText.gameObject.SetActive(priceInts.Length != 0);
                if (priceInts.Length != 0) 
                {
                    priceText.text                  = priceInts[0].MoneyFormat();
                }
                
                priceText                           = itemButton.transform.Find("LvMiddlePrice").GetComponent<TextMeshProUGUI>();
                priceText.gameObject.SetActive(priceInts.Length > 1);
                if (priceInts.Length > 1)
                {
                    priceText.text                  = priceInts[1].MoneyFormat();
                }

                priceText                           = itemButton.transform.Find("LvLargePrice").GetComponent<TextMeshProUGUI>();
                priceText.gameObject.SetActive(priceInts.Length > 2);
                if (priceInts.Length > 2)
                {
                    priceText.text                  = priceInts[2].MoneyFormat();
                }
                #endregion
                var itemMark                        = itemButton.transform.Find("ChooseMark").gameObject;
                chooseMarkList.Add(itemMark);
                
                itemButton.onClick.RemoveAllListeners();
                itemButton.AddListenerWithAudio(()=> 
                {
                    // The tier index is worked out at click time from CurPet. For a medium dog
                    // this passes the second price, 150 in the example above.
                    OnGroomingProjectItemClick(priceInts[GetCurPetPriceIndex()], project, itemMark);
                });
            }


        }

        /// <summary>
        /// 宠物发生了改变
        /// </summary>
        private void OnPetChanged()
        {
            LoadPetInfo();
            // This writes the field rather than the property, so no rebuild runs here; the next
            // CurPetGrooming assignment then differs from null and rebuilds.
            curPetGrooming = null;
        }

        /// <summary>
        /// 宠物美容项目列表发生了改变
        /// </summary>
        private void OnGroomingProjectsChanged()
        {
            LoadGroomingProjects();
        }

        /// <summary>
        /// A dog uses its breed's PetSize as the index, so the enum values must follow the 0, 1, 2
        /// order of the price and label arrays. A cat always uses the first price, and any other
        /// species logs an error and also falls back to 0.
        /// </summary>
        private int GetCurPetPriceIndex() 
        {
            var speciesName                     = petDatabase.FindSpecies(CurPet.SpeciesId).Name;
            var petBreed                        = petDatabase.FindPetBreed(CurPet.SpeciesId, CurPet.BreedId);
            switch (speciesName)
            {
                case "狗":
                    return (int)petBreed.PetSize;
                case "猫":
                    return 0;
                default:
                    Debug.LogError("请拓展" + speciesName + "的标签枚举");
                    return 0;
            }
        }

        /// <summary>
        /// For a dog the tag is the size label at the breed's PetSize index, the same tier
        /// GetCurPetPriceIndex picks for the price. The other branches return fixed text, or null
        /// after logging an error.
        /// </summary>
        private string GetPetTag() 
        {
            var speciesName                     = petDatabase.FindSpecies(CurPet.SpeciesId).Name;
            var descStrs                        = GetPetSpeciesLvDesc();
            switch (speciesName)
            {
                case "狗":
                    var petBreed                = petDatabase.FindPetBreed(CurPet.SpeciesId, CurPet.BreedId);
                    return descStrs[(int)petBreed.PetSize];
                case "猫":
                    return "逻辑待补充";
                default:
                    Debug.LogError("请拓展" + speciesName + "的标签枚举");
                    return null;
            }
        }

        /// <summary>
        /// A new array is built on each call. Its length, 3 for dogs and 2 for cats, sets how many
        /// size columns LoadPetInfo shows.
        /// </summary>
        private string[] GetPetSpeciesLvDesc() 
        {
            var speciesName = petDatabase.FindSpecies(CurPet.SpeciesId).Name;
            if (speciesName == "狗") 
            {
                return new string[]{"小型犬", "中型犬", "大型犬"};
            }
            else if (speciesName == "猫") 
            {
                return new string[] { "短毛", "长毛" };
            }
            return null;
        }

        /// <summary>
        /// Returns one price per size tier, in the same order as the labels. With needLv, a dog's
        /// middle price is 1.5 times the base truncated to int (101 gives 151) and its large price
        /// is twice the base; a cat's second price is twice the base. Without needLv every tier
        /// gets the base price. Other species log an error and get null.
        /// </summary>
        private int[] GetProjectPrice(bool needLv, int originPrice) 
        {
            var speciesName = petDatabase.FindSpecies(CurPet.SpeciesId).Name;
            switch (speciesName)
            {
                case "狗":
                    if (needLv) 
                    {
                        var midPrice = (int)(originPrice * 1f * 1.5f);
                        var highPrice = originPrice * 2;
                        return new int[]{originPrice, midPrice,highPrice};
                    }
                    else
                    {
                        return new int[]{originPrice, originPrice, originPrice};
                    }
                case "猫":
                    if (needLv)
                    {
                        var highPrice = originPrice * 2;
                        return new int[] { originPrice, highPrice };
                    }
                    else
                    {
                        return new int[] { originPrice, originPrice };
                    }
                default:
                    Debug.LogError("请拓展" + speciesName + "的价格枚举");
                    return null;
            }
        }

        /// <summary>
        /// Hides every mark of the current rows without touching the define button.
        /// </summary>
        private void ResetAllMark() 
        {
            foreach (var mark in chooseMarkList) 
            {
                mark.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Must run in OnInit before any opening, since LoadGroomingProjects and ResetAllMark use
        /// the list and the prefab.
        /// </summary>
        private void InitResourceCache() 
        {
            petDatabase                         = DatabaseSet.GetDatabase<PetDatabase>();
            petGroomingItem                     = DatabaseSet.GetAsset<GameObject>("PetGroomingItem");
            chooseMarkList                      = new();
        }

        private void BindBtns() 
        {
            // Clearing first keeps a repeated bind from adding a second close handler.
            m_SwithPetButton.onClick.RemoveAllListeners();
            m_SwithPetButton.AddListenerWithAudio(OnSwitchPetClick);
        }

        private void OnSwitchPetClick()
        {
            Close(null, null);
        }

        /// <summary>
        /// Gives single selection with toggling: the clicked mark is shown unless it was already
        /// shown, and every other mark is hidden. select records the clicked mark's new state and
        /// enables or disables the define button. Example: clicking a row that is already marked
        /// hides its mark and disables the button.
        /// </summary>
        private void OnGroomingProjectItemClick(int price, PetGroomingProject project, GameObject mark) 
        {
            bool select = false;
            //设置Mark
            foreach (var itemMark in chooseMarkList) 
            {
                bool sameMark = (itemMark == mark);
                if(itemMark == mark) 
                {
                    // At the clicked mark's own turn, its state has not yet been changed in this
                    // pass, so this reads the state from before the click.
                    select = (sameMark && !mark.activeSelf);
                } 
                itemMark.SetActive(sameMark && !mark.activeSelf);
            }
            //设置按钮交互
            m_btnDefineButton.interactable  = select;            
            //设置按钮点击事件
            m_btnDefineButton.onClick.RemoveAllListeners();
            // The listener is replaced on every row click so it holds this row's price and
            // project; listeners from earlier rows are dropped.
            m_btnDefineButton.AddListenerWithAudio(() => 
            {
                DialogFactory.Dialog()
                .SetTitle($"{Constant.LocStr.PetGrooming}")
                .AddText(string.Format(CoreMain.Loc.GS("[Pet.ChoseGroming]"), (price).MoneyFormat(), CurPet.Name, project.Name))
                .AddOption($"{Constant.LocStr.OK}",()=> {
                    // The year behavior for this player and pet is recorded, and the group closed,
                    // only when PetHadGrooming returns true. Otherwise the group stays open with
                    // the row still marked.
                    if (PetHadGrooming(SelfPlayer, price, CurPet.Id, CurPetGrooming, project))
                    {
                        CurrentLife.TriggerBehavior(string.Format(Constant.YearBehavior.PetHadGroomingFormat, SelfPlayer.ID, CurPet.Id));
                        Close(null, null);
                    }
                })
                .AddOption($"{Constant.LocStr.LetMeThink}", null)
                .Show();
            });
        }
    }
}
