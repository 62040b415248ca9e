/*
 * Binds the travel and arrival widgets of the DestinationWindow prefab to fields, fades the form
 * in when it opens and clears its assets in place when it closes. InstallField must run before any
 * field is read, because every field is filled there by a hierarchy path lookup. The remaining
 * lifecycle overrides only forward to the base form.
 */
using System;
using Cysharp.Threading.Tasks;
using SecondLife.Data;
using SecondLife.Helper;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WingjoyEventSource.Runtime.Abstract;
using static Wingjoy.Framework.Runtime.HotFix.CoreHotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using UI = Wingjoy.Framework.Runtime.HotFix.CoreHotFix.UI;

namespace HotFixUIForm
{
    [UIPrefabName(Name = "DestinationWindow")]
    public class DestinationWindow : UIFormBase
    {
        /// <summary>
        /// Although marked for serialization, each of these references is overwritten in
        /// InstallField by a path lookup, so the prefab's child names decide what they hold, not
        /// inspector assignments.
        /// </summary>
        [SerializeField] private RectTransform m_TraveLingRootRectTransform;
        [SerializeField] private Transform m_BusFxTransform;
        [SerializeField] private Transform m_CarFXTransform;
        [SerializeField] private Transform m_GTrainFXTransform;
        [SerializeField] private Transform m_PlaneFXTransform;
        [SerializeField] private Image m_TravelDirectionIconImage;
        [SerializeField] private TextMeshProUGUI m_TraveLingStartPlaceTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI m_TraveLingDestinationPlaceTextMeshProUGUI;
        [SerializeField] private RectTransform m_ArriveRootRectTransform;
        [SerializeField] private Button m_ConfirmButton;
        [SerializeField] private TextMeshProUGUI m_ConfirmLabelTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI m_ArriveDescTextMeshProUGUI;
        public override void InstallField()
        {
            base.InstallField();
            // Transform.Find returns null for a missing path, so renaming or moving a child in the
            // prefab makes the chained GetComponent throw here.
            m_TraveLingRootRectTransform = Transform.Find("TraveLingRoot").GetComponent<RectTransform>();
            // Calling GetComponent<Transform> on a Transform returns that same transform, so this
            // is equivalent to using the Find result directly.
            m_BusFxTransform = Transform.Find("TraveLingRoot/MidBg/BusFx").GetComponent<Transform>();
            m_CarFXTransform = Transform.Find("TraveLingRoot/MidBg/CarFX").GetComponent<Transform>();
            m_GTrainFXTransform = Transform.Find("TraveLingRoot/MidBg/GTrainFX").GetComponent<Transform>();
            m_PlaneFXTransform = Transform.Find("TraveLingRoot/MidBg/PlaneFX").GetComponent<Transform>();
            m_TravelDirectionIconImage = Transform.Find("TraveLingRoot/TravelDirectionIcon").GetComponent<Image>();
            m_TraveLingStartPlaceTextMeshProUGUI = Transform.Find("TraveLingRoot/TraveLingStartPlace").GetComponent<TextMeshProUGUI>();
            m_TraveLingDestinationPlaceTextMeshProUGUI = Transform.Find("TraveLingRoot/TraveLingDestinationPlace").GetComponent<TextMeshProUGUI>();
            m_ArriveRootRectTransform = Transform.Find("ArriveRoot").GetComponent<RectTransform>();
            m_ConfirmButton = Transform.Find("ArriveRoot/Confirm").GetComponent<Button>();
            m_ConfirmLabelTextMeshProUGUI = Transform.Find("ArriveRoot/Confirm/ConfirmLabel").GetComponent<TextMeshProUGUI>();
            m_ArriveDescTextMeshProUGUI = Transform.Find("ArriveRoot/ArriveDesc").GetComponent<TextMeshProUGUI>();
        }

        /// <summary>
        /// This and the following sub-group overrides add nothing beyond calling the base
        /// implementation.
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

        public override void OnInit(object userData)
        {
            base.OnInit(userData);

        }

        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // OnOpen is async void, so the framework's call returns at this await and does not
            // wait for the fade to finish.
            await UIAnim.ShowFade(GameObject);
        }

        public override void OnClose(object userData, Action closeComplete)
        {
            base.OnClose(userData, closeComplete);
            // Runs only after base.OnClose has been given closeComplete.
            CustomHelper.ClearAssetsInPlace(this);
        }
    }
}
