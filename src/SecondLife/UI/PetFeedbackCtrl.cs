using System;
using SecondLife.Game.LifePet;
using UnityEngine;
using UnityEngine.EventSystems;
using static SecondLife.Data.LifePlayer;

namespace SecondLife.UI
{
    /// <summary>
    /// 宠物触摸反馈
    /// The touch area over a pet's model: a tap above its middle touches the head, lower down the body; a second
    /// tap within DoubleTapTime of the first is a double tap. Each touch goes to the callback the panel set.
    /// </summary>
    public class PetFeedbackCtrl : MonoBehaviour, IPointerClickHandler
    {
        public const float DoubleTapTime = 0.3f;

        private PetData m_Pet;

        private Action<EnumFeedbackInvoke, EnumPetModelPart> m_OnFeedback;

        private float m_LastTapTime = float.MinValue;

        /// <summary>Takes the touches of this pet to the callback.</summary>
        public void InitComponent(PetData pet, Action<EnumFeedbackInvoke, EnumPetModelPart> onFeedback)
        {
            m_Pet = pet;
            m_OnFeedback = onFeedback;
            m_LastTapTime = float.MinValue;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (m_OnFeedback == null)
            {
                return;
            }
            var invoke = Time.time - m_LastTapTime <= DoubleTapTime ? EnumFeedbackInvoke.Double : EnumFeedbackInvoke.Single;
            m_LastTapTime = invoke == EnumFeedbackInvoke.Double ? float.MinValue : Time.time;
            var part = eventData.position.y > transform.position.y ? EnumPetModelPart.Head : EnumPetModelPart.Body;
            m_OnFeedback(invoke, part);
        }
    }
}
