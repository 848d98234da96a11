// Stand-in for Microsoft.Owin.Security (its dependencies are not served): the data protection SignalR calls.
using System.Security.Cryptography;
using System.Text;
using Owin;

namespace Microsoft.Owin.Security.DataProtection
{
    public interface IDataProtector
    {
        byte[] Protect(byte[] userData);
        byte[] Unprotect(byte[] protectedData);
    }

    public interface IDataProtectionProvider
    {
        IDataProtector Create(params string[] purposes);
    }

    public static class AppBuilderExtensions
    {
        public static IDataProtectionProvider GetDataProtectionProvider(this IAppBuilder app)
        {
            app.Properties.TryGetValue("security.DataProtectionProvider", out var provider);
            return provider as IDataProtectionProvider;
        }
    }

    // Protects with the application name and purposes as entropy.
    public class DpapiDataProtectionProvider : IDataProtectionProvider, IDataProtector
    {
        readonly string appName;

        public DpapiDataProtectionProvider(string appName) => this.appName = appName;

        public IDataProtector Create(params string[] purposes) => new DpapiDataProtectionProvider(appName + "." + string.Join(".", purposes));

        public byte[] Protect(byte[] userData) => ProtectedData.Protect(userData, Encoding.UTF8.GetBytes(appName), DataProtectionScope.CurrentUser);

        public byte[] Unprotect(byte[] protectedData) => ProtectedData.Unprotect(protectedData, Encoding.UTF8.GetBytes(appName), DataProtectionScope.CurrentUser);
    }
}
