using System.Linq;
using SecondLife.API;
using WingjoyEventSource.Runtime.API;
using WingjoyEventSource.Runtime.Implement;

namespace SecondLife.Data
{
    /// <summary>
    /// 人生仪表盘
    /// Reads the life of the repository's world (the saved one, before Life.Load takes it up).
    /// </summary>
    public class LifeDashboard : ILifeDashboard
    {
        private readonly Repository m_Repository;

        public LifeDashboard(IRepository repository)
        {
            m_Repository = (Repository)repository;
        }

        public int PlayerID => WorldLife?.PlayerID ?? 0;

        public int GameTime => WorldLife?.GameTime ?? 0;

        public bool IsDebug { get; set; }

        private Life WorldLife => m_Repository.GetAll<Life>().FirstOrDefault();
    }
}
