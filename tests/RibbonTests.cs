/*
 * Tests an Outlook ribbon add-in with xUnit. A base class sets fixed dialing settings, starts the
 * add-in against an Outlook application and loads its ribbon with a fake host. Each test then
 * drives the ribbon's callbacks and checks what they return. The fake host counts Invalidate
 * calls, so tests can see when the ribbon asks to redraw. Settings.Default and the log file are
 * shared static state, so parallel test runs are turned off for the assembly.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using BellaRex;
using Microsoft.Office.Core;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;
using Settings = BellaRex.Properties.Settings;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The host's side of the ribbon: its IRibbonUI and a control.</summary>
public class TestHost : IRibbonUI, IRibbonControl
{
    /// <summary>
    /// Tests compare this count with the redraw requests they expect, for example exactly one after
    /// a contact is selected.
    /// </summary>
    public int Invalidated;
    public void Invalidate() { Invalidated++; }
    public string Tag { get; set; }
}

/// <summary>Starts the add-in as Outlook does and hands its ribbon to each test.</summary>
public abstract class AddInTest
{
    protected readonly Outlook.Application app = new Outlook.Application();
    protected readonly TestHost host = new TestHost();
    protected readonly QuavaNorRibbon ribbon;

    /// <summary>
    /// Settings are written before Startup, so the add-in starts with area code 212, country code
    /// 1, prefix 011, dial length 11 and all four toggles on. Each test gets a new temporary log
    /// file, so the log assertions read only that test's lines.
    /// </summary>
    protected AddInTest()
    {
        var s = Settings.Default;
        s.skyAreaCode = "212"; s.skyCountryCode = "1"; s.skyInternatioanlPrefix = "011"; s.skyDefaultDialLength = "11";
        s.skyEnableLog = s.skyEnableContact = s.skyEnableInbox = s.skyEnableCallEdit = true;
        Log.Filename = Path.GetTempFileName();
        var addIn = new ThisAddIn(app);
        addIn.Startup();
        ribbon = (QuavaNorRibbon)addIn.CreateRibbonExtensibilityObject();
        ribbon.Ribbon_Load(host);
    }

    /// <summary>
    /// Looks up a public QuavaNorRibbon method with exactly these parameter types and accepts it if
    /// its return type can be assigned to the expected type. A misspelled callback name or a
    /// changed signature makes it false.
    /// </summary>
    protected static bool Fits(string name, Type returns, params Type[] parameters)
    {
        var method = typeof(QuavaNorRibbon).GetMethod(name, parameters);
        return method != null && returns.IsAssignableFrom(method.ReturnType);
    }

}

public class RibbonTests : AddInTest
{
    [Fact]
    public void EveryCallbackInTheXmlFitsItsControl()
    {
        var ui = XElement.Parse(ribbon.GetCustomUI("Microsoft.Outlook.Explorer"));
        Assert.True(Fits((string)ui.Attribute("onLoad"), typeof(void), typeof(IRibbonUI)));
        var control = typeof(IRibbonControl);
        // Descendants skips the root element, so the root's onLoad is checked separately above
        // with an IRibbonUI parameter. Any other attribute that starts with "get" or "on" is
        // treated as a callback name.
        foreach (var a in ui.Descendants().SelectMany(e => e.Attributes()).Where(a => a.Name.LocalName.StartsWith("get") || a.Name.LocalName.StartsWith("on")))
        {
            var n = a.Name.LocalName;
            // getImage must return Image and the three boolean getters bool. Other getters return
            // string, onChange also takes the new text, and an onAction on a toggleButton also
            // takes the pressed state.
            bool fits = n == "getImage" ? Fits(a.Value, typeof(Image), control)
                : n == "getVisible" || n == "getEnabled" || n == "getPressed" ? Fits(a.Value, typeof(bool), control)
                : n.StartsWith("get") ? Fits(a.Value, typeof(string), control)
                : n == "onChange" ? Fits(a.Value, typeof(void), control, typeof(string))
                : a.Parent.Name.LocalName == "toggleButton" ? Fits(a.Value, typeof(void), control, typeof(bool))
                : Fits(a.Value, typeof(void), control);
            Assert.True(fits, a.Parent.Attribute("id") + " " + a);
        }
    }

    /// <summary>
    /// With country 1, "555-0142" gains area code 212 and a leading 1. "+44 …" becomes 011 plus the
    /// foreign digits, a 12-digit number is expected back unchanged, and text with no digits gives
    /// an empty string.
    /// </summary>
    [Theory]
    [InlineData("555-0142", "1", "12125550142")]
    [InlineData("(212) 555-0100", "1", "12125550100")]
    [InlineData("20 7946 0018", "44", "442079460018")]
    [InlineData("+44 20 7946 0018", "1", "011442079460018")]
    [InlineData("+1 646 555 0178", "1", "16465550178")]
    [InlineData("646555012325", "1", "646555012325")]
    [InlineData("ext.", "1", "")]
    public void CallingRuleConvertsByCountryAndLength(string number, string country, string expected)
    {
        Settings.Default.skyCountryCode = country;
        Assert.Equal(expected, QuavaNorRibbon.CallingRule(number));
    }

    [Fact]
    public void SelectedContactFillsCallButtonAndMenus()
    {
        var bob = new Outlook.ContactItem
        {
            BusinessTelephoneNumber = "(646) 555-0123 x25", MobileTelephoneNumber = "917-555-0110", OtherTelephoneNumber = "X 31",
            HomeFaxNumber = "646-555-0177", OtherFaxNumber = "+1 646 555 0178"
        };
        app.ActiveExplorer().Select(bob);
        Assert.Equal(1, host.Invalidated);
        // The expected label joins the business number's extension digits, so "(646) 555-0123 x25"
        // becomes 646555012325.
        Assert.Equal("Call 646555012325", ribbon.GetQuavaNorContactDialerLabel(host));

        var dial = XElement.Parse(ribbon.GetGynamicMenuContent(host)).Elements().ToList();
        // Entries are expected in the order Other, Mobile, Business, each tagged with its
        // converted number. "X 31" keeps only 31 and gains no prefix.
        Assert.Equal(new[] { "Other 31", "Mobile 19175550110", "Business 16465550123" }, dial.Select(b => (string)b.Attribute("label")));
        Assert.Equal(new[] { "31", "19175550110", "16465550123" }, dial.Select(b => (string)b.Attribute("tag")));
        Assert.Equal(3, dial.Select(b => (string)b.Attribute("id")).Distinct().Count());
        Assert.True(dial.All(b => Fits((string)b.Attribute("onAction"), typeof(void), typeof(IRibbonControl))));

        var fax = XElement.Parse(ribbon.GetGynamicMenuContentFax(host)).Elements().ToList();
        Assert.Equal(new[] { "Fax 16465550177", "Fax 16465550178" }, fax.Select(b => (string)b.Attribute("label")));
        Assert.True(fax.All(b => Fits((string)b.Attribute("onAction"), typeof(void), typeof(IRibbonControl))));

        // A contact with no business number and no fax leaves the label as "Call " and the fax
        // menu with a single placeholder entry.
        app.ActiveExplorer().Select(new Outlook.ContactItem { MobileTelephoneNumber = "917-555-0188" });
        Assert.Equal("Call ", ribbon.GetQuavaNorContactDialerLabel(host));
        Assert.Equal("No fax found", (string)XElement.Parse(ribbon.GetGynamicMenuContentFax(host)).Elements().Single().Attribute("label"));
    }

    [Fact]
    public void EditBoxesSaveWhatTheyTake()
    {
        // "ten" is rejected and the stored 11 stays. Across the following five edits, exactly one
        // invalidation is expected.
        ribbon.eb_DialLength_Changed(host, "ten");
        Assert.Equal("11", ribbon.GetDialLength(host));
        ribbon.eb_DialLength_Changed(host, "10");
        ribbon.eb_IntPrefix_Changed(host, "00");
        ribbon.eb_CountryCode_Changed(host, "44");
        ribbon.eb_Username_Changed(host, "ann@acme.example");
        ribbon.eb_Password_Changed(host, "secret");
        Assert.Equal(1, host.Invalidated);
        // Reloading from storage shows that the values were saved, not only held in memory. The
        // password getter is expected to mask "secret" as six asterisks.
        Settings.Default.Reload();
        Assert.Equal(new[] { "10", "00", "44", "ann@acme.example", "******" },
            new[] { ribbon.GetDialLength(host), ribbon.GetIntPrefix(host), ribbon.GetCountryCode(host), ribbon.GetUsername(host), ribbon.GetPassword(host) });
    }

    [Fact]
    public void OnlyTheLogToggleDrivesTheLog()
    {
        // Turning off contacts and the edit prompt leaves logging on. With the prompt off, a new
        // NumberForm's text box is read-only.
        ribbon.OnEnableContactAction(host, false);
        ribbon.OnEnableEditCallPromptAction(host, false);
        Assert.True(Log.Enabled);
        Assert.False(ribbon.enableContactGetPressed(host));
        Assert.True(new NumberForm("1").numberTextBox.ReadOnly);
        ribbon.OnLogEnableAction(host, false);
        ribbon.OnEnableInboxAction(host, false);
        Assert.False(Log.Enabled);
        Assert.False(ribbon.logGetPressed(host) || ribbon.enableInboxGetPressed(host) || ribbon.enableEditCallPromptPressed(host));
        // Turning inbox back on does not restore logging. Substring(26) drops a fixed-width prefix
        // from each line. Only three messages are expected, so the inbox changes made after the
        // log was turned off write nothing.
        ribbon.OnEnableInboxAction(host, true);
        Assert.False(Log.Enabled);
        Assert.Equal(new[] { "EnableContact is now disabled.", "Call Edit Prompt is now disabled.", "Log is now disabled." },
            File.ReadAllLines(Log.Filename).Select(l => l.Substring(26)));
    }
}
