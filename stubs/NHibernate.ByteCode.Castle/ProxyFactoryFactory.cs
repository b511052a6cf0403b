// Stand-in for NHibernate.ByteCode.Castle's ProxyFactoryFactory (Castle DynamicProxy, NHibernate 2/3),
// named by the setting proxyfactory.factory_class in GALRIRIX.BLL.BaseHome: NHibernate 5 builds its
// lazy-load proxies itself, so this hands on to NHibernate's own proxy factory.
#pragma warning disable 618
namespace NHibernate.ByteCode.Castle
{
    public class ProxyFactoryFactory : NHibernate.Bytecode.DefaultProxyFactoryFactory
    {
    }
}
