using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Xml.Linq;
using BellaRex;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;
using Settings = BellaRex.Properties.Settings;

/// <summary>The ribbon's actions against the PBX stand-in, started in this process on a free port.</summary>
public class PbxTests : AddInTest
{
    /// <summary>
    /// A static initializer runs once for the type, so all test instances share one server along
    /// with its call list, contact books and fax folder.
    /// </summary>
    static readonly string url = StartServer();
    readonly List<string> dialogs = new List<string>();

    static string StartServer()
    {
        var accounts = Path.GetTempFileName();
        File.WriteAllText(accounts, "ann@acme.example secret 101 acme.example 212 12125550150,12125550151\n");
        // Port 0 lets the OS choose a free port. The listener is stopped at once so that
        // HttpListener can bind that port.
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        PbxServer.Program.Start(accounts, port);
        return "http://localhost:" + port + "/";
    }

    public PbxTests()
    {
        var s = Settings.Default;
        s.skyApiUrl = url;
        s.skyUsername = "ann@acme.example"; s.skyPassword = "secret";
        // Clearing the token first sends the login request without a Bearer header left over from
        // an earlier test. The chained assignment sets all three settings to empty.
        s.skyToken = s.skyUser = s.skyDomain = "";
        // The first test shows that this call leaves the ribbon online and that a second call logs
        // out again.
        ribbon.QuavaNorSaveConfigClick(host);
    }

    /// <summary>Runs an action, answering each dialog that it opens with the given result.</summary>
    void Answering(DialogResult result, Action action)
    {
        // This is the Windows Forms timer, whose Tick runs on the UI thread; the modal ShowDialog
        // inside the action keeps pumping messages, so ticks still fire while the action is
        // blocked.
        var timer = new Timer { Interval = 50 };
        timer.Tick += (sender, e) =>
        {
            foreach (var form in Application.OpenForms.Cast<Form>().ToList())
            {
                // Records the title plus the text of any top-level numberTextBox, for example
                // "Call 445550142". Setting DialogResult on the modal form then closes it.
                dialogs.Add(form.Text + string.Concat(form.Controls.Find("numberTextBox", false).Select(box => " " + box.Text)));
                form.DialogResult = result;
            }
        };
        timer.Start();
        action();
        timer.Stop();
    }

    [Fact]
    public void LogInAndOutThroughTheButton()
    {
        Assert.Equal(new[] { "Status Online", "User 101", "Dom acme.example", "Area 212", "Logout" },
            new[] { ribbon.GetStatus(host), ribbon.GetUser(host), ribbon.GetDomain(host), ribbon.GetAreaCode(host), ribbon.LoginGetLabel(host) });
        Assert.NotEmpty(Settings.Default.skyToken);
        ribbon.QuavaNorSaveConfigClick(host);
        Assert.Equal(new[] { "Status Offline", "User ", "Dom ", "Login" },
            new[] { ribbon.GetStatus(host), ribbon.GetUser(host), ribbon.GetDomain(host), ribbon.LoginGetLabel(host) });
        Assert.Null(new QuavaNorAPI().GetToken("ann@acme.example", "wrong"));
    }

    [Fact]
    public void MenuCallIsPlacedOnOkOnly()
    {
        int calls = PbxServer.Program.Calls.Count;
        Settings.Default.skyCountryCode = "44";
        app.ActiveExplorer().Select(new Outlook.ContactItem { MobileTelephoneNumber = "555-0142" });
        // The single menu button's tag is handed back through the host's Tag, as Office passes the
        // clicked control to onAction.
        host.Tag = (string)XElement.Parse(ribbon.GetGynamicMenuContent(host)).Elements().Single().Attribute("tag");
        Answering(DialogResult.Cancel, () => ribbon.QuavaNorContactDialerDynamicClick(host));
        Answering(DialogResult.OK, () => ribbon.QuavaNorContactDialerDynamicClick(host));
        // Only the OK attempt reaches the server. Skip(calls) ignores calls from earlier tests,
        // which share the static list. With country code 44, the number 555-0142 is expected to
        // arrive as 445550142.
        Assert.Equal(new[] { "101@acme.example 445550142" }, PbxServer.Program.Calls.Skip(calls));
        Settings.Default.skyToken = "not issued";
        Assert.False(QuavaNorAPI.Call("12125550100"));
        Assert.Equal(new[] { "Call 445550142", "Call 445550142" }, dialogs);
    }

    [Fact]
    public void FaxIsUploadedFromTheDomainsNumber()
    {
        // Clearing the cache makes the form fetch the caller IDs from this test's server.
        FileSelectForm.FAX_NUMBERS = null;
        Assert.Equal(new[] { "12125550150", "12125550151" }, (List<string>)new FileSelectForm("12125550199").callerIdComboBox.DataSource);
        var file = Path.GetTempFileName();
        File.WriteAllText(file, "a page");
        Assert.True(new QuavaNorFaxAPI().Send("12125550199", file, "12125550150", "acme.example"));
        // FaxFolder keeps files from earlier runs, so the newest one is taken. Its name is a tick
        // count plus the original file name, which is why the check uses EndsWith.
        var saved = Directory.GetFiles(PbxServer.Program.FaxFolder).OrderBy(File.GetLastWriteTime).Last();
        Assert.EndsWith(Path.GetFileName(file), saved);
        Assert.Equal("a page", File.ReadAllText(saved));
        Settings.Default.skyCountryCode = "44";
        app.ActiveExplorer().Select(new Outlook.ContactItem { BusinessFaxNumber = "555-0199" });
        host.Tag = (string)XElement.Parse(ribbon.GetGynamicMenuContentFax(host)).Elements().Single().Attribute("tag");
        Answering(DialogResult.Cancel, () => ribbon.QuavaNorContactDialerDynamicClickFax(host));
        Assert.Equal(new[] { "Fax 445550199" }, dialogs);
    }

    [Fact]
    public void ContactIsCreatedThenUpdated()
    {
        var last = Guid.NewGuid().ToString("N");
        app.ActiveExplorer().Select(new Outlook.ContactItem { FirstName = "Cleo", LastName = last, MobileTelephoneNumber = "917-555-0188" });
        Answering(DialogResult.OK, () => ribbon.AddToQuavaNorContacts(host));
        Answering(DialogResult.OK, () => ribbon.AddToQuavaNorContacts(host));
        // Both clicks open a dialog, but Single proves that the second click did not add a second
        // entry to the book.
        Assert.Equal(2, dialogs.Count);
        Assert.Single(new QuavaNorAPI().ReadContact("acme.example", "101", "Cleo", last));
    }
}
