using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Xml.Linq;
using PrideMex.ApplicationRepository.Schemas;
using PrideMex.ApplicationRepository.Service.Messaging;
using PrideMex.Stubs;
using PrideMex.Util;
using Talrotro.Messaging;

namespace PrideMex.ApplicationRepository.Tests
{
    // The program as a user runs it: a copy of its build in a fresh folder, started with mono, its WebServiceRoot setting
    // pointing at the deployment stand-in (started here on a free loopback port, with a catalogue made here), and a
    // client connection on the service's pipe that also collects the one-way requests the service pushes back.
    public class ServiceFixture : IServiceEndPointEventListener, IDisposable
    {
        /// <summary>
        /// These ids are written into the app.xml files below, and the tests look applications up
        /// by them.
        /// </summary>
        public const string HelloId = "0b7c2f4e-5d1a-4c3e-9f60-3a2b1c0d9e81";
        public const string SecretId = "7e3d9a10-2b64-4f8c-a1d5-6c0e4b7f2a93";
        /// <summary>
        /// Together with the program's process id, this forms the name of the socket the program
        /// listens on (see PipeSocket).
        /// </summary>
        private const string PipePrefix = "{A1D8E5E2-77F7-48E8-A976-205965B8396D}_";

        // short: the pipe's socket lies in the program's temp folder below it
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "apprepo-" + Guid.NewGuid().ToString("N").Substring(0, 12));
        public readonly DeploymentServer Server;
        public readonly int Port;
        public Process Program { get; private set; }
        public readonly StringBuilder Log = new StringBuilder();
        public readonly BlockingCollection<Request> OneWay = new BlockingCollection<Request>();
        private Connection _connection;
        private IServiceEndPoint _endPoint;

        public ServiceFixture() : this(null, null)
        {
        }

        /// <summary>A program whose catalogue gets more from <paramref name="addToCatalog"/> and whose settings get <paramref name="appSettings"/> (key, value, ...).</summary>
        protected ServiceFixture(Action<string> addToCatalog, params string[] appSettings)
        {
            string catalog = Path.Combine(Dir, "catalog");
            // Hello is entitled and has two versions; Secret is not entitled, so catalogue queries
            // are expected to return Hello only.
            Write(catalog, "Hello/app.xml", "<Application AppId='" + HelloId + "' Name='Hello' MainAssembly='Hello.dll' MainClass='Hello.Program' Entitled='true' />");
            Write(catalog, "Hello/1.0.0.0/Hello.dll", "Hello 1.0.0.0");
            Write(catalog, "Hello/2.0.0.0/Hello.dll", "Hello 2.0.0.0");
            Write(catalog, "Hello/2.0.0.0/data/greeting.txt", "Good day");
            Write(catalog, "Secret/app.xml", "<Application AppId='" + SecretId + "' Name='Secret' MainAssembly='Secret.dll' />");
            Write(catalog, "Secret/1.0.0.0/Secret.dll", "Secret 1.0.0.0");
            addToCatalog?.Invoke(catalog);

            int port = Port = FreePort();
            Server = new DeploymentServer(catalog, port, Path.Combine(Dir, "server.log"));
            Server.Start();

            string program = Path.Combine(Dir, "program");
            Directory.CreateDirectory(program);
            Directory.CreateDirectory(TempDir);
            foreach (string name in new[] { "PrideMex.ApplicationRepository.exe", "PrideMex.ApplicationRepository.exe.config", "System.Data.SQLite.dll",
                                            "System.Data.SQLite.dll.config", "Manifest.db", "scbbund.exe" })
            {
                // Taken from the tests' output folder. File.Copy throws if any of these files is
                // missing there.
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name), Path.Combine(program, name));
            }
            string config = Path.Combine(program, "PrideMex.ApplicationRepository.exe.config");
            XDocument settings = XDocument.Load(config);
            // Single throws unless the config holds exactly one WebServiceRoot entry.
            settings.Descendants("add").Single(a => (string)a.Attribute("key") == "WebServiceRoot").SetAttributeValue("value", "http://127.0.0.1:" + port + "/");
            // appSettings is read as key, value pairs; an odd length throws at i + 1. Each key
            // must already exist in the config, since Single throws otherwise.
            for (int i = 0; appSettings != null && i < appSettings.Length; i += 2)
            {
                settings.Descendants("add").Single(a => (string)a.Attribute("key") == appSettings[i]).SetAttributeValue("value", appSettings[i + 1]);
            }
            settings.Save(config);
            StartProgram();
        }

        private void StartProgram()
        {
            // TMPDIR redirects the program's temp folder to TempDir, which is where PipeSocket
            // looks for the socket.
            Program = Process.Start(new ProcessStartInfo("mono", "PrideMex.ApplicationRepository.exe")
            {
                WorkingDirectory = ProgramDir, UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true,
                EnvironmentVariables = { { "TMPDIR", TempDir } }
            });
            // Only stderr goes into Log. Stdout is still read, so the child never blocks on a full
            // pipe.
            Program.ErrorDataReceived += (s, e) => { lock (Log) Log.AppendLine(e.Data); };
            Program.BeginErrorReadLine();
            Program.BeginOutputReadLine();

            Stopwatch wait = Stopwatch.StartNew();
            // Waits up to 60 s for both the socket file and the "pipe name:" line, or stops early
            // if the program exits. Connect runs either way and fails if the program never came
            // up.
            while ((!File.Exists(PipeSocket) || !LogText.Contains("pipe name:")) && wait.Elapsed < TimeSpan.FromSeconds(60) && !Program.HasExited)
            {
                System.Threading.Thread.Sleep(100);
            }
            Connect();
        }

        /// <summary>Stops the program and starts it again in its folder.</summary>
        public void Restart()
        {
            Stop();
            StartProgram();
        }

        public string ProgramDir { get { return Path.Combine(Dir, "program"); } }

        // the program's own temp folder, outside its program folder: it disables its disk cleanup when it runs from the temp folder
        public string TempDir { get { return Path.Combine(Dir, "tmp"); } }

        /// <summary>
        /// Depends on Program.Id, so it names a new socket after Restart.
        /// </summary>
        public string PipeSocket { get { return Path.Combine(TempDir, "CoreFxPipe_" + PipePrefix + Program.Id); } }

        public void Connect()
        {
            _connection = new Connection(new ConnectionInfo
            {
                Type = ConnectionType.NamedPipe, Mode = ConnectionMode.Client, PipeInfo = new NamedPipeConnectionInfo { PipeName = PipeSocket }
            });
            // The listener is set before connecting, so no one-way request the program pushes is
            // missed.
            _endPoint = _connection.CreateChannel("").CreateServiceEndPoint(new AppRepServiceMsgFactory());
            _endPoint.EventListener = this;
            _connection.EndConnect(_connection.BeginConnect(true, null, null));
        }

        /// <summary>
        /// Defaults to a two-minute timeout per call.
        /// </summary>
        public Response Invoke(Action<Request> fill, int timeoutMilliseconds = 120000)
        {
            var wrapper = new AppRepRequestWrapper();
            fill(wrapper.Request);
            return ((AppRepResponseWrapper)_endPoint.InvokeRequest(wrapper, timeoutMilliseconds)).Response;
        }

        public void Send(Action<Request> fill)
        {
            var wrapper = new AppRepRequestWrapper { IsOneWay = true };
            fill(wrapper.Request);
            _endPoint.SendOneWayRequest(wrapper);
        }

        public string LogText
        {
            // The stderr handler appends on another thread, so reads take the same lock.
            get { lock (Log) return Log.ToString(); }
        }

        /// <summary>Whether the program's log shows the text within the time given (its stderr is read as it comes).</summary>
        public bool WaitForLog(string text, int seconds = 20)
        {
            return Jobs.Until(() => LogText.Contains(text), seconds);
        }

        /// <summary>Asks the program to stop, as Ctrl-C does; its exit code.</summary>
        public int Stop()
        {
            // Stop may run twice (Restart, then Dispose). The connection is cleared here, and
            // HasExited below keeps an exited program from being signalled again.
            if (_connection != null)
            {
                _connection.Dispose();
                _connection = null;
            }
            if (!Program.HasExited)
            {
                // SIGINT asks for an orderly exit. If the program is still running after 30 s, it
                // is killed.
                Process.Start("kill", "-INT " + Program.Id).WaitForExit();
                if (!Program.WaitForExit(30000))
                {
                    Program.Kill();
                    Program.WaitForExit();
                }
            }
            return Program.ExitCode;
        }

        public void Dispose()
        {
            Stop();
            Server.Dispose();
            // An IOException while deleting the folder is ignored, so teardown does not fail on
            // files still held open.
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }

        public void OnRequestArrived(IServiceEndPoint sender, RequestArrivedEventArgs args)
        {
            // Every request arriving here is taken as a push from the program and queued for the
            // tests.
            OneWay.Add(((AppRepRequestWrapper)args.Request).Request);
        }

        public void OnEndPointStatusChanged(IServiceEndPoint sender, EndPointStatusChangedEventArgs args)
        {
        }

        protected static void Write(string root, string relativePath, string content)
        {
            string path = Path.Combine(root, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
        }

        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }

    // The settings are read once, when the tests' assembly loads, as the program reads them at its start: once a web-service
    // client or server of System.Web.Services is made in a process, Mono's System.Web swaps the configuration system.
    internal static class TestProcess
    {
        /// <summary>
        /// Runs when the module loads, before any test code runs.
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void ReadSettingsFirst()
        {
            // Reading Instance is what loads the settings. KeepAlive only keeps the read from
            // being discarded.
            GC.KeepAlive(ConfigSettings.Instance);
        }
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Declared here so the compiler recognises ModuleInitializer when the target framework does
    /// not ship the attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}
