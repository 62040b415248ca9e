namespace WingjoyUtility.Runtime
{
    /// <summary>
    /// 单例
    /// The one instance of T, made on first use.
    /// </summary>
    public class Singleton<T> where T : class, new()
    {
        private static T s_Instance;

        public static T Instance => s_Instance ??= new T();
    }
}
