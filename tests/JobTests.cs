/*
 * End-to-end tests. Each one starts the web service, first altering its data folder if the test
 * needs to, and launches a PhoneApp against the service's gateway. The test drives the app with
 * text commands such as tap, menu, a row number, refresh, sleep and resume, and reads the screen
 * back as text. app.Screen is handed text that should appear on the screen. List rows come out as
 * numbered lines whose columns are joined by " | ", with the image first and the title second.
 * Files under the app's Local folder and the service's Output are checked against the service's
 * data.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

/// <summary>
/// One test a job of the app, through its start (host/), the stand-in phone and the web service
/// stand-in, each in a process of its own.
/// </summary>
public class JobTests
{
    const string Hint = "Toucher l'écran pour continuer";
    /// <summary>
    /// Titles of the served front page, in the order the list shows them.
    /// </summary>
    static readonly string[] FrontPage = { "Le marché de Noël ouvre ses portes", "Victoire du club à domicile", "Travaux sur la route du port" };

    /// <summary>
    /// Keeps the text after "N. " on each numbered line, which is the form Screen.Render gives a
    /// ListView row. For example, "2. image stream | Victoire du club à domicile" yields "image
    /// stream | Victoire du club à domicile".
    /// </summary>
    static string[] Rows(string screen) => Regex.Matches(screen, @"^\d+\. (.*)$", RegexOptions.Multiline).Select(row => row.Groups[1].Value).ToArray();

    /// <summary>
    /// Taps the splash screen and waits for the front page's articles.
    /// </summary>
    static string Continue(PhoneApp app)
    {
        // The splash image shows the app is ready for the tap. Waiting for the last front-page
        // title makes sure all three rows are present before the caller reads them.
        app.Screen("image stream");
        app.Command("tap");
        return app.Screen(FrontPage[2]);
    }

    [Fact]
    public void StartShowsTheSplashScreenAndStoresTheTargetAndTheServedConfiguration()
    {
        using var service = WebService.Start();
        using var app = new PhoneApp(service.Gateway);
        Assert.Contains(Hint, app.Screen("image stream"));

        string configuration = Path.Combine(app.Local, "targets", "ZENRALIA_VOT", "initialization.xml");
        Built.WaitUntil(() => File.Exists(configuration), configuration);
        Assert.Equal("ZENRALIA_VOT", XDocument.Parse(File.ReadAllText(Path.Combine(app.Local, "setting.xml"))).Root.Element("TargetId").Value);
        // The served configuration must be stored unchanged, under the target that setting.xml
        // names.
        Assert.Equal(File.ReadAllText(Path.Combine(service.Data, "configuration.xml")), File.ReadAllText(configuration));
    }

    [Fact]
    public void PushRegistrationSendsTheIssuedTokenAndTheDevice()
    {
        using var service = WebService.Start();
        using var app = new PhoneApp(service.Gateway);
        string token = Path.Combine(app.Local, "push-token");
        // Waits for both the stored token and the service's log line, since either may come first.
        Built.WaitUntil(() => File.Exists(token) && service.Output.Contains("device registered"), "the device's registration");

        // The service's line must carry the token the app stored, this machine's name as the
        // model, and its OS version.
        string expected = string.Format("device registered: token {0}, model {1}, platform Android, version {2}",
            File.ReadAllText(token), Environment.MachineName, Environment.OSVersion.Version);
        Assert.Contains(expected, service.Output);
    }

    [Fact]
    public void ContinueShowsTheFrontPageAndTheMenuOfCategories()
    {
        using var service = WebService.Start();
        using var app = new PhoneApp(service.Gateway);
        string list = Continue(app);
        Assert.StartsWith(" A la une", list);
        // Column 1 of each row is the title; column 0 is the image.
        Assert.Equal(FrontPage, Rows(list).Select(row => row.Split(" | ")[1]));

        app.Command("menu");
        // The leading space and line end make this match the page title in the screen's header
        // line, not the same words elsewhere.
        string menu = app.Screen(" Mon titre\n");
        Assert.Equal(new[] { "A la une", "Région", "Sport", "Culture" }, Rows(menu).Select(row => row.Split(" | ")[1]));
    }

    [Fact]
    public void ChoosingACategoryListsItsArticlesUnderItsLabel()
    {
        using var service = WebService.Start();
        using var app = new PhoneApp(service.Gateway);
        Continue(app);
        app.Command("menu");
        // Waiting for "Culture", the last category, ensures the whole menu is shown before row 3,
        // "Sport", is chosen.
        app.Screen("Culture");
        app.Command("3");

        string list = app.Screen(" Sport\n");
        Assert.Equal(new[] { "Victoire du club à domicile", "Le marathon change de parcours" }, Rows(list).Select(row => row.Split(" | ")[1]));
    }

    [Fact]
    public void TappingAnArticleShowsItsContentWithTheModulesStyle()
    {
        using var service = WebService.Start();
        // The media folder that the app posts to the service lies under a folder with an accent.
        using var app = new PhoneApp(service.Gateway, Path.Combine(Built.NewFolder(), "Données"));
        Continue(app);
        app.Command("2");

        string page = app.Screen("<body>");
        Assert.Contains("<style>body { font-family: sans-serif; color: #222222; }", page);
        Assert.Contains("<p>Le club l'emporte trois buts à un devant son public.</p>", page);
        // Row 2 is article 102. Its image must be referenced by its stored path, literally, under
        // the accented folder.
        Assert.Contains("\"file://" + app.Local + "/targets/ZENRALIA_VOT/moduleArticle/downloaded_media/102/a102.png\"", page);
    }

    [Fact]
    public void RefreshShowsAnArticleAddedToTheServedFile()
    {
        using var service = WebService.Start();
        using var app = new PhoneApp(service.Gateway);
        Continue(app);
        service.AddArticle("Un article tout neuf");

        app.Command("refresh");
        // The list must be seen refreshing first, so the next wait proves that the refresh, not
        // the earlier load, brought the new article.
        Assert.Contains("(refreshing)", app.Screen("(refreshing)"));
        Built.WaitUntil(() => { string screen = app.Screen("Un article tout neuf"); return !screen.Contains("(refreshing)"); }, "the refresh to end");
    }

    [Fact]
    public void ImagesAreStoredAndTurnTheRowsFromThePlaceholder()
    {
        string missing = null;
        // Moves a102.png out of the served media before the service starts, so that image fails to
        // download and its row keeps the placeholder. missing records where the file went.
        using var service = WebService.Start(data => File.Move(Path.Combine(data, "media", "a102.png"), missing = Path.Combine(data, "a102.png")));
        using var app = new PhoneApp(service.Gateway);
        string media = Path.Combine(app.Local, "targets", "ZENRALIA_VOT", "moduleArticle", "downloaded_media");
        Continue(app);
        Built.WaitUntil(() => File.Exists(Path.Combine(media, "105", "a105.png")), "the images");
        Assert.Contains("image placeholder.png | Victoire du club à domicile", app.Screen("image stream | Le marché"));

        // Putting the file back and refreshing must swap the placeholder for the loaded image,
        // which renders as a stream.
        File.Move(missing, Path.Combine(service.Data, "media", "a102.png"));
        app.Command("refresh");
        app.Screen("image stream | Victoire du club à domicile");
        // Every media in the served articles file must be stored under
        // downloaded_media/<publication id>/<filename> with the same bytes. The id comes from the
        // media element's grandparent.
        foreach (XElement file in XDocument.Load(Path.Combine(service.Data, "articles.xml")).Descendants("media"))
        {
            string id = file.Parent.Parent.Element("publication_id").Value;
            string name = file.Element("filename").Value;
            Assert.Equal(File.ReadAllBytes(Path.Combine(service.Data, "media", name)), File.ReadAllBytes(Path.Combine(media, id, name)));
        }
    }

    [Fact]
    public void OfflineAfterOneRunTheCachedConfigurationAndArticlesShow()
    {
        string storage;
        using (var service = WebService.Start())
        {
            var first = new PhoneApp(service.Gateway);
            storage = first.Storage;
            Continue(first);
            first.Quit();
        }

        // No service listens on a free port, so this second run on the same storage is offline and
        // can show only what the first run cached.
        using var app = new PhoneApp("127.0.0.1:" + Built.FreePort(), storage);
        string list = Continue(app);
        Assert.Equal(FrontPage, Rows(list).Select(row => row.Split(" | ")[1]));
    }

    [Theory]
    [InlineData("down", "ALERT Alert: Vous n'ête pas connecté à internet")]
    [InlineData("versions.txt", "ALERT Alert: Vous devez mettre à jour l'application pour pouvoir continuer à l'utiliser")]
    [InlineData("targets.txt", "ALERT Alert: Le target est invalide")]
    [InlineData("configuration.xml", "ALERT Alert: Mauvais format XML")]
    public void ServiceErrorsAtTheFirstStartAreAlerted(string broken, string alert)
    {
        // "down" alters nothing and instead points the app at a port with no service.
        // configuration.xml is removed, and each other file is overwritten with one line the app
        // cannot use.
        using var service = WebService.Start(data => {
            if (broken == "configuration.xml")
            {
                File.Delete(Path.Combine(data, broken));
            }
            else if (broken != "down")
            {
                File.WriteAllText(Path.Combine(data, broken), "NOTHING\n");
            }
        });
        using var app = new PhoneApp(broken == "down" ? "127.0.0.1:" + Built.FreePort() : service.Gateway);
        app.WaitFor(alert);
    }

    [Fact]
    public void AnUpdatedConfigurationBringsTheSplashScreenBackThenANewMainPage()
    {
        using var service = WebService.Start();
        using var app = new PhoneApp(service.Gateway);
        Continue(app);
        // A later timestamp marks the configuration as changed, and the extra category shows
        // whether the new module data was loaded.
        service.Edit("configuration.xml", text => text.Replace("<timestamp>2026-12-01T08:00:00", "<timestamp>2026-12-02T08:00:00"));
        service.Edit("module_article.xml", text => text.Replace("</categories>", "<node><uid>CAT_METEO</uid><label>Météo</label></node></categories>"));

        app.Command("sleep");
        app.Command("resume");
        Assert.Contains(Hint, app.Screen("Une mise à jour a été effectuée"));
        Continue(app);
        app.Command("menu");
        Assert.Contains("Météo", app.Screen(" Mon titre\n"));
        Assert.Contains("2026-12-02", File.ReadAllText(Path.Combine(app.Local, "targets", "ZENRALIA_VOT", "initialization.xml")));
    }

    [Fact]
    public void AnUnchangedConfigurationKeepsTheMainPageAndRefreshesItsArticles()
    {
        using var service = WebService.Start();
        using var app = new PhoneApp(service.Gateway);
        Continue(app);
        service.AddArticle("Un article tout neuf");

        app.Command("sleep");
        app.Command("resume");
        Assert.StartsWith(" A la une", app.Screen("Un article tout neuf"));
        // The splash hint must not be among what was shown since the last command, resume.
        Assert.DoesNotContain(Hint, app.SinceCommand);
    }

    [Fact]
    public void TheAppsLogLinesReachStandardError()
    {
        using var service = WebService.Start();
        using var app = new PhoneApp(service.Gateway);
        app.Screen(Hint);
        Built.WaitUntil(() => app.Errors.Contains("--- App::OnStart"), "the log");
        // The log must reach standard error only, never standard output.
        Assert.Contains("App Constructor", app.Errors);
        Assert.DoesNotContain("App Constructor", app.Output);
    }
}
