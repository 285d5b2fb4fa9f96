// Stand-in for XLabs.Ioc (XLabs' service locator): the static Resolver over a container, as the app calls it.
using System;

namespace XLabs.Ioc
{
    public interface IResolver
    {
        T Resolve<T>() where T : class;
    }

    public static class Resolver
    {
        private static IResolver _resolver;

        public static bool IsSet => _resolver != null;

        public static void SetResolver(IResolver resolver)
        {
            _resolver = resolver;
        }

        /// <summary>Forgets the resolver (a restart of the app inside one process).</summary>
        public static void ResetResolver()
        {
            _resolver = null;
        }

        public static T Resolve<T>() where T : class
        {
            if (_resolver == null)
                throw new InvalidOperationException("IResolver has not been set. Please set it by calling Resolver.SetResolver(resolver) method.");
            return _resolver.Resolve<T>();
        }
    }
}
