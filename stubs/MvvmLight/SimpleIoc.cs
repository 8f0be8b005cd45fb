// Stand-in for GalaSoft.MvvmLight.Ioc.SimpleIoc (MvvmLight is not served): a container that creates each
// registered class once, through its public constructor, and serves it as CommonServiceLocator's IServiceLocator.
using CommonServiceLocator;

namespace GalaSoft.MvvmLight.Ioc
{
    public class SimpleIoc : ServiceLocatorImplBase
    {
        public static SimpleIoc Default { get; } = new SimpleIoc();

        private readonly Dictionary<Type, Type> _classes = new Dictionary<Type, Type>();
        private readonly Dictionary<Type, object> _instances = new Dictionary<Type, object>();
        private readonly object _lock = new object();

        public void Register<TInterface, TClass>() where TClass : class, TInterface
        {
            lock (_lock)
            {
                _classes[typeof(TInterface)] = typeof(TClass);
            }
        }

        public void Register<TClass>() where TClass : class
        {
            Register<TClass, TClass>();
        }

        public bool IsRegistered<T>()
        {
            lock (_lock)
            {
                return _classes.ContainsKey(typeof(T));
            }
        }

        protected override object DoGetInstance(Type serviceType, string key)
        {
            lock (_lock)
            {
                if (_instances.TryGetValue(serviceType, out var instance))
                {
                    return instance;
                }
                if (!_classes.TryGetValue(serviceType, out var type))
                {
                    throw new ActivationException("Type not found in cache: " + serviceType.FullName);
                }
                instance = Activator.CreateInstance(type);
                _instances[serviceType] = instance;
                return instance;
            }
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            return new[] { DoGetInstance(serviceType, null) };
        }
    }
}
