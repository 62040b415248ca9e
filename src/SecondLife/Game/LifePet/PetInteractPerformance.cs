namespace SecondLife.Game.LifePet
{
    /// <summary>
    /// 宠物互动表现
    /// The animation a pet answers a touch of one kind on one part of its body with.
    /// </summary>
    public class PetInteractPerformance
    {
        public EnumFeedbackInvoke Invoke;

        public EnumPetModelPart Part;

        public string Anim;
    }
}
