/*
 * Integration tests that start the whole app through its start script, wait until the web page on
 * port 8080 and a listener on port 5005 answer, then act as SignalR clients of the "chat" hub.
 * Each test connects one or two clients, queues every Connected and showMessage callback (the
 * latter as "speech|html"), and checks the replies to BroadcastMessage. All tests in the class
 * share one App fixture, whose process group is killed at the end. Replies are read with timeouts,
 * so a missing message shows up as null.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR.Client;
using Xunit;

// Runs the README's start command and ends its process group.
public class App : IDisposable
{
    /// <summary>
    /// setsid starts the script in a new session, so its process ID is also its process group ID,
    /// which Dispose relies on to stop the script's children too.
    /// </summary>
    readonly Process start = Process.Start("setsid", "../../../../start.sh");

    public App()
    {
        // Polls once a second; the catch filter lets the exception escape after 300 tries or once
        // the script has exited, so the fixture fails instead of waiting forever.
        for (var i = 0; ; i++)
            try
            {
                new WebClient().DownloadString("http://127.0.0.1:8080/graph.aspx");
                new TcpClient("127.0.0.1", 5005).Close();
                return;
            }
            catch when (i < 300 && !start.HasExited)
            {
                Thread.Sleep(1000);
            }
    }

    /// <summary>
    /// "kill -- -ID" signals every process in the group that setsid created.
    /// </summary>
    public void Dispose() => Process.Start("kill", "-- -" + start.Id).WaitForExit();
}

public class ChatTests : IClassFixture<App>
{
    readonly BlockingCollection<string> received = new BlockingCollection<string>(), other = new BlockingCollection<string>();

    /// <summary>
    /// Waits up to timeout milliseconds (20 s by default) and gives null if nothing arrives; the
    /// tests pass 2000 where they expect silence.
    /// </summary>
    static string Next(BlockingCollection<string> messages, int timeout = 20000) => messages.TryTake(out var message, timeout) ? message : null;

    static async Task<IHubProxy> Connect(BlockingCollection<string> messages)
    {
        var connection = new HubConnection("http://127.0.0.1:8080/");
        var hub = connection.CreateHubProxy("chat");
        hub.On<string>("Connected", messages.Add);
        hub.On<string, string>("showMessage", (speech, html) => messages.Add(speech + "|" + html));
        await connection.Start();
        // Connect consumes both greeting messages, so later Next calls see only replies.
        Assert.Equal("Connected", Next(messages));
        Assert.Equal("Welcome To TORVEDOR Chat bot |Welcome !", Next(messages));
        return hub;
    }

    async Task<string> Ask(string message)
    {
        await (await Connect(received)).Invoke("BroadcastMessage", message);
        return Next(received);
    }

    [Fact]
    public async Task GreetsOnlyTheNewConnection()
    {
        await Connect(received);
        await Connect(other);
        // A second client's greeting must not reach the first client.
        Assert.Null(Next(received, 2000));
    }

    [Fact]
    public async Task MenuAnswersOnlyTheCaller()
    {
        var hub = await Connect(received);
        await Connect(other);
        await hub.Invoke("BroadcastMessage", " hi ");
        var menu = Next(received);
        Assert.StartsWith("Please Select Report Type", menu);
        Assert.Contains("Dividend</button>   <button class='button active'>Summary</button>", menu);
        await hub.Invoke("BroadcastMessage", "REPORT");
        // The test expects "REPORT" to give the same menu as " hi ".
        Assert.Equal(menu, Next(received));
        Assert.Null(Next(other, 2000));
    }

    [Fact]
    public async Task Dividend() => Assert.Contains("<p>You Have 131.3% Hike on Dividend </p>", await Ask("dividend"));

    [Fact]
    public async Task Summary() => Assert.Equal("No Data Found|No Data Found", await Ask("summary"));

    [Fact]
    public void GraphPage() => Assert.Contains("id=\"form1\"", new WebClient().DownloadString("http://127.0.0.1:8080/graph.aspx"));

    [Fact]
    public async Task FreeTextGoesToTheAssistant()
    {
        Assert.Equal("You said: my balance|You said: my balance", await Ask("my balance"));
        Assert.Equal("You said: café|You said: café", await Ask("café"));
        Assert.StartsWith("I'm afraid I didn't understand", await Ask(""));
    }
}
