using Office = Microsoft.Office.Core;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace BellaRex
{
    /// <summary>
    /// The add-in's start. Outlook's loader creates it with its Application, runs Startup, and asks
    /// it for the ribbon.
    /// </summary>
    public partial class ThisAddIn
    {
        public ThisAddIn(Outlook.Application application)
        {
            Application = application;
            Globals.ThisAddIn = this;
        }

        public Outlook.Application Application { get; private set; }

        public void Startup()
        {
            Log.Enabled = Properties.Settings.Default.skyEnableLog;
            // The ribbon is asked again on each selection, so the call button follows the contact.
            Application.ActiveExplorer().SelectionChange += () => QuavaNorRibbon.ribbon.Invalidate();
        }

        public Office.IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            return new QuavaNorRibbon();
        }
    }

    internal sealed partial class Globals
    {
        internal static ThisAddIn ThisAddIn;
    }
}
