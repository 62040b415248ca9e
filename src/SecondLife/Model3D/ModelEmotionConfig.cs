namespace SecondLife.Model3D
{
    /// <summary>
    /// 表情配置
    /// An emotion as a model of this gender shows it (GUID names the animation), and how it is shown.
    /// </summary>
    public class ModelEmotionConfig
    {
        public string GUID;

        public SecondLife.API.EnumGender Gender;

        public EnumModelEmotionType EmotionType;

        public EnumModelEmotionUse Use;
    }
}
