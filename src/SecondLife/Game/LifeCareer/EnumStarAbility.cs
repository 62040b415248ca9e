namespace SecondLife.Game.LifeCareer
{
    /// <summary>
    /// 明星能力
    /// An ability a star's art rests on: the feel for painting (绘画领悟) and for dance (舞姿感悟).
    /// </summary>
    public enum EnumStarAbility
    {
        绘画领悟,
        舞姿感悟,
    }
}
