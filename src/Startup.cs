using Microsoft.AspNet.SignalR;
using Owin;

namespace SignalR.Intro
{
    public class Startup
    {
        public void Configuration(IAppBuilder app)
        {
            // Exposes the hubs, including "chat", at the default path.
            app.MapSignalR(new HubConfiguration());
        }
    }
}
