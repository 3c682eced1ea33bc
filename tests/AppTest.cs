/*
 * What every test starts from: a fresh stub server on a free loopback port with its data.json, and
 * a fresh phone (empty settings, nobody signed in) running the app against it. Tests drive the app
 * with the device's commands and find elements by their text on the screen.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using calronor.Device;
using calronor.Resx;
using calronor.Server;
using Microsoft.AspNetCore.Builder;
using Xunit;
using Xunit.Sdk;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace calronor.Tests
{
    public abstract class AppTest : IDisposable
    {
        static readonly string settingsFile = Path.Combine(Path.GetTempPath(), $"calronor-tests-{Environment.ProcessId}.json");

        // The settings path is read once per process, at the first use of Settings.
        static AppTest() => Environment.SetEnvironmentVariable("CALRONOR_SETTINGS", settingsFile);

        protected readonly WebApplication Server;
        /// <summary>The server's root, http://127.0.0.1:PORT; the app's web service address is this plus /api.</summary>
        protected readonly string Address;
        protected Phone Phone;

        protected AppTest()
        {
            File.Delete(settingsFile);
            DataManager.CurrentUserAccount = null;
            DataManager.CurrentlyOpenedDiscussionBoard = null;
            Server = StubServer.Create(new[] { "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning" });
            Server.StartAsync().GetAwaiter().GetResult();
            Address = Server.Urls.First().TrimEnd('/');
            Phone = Phone.Start(Address + "/api");
        }

        public void Dispose()
        {
            Server.StopAsync().GetAwaiter().GetResult();
            ((IDisposable)Server).Dispose();
            File.Delete(settingsFile);
        }

        static readonly System.Resources.ResourceManager riskResources = new System.Resources.ResourceManager("calronor.Resx.RiskResources", typeof(App).Assembly);

        /// <summary>A text of the app's RiskResources (an internal class).</summary>
        protected static string Risk(string name) => riskResources.GetString(name, AppResources.Culture) ?? throw new XunitException("no resource " + name);

        protected string Screen => Phone.Screen();

        protected string Run(string command) => Phone.Execute(command);

        /// <summary>The number of the first screen line with the text (after the first line with <paramref name="after"/>).</summary>
        protected static int Find(string screen, string text, string after = null)
        {
            var lines = screen.Split('\n');
            int start = after == null ? 0 : Array.FindIndex(lines, l => l.Contains(after));
            for (int i = start; i >= 0 && i < lines.Length; i++)
            {
                var number = Regex.Match(lines[i], @"^\s*(\d+)\. ");
                if (number.Success && lines[i].Contains(text))
                    return int.Parse(number.Groups[1].Value);
            }
            throw new XunitException($"no \"{text}\"{(after == null ? "" : $" after \"{after}\"")} on the screen:\n{screen}");
        }

        /// <summary>Runs the verb on the element with the text, e.g. Do("type", "placeholder \"Username\"", "admin").</summary>
        protected string Do(string verb, string text, string argument = null, string after = null) =>
            Run($"{verb} {Find(Screen, text, after)}" + (argument == null ? "" : " " + argument));

        protected string Tap(string text, string after = null) => Do("tap", text, null, after);

        /// <summary>Answers the open alert, checking its message first when one is given.</summary>
        protected string Answer(string message = null, string button = "")
        {
            Assert.NotNull(Phone.Alert);
            if (message != null)
                Assert.Equal(message, Phone.Alert.Message);
            return Run("answer " + button);
        }

        protected string SignIn(string user = "admin", string password = null, bool remember = false)
        {
            Do("type", $"placeholder \"{AppResources.username}\"", user);
            Do("type", $"placeholder \"{AppResources.password}\"", password ?? user + "123");
            if (remember)
                Tap($"label \"{AppResources.remember_me}\"");
            return Tap($"button \"{AppResources.sign_in}\"");
        }

        /// <summary>Signs in and taps the home page's menu item.</summary>
        protected string Open(string menuItem, string user = "admin")
        {
            if (DataManager.CurrentUserAccount == null)
                SignIn(user);
            Assert.IsType<HomePage>(Phone.CurrentPage);
            return Tap($"label \"{menuItem}\"");
        }

        /// <summary>Asserts that each text is on the screen, showing the screen when one is not.</summary>
        protected static void Shows(string screen, params string[] texts)
        {
            foreach (var text in texts)
                if (!screen.Contains(text, StringComparison.Ordinal))
                    throw new XunitException($"\"{text}\" is not on the screen:\n{screen}");
        }

        protected static void Hides(string screen, params string[] texts)
        {
            foreach (var text in texts)
                if (screen.Contains(text, StringComparison.Ordinal))
                    throw new XunitException($"\"{text}\" is on the screen:\n{screen}");
        }

        protected static void Matches(string screen, string pattern)
        {
            if (!Regex.IsMatch(screen, pattern))
                throw new XunitException($"/{pattern}/ is not on the screen:\n{screen}");
        }

        /// <summary>The lines of the chart with the title, up to the next chart.</summary>
        protected static string Chart(string screen, string title)
        {
            int at = screen.IndexOf($"chart \"{title}\"", StringComparison.Ordinal);
            Assert.True(at >= 0, $"no chart \"{title}\" on the screen:\n{screen}");
            int next = screen.IndexOf(" chart \"", at + 1, StringComparison.Ordinal);
            return next < 0 ? screen.Substring(at) : screen.Substring(at, next - at);
        }

        /// <summary>
        /// Calls the stub server as another client would (a plain socket, so that the phone does not
        /// wait for this request as for one of the app's); returns the answer's body.
        /// </summary>
        protected string Call(string method, string path, string json = null)
        {
            var uri = new Uri(Address);
            using var tcp = new TcpClient(uri.Host, uri.Port);
            using var stream = tcp.GetStream();
            var body = Encoding.UTF8.GetBytes(json ?? "");
            stream.Write(Encoding.ASCII.GetBytes($"{method} {path} HTTP/1.0\r\nHost: {uri.Authority}\r\n" +
                $"Content-Type: application/json\r\nContent-Length: {body.Length}\r\n\r\n"));
            stream.Write(body);
            var answer = new StreamReader(stream).ReadToEnd();
            Assert.Matches(@"^HTTP/1\.\d 200 ", answer);
            return answer.Substring(answer.IndexOf("\r\n\r\n", StringComparison.Ordinal) + 4);
        }

        /// <summary>Another user's comment on a board, posted to the server.</summary>
        protected void Comment(int board, int user, string text) =>
            Call("POST", "/api/DiscussionBoards/Comments", $"{{\"DiscussionBoardId\":{board},\"CreatedBy\":{user},\"Text\":\"{text}\"}}");
    }
}
