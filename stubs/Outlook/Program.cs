// Stand-in for Outlook, the add-in's host: not Outlook. It loads the BellaRex add-in as Outlook's
// loader does, reads its ribbon XML and calls the ribbon's callbacks by name, driven by commands
// typed on standard input (see README). Dialogs open under the X display and are printed here.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using BellaRex;
using Microsoft.Office.Core;
using Outlook = Microsoft.Office.Interop.Outlook;

class RibbonControl : IRibbonControl
{
    public string Tag { get; set; }
}

class RibbonUI : IRibbonUI
{
    /// <summary>
    /// This only prints a line. In Office, Invalidate makes the ribbon call every get callback
    /// again the next time its controls are shown.
    /// </summary>
    public void Invalidate() { Console.WriteLine("(ribbon invalidated)"); }
}

static class Program
{
    static readonly Outlook.Application app = new Outlook.Application();
    static readonly Dictionary<string, XElement> controls = new Dictionary<string, XElement>();
    static readonly HashSet<Form> seen = new HashSet<Form>();
    static List<Outlook.ContactItem> contacts;
    static object ribbon;
    static XElement tab;

    [STAThread]
    static void Main(string[] args)
    {
        contacts = File.ReadAllLines(args[0]).Where(l => l.Contains("=")).Select(ReadContact).ToList();
        var addIn = new ThisAddIn(app);
        addIn.Startup();
        var extensibility = addIn.CreateRibbonExtensibilityObject();
        ribbon = extensibility;
        var ui = XElement.Parse(extensibility.GetCustomUI("Microsoft.Outlook.Explorer"));
        Callback(ui.Attribute("onLoad").Value, new RibbonUI());
        tab = ui.Descendants().First(e => e.Name.LocalName == "tab");
        foreach (var e in tab.DescendantsAndSelf())
            controls[e.Attribute("id").Value] = e;
        Console.WriteLine("{0} contacts; commands: select [N], show, click ID, type ID TEXT, menu ID, form [NAME [TEXT]], quit", contacts.Count);
        // Each command is posted to this thread, so that it runs even while a dialog is open.
        var invoker = new System.Windows.Forms.Control();
        invoker.CreateControl();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) invoker.BeginInvoke((Action<string>)Run, line.Trim());
            invoker.BeginInvoke((Action<string>)Run, "quit");
        }) { IsBackground = true }.Start();
        var timer = new System.Windows.Forms.Timer { Interval = 50 };
        timer.Tick += (s, e) => PrintNewForms();
        timer.Start();
        Application.Run();
    }

    static Outlook.ContactItem ReadContact(string line)
    {
        var contact = new Outlook.ContactItem();
        foreach (var pair in line.Split(';').Select(p => p.Split(new[] { '=' }, 2)))
            typeof(Outlook.ContactItem).GetProperty(pair[0].Trim()).SetValue(contact, pair[1].Trim());
        return contact;
    }

    static void PrintNewForms()
    {
        foreach (var form in Application.OpenForms.Cast<Form>().Where(f => seen.Add(f)).ToList())
            PrintForm(form);
    }

    static void Run(string line)
    {
        PrintNewForms();
        Console.WriteLine("> " + line);
        var words = line.Split(new[] { ' ' }, 3);
        var arg = words.Length > 1 ? words[1] : null;
        XElement e = null;
        if (arg != null && words[0] != "select" && words[0] != "form" && !controls.TryGetValue(arg, out e))
            Console.WriteLine("no control " + arg);
        else if (words[0] == "select")
            app.ActiveExplorer().Select(arg == null ? new object[0] : new object[] { contacts[int.Parse(arg) - 1] });
        else if (words[0] == "show")
            Show(tab, "");
        else if (words[0] == "quit")
            Environment.Exit(0);
        else if (words[0] == "form")
            RunForm(words.Skip(1).ToArray());
        else if (e == null)
            Console.WriteLine("unknown command");
        else if (!Flag(e, "getEnabled"))
            Console.WriteLine(arg + " is disabled");
        else if (words[0] == "click" && e.Name.LocalName == "toggleButton")
            Callback(Attr(e, "onAction"), Control(e), !(bool)Callback(Attr(e, "getPressed"), Control(e)));
        else if (words[0] == "click")
            Callback(Attr(e, "onAction"), Control(e));
        else if (words[0] == "type")
            Callback(Attr(e, "onChange"), Control(e), words.Length > 2 ? words[2] : "");
        else if (words[0] == "menu")
            Menu(e);
    }

    static string Attr(XElement e, string name)
    {
        return (string)e.Attribute(name);
    }

    static RibbonControl Control(XElement e)
    {
        return new RibbonControl { Tag = Attr(e, "tag") };
    }

    /// <summary>A control's getEnabled or getVisible: true where the XML names no callback.</summary>
    static bool Flag(XElement e, string callback)
    {
        return Attr(e, callback) == null || (Callback(Attr(e, callback), Control(e)) as bool? ?? false);
    }

    static object Callback(string name, params object[] args)
    {
        try
        {
            return ribbon.GetType().GetMethod(name).Invoke(ribbon, args);
        }
        catch (TargetInvocationException ex)
        {
            Console.WriteLine("callback {0} failed: {1}: {2}", name, ex.InnerException.GetType().Name, ex.InnerException.Message);
            return null;
        }
    }

    static void Show(XElement e, string indent)
    {
        // Every "show" calls each get callback afresh, whereas Office keeps the values it last
        // received until the ribbon or a control is invalidated.
        var values = e.Attributes().Where(a => a.Name.LocalName.StartsWith("get") && a.Name.LocalName != "getContent")
            .Select(a => new { name = a.Name.LocalName.Substring(3).ToLower(), value = Callback(a.Value, Control(e)) })
            .Select(v => v.name + "=" + (v.value is Image ? "image " + ((Image)v.value).Size : v.value));
        Console.WriteLine("{0}{1} {2} {3}{4}", indent, e.Name.LocalName, Attr(e, "id"),
            Attr(e, "label") == null ? "" : "label=" + Attr(e, "label") + " ", string.Join(" ", values));
        if (Flag(e, "getVisible"))
            foreach (var child in e.Elements())
                Show(child, indent + "  ");
    }

    static void Menu(XElement e)
    {
        var menu = XElement.Parse((string)Callback(Attr(e, "getContent"), Control(e)));
        foreach (var button in menu.Elements())
        {
            controls[Attr(button, "id")] = button;
            Console.WriteLine("  {0} label={1} tag={2} onAction={3}", Attr(button, "id"), Attr(button, "label"), Attr(button, "tag"), Attr(button, "onAction"));
        }
    }

    // "form" prints the dialog on top, "form NAME TEXT" sets a control's text and "form NAME"
    // clicks a button, found by its name, its text or its #number.
    static void RunForm(string[] args)
    {
        var form = Application.OpenForms.Cast<Form>().LastOrDefault();
        if (form == null) { Console.WriteLine("no dialog open"); return; }
        form.Invoke((Action)(() =>
        {
            var all = All(form).ToList();
            var control = args.Length == 0 ? null : all.FirstOrDefault(c => c.Name == args[0] || c.Text.Replace("&", "") == args[0] || "#" + all.IndexOf(c) == args[0]);
            if (args.Length == 0) PrintForm(form);
            else if (control == null) Console.WriteLine("no control " + args[0]);
            else if (args.Length > 1) control.Text = args[1];
            else if (control is Button) ((Button)control).PerformClick();
        }));
    }

    static IEnumerable<System.Windows.Forms.Control> All(System.Windows.Forms.Control parent)
    {
        return parent.Controls.Cast<System.Windows.Forms.Control>().SelectMany(c => new[] { c }.Concat(All(c)));
    }

    static void PrintForm(Form form)
    {
        var message = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
        Console.WriteLine("[dialog {0}] {1}", form.Text, message == null ? "" : message.GetValue(form));
        var all = All(form).ToList();
        for (int i = 0; i < all.Count; i++)
            Console.WriteLine("  #{0} {1} ({2}) {3}", i, all[i].Name, all[i].GetType().Name, all[i].Text);
    }
}
