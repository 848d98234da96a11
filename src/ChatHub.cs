/*
 * A SignalR hub registered as "chat" that replies to each caller's chat text on that caller's
 * connection only. On connect it greets the caller, and BroadcastMessage matches a few trimmed,
 * case-insensitive keywords to canned replies, using Bubbleselect to build HTML buttons. Any other
 * text goes through sendNotification, which POSTs it as a JSON Activity with a bearer token to the
 * URL in MURL and returns the raw response text. BroadcastMessage parses that text back into an
 * Activity. AccessToken and MURL are static, so every connection shares them, and Startup
 * overwrites them from app settings.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hubs;
using System.Threading.Tasks;
using Microsoft.Bot.Connector;


namespace SignalR.Intro
{
    [HubName("chat")]
    public class ChatHub : Hub
    {

        /// <summary>
        /// Startup replaces this default when the "AccessToken" app setting exists, so every hub
        /// instance sends the configured value.
        /// </summary>
        public static string AccessToken = "YOUR_ACCESS_TOKEN";
        public static string MURL = "https://assistant.example/api/NaturalDialogassistant/v1/Run";

        /// <summary>
        /// The greeting goes only to the calling connection; the UserConnection object holds that
        /// id and is not kept after this call.
        /// </summary>
        public override System.Threading.Tasks.Task OnConnected()
        {
            UserConnection userConnection = new UserConnection();
            userConnection.ConnectionID = Context.ConnectionId;

                Clients.Client(userConnection.ConnectionID).Connected("Connected");
                Clients.Client(userConnection.ConnectionID).showMessage("Welcome To TORVEDOR Chat bot ", "Welcome !");


            return base.OnConnected();
        }

        public void BroadcastMessage(string message)
        {
            String connectionId = Context.ConnectionId;
            Activity msg = new Activity();
            // Input such as "  report " becomes "REPORT"; a null message throws here before any
            // reply is sent.
            switch (message.Trim().ToUpper())
            {                
                case "REPORT":
                    // The second showMessage argument carries HTML markup, here two buttons built
                    // by Bubbleselect.
                    Clients.Client(connectionId).showMessage("Please Select Report Type. Dividend Report Or Account Summary ? ", "Select Report Type <div class='block block-strong' style=''><p class='buttons-row'>" + Bubbleselect("Dividend") + Bubbleselect("Summary") + "</p></div>");
                    break;
                // This gives the same reply as "REPORT".
                case "HI":
                    Clients.Client(connectionId).showMessage("Please Select Report Type. Dividend Report Or Account Summary ? ", "Select Report Type <div class='block block-strong' style=''><p class='buttons-row'>" + Bubbleselect("Dividend") + Bubbleselect("Summary") + "</p></div>");
                    break;
                case "DIVIDEND":
                    Clients.Client(connectionId).showMessage("Dividend Report.         you have Hundred and thirty one point three percent Hike on dividend", "<p>You Have 131.3% Hike on Dividend </p><img src='http://reports.example/Images/graph.png' width='100%' class='enlarge' onclick='popupimg()' />");
                    break;
                case "SUMMARY":
                    Clients.Client(connectionId).showMessage("No Data Found", "No Data Found");
                    break;
                default:
                    try
                    {
                        // A failed request comes back as the exception message rather than JSON,
                        // so parsing normally throws and the fallback reply below is sent.
                        msg = JsonConvert.DeserializeObject<Activity>(sendNotification(ChatHub.AccessToken, ChatHub.MURL, message, connectionId));
                        Clients.Client(connectionId).showMessage(msg.Text, msg.Text);
                    }
                    catch
                    {
                        Clients.Client(connectionId).showMessage("I'm afraid I didn't understand, could you try again, please? ", "I'm afraid I didn't understand, could you try again, please?");
                    }
                    break;
            }

        }

        /// <summary>
        /// The request body is written before the try block, so connection errors there reach the
        /// caller; only errors from GetResponse onward are turned into the returned string.
        /// </summary>
        public static string sendNotification(string token, string MSGURL, string TxtMsg, string connectionId)
        {
            String RES = null;
            var request = (HttpWebRequest)WebRequest.Create(MSGURL);

            request.Method = "POST";
            request.ContentType = "application/json";
            request.PreAuthenticate = true;
            request.Headers.Add("Authorization", "Bearer " + token);
            Activity msg = new Activity()
            {
                Type = ActivityTypes.Message,
                Id = null
            };
            msg.Recipient = new ChannelAccount()
            {
                Id = connectionId,
                Name = "dfmbotregister"
            };
            msg.ChannelId = "webchat";
            msg.ServiceUrl = "localhost";
            msg.Conversation = new ConversationAccount()
            {
                Id = "302844c8b79744e9b356b23a4ae33e67",
                IsGroup = false,
                Name = null
            };
            msg.From = new ChannelAccount()
            {
                Id = "BLE28PVTQ2G",
                Name = "You"
            };
            msg.Text = TxtMsg;
            // This sets the protocol for the whole process, so it affects every later request, not
            // just this one.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
            string json = JsonConvert.SerializeObject(msg);
            // Set from the byte count of the UTF-8 body written below.
            request.ContentLength = System.Text.Encoding.UTF8.GetByteCount(json);
            using (var streamWriter = request.GetRequestStream())
            {
                // Writing without a BOM keeps the bytes sent equal to ContentLength; a BOM would
                // add 3 bytes beyond the declared length.
                using (var writer = new StreamWriter(streamWriter, new System.Text.UTF8Encoding(false)))
                {
                    writer.Write(json);
                }
            }
            // A non-success HTTP status makes GetResponse throw, so RES becomes that error's
            // message instead of the response body.
            try
            {
                using (Stream s = request.GetResponse().GetResponseStream())
                {
                    if (s != null)
                    {
                        using (var sr = new StreamReader(s))
                        {
                            RES = sr.ReadToEnd();                       
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                RES = ex.Message;
            }
            return RES;
        }

       public string Bubbleselect(string text)
        {
            // The text is placed into the markup without escaping, so "Summary" yields a button
            // labelled Summary.
            string bubble = " <button class='button active'>" + text + "</button>  ";
            return bubble;
        }
    }
    public class UserConnection
    {
        public string ConnectionID { get; set; }
    }
}
