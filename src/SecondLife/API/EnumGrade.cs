namespace SecondLife.API
{
    /// <summary>
    /// 年级
    /// The school year a student is in, in the order of a school life (every value below University1 is before
    /// university): none, primary 1-6, middle 1-3, high 1-3, repeating the last high year, university 1-4. The
    /// relationship screen names the same years PreSchool, Grade_n, Junior_n, Senior_n, Senior_Repeat and College.
    /// </summary>
    public enum EnumGrade
    {
        NoGrade,
        Primary1,
        Primary2,
        Primary3,
        Primary4,
        Primary5,
        Primary6,
        Middle1,
        Middle2,
        Middle3,
        High1,
        High2,
        High3,
        HighRepeat,
        University1,
        University2,
        University3,
        University4,

        PreSchool = NoGrade,
        Grade_1 = Primary1,
        Grade_2 = Primary2,
        Grade_3 = Primary3,
        Grade_4 = Primary4,
        Grade_5 = Primary5,
        Grade_6 = Primary6,
        Junior_1 = Middle1,
        Junior_2 = Middle2,
        Junior_3 = Middle3,
        Senior_1 = High1,
        Senior_2 = High2,
        Senior_3 = High3,
        Senior_Repeat = HighRepeat,
        College = University1,
    }
}
