using SecondLife.API;

namespace SecondLife.Data
{
    /// <summary>
    /// 儿童姓名性别
    /// A child's gender and given name, paired.
    /// </summary>
    public struct ChildStruct
    {
        public EnumGender Gender;

        public string FirstName;

        public ChildStruct(EnumGender gender, string firstName)
        {
            Gender = gender;
            FirstName = firstName;
        }
    }
}
