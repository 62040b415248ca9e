// Stand-in for CatLib.Container.Container: services bound by type, singletons kept, constructors filled from the container.
using System;
using System.Collections.Generic;
using System.Linq;

namespace CatLib.Container
{
    public class Container
    {
        private readonly Dictionary<Type, Func<object>> factories = new Dictionary<Type, Func<object>>();
        private readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();
        private readonly HashSet<Type> building = new HashSet<Type>();

        /// <summary>Binds TService to one TConcrete, made by the first Make and kept until Release.</summary>
        public void Singleton<TService, TConcrete>() where TConcrete : TService
        {
            Singleton<TService>(() => Build(typeof(TConcrete)));
        }

        public void Singleton<TService>(Func<object> factory)
        {
            instances.Remove(typeof(TService));
            factories[typeof(TService)] = factory;
        }

        public void Instance<TService>(object instance)
        {
            instances[typeof(TService)] = instance;
        }

        /// <summary>The bound instance of the service; an unbound concrete class is made fresh each time.</summary>
        public object Make(Type service)
        {
            if (instances.TryGetValue(service, out var instance))
            {
                return instance;
            }
            if (factories.TryGetValue(service, out var factory))
            {
                return instances[service] = factory();
            }
            return Build(service);
        }

        /// <summary>Forgets the service's singleton (disposing it); the next Make builds a new one.</summary>
        public bool Release(Type service)
        {
            if (!instances.TryGetValue(service, out var instance))
            {
                return false;
            }
            instances.Remove(service);
            (instance as IDisposable)?.Dispose();
            return true;
        }

        private object Build(Type concrete)
        {
            if (concrete.IsAbstract || concrete.IsInterface)
            {
                throw new InvalidOperationException("Nothing is bound to " + concrete.FullName);
            }
            if (!building.Add(concrete))
            {
                throw new InvalidOperationException("Circular dependency while making " + concrete.FullName);
            }
            try
            {
                var constructor = concrete.GetConstructors().OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
                if (constructor == null)
                {
                    return Activator.CreateInstance(concrete);
                }
                var arguments = constructor.GetParameters()
                    .Select(p => p.HasDefaultValue && !factories.ContainsKey(p.ParameterType) && !instances.ContainsKey(p.ParameterType)
                        ? p.DefaultValue
                        : Make(p.ParameterType))
                    .ToArray();
                return constructor.Invoke(arguments);
            }
            finally
            {
                building.Remove(concrete);
            }
        }
    }
}
