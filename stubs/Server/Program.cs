// Stand-in for the app's web service (its restmessagebroker), which can't be had: a small HTTP
// server on 127.0.0.1 that answers the app's requests from the files of a data folder, read anew on
// every request.
//   dotnet run --project stubs/Server -- [port] [data folder]      (defaults: 5080 and data/ here)
// Every reply is <response><code/><desc/><data><dataxml/></data></response>, dataxml holding the
// data file's UTF-8 text in Base64; targets.txt and versions.txt list what it accepts.
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Web;
using System.Xml.Linq;

int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
string dataFolder = Path.GetFullPath(args.Length > 1 ? args[1] : Path.Combine(SourceFolder(), "data"));
string server = "http://127.0.0.1:" + port;
var devices = new Dictionary<string, string>();

var listener = new HttpListener();
listener.Prefixes.Add(server + "/");
listener.Start();
Console.WriteLine("web service stand-in on " + server + "/ with the data of " + dataFolder);

while (true)
{
    HttpListenerContext context = listener.GetContext();
    try
    {
        Answer(context);
    }
    catch (Exception ex)
    {
        Console.WriteLine("error: " + ex.Message);
        context.Response.StatusCode = 500;
    }
    context.Response.Close();
}

void Answer(HttpListenerContext context)
{
    HttpListenerRequest request = context.Request;
    string path = request.Url.AbsolutePath.Trim('/');

    if (request.HttpMethod == "GET" && path.StartsWith("media/"))
    {
        string file = Path.Combine(dataFolder, "media", Path.GetFileName(path));
        Console.WriteLine("GET " + path + (File.Exists(file) ? "" : " -> 404"));
        if (!File.Exists(file))
        {
            context.Response.StatusCode = 404;
            return;
        }
        byte[] bytes = File.ReadAllBytes(file);
        context.Response.ContentType = "image/png";
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        return;
    }

    // The app posts a URL-encoded form, decoded as the query is.
    var form = HttpUtility.ParseQueryString(new StreamReader(request.InputStream).ReadToEnd());
    string method = form["method"];
    string arg1 = form["arg1"];
    string target = request.QueryString["target"];
    string version = request.QueryString["version"];

    string code = "WS_OK";
    string dataFile = null;
    if (!List("targets.txt").Contains(target))
    {
        code = "WS_TARGET_UID_UNKNOWN_ERROR";
    }
    else if (!List("versions.txt").Contains(version))
    {
        code = "WS_OBSOLETE_VERSION_ERROR";
    }
    else if (path == "restmessagebroker/config" && method == "initialization" && arg1 == "WS_INIT_CONFIG")
    {
        dataFile = "configuration.xml";
    }
    else if (path == "restmessagebroker/config" && method == "initialization" && arg1 == "WS_INIT_MODULE_ARTICLE")
    {
        dataFile = "module_article.xml";
    }
    else if (path == "restmessagebroker/articlemodule" && method == "getArticleWithMediaDirectory")
    {
        dataFile = "articles.xml";
    }
    else if (path == "restmessagebroker/pns" && method == "registerDevice")
    {
        devices[arg1] = string.Format("token {0}, model {1}, platform {2}, version {3}", arg1, form["arg2"], form["arg3"], form["arg4"]);
        Console.WriteLine("device registered: " + devices[arg1]);
    }
    else
    {
        code = "WS_UNKNOWN_ERROR";
    }

    var reply = new XElement("response", new XElement("code", code), new XElement("desc", code == "WS_OK" ? "OK" : code));
    string dataPath = dataFile == null ? null : Path.Combine(dataFolder, dataFile);
    if (code == "WS_OK" && dataPath != null && File.Exists(dataPath))
    {
        // The articles name their images by this server's address and by the app's media folder.
        string text = File.ReadAllText(dataPath).Replace("{{server}}", server).Replace("{{mediaDirectory}}", arg1);
        reply.Add(new XElement("data", new XElement("dataxml", Convert.ToBase64String(Encoding.UTF8.GetBytes(text)))));
    }
    Console.WriteLine("{0} {1} {2} {3} -> {4}{5}", request.HttpMethod, path, method, arg1, code, dataPath == null || File.Exists(dataPath) ? "" : " (no " + dataFile + ")");

    byte[] body = Encoding.UTF8.GetBytes(new XDocument(reply).ToString());
    context.Response.ContentType = "text/xml; charset=utf-8";
    context.Response.OutputStream.Write(body, 0, body.Length);
}

string[] List(string file)
{
    return File.ReadAllLines(Path.Combine(dataFolder, file)).Select(line => line.Trim()).ToArray();
}

static string SourceFolder([CallerFilePath] string path = "")
{
    return Path.GetDirectoryName(path);
}
