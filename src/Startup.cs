/*
 * Runs at OWIN startup. It copies AccessToken and MURL from app settings into ChatHub, keeping the
 * defaults when a setting is missing. It then maps SignalR hubs at the default path.
 */
using System.Configuration;
using Microsoft.AspNet.SignalR;
using Owin;

namespace SignalR.Intro
{
    public class Startup
    {
        public void Configuration(IAppBuilder app)
        {
            ChatHub.AccessToken = ConfigurationManager.AppSettings["AccessToken"] ?? ChatHub.AccessToken;
            ChatHub.MURL = ConfigurationManager.AppSettings["MURL"] ?? ChatHub.MURL;
            app.MapSignalR(new HubConfiguration());
        }
    }
}
