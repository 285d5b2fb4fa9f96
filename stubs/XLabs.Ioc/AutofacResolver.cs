// Stand-in for XLabs.Ioc.Autofac: a Resolver over an Autofac container; an unregistered type resolves to null.
using Autofac;

namespace XLabs.Ioc.Autofac
{
    public class AutofacResolver : IResolver
    {
        private readonly IContainer _container;

        public AutofacResolver(IContainer container)
        {
            _container = container;
        }

        public T Resolve<T>() where T : class
        {
            return _container.ResolveOptional<T>();
        }
    }
}
