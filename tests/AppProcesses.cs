using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit.Sdk;

/// <summary>
/// Starts the web service stand-in and the app's start (host/) as processes, as the README does:
/// the service on a free port with a copy of the shipped data, the app with its local storage
/// (XDG_DATA_HOME) in a new temporary folder.
/// </summary>
static class Built
{
    public static readonly string Root = FindRoot(AppContext.BaseDirectory);
    static readonly string Configuration = new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;
    public static readonly string Host = Path.Combine(Root, "host", "bin", Configuration, "net10.0", "Host.dll");
    public static readonly string Server = Path.Combine(Root, "stubs", "Server", "bin", Configuration, "net10.0", "Server.dll");
    public static readonly string ServerData = Path.Combine(Root, "stubs", "Server", "data");

    static readonly List<string> Folders = new List<string>();

    static Built()
    {
        AppDomain.CurrentDomain.ProcessExit += (sender, e) => Folders.ForEach(folder => Directory.Delete(folder, true));
    }

    static string FindRoot(string folder) => File.Exists(Path.Combine(folder, "lorrotec.sln")) ? folder : FindRoot(Path.GetDirectoryName(folder.TrimEnd('/')));

    public static string NewFolder()
    {
        string folder = Path.Combine(Path.GetTempPath(), "lorrotec-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        lock (Folders) Folders.Add(folder);
        return folder;
    }

    public static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public static void WaitUntil(Func<bool> condition, string what)
    {
        var deadline = DateTime.UtcNow.AddSeconds(30);
        while (!condition())
        {
            if (DateTime.UtcNow > deadline)
            {
                throw new XunitException("timed out waiting for " + what);
            }
            Thread.Sleep(50);
        }
    }
}

class Running : IDisposable
{
    readonly Process _process;
    readonly StringBuilder _output = new StringBuilder();
    readonly StringBuilder _errors = new StringBuilder();

    public Running(string dll, string arguments, params (string, string)[] environment)
    {
        var start = new ProcessStartInfo("dotnet", "\"" + dll + "\" " + arguments)
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            StandardOutputEncoding = Encoding.UTF8,
            StandardErrorEncoding = Encoding.UTF8
        };
        foreach (var (name, value) in environment)
        {
            start.Environment[name] = value;
        }
        _process = Process.Start(start);
        _process.OutputDataReceived += (sender, e) => { lock (_output) _output.AppendLine(e.Data); };
        _process.ErrorDataReceived += (sender, e) => { lock (_errors) _errors.AppendLine(e.Data); };
        _process.BeginOutputReadLine();
        _process.BeginErrorReadLine();
    }

    public string Output { get { lock (_output) return _output.ToString(); } }

    public string Errors { get { lock (_errors) return _errors.ToString(); } }

    protected void Type(string line) => _process.StandardInput.WriteLine(line);

    public void Dispose()
    {
        if (!_process.HasExited)
        {
            _process.Kill(true);
        }
        _process.WaitForExit();
    }
}

/// <summary>
/// The web service stand-in, serving a copy of the shipped data that a test may change.
/// </summary>
class WebService : Running
{
    public WebService(string data, int port) : base(Built.Server, port + " \"" + data + "\"")
    {
        Data = data;
        Gateway = "127.0.0.1:" + port;
        Built.WaitUntil(() => Output.Contains("web service stand-in on"), "the web service stand-in");
    }

    public string Data { get; }

    public string Gateway { get; }

    public static WebService Start(Action<string> change = null)
    {
        string data = Built.NewFolder();
        foreach (string file in Directory.GetFiles(Built.ServerData, "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(data, Path.GetRelativePath(Built.ServerData, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        change?.Invoke(data);
        return new WebService(data, Built.FreePort());
    }

    public void Edit(string file, Func<string, string> change)
    {
        string path = Path.Combine(Data, file);
        File.WriteAllText(path, change(File.ReadAllText(path)));
    }

    /// <summary>
    /// Adds a front-page article, in no category, to the served articles, with a new timestamp, as
    /// a server does.
    /// </summary>
    public void AddArticle(string title)
    {
        Edit("articles.xml", text => text.Replace("timestamp=\"", "timestamp=\"1")
            .Replace("</articles>", "<article><publication_id>199</publication_id><title>" + title + "</title><content>&lt;p&gt;" + title
                + "&lt;/p&gt;</content><resume>Ajouté</resume><isAccueil>true</isAccueil></article></articles>"));
    }
}

/// <summary>
/// The app on the stand-in phone: commands are typed on its standard input, its screen is read
/// from its standard output.
/// </summary>
class PhoneApp : Running
{
    int _mark;

    public PhoneApp(string gateway, string storage = null) : base(Built.Host, "", ("XDG_DATA_HOME", storage ??= Built.NewFolder()), ("WS_GATEWAY", gateway))
    {
        Storage = storage;
    }

    public string Storage { get; }

    /// <summary>
    /// The app's local storage folder.
    /// </summary>
    public string Local => Path.Combine(Storage, "lorrotec");

    public void Command(string command)
    {
        _mark = Output.Length;
        Type(command);
    }

    /// <summary>
    /// The first whole screen shown since the last command that contains the text.
    /// </summary>
    public string Screen(string text)
    {
        string found = null;
        Built.WaitUntil(() => (found = Screens().FirstOrDefault(screen => screen.Contains(text))) != null, "a screen with " + text);
        return found;
    }

    public string SinceCommand => Output.Substring(_mark);

    public void WaitFor(string text) => Built.WaitUntil(() => SinceCommand.Contains(text), text);

    public void Quit()
    {
        Type("quit");
        Dispose();
    }

    string[] Screens()
    {
        return SinceCommand.Split("--- screen:").Skip(1)
            .Where(screen => screen.Contains("--- end of screen"))
            .Select(screen => screen.Substring(0, screen.IndexOf("--- end of screen")))
            .ToArray();
    }
}
