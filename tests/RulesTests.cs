/*
 * Unit tests run inside the test process. They check JobQueue's order of running, pausing and
 * cancelling, using jobs that log their name when started. They check how
 * WSBaseRequest.ParseXMLResponse turns reply codes into errors and decides whether those errors
 * are shown. They also check manager helpers for a failed request, colour lookup and French dates.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Sources.Backend;
using Sources.Backend.Manager;
using Sources.Backend.Service.Common;
using Sources.Backend.Service.JobsManagement;
using Xamarin.Forms;
using Xunit;

public class JobQueueTests
{
    /// <summary>
    /// Start records the job's name, so the log shows which jobs the queue started and in what
    /// order.
    /// </summary>
    class RecordingJob : Job
    {
        readonly List<string> _log;
        readonly string _name;

        public RecordingJob(List<string> log, string name)
        {
            _log = log;
            _name = name;
        }

        public override void Start()
        {
            base.Start();
            _log.Add(_name);
        }
    }

    [Fact]
    public void JobsRunOneAtATimeInTheOrderTheyWereAdded()
    {
        var log = new List<string>();
        var queue = new JobQueue();
        var a = new RecordingJob(log, "a");
        var b = new RecordingJob(log, "b");
        queue.AddJobToQueue(a);
        queue.AddJobToQueue(b);
        queue.AddJobToQueue(new RecordingJob(log, "c"));
        // Adding starts only the first job; the others wait until it ends.
        Assert.Equal(new[] { "a" }, log);

        // Ending a starts the next job and takes a out of the queue.
        a.JobTerminated();
        Assert.Equal(new[] { "a", "b" }, log);
        Assert.False(queue.IsJobInQueue(a));

        b.JobTerminated();
        Assert.Equal(new[] { "a", "b", "c" }, log);
    }

    [Fact]
    public void PauseHoldsTheNextJobUntilResume()
    {
        var log = new List<string>();
        var queue = new JobQueue();
        var a = new RecordingJob(log, "a");
        queue.AddJobToQueue(a);
        queue.AddJobToQueue(new RecordingJob(log, "b"));

        // Resumed while a still runs, the queue waits for a.
        queue.Pause();
        queue.Resume();
        Assert.Equal(new[] { "a" }, log);

        // Paused before a ends, the queue starts nothing when a ends, and starts b only on Resume.
        queue.Pause();
        a.JobTerminated();
        Assert.Equal(new[] { "a" }, log);

        queue.Resume();
        Assert.Equal(new[] { "a", "b" }, log);
    }

    [Fact]
    public void RemoveAllJobsOrDisposeCancelsTheRunningJobAndEmptiesTheQueue()
    {
        var log = new List<string>();
        var queue = new JobQueue();
        var a = new RecordingJob(log, "a");
        var b = new RecordingJob(log, "b");
        queue.AddJobToQueue(a);
        queue.AddJobToQueue(b);

        queue.RemoveAllJobsFromQueue();
        // Cancelling clears the running job's started flag and drops every queued job, b included,
        // without starting it.
        Assert.False(a.IsStarted);
        Assert.False(queue.IsJobInQueue(a));
        Assert.False(queue.IsJobInQueue(b));

        var c = new RecordingJob(log, "c");
        queue.AddJobToQueue(c);
        // With nothing running, a newly added job starts at once.
        Assert.Equal(new[] { "a", "c" }, log);

        // A cancelled job that ends after its queue is disposed no longer reaches it.
        ((IDisposable)queue).Dispose();
        Assert.False(c.IsStarted);
        // The test passes as long as this call throws nothing.
        c.JobTerminated();
    }
}

public class ReplyCodeTests
{
    /// <summary>
    /// Builds a reply with the given code and the desc "d". silent clears IsErrorToBeProcessed
    /// before parsing, so the tests can see whether parsing turns it back on.
    /// </summary>
    static WSBaseRequest Parse(string code, bool silent)
    {
        var request = new WSBaseRequest { IsErrorToBeProcessed = !silent };
        request.ParseXMLResponse(XDocument.Parse("<reply><code>" + code + "</code><desc>d</desc></reply>"));
        return request;
    }

    [Fact]
    public void OkSetsNoError()
    {
        Assert.Null(Parse("WS_OK", false).Error);
    }

    [Theory]
    [InlineData("WS_UNKNOWN_ERROR", WSError.ErrorCode.WSUnknownServerError)]
    [InlineData("WS_TARGET_UID_UNKNOWN_ERROR", WSError.ErrorCode.WSInvalidTargetError)]
    [InlineData("WS_USER_NOT_FOUND", WSError.ErrorCode.WSAuthentificationError)]
    [InlineData("WS_DATA_EMAIL_NOT_VALID", WSError.ErrorCode.WSDataEmailNotValid)]
    public void ServerErrorCodesGiveTheirErrorInTheServerDomain(string code, WSError.ErrorCode expected)
    {
        var request = Parse(code, true);
        Assert.Equal(WSError.DomainCode.WSZenralia, request.Error.Domain);
        Assert.Equal(expected, request.Error.Code);
        // These errors leave a silent request silent.
        Assert.False(request.IsErrorToBeProcessed);
    }

    [Fact]
    public void ObsoleteVersionIsPresentedEvenInSilentMode()
    {
        var request = Parse("WS_OBSOLETE_VERSION_ERROR", true);
        Assert.Equal(WSError.ErrorCode.WSObsoleteVersionError, request.Error.Code);
        // An obsolete version turns IsErrorToBeProcessed on even for a request parsed silently.
        Assert.True(request.IsErrorToBeProcessed);
    }
}

public class ManagerRulesTests
{
    // The managers and requests log through the console hook, which Xamarin.Forms looks up on its
    // platform.
    static ManagerRulesTests()
    {
        PhonePlatform.Phone.Init();
    }

    class FinishedRequest : IEDRequestDelegate
    {
        /// <summary>
        /// Set by the delegate callback, so the test can block until the request finishes, on
        /// whatever thread it reports.
        /// </summary>
        public readonly System.Threading.ManualResetEventSlim Finished = new System.Threading.ManualResetEventSlim();

        public void EDRequest_finished(EDRequest request) => Finished.Set();
    }

    [Fact]
    public void AGetRequestThatFindsNoServerReachesItsDelegateWithTheInternetError()
    {
        var finished = new FinishedRequest();
        // Nothing listens on a free port, so the GET cannot connect.
        var request = new EDRequest { BaseUrl = "http://127.0.0.1:" + Built.FreePort() + "/", Url = "config/", Delegate = finished };
        request.Start();
        // Allows up to 30 seconds for the connection failure to reach the delegate.
        Assert.True(finished.Finished.Wait(30000));
        Assert.Equal(WSError.ErrorCode.WSInternetAccessError, request.Error.Code);
    }

    [Fact]
    public void ColorByKeyFallsBackToWhite()
    {
        Assert.Equal(Color.White, ModuleConfigManager.Instance.ColorByKey(null));
        Assert.Equal(Color.White, ModuleConfigManager.Instance.ColorByKey("NO_SUCH_COLOR"));
        // The article module here has loaded no configuration, so it has no colors.
        Assert.Equal(Color.White, ModuleArticleDataManager.Instance.ColorByKey(ConfigConst.KArticleTitleColor));
    }

    [Fact]
    public void ReadableDateNamesTheDayAndMonthInFrenchAndIsEmptyForAnUnreadableDate()
    {
        var manager = ModuleArticleDataManager.Instance;
        // The string is read day, month, year, and the result spells out the weekday and month in
        // French.
        Assert.Equal("lundi 21 mars 2016", manager.ReadableDate("21/03/2016"));
        // An unparsable date gives an empty string rather than an exception.
        Assert.Equal(string.Empty, manager.ReadableDate("pas une date"));
    }
}
