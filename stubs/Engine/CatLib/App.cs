// Stand-in for CatLib.App: the static facade over the program's service container.
using System;
using CatLib.Container;

namespace CatLib
{
    public static class App
    {
        private static Container.Container that;

        /// <summary>The container the facade works on; made on first use, replaced by a fresh boot.</summary>
        public static Container.Container That
        {
            get => that ?? (that = new Container.Container());
            set => that = value;
        }

        public static void Singleton<TService, TConcrete>() where TConcrete : TService => That.Singleton<TService, TConcrete>();

        public static void Singleton<TService>(Func<object> factory) => That.Singleton<TService>(factory);

        public static void Instance<TService>(object instance) => That.Instance<TService>(instance);

        public static TService Make<TService>() => (TService)That.Make(typeof(TService));

        public static bool Release<TService>() => That.Release(typeof(TService));
    }
}
