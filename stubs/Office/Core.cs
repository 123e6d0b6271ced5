// Stand-in for Office's Microsoft.Office.Core interop types (the host's own), compiled into the
// add-in as embedded interop types are. Only the members that the add-in calls.
namespace Microsoft.Office.Core
{
    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }

    public interface IRibbonUI
    {
        void Invalidate();
    }

    public interface IRibbonControl
    {
        string Tag { get; }
    }
}
