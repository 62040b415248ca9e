/*
 * Runs a scripted wedding scene as a UI panel: opening takes a partner and a place id, sets the
 * background and music, builds a 3D scene with both characters in wedding clothes, and renders it
 * through a camera into a raw image. A typed dialogue then plays in which the host and the two
 * spouses speak in turn, and the player's side waits on an agree or refuse button. Agreement
 * marries the pair, writes a history record and shows a result dialog. Refusal writes a failure
 * record and marks the refusal. Both outcomes close all UI, reopen the main canvas, restore the
 * characters' clothes and placement, and release the instantiated scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.UI;
using CatLib;
using SecondLife.API;
using CatLib.EventDispatcher;
using SecondLife.UI;
using SecondLife.Game.LifeDatabase;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Data;
using SecondLife.Game.LifeModel;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeEvent;
using TMPro;
using SecondLife.Model3D;
using SecondLife.Game.LifeStickers;
using Cysharp.Threading.Tasks;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;
using Wingjoy.Framework.Runtime.HotFix.UI;
using SecondLife.Helper;
using static Wingjoy.Framework.Runtime.CoreMain;

namespace HotFixUIForm
{
    [UIPrefabName(Name = "WeddingPanel")]
    public partial class WeddingPanel : UIFormBase
    {

        #region LifeInspectorField


        [SerializeField] private RawImage m_ModelAreaRawImage = null;

        [SerializeField] private Button m_AgreeButton = null;

        [SerializeField] private Button m_RefuseButton = null;

        [SerializeField] private Image m_WeddingMcTalkImage = null;

        [SerializeField] private TextMeshProUGUI m_WeddingMcTalkLabelTextMeshProUGUI = null;

        [SerializeField] private Image m_ManTalkImage = null;

        [SerializeField] private TextMeshProUGUI m_ManTalkLabelTextMeshProUGUI = null;

        [SerializeField] private Image m_WomanTalkImage = null;

        [SerializeField] private TextMeshProUGUI m_WomanTalkLabelTextMeshProUGUI = null;



        #endregion



        #region LifeMembers



        /// <summary>
        /// 结婚的对象
        /// </summary>
        private LifePlayer marrigePlayer = null;

        /// <summary>
        /// 全局图集
        /// </summary>
        private SpriteAtlas generalAtlas = null;

        /// <summary>
        /// 举办婚礼的城市
        /// </summary>
        private int weddingCityId = 0;

        /// <summary>
        /// 最大参加婚礼人数
        /// </summary>
        private int weddingPeople = 0;

        /// <summary>
        /// 婚礼背景
        /// </summary>
        private Sprite weddingSprite = null;

        /// <summary>
        /// 自己的模型
        /// </summary>
        private ModelData selfModelData = null;

        /// <summary>
        /// 配偶的模型
        /// </summary>
        private ModelData marrigeModelData = null;

        /// <summary>
        /// 婚礼场景实例
        /// </summary>
        private GameObject prefabIns = null;

        #endregion



        #region LifeMethods



        /// <summary>
        /// Binds each serialized field by finding a child by path and taking its component. The
        /// paths must match the prefab hierarchy: a missing child makes Find return null, and the
        /// GetComponent call on it then throws.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            #region LifeInspectorFieldInstall

            m_ModelAreaRawImage = Transform.Find("ModelArea").GetComponent<RawImage>();

            m_AgreeButton = Transform.Find("Agree").GetComponent<Button>();

            m_RefuseButton = Transform.Find("Refuse").GetComponent<Button>();

            m_WeddingMcTalkImage = Transform.Find("WeddingMcTalk").GetComponent<Image>();

            m_WeddingMcTalkLabelTextMeshProUGUI = Transform.Find("WeddingMcTalk/WeddingMcTalkLabel").GetComponent<TextMeshProUGUI>();

            m_ManTalkImage = Transform.Find("ManTalk").GetComponent<Image>();

            m_ManTalkLabelTextMeshProUGUI = Transform.Find("ManTalk/ManTalkLabel").GetComponent<TextMeshProUGUI>();

            m_WomanTalkImage = Transform.Find("WomanTalk").GetComponent<Image>();

            m_WomanTalkLabelTextMeshProUGUI = Transform.Find("WomanTalk/WomanTalkLabel").GetComponent<TextMeshProUGUI>();



            #endregion

        }

        /// <summary>
        /// These sub-group hooks only forward to the base class and add nothing of their own.
        /// </summary>
        public override void InitSubUIGroup(object userData)
        {
            base.InitSubUIGroup(userData);
            #region LifeUIFormInitSubUIGroup


            #endregion

        }

        public override void UpdateSubUIGroup()
        {
            base.UpdateSubUIGroup();
            #region LifeUIFormUpdateSubUIGroup


            #endregion

        }

        public override void OpenSubUIGroup(object userData)
        {
            base.OpenSubUIGroup(userData);
            #region LifeUIFormOpenSubUIGroup


            #endregion

        }

        public override void DisposeSubUIGroup()
        {
            base.DisposeSubUIGroup();
            #region LifeUIFormDisposeSubUIGroup


            #endregion

        }

        /// <summary>
        /// 婚礼场景数据库
        /// </summary>
        WeddingDatabase weddingDatabase
        {
            // Looked up again on every access rather than cached, so each use reads what the
            // database set currently returns.
            get => DatabaseSet.GetDatabase<WeddingDatabase>();
        }

        /// <summary>
        /// 音效播放器
        /// </summary>
        AudioManager audioManager
        {
            get => App.Make<AudioManager>();
        }

        public override void OnInit(object userData)
        {
            // The atlas is loaded once here and read by ChangeBg on every open, so OnInit must
            // have run before OnOpen.
            base.OnInit(userData);
            // 初始数据流程
            generalAtlas = DatabaseSet.GetAsset<SpriteAtlas>("GeneralAtlas");
        }

        public async override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // userData must be a List<object> laid out as [0] the partner LifePlayer, [1] the
            // wedding place id and [2] the guest scope. A different type or order throws on the
            // casts below.
            InitWeddingScene((List<object>)userData);
            // InitWeddingScene has to run first, because InitModelScene builds the partner model
            // from marrigePlayer; the fade waits until both models and the render texture are
            // ready.
            await UIAnim.ShowFade(GameObject, InitModelScene());
            // The dialogue is started without being awaited, so OnOpen returns once the fade
            // finishes and the scene runs on until an outcome method closes the panel.
            WeddingPorcedure().Forget();
        }

        public override void OnClose(object userData, Action closeComplete)
        {
            base.OnClose(userData, closeComplete);
            audioManager.PlayBGMusic(false);
            // The self model is only deactivated here, not released.
            selfModelData.Root.gameObject.SetActive(false);
            CustomHelper.ClearAssetsInPlace(this);
        }

        /// <summary>
        /// 初始婚礼场景
        /// </summary>
        void InitWeddingScene(List<object> data)
        {
            // Element 0 is taken as the partner and element 1 as the place id; no other element is
            // read in this method.
            marrigePlayer = (LifePlayer)data[0];
            ChangeBg((int)data[1]);

            //根据性别播放不同的背景音乐
            audioManager.Play(LifePlayer.SelfPlayer.Gender == EnumGender.Male ? EnumSfxAudio.MaleOfficialWedding : EnumSfxAudio.FemaleOfficialWedding);

            // All three speech bubbles start hidden and empty; WeddingPorcedure shows each one
            // just before text is typed into it.
            m_WeddingMcTalkImage.gameObject.SetActive(false);
            m_WeddingMcTalkLabelTextMeshProUGUI.text = string.Empty;
            m_ManTalkImage.gameObject.SetActive(false);
            m_ManTalkLabelTextMeshProUGUI.text = string.Empty;
            m_WomanTalkImage.gameObject.SetActive(false);
            m_WomanTalkLabelTextMeshProUGUI.text = string.Empty;
        }

        /// <summary>
        /// 改变背景
        /// </summary>
        /// <param name="placeId"></param>
        void ChangeBg(int placeId)
        {
            // Ids 1 to 4 each pick a background sprite; for any other id no case assigns anything,
            // and the field keeps what it held before, which is null on a first open.
            switch (placeId)
            {
                case 1: //教堂
                    weddingSprite = generalAtlas.GetSprite("Img_WeddingBg_Church");
                    break;
                case 2:
                    weddingSprite = generalAtlas.GetSprite("Img_WeddingBg_Gymnasium");
                    break;
                case 3:
                    weddingSprite = generalAtlas.GetSprite("Img_WeddingBg_Church");
                    break;
                case 4:
                    weddingSprite = generalAtlas.GetSprite("Img_WeddingBg_Hotel");
                    break;
            }
            // The sprite goes onto the Image on the panel's own root object, not onto the model
            // area.
            GameObject.GetComponent<Image>().sprite = weddingSprite;
        }

        /// <summary>
        /// 换回结婚对象之前的衣服
        /// </summary>
        async UniTask ReplacePreCloth()
        {
            // Both start as the self player, then the lover replaces the side opposite the self
            // player's gender, e.g. a female self player stays the wife and her lover becomes the
            // husband.
            LifePlayer pHus = LifePlayer.SelfPlayer;
            LifePlayer pWife = LifePlayer.SelfPlayer;

            if (LifePlayer.SelfPlayer.Gender == EnumGender.Female)
            {
                pHus = LifePlayer.SelfPlayer.Lover;
            }
            else
            {
                pWife = LifePlayer.SelfPlayer.Lover;
            }

            // Both models come from ModelFactory without a parent and get their wedding clothing
            // hidden; the lover is read from SelfPlayer.Lover, so that link has to be set when
            // this runs.
            var hus = await ModelFactory.GetUIModel(pHus);
            hus.HideSpecialCloth(EnumAvatarUsage.marry);

            var wife = await ModelFactory.GetUIModel(pWife);
            wife.HideSpecialCloth(EnumAvatarUsage.marry);
        }

        /// <summary>
        /// 初始模型场景
        /// </summary>
        async UniTask InitModelScene()
        {
            // The scene prefab is instantiated under the shared 3D root, and both models are
            // created as its children; ResetModel later moves the partner back out before the
            // instance is released.
            prefabIns = await Addressables.InstantiateAsync(weddingDatabase.Prefab, CustomHelper.MonoBridge.Root3D);
            selfModelData = await ModelFactory.GetUIModel(LifePlayer.SelfPlayer, prefabIns.transform);
            // Places and rotates the model from the database entry for this player; the model data
            // is passed by ref, so the call may replace the reference held in the field.
            weddingDatabase.SetPosRotation(LifePlayer.SelfPlayer, ref selfModelData);
            await selfModelData.SetSpecialCloth(EnumAvatarUsage.marry);
            selfModelData.DoEmotion(EnumModelEmotionType.Motion3, false);

            marrigeModelData = await ModelFactory.GetUIModel(marrigePlayer, prefabIns.transform);
            weddingDatabase.SetPosRotation(marrigePlayer, ref marrigeModelData);
            await marrigeModelData.SetSpecialCloth(EnumAvatarUsage.marry);
            marrigeModelData.DoEmotion(EnumModelEmotionType.Motion3, false);

            // The scene's camera is looked up at child path Camera, and its target texture is what
            // the raw image shows; a camera without a target texture leaves the image with null.
            var cam = prefabIns.transform.Find("Camera").GetComponent<Camera>();
            m_ModelAreaRawImage.texture = cam.targetTexture;
        }

        /// <summary>
        /// 节婚礼流程
        /// </summary>
        async UniTask WeddingPorcedure()
        {

            // The self player's gender picks the script: a male self player answers first, and a
            // female self player answers after the partner has already said yes.
            bool isMale = LifePlayer.SelfPlayer.Gender == EnumGender.Male ? true : false;

            await WeddingMcTalk(isMale);
            await UniTask.Delay(1000);

            if (isMale)
            {
                m_AgreeButton.gameObject.SetActive(true);
                m_RefuseButton.gameObject.SetActive(true);
                // WhenAny returns the index of the first task to finish, so 0 means Agree was
                // clicked first and 1 means Refuse.
                var isIDo = await UniTask.WhenAny(m_AgreeButton.OnClickAsync(), m_RefuseButton.OnClickAsync());
                m_AgreeButton.gameObject.SetActive(false);
                m_RefuseButton.gameObject.SetActive(false);
                m_ManTalkImage.gameObject.SetActive(true);

                if (isIDo == 0)
                {
                    await UIComponetHelper.DoTypeWriterEffect(m_ManTalkLabelTextMeshProUGUI, Loc.GS("[Wedding.IDo]"));
                    // Passing false makes the host address the partner next, and in this branch
                    // the partner always answers yes.
                    await WeddingMcTalk(false);
                    await UniTask.Delay(1000);
                    m_WomanTalkImage.gameObject.SetActive(true);


                    await UIComponetHelper.DoTypeWriterEffect(m_WomanTalkLabelTextMeshProUGUI, Loc.GS("[Wedding.IDo]"));

                    await UniTask.Delay(1000);

                    // The outcome runs without being awaited; this method ends here, and the
                    // outcome method closes the panel.
                    MarrigeSuccess().Forget();
                }
                else
                {
                    await UIComponetHelper.DoTypeWriterEffect(m_ManTalkLabelTextMeshProUGUI, "我拒绝");
                    MarrigeFail().Forget();
                }
            }
            else
            {
                // Here the partner, shown in the man's bubble, says yes before the host turns to
                // the self player.
                m_ManTalkImage.gameObject.SetActive(true);
                await UIComponetHelper.DoTypeWriterEffect(m_ManTalkLabelTextMeshProUGUI, Loc.GS("[Wedding.IDo]"));
                await WeddingMcTalk(true);
                await UniTask.Delay(1000);

                m_AgreeButton.gameObject.SetActive(true);
                m_RefuseButton.gameObject.SetActive(true);
                var isIDo = await UniTask.WhenAny(m_AgreeButton.OnClickAsync(), m_RefuseButton.OnClickAsync());
                m_AgreeButton.gameObject.SetActive(false);
                m_RefuseButton.gameObject.SetActive(false);
                // The self player's answer is typed into the woman's bubble, whichever button was
                // pressed.
                m_WomanTalkImage.gameObject.SetActive(true);
                if (isIDo == 0)
                {
                    await UIComponetHelper.DoTypeWriterEffect(m_WomanTalkLabelTextMeshProUGUI, Loc.GS("[Wedding.IDo]"));
                    MarrigeSuccess().Forget();
                }
                else
                {
                    await UIComponetHelper.DoTypeWriterEffect(m_WomanTalkLabelTextMeshProUGUI, "我拒绝");
                    MarrigeFail().Forget();
                }

            }
        }

        /// <summary>
        /// 婚礼主持人对白
        /// </summary>
        async UniTask WeddingMcTalk(bool isSelf)
        {
            // The flag chooses between the self player and the partner. The format gets four
            // arguments: the full name, the gender-based form of address, and the third-person
            // word twice.
            m_WeddingMcTalkImage.gameObject.SetActive(true);
            var person = isSelf ? LifePlayer.SelfPlayer : marrigePlayer;
            var thirdStr = person.Gender.GetThirdStr(true);
            await UIComponetHelper.DoTypeWriterEffect(m_WeddingMcTalkLabelTextMeshProUGUI, string.Format(Loc.GS("[WeddingMcTalkFormat]"), person.FullName, person.Gender.GetGenderResoectDesc(), thirdStr, thirdStr));
        }

        /// <summary>
        /// 结婚成功逻辑
        /// </summary>
        async UniTask MarrigeSuccess()
        {
            // Waits 1.5 seconds after the last typed line before changing any state.
            await UniTask.Delay(TimeSpan.FromSeconds(1.5));
            // Marriage is called only for a non-null partner; a null lover afterwards is logged,
            // and the method carries on.
            if (marrigePlayer != null)
            {
                LifePlayer.Marriage(marrigePlayer);
            }

            if(LifePlayer.SelfPlayer.Lover == null)
            {
                Debug.LogError("结婚对象数据为空");
            }

            var loverModel = await ModelFactory.GetUIModel(LifePlayer.SelfPlayer.Lover);

            var dialog = DialogFactory
                .Dialog(EnumDialogType.Normal, EnumDialogStyle.LittleHead).SetTitle(Loc.GS("[WeddingPanel.WeddingTitle]"));
            dialog.AddText($"<b>{string.Format(Loc.GS("[WeddingPanel.WeddingDes]"), LifePlayer.SelfPlayer.FullName, LifePlayer.SelfPlayer.Lover.FullName)}</b>", TextAlignmentOptions.Center);
            // Restoring the clothes and releasing the scene happen in the OK option callback, not
            // in this method's own flow.
            dialog.AddHeadRawImageAfterTitle(loverModel, selfModelData)
                .AddOption(Constant.LocStr.OK, () =>
                {
                    ReplacePreCloth().Forget();
                    ResetModel();
                })
                .Show(EnumDialogPriorityType.Normal, null, EnumSfxAudio.GradSure);

            //添加历史记录
            var birthDescriptionDatabase = DatabaseSet.GetDatabase<BirthDescriptionDatabase>();
            // The history text is a random marriage description, formatted with the partner's full
            // name as argument 0.
            Life.CurrentLife.HistoryRecordAdd(string.Format(CustomHelper.GetRandomElement(birthDescriptionDatabase.MarriageDescription, null, false), marrigePlayer.FullName), EnumDecsribeStyle.Normal, EnumStickersUse.Marriage);

            // Hides the current item through the event dispatcher, then closes every form, this
            // one included, and opens the main canvas on top.
            App.Make<IEventDispatcher>().Raise(DialogObjectExtensions.HideCurrentItemEvent, null, null);

            CoreHotFix.UI.CloseAll();
            CoreHotFix.UI.Open<MainCanvasPanel>(OpenMode.TopSwitch);
        }

        /// <summary>
        /// 结婚失败逻辑
        /// </summary>
        /// <returns></returns>
        async UniTaskVoid MarrigeFail()
        {
            await UniTask.Delay(TimeSpan.FromSeconds(1.5));

            // Unlike the success path, clothes and models are restored at once, before the UI is
            // closed.
            ReplacePreCloth().Forget();
            ResetModel();

            CoreHotFix.UI.CloseAll();
            CoreHotFix.UI.Open<MainCanvasPanel>(OpenMode.TopSwitch);

            App.Make<IEventDispatcher>().Raise(DialogObjectExtensions.HideCurrentItemEvent, null, null);

            // The failure dialog is shown only after the main canvas has been opened.
            DialogFactory
                .Dialog(EnumDialogType.NoHead).SetTitle(Loc.GS("[WeddingPanel.WeddingSceneTitle]"))
                .AddText(Loc.GS("[WeddingPanel.WeddingSceneDes]"), false)
                .Show(EnumDialogPriorityType.Normal, null, EnumSfxAudio.GradSure);

            string failDescription = CustomHelper.GetRandomElement(DatabaseSet.GetDatabase<BirthDescriptionDatabase>().MarriageFailDescription, null, false);
            // Placeholders are replaced as plain text rather than through string.Format, so {0}
            // becomes the partner's full name and {1} its GenderProxy. A description lacking
            // either placeholder is left as it is, and other braces do not throw.
            failDescription = failDescription.Replace("{0}", marrigePlayer.FullName);
            failDescription = failDescription.Replace("{1}", marrigePlayer.GenderProxy);

            //添加历史记录
            Life.CurrentLife.HistoryRecordAdd(failDescription, EnumDecsribeStyle.Normal);

            // Marks the refusal for the self player after the history entry has been written.
            LifePlayer.RefuseMarrige(LifePlayer.SelfPlayer);
        }

        /// <summary>
        /// 重置模型租
        /// </summary>
        void ResetModel()
        {
            // The self model is only reset in place. The partner model is moved under the 3D root
            // before the prefab instance is released, because releasing an instance destroys it
            // together with every child still under it.
            selfModelData.ResetPosition();
            marrigeModelData.Root.SetParent(App.Make<MonoBridge>().Root3D);
            marrigeModelData.ResetPosition();
            Addressables.ReleaseInstance(prefabIns);
            // Raises ResetMainModelTransform through the life event dispatcher once the scene
            // instance has been released.
            CustomHelper.LifeEventDispatcherRaiseEvent(Constant.UIMsg.ResetMainModelTransform);
        }



        #endregion
    }
}
