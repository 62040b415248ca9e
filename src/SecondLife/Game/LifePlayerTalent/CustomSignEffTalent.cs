namespace SecondLife.Game.LifePlayerTalent
{
    /// <summary>
    /// 签到天赋奖励
    /// A sign-in reward that gives a talent: a star body or an omen, by its ID.
    /// </summary>
    public class CustomSignEffTalent
    {
        public bool IsBigTalent;

        public string TalentGuid;
    }
}
