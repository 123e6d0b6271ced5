// Stand-in for Outlook's Microsoft.Office.Interop.Outlook types (the host's own), compiled into
// the add-in as embedded interop types are. Only the members that the add-in calls, plus Select,
// by which the Outlook stand-in changes the selection as a user would.
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Outlook
{
    public delegate void ExplorerEvents_10_SelectionChangeEventHandler();

    public class Application
    {
        readonly Explorer explorer = new Explorer();
        /// <summary>
        /// This always returns the same Explorer and never null, whereas Outlook's ActiveExplorer
        /// returns null when no explorer window is open.
        /// </summary>
        public Explorer ActiveExplorer() { return explorer; }
    }

    public class Explorer
    {
        public Selection Selection { get; } = new Selection();
        public event ExplorerEvents_10_SelectionChangeEventHandler SelectionChange;

        public void Select(params object[] items)
        {
            Selection.items.Clear();
            Selection.items.AddRange(items);
            SelectionChange?.Invoke();
        }
    }

    public class Selection
    {
        internal readonly List<object> items = new List<object>();
        public int Count { get { return items.Count; } }
        public object this[object Index] { get { return items[(int)Index - 1]; } }
    }

    public class ContactItem
    {
        public string FirstName { get; set; } = "";
        public string LastName { get; set; } = "";
        public string Email1Address { get; set; } = "";
        public string BusinessTelephoneNumber { get; set; } = "";
        public string PrimaryTelephoneNumber { get; set; } = "";
        public string MobileTelephoneNumber { get; set; } = "";
        public string CarTelephoneNumber { get; set; } = "";
        public string HomeTelephoneNumber { get; set; } = "";
        public string AssistantTelephoneNumber { get; set; } = "";
        public string Business2TelephoneNumber { get; set; } = "";
        public string CallbackTelephoneNumber { get; set; } = "";
        public string CompanyMainTelephoneNumber { get; set; } = "";
        public string Home2TelephoneNumber { get; set; } = "";
        public string OtherTelephoneNumber { get; set; } = "";
        public string PagerNumber { get; set; } = "";
        public string RadioTelephoneNumber { get; set; } = "";
        public string BusinessFaxNumber { get; set; } = "";
        public string HomeFaxNumber { get; set; } = "";
        public string OtherFaxNumber { get; set; } = "";
    }
}
