/*
 * Ribbon callbacks for an Outlook add-in: they serve the tab XML, show and save settings through
 * edit boxes and toggles, build call and fax menus for the selected contact, and send call, fax,
 * contact and login requests. A number read from a contact passes through CallingRule, goes into a
 * menu button's tag, is read back by the click handler, shown in a form for editing, and then
 * passed to the API. State is shared through Properties.Settings.Default, which each change saves
 * at once, and through the static ribbon reference, which Ribbon_Load must set before any handler
 * calls Invalidate. CallingRule's output depends on the country code, area code, dial length and
 * international prefix settings.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using Office = Microsoft.Office.Core;

namespace BellaRex
{
    /// <summary>
    /// Office asks this object for the tab XML through GetCustomUI and then calls the callbacks
    /// that XML names on it; the static members are shared by every instance.
    /// </summary>
    [ComVisible(true)]
    public class QuavaNorRibbon : Office.IRibbonExtensibility
    {
        /// <summary>
        /// Read by tabVisible, so the tab shows or hides by this flag whenever the ribbon queries
        /// it again, for example after an Invalidate.
        /// </summary>
        public static bool isRibbonVisible = true;
        /// <summary>
        /// Stays null until Ribbon_Load runs, and every handler that refreshes the ribbon goes
        /// through it.
        /// </summary>
        public static Office.IRibbonUI ribbon;
        /// <summary>
        /// Matches any character that is not a digit or '+', so replacing matches with "" keeps
        /// only those; "(212) 555-0199 x12" becomes "212555019912", because the letter goes but the
        /// extension digits stay.
        /// </summary>
        static Regex digitsOnly = new Regex(@"[^+\d]");
        public QuavaNorRibbon()
        {
            // Starts empty; GetPassword fills it with the stored password each time the box is
            // drawn.
            HiddenPassword = "";
        }

        public bool tabVisible(Office.IRibbonControl control)
        {
            return isRibbonVisible;
        }

        public string GetAreaCode(Office.IRibbonControl control)
        {
            // The label getters read the saved settings each time the ribbon asks, so a changed
            // value shows only after an Invalidate, as the login handler does.
            return "Area " + Properties.Settings.Default.skyAreaCode;
        }
        public string GetDomain(Office.IRibbonControl control)
        {
            return "Dom " + Properties.Settings.Default.skyDomain;
        }

        public string GetUser(Office.IRibbonControl control)
        {
            return "User " + Properties.Settings.Default.skyUser;
        }

        public string HiddenPassword { get; set; }

        public bool IsLoginGetPressed(Office.IRibbonControl control)
        {

            // Being logged in is judged only by a non-empty stored token; LoginGetLabel, GetStatus
            // and the login click all use the same test.
            return !string.IsNullOrEmpty(Properties.Settings.Default.skyToken);
        }

        public string LoginGetLabel(Office.IRibbonControl control)
        {
            // QuavaNorSaveConfigClick compares this exact text with "Login" to choose between
            // logging in and logging out, so changing the wording here changes that choice.
            return string.IsNullOrEmpty(Properties.Settings.Default.skyToken) ? "Login" : "Logout";
        }
        public string GetDialLength(Office.IRibbonControl control)
        {
            // Returned as stored text; eb_DialLength_Changed saves only whole numbers, and
            // CallingRule parses this value as the length below which a country code other than
            // "1" is prepended.
            return Properties.Settings.Default.skyDefaultDialLength;
        }
        public string GetIntPrefix(Office.IRibbonControl control)
        {
            return Properties.Settings.Default.skyInternatioanlPrefix;
        }
        public string GetCountryCode(Office.IRibbonControl control)
        {
            return Properties.Settings.Default.skyCountryCode;
        }
        public string GetPassword(Office.IRibbonControl control)
        {
            // The real password is kept in HiddenPassword while the box gets one asterisk per
            // character, so a six-character password shows as "******"; an empty or null password
            // shows an empty box.
            HiddenPassword = Properties.Settings.Default.skyPassword;
            return string.IsNullOrEmpty(HiddenPassword) ? "" : "".PadRight(HiddenPassword.Length, '*');
        }

        public string GetUsername(Office.IRibbonControl control)
        {
            return Properties.Settings.Default.skyUsername;
        }
        public void openLogFile(Office.IRibbonControl control)
        {
            // FileInfo resolves a relative log name against the current directory, so Notepad
            // receives an absolute path.
            FileInfo fiTemp = new FileInfo(Log.Filename);
            string sPath = fiTemp.FullName;
            System.Diagnostics.Process.Start("notepad.exe", sPath);
        }
        public string GetQuavaNorContactDialerLabel(Office.IRibbonControl control)
        {
            string businessPhoneNumber = "";

            Microsoft.Office.Interop.Outlook.Selection selection = Globals.ThisAddIn.Application.ActiveExplorer().Selection;
            // Only a single selected contact gives a number; several items, a non-contact item or
            // an empty selection leave the label as "Call " with nothing after it.
            if (selection.Count == 1)
            {
                Microsoft.Office.Interop.Outlook.ContactItem contactItem =
                    (selection[1] as
                        Microsoft.Office.Interop.Outlook.ContactItem);
                if (contactItem != null)
                {
                    // The label shows the converted business number; with country code "1", "(212)
                    // 555-0199" gives "Call 12125550199".
                    businessPhoneNumber = CallingRule(contactItem.BusinessTelephoneNumber);
                }
            }
            return "Call " + businessPhoneNumber;
        }

        public void eb_Password_Changed(Office.IRibbonControl control, string newText)
        {
            // The text is saved exactly as typed; Invalidate makes GetPassword run again, so the
            // box shows the mask in place of the typed characters.
            Properties.Settings.Default.skyPassword = newText;            
            Properties.Settings.Default.Save();
            QuavaNorRibbon.ribbon.Invalidate();
        }
        public void eb_Username_Changed(Office.IRibbonControl control, string newText)
        {
            // There is no Invalidate here, so the box keeps what the user typed; the saved value
            // is read at the next login.
            Properties.Settings.Default.skyUsername = newText;            
            Properties.Settings.Default.Save();
        }
        public void eb_DialLength_Changed(Office.IRibbonControl control, string newText)
        {
            int x = 0;
            // Text that is not a whole number, such as "ten" or "", is dropped without a message
            // and the old length stays; x is only the parse target.
            if (int.TryParse(newText, out x))
            {
                Properties.Settings.Default.skyDefaultDialLength = newText;
                Properties.Settings.Default.Save();
            }
        }
        public string GetStatus(Office.IRibbonControl control)
        {
            return "Status " + (string.IsNullOrEmpty(Properties.Settings.Default.skyToken) ? "Offline" : "Online");
        }
        public void eb_IntPrefix_Changed(Office.IRibbonControl control, string newText)
        {
            // CallingRule puts this value in place of a leading '+' when the digits after the '+'
            // do not begin with skyCountryCode.
            Properties.Settings.Default.skyInternatioanlPrefix = newText;
            Properties.Settings.Default.Save();
        }
        public void eb_CountryCode_Changed(Office.IRibbonControl control, string newText)
        {
            // CallingRule compares this value with "1" to choose the 7- and 10-digit rules; any
            // other value switches it to length-based prefixing.
            Properties.Settings.Default.skyCountryCode = newText;
            Properties.Settings.Default.Save();            
        }
        public string GetLogoDescription(Office.IRibbonControl control)
        {
            System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
            // The description shows the file version of the add-in's assembly file on disk, not
            // the assembly version.
            FileVersionInfo info = FileVersionInfo.GetVersionInfo(asm.Location);
            string version = info.FileVersion;
            return "ver " + version;
        }

        public string GetGynamicMenuContentFax(Office.IRibbonControl control)
        {
            // Returns the XML content for a dynamicMenu; Office expects the root menu element in
            // the customUI namespace.
            string strMenu = @"<menu xmlns=""http://schemas.microsoft.com/office/2006/01/customui"">";
            bool isAddButton = false;
            Microsoft.Office.Interop.Outlook.Selection selection = Globals.ThisAddIn.Application.ActiveExplorer().Selection;


            if (selection.Count == 1)
            {
                var contactItem =
                    (selection[1] as
                        Microsoft.Office.Interop.Outlook.ContactItem);
                if (contactItem != null)
                {
                    // A fax field counts only if it is set and still has characters after
                    // CallingRule; each field is converted up to three times, once for this test
                    // and once each for the label and the tag.
                    if (!string.IsNullOrEmpty(contactItem.BusinessFaxNumber) && !string.IsNullOrEmpty(CallingRule(contactItem.BusinessFaxNumber)))
                    {
                        // Each of the three fax fields has its own fixed id, so the menu has at
                        // most three fax buttons, and the tag carries the converted number that
                        // the click handler reads back.
                        strMenu += @"<button id=""new_button_fax_0"" label=""Fax " + CallingRule(contactItem.BusinessFaxNumber) + @""" onAction=""QuavaNorContactDialerDynamicClickFax"" tag=""" + CallingRule(contactItem.BusinessFaxNumber) + @""" />";
                        isAddButton = true;
                    }
                    if (!string.IsNullOrEmpty(contactItem.HomeFaxNumber) && !string.IsNullOrEmpty(CallingRule(contactItem.HomeFaxNumber)))
                    {
                        strMenu += @"<button id=""new_button_fax_1"" label=""Fax " + CallingRule(contactItem.HomeFaxNumber) + @""" onAction=""QuavaNorContactDialerDynamicClickFax"" tag=""" + CallingRule(contactItem.HomeFaxNumber) + @""" />";
                        isAddButton = true;
                    }
                    if (!string.IsNullOrEmpty(contactItem.OtherFaxNumber) && !string.IsNullOrEmpty(CallingRule(contactItem.OtherFaxNumber)))
                    {
                        strMenu += @"<button id=""new_button_fax_2"" label=""Fax " + CallingRule(contactItem.OtherFaxNumber) + @""" onAction=""QuavaNorContactDialerDynamicClickFax"" tag=""" + CallingRule(contactItem.OtherFaxNumber) + @""" />";
                        isAddButton = true;
                    }

                }
            }
            // The fallback button has no onAction, so clicking it does nothing; it also appears
            // when the selection is not exactly one contact.
            if (!isAddButton)
                strMenu += @"<button id=""new_button_fax_none"" label=""No fax found""  />";

            strMenu += @"</menu>";
            return strMenu;
        }
        public string GetGynamicMenuContent(Office.IRibbonControl control)
        {
            string strMenu = @"<menu xmlns=""http://schemas.microsoft.com/office/2006/01/customui"">";
            Microsoft.Office.Interop.Outlook.Selection selection = Globals.ThisAddIn.Application.ActiveExplorer().Selection;


            // When the selection is not exactly one contact, the menu is returned with no buttons.
            if (selection.Count == 1)
            {
                // Keys are the labels shown on the buttons; values can be null or empty, because
                // every field is added whether it is set or not.
                var phones = new Dictionary<string, string>();

                var contactItem =
                    (selection[1] as
                        Microsoft.Office.Interop.Outlook.ContactItem);
                if (contactItem != null)
                {
                    phones.Add("Business", contactItem.BusinessTelephoneNumber);
                    phones.Add("Primary", contactItem.PrimaryTelephoneNumber);
                    phones.Add("Mobile", contactItem.MobileTelephoneNumber);
                    phones.Add("Car", contactItem.CarTelephoneNumber);

                    phones.Add("Home", contactItem.HomeTelephoneNumber);

                    phones.Add("Assistant", contactItem.AssistantTelephoneNumber);
                    phones.Add("Business (2)", contactItem.Business2TelephoneNumber);
                    phones.Add("Callback", contactItem.CallbackTelephoneNumber);
                    phones.Add("Company Main", contactItem.CompanyMainTelephoneNumber);
                    phones.Add("Home (2)", contactItem.Home2TelephoneNumber);
                    phones.Add("Other", contactItem.OtherTelephoneNumber);
                    phones.Add("Pager", contactItem.PagerNumber);
                    phones.Add("Radio", contactItem.RadioTelephoneNumber);

                    // Values longer than two characters that contain an 'x' or 'X' are kept raw
                    // for PBX_REGEX, and the other values are converted at once; with country code
                    // "1", "212 555 0199 x12" goes to extNums, while "212 555 0199" goes to
                    // nonExtNums as "12125550199".
                    var extNums = phones.Where(p => !string.IsNullOrEmpty(p.Value))
                        .Where(p => p.Value.IndexOf("x", StringComparison.OrdinalIgnoreCase) > -1 && p.Value.Length > 2)
                        .Distinct().ToList();
                    var nonExtNums = phones.Where(p => !string.IsNullOrEmpty(p.Value))
                        .Where(p => p.Value.IndexOf("x", StringComparison.OrdinalIgnoreCase) == -1 && p.Value.Length > 2)
                        .Select(p => new KeyValuePair<string, string>(p.Key, CallingRule(p.Value))).Distinct().ToList();

                    int count = 0;

                    for (int i = 0; i < extNums.Count; i++)
                    {
                        // The loop uses group 1 if it is non-empty, otherwise group 2 if it holds
                        // non-blank text; a number that PBX_REGEX does not match gets no button.
                        Match mtch = SoltaRiaRegion.PBX_REGEX.Match(extNums[i].Value);
                        if (mtch.Success)
                        {
                            if (!String.IsNullOrEmpty(mtch.Groups[1].Value))
                            {
                                //handle ext_format
                                string ExtNum = CallingRule(mtch.Groups[1].Value);
                                // The converted group-1 number joins the plain numbers under the
                                // same label, unless no digits remain or some phone field holds
                                // exactly the unconverted group text.
                                if (!string.IsNullOrEmpty(ExtNum) && !phones.ContainsValue(mtch.Groups[1].Value))
                                    nonExtNums.Add(
                                        new KeyValuePair<string, string>(
                                            extNums[i].Key, ExtNum));
                            }
                            else if (!String.IsNullOrEmpty(mtch.Groups[2].Value) && !String.IsNullOrWhiteSpace(mtch.Groups[2].Value))
                            {//handle pbx_format
                                // Group-2 numbers get a button at once, so they come before all
                                // plain numbers; the label shows the raw group text and the tag
                                // its converted form, and ++count numbers the ids from 1 so they
                                // stay unique across both loops.
                                strMenu += @"<button id=""new_button_" + ++count + @""" label=""" + extNums[i].Key + @" " + mtch.Groups[2].Value + @""" onAction=""QuavaNorContactDialerDynamicClick"" tag=""" + CallingRule(mtch.Groups[2].Value) + @""" />";
                            }
                        }
                    }

                    // Plain numbers get buttons in the order the phones dictionary listed them,
                    // followed by any numbers added from group 1.
                    for (int i = 0; i < nonExtNums.Count; i++)
                    {
                        var phone = nonExtNums[i];
                        var num = phone.Value;
                        // The tag holds a number CallingRule has already converted, and the click
                        // handler dials it as it is.
                        strMenu += @"<button id=""new_button_" + ++count + @""" label=""" + phone.Key + @" " + num + @""" onAction=""QuavaNorContactDialerDynamicClick"" tag=""" + num + @""" />";
                    }
                }
            }
            strMenu += @"</menu>";
            return strMenu;
        }

        public Image GetLogoImage(Office.IRibbonControl control)
        {
            // The logo and the dialer icon return the same embedded image.
            return global::BellaRex.Properties.Resources.Logo;
        }

        public Image GetQuavaNorContactDialerIcon(Microsoft.Office.Core.IRibbonControl control)
        {
            return global::BellaRex.Properties.Resources.Logo;
        }

        public void OpenSoltaRia(IRibbonControl control)
        {
            // Process.Start hands the address to the shell, which opens it with the default
            // browser.
            System.Diagnostics.Process.Start("https://www.vendor.example");
        }

        public void HyperLinkResolve(Office.IRibbonControl control)
        {
        }
        #region Toggles
        public bool enableContactGetPressed(Office.IRibbonControl control)
        {
            // The toggle getters read the saved flags, so each button's pressed state lasts across
            // restarts.
            return Properties.Settings.Default.skyEnableContact;
        }
        public bool enableInboxGetPressed(Office.IRibbonControl control)
        {
            return Properties.Settings.Default.skyEnableInbox;
        }
        public bool logGetPressed(Office.IRibbonControl control)
        {
            return Properties.Settings.Default.skyEnableLog;
        }
        public bool enableEditCallPromptPressed(Office.IRibbonControl control)
        {
            return Properties.Settings.Default.skyEnableCallEdit;
        }
        public void OnEnableContactAction(Office.IRibbonControl control, bool pressed)
        {
            // Each toggle saves at once so the choice lasts between sessions. Only the Log toggle
            // sets Log.Enabled; the others log their change while logging is on.
            Properties.Settings.Default.skyEnableContact = pressed;
            Properties.Settings.Default.Save();
            if (!pressed) Log.Instance.Debug("EnableContact is now disabled.");
            if (pressed) Log.Instance.Debug("EnableContact is now enabled.");
            QuavaNorRibbon.ribbon.Invalidate();
        }
        public void OnEnableInboxAction(Office.IRibbonControl control, bool pressed)
        {
            Properties.Settings.Default.skyEnableInbox = pressed;
            Properties.Settings.Default.Save();
            if (!pressed) Log.Instance.Debug("EnableInbox is now disabled.");
            if (pressed) Log.Instance.Debug("EnableInbox is now enabled.");

            QuavaNorRibbon.ribbon.Invalidate();
        }
        public void OnLogEnableAction(Office.IRibbonControl control, bool pressed)
        {
            Properties.Settings.Default.skyEnableLog = pressed;
            Properties.Settings.Default.Save();
            if (!pressed) Log.Instance.Debug("Log is now disabled.");
            // The "disabled" line is written before Log.Enabled turns off and the "enabled" line
            // after it turns on, so both lines are written while Log.Enabled is true; this toggle
            // does not invalidate the ribbon.
            Log.Enabled = pressed;
            if (pressed) Log.Instance.Debug("Log is now enabled.");
        }
        public void OnEnableEditCallPromptAction(Office.IRibbonControl control, bool pressed)
        {
            Properties.Settings.Default.skyEnableCallEdit  = pressed;
            Properties.Settings.Default.Save();
            if (!pressed) Log.Instance.Debug("Call Edit Prompt is now disabled.");
            if (pressed) Log.Instance.Debug("Call Edit Prompt is now enabled.");
            QuavaNorRibbon.ribbon.Invalidate();
        }
        #endregion
        #region Add to contacts

        public void AddToQuavaNorContacts(IRibbonControl control)
        {
            QuavaNorAPI quavanorAPI = new QuavaNorAPI();

            Microsoft.Office.Interop.Outlook.Selection selection = Globals.ThisAddIn.Application.ActiveExplorer().Selection;
            // Only a single selected contact is sent; any other selection makes the click do
            // nothing.
            if (selection.Count == 1)
            {
                Microsoft.Office.Interop.Outlook.ContactItem contactItem =
                    (selection[1] as
                        Microsoft.Office.Interop.Outlook.ContactItem);
                if (contactItem != null)
                {
                    try
                    {
                        bool add = false;
                        // The lookup, create and update all name skyUser, the user of skyDomain.
                        // An existing contact is found by first and last name only.
                        List<PbxContact> contacts = quavanorAPI.ReadContact(Properties.Settings.Default.skyDomain, Properties.Settings.Default.skyUser, contactItem.FirstName, contactItem.LastName);
                        // No match by first and last name leads to a create; the home, mobile and
                        // business numbers are sent raw, without CallingRule, together with the
                        // first e-mail address.
                        if (contacts.Count == 0)
                        {   
                            var response = quavanorAPI.ContactCreate(Properties.Settings.Default.skyDomain,
                                Properties.Settings.Default.skyUser,
                                contactItem.FirstName,
                                contactItem.LastName,
                                contactItem.HomeTelephoneNumber,
                                contactItem.MobileTelephoneNumber,
                                contactItem.BusinessTelephoneNumber,
                                contactItem.Email1Address
                                );
                            System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                            PbxContact pbxContact = serializer.Deserialize<PbxContact>(response);
                            // A create counts as a success only if the response JSON's action
                            // field is "create"; any other value shows no message.
                            if (pbxContact.action == "create")
                            {
                                add = true;
                            }
                        }
                        else
                        {
                            var response = quavanorAPI.ContactUpdate(Properties.Settings.Default.skyDomain,
                                Properties.Settings.Default.skyUser,
                                contactItem.FirstName,
                                contactItem.LastName,
                                contactItem.HomeTelephoneNumber,
                                contactItem.MobileTelephoneNumber,
                                contactItem.BusinessTelephoneNumber,
                                contactItem.Email1Address
                                );
                            // For an update, an empty response body counts as a success.
                            if(response == "")
                            {add = true;}

                        }
                        // If neither check passed, the user sees nothing.
                        if(add)
                            System.Windows.Forms.MessageBox.Show("Contact added/updated successfully", "SoltaRia");

                    }
                    catch (Exception ex)
                    {
                        // A failure in the lookup, the create, the update or the parsing only logs
                        // the exception message and shows no dialog.
                        Log.Instance.Error(ex.Message);
                    }
                }
            }
        }
        #endregion
        #region Clicks

        public void QuavaNorContactDialerDynamicClickFax(Office.IRibbonControl control)
        {
            // The fax menu's tags are already converted by CallingRule, so they are sent on
            // unchanged.
            string appliedNumber = control.Tag;
            // FileSelectForm opens with the tag number, and on OK it supplies the number, the
            // caller id and the chosen file.
            var form = new FileSelectForm(appliedNumber);
            form.StartPosition = FormStartPosition.CenterParent;
            var result = form.ShowDialog();
            if (result == DialogResult.OK)
            {
                appliedNumber = form.numberTextBox.Text;
                // SelectedValue and Tag are cast with 'as', so a missing or non-string value
                // reaches Send as null.
                var caller_id = form.callerIdComboBox.SelectedValue as string;
                var filename = form.fileLabel.Tag as string;
                var api = new QuavaNorFaxAPI();
                // Send runs on a task so the Outlook window stays responsive while the request
                // runs; the continuation reads task.Result, which is the bool Send returned, and
                // reports the outcome.
                Task.Factory.StartNew<bool>(() =>
                {
                    return api.Send(appliedNumber, filename, caller_id, Properties.Settings.Default.skyDomain);
                }).ContinueWith((task) =>
                {
                    var isSuccess = task.Result;
                    if (isSuccess)
                        System.Windows.Forms.MessageBox.Show(string.Format("Your fax request has been sent to {0}", appliedNumber), "SoltaRia");
                    else
                        System.Windows.Forms.MessageBox.Show("There is an error occured while making request.", "SoltaRia");

                });
            }
            else
            {
                //form cancel, do nothing
            }
        }


        public void QuavaNorContactDialerDynamicClick(Office.IRibbonControl control)
        {
            // The tag holds CallingRule's output from GetGynamicMenuContent, and the user can
            // still edit it in NumberForm.
            string appliedNumber = control.Tag;

            var form = new NumberForm(appliedNumber);
            form.StartPosition = FormStartPosition.CenterParent;
            var result = form.ShowDialog();
            if (result == DialogResult.OK)
            {
                appliedNumber = form.numberTextBox.Text;
                // The number the user left in the box is passed to the static Call without being
                // converted again; here success is only logged, while the main call button shows a
                // message box.
                if (QuavaNorAPI.Call(appliedNumber))
                {
                       Log.Instance.Debug(string.Format("Your call request has been sent to {0}", appliedNumber));
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("There is an error occured while making request.", "SoltaRia");
                }
            }
            else
            {
                //form cancel, do nothing
            }
        }

        public void QuavaNorContactDialerClick(Office.IRibbonControl control)
        {

            var activeExplorer = Globals.ThisAddIn.Application.ActiveExplorer();
            // When nothing is selected, or the first selected item is not a contact (a mail item,
            // say), the form opens with no number, as the caption then reads just "Call ".
            var contactItem = activeExplorer.Selection.Count > 0 ? activeExplorer.Selection[1] as Microsoft.Office.Interop.Outlook.ContactItem : null;
            // Only the contact's business number is offered.
            string number = contactItem != null ? contactItem.BusinessTelephoneNumber : "";
            
            // An empty number stays empty, so the form opens blank.
            string appliedNumber = QuavaNorRibbon.CallingRule(number);

            var form = new NumberForm(appliedNumber);
            form.StartPosition = FormStartPosition.CenterParent;
            var result = form.ShowDialog();
            if (result == DialogResult.OK)
            {
                appliedNumber = form.numberTextBox.Text;
                // The user's edited text is sent as it stands.
                if (QuavaNorAPI.Call(appliedNumber))
                {
                    System.Windows.Forms.MessageBox.Show(string.Format("Your call request has been sent to {0}", appliedNumber), "SoltaRia");
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("There is an error occured while making request.", "SoltaRia");
                }
            }
            else
            {
                //form cancel, do nothing
            }
        }

        #endregion
        #region STATUS

        public static string CallingRule(string number)
        {
            // After stripping, a value with no digits or '+', such as "n/a", returns ""; the '+'
            // stays in the string and counts toward every length test below.
            number = digitsOnly.Replace(number, "");
            if (string.IsNullOrEmpty(number)) return string.Empty;
            int len = 11;
            int.TryParse(Properties.Settings.Default.skyDefaultDialLength, out len);
            // The branches are tested in order, and at most one of them runs; with country code
            // "1" and area code "212", the 7-character "5550199" becomes "12125550199".
            if (number.Length == 7 && Properties.Settings.Default.skyCountryCode == "1")
            {
                number = string.Format("{0}{1}{2}", Properties.Settings.Default.skyCountryCode, Properties.Settings.Default.skyAreaCode, number);
            }
            else if (number.Length == 10 && Properties.Settings.Default.skyCountryCode == "1")
            {
                // With country code "1", "2125550199" (10 characters) becomes "12125550199".
                number = string.Format("{0}{1}", Properties.Settings.Default.skyCountryCode, number);
            }
            else if (Properties.Settings.Default.skyCountryCode != "1" && number.Length < len)
            {
                // For any country code other than "1", a number shorter than the dial length gets
                // the code prepended; with code "44" and length 11, "2071234567" (10 characters)
                // becomes "442071234567".
                number = string.Format("{0}{1}", Properties.Settings.Default.skyCountryCode, number);
            }
            else if (number.StartsWith("+"))
            {
                // Only a '+' number that no earlier branch took reaches this point; the characters
                // after the '+' are compared with the country code, so with code "1" and prefix
                // "011", "+33123456789" becomes "01133123456789".
                var cl = Properties.Settings.Default.skyCountryCode.Length;
                if (number.Substring(1, cl) != Properties.Settings.Default.skyCountryCode)
                {
                    number = number.Replace("+", Properties.Settings.Default.skyInternatioanlPrefix);
                }
                else if (number.Substring(1, cl) == Properties.Settings.Default.skyCountryCode)
                {
                    // When the country matches, only the '+' is removed; "+12125550199" (12
                    // characters, so no earlier branch) becomes "12125550199".
                    number = number.Replace("+", "");
                }

            }
            // A number that matches no branch comes back only stripped, for example the 11-digit
            // "12125550199" with code "1".
            return number;
        }

        public void QuavaNorSaveConfigClick(Office.IRibbonControl control)
        {
            // The choice between login and logout rests on the label text, that is, on whether a
            // token is stored.
            if (this.LoginGetLabel(control) == "Login")
            {
                // Each login attempt clears the static fax number list on FileSelectForm.
                FileSelectForm.FAX_NUMBERS = null;
                QuavaNorAPI quavanorAPI = new QuavaNorAPI();
                // Only the username is logged, never the password.
                Log.Instance.Debug(string.Format("username: {0}", Properties.Settings.Default.skyUsername));
                TokenResponse response = quavanorAPI.GetToken(Properties.Settings.Default.skyUsername, Properties.Settings.Default.skyPassword);
                // A null response counts as a failed login, and the token is cleared so the status
                // stays Offline.
                if (response == null)
                {
                    Properties.Settings.Default.skyToken = string.Empty;
                    System.Windows.Forms.MessageBox.Show("Username or Password incorrect, please try again.", "SoltaRia");
                }
                else
                {
                    // User, domain and area code are fetched only when user or domain is blank;
                    // logout blanks both, so every login after a logout fetches them again, and
                    // they stay blank if GetUserDomain returns null.
                    if (string.IsNullOrEmpty(Properties.Settings.Default.skyUser) || string.IsNullOrEmpty(Properties.Settings.Default.skyDomain))
                    {
                        var userDomain = quavanorAPI.GetUserDomain(Properties.Settings.Default.skyUsername);
                        if (userDomain != null)
                        {
                            Properties.Settings.Default.skyUser = userDomain.user;
                            Properties.Settings.Default.skyDomain = userDomain.domain;
                            Properties.Settings.Default.skyAreaCode = userDomain.area_code;
                        }
                    }
                    Properties.Settings.Default.skyToken = response.access_token;
                }
            }
            else
            {
                // Logout clears the token, user and domain but keeps the area code, username and
                // password, so the next login can use the stored credentials.
                Properties.Settings.Default.skyToken = string.Empty;
                Properties.Settings.Default.skyUser = string.Empty;
                Properties.Settings.Default.skyDomain = string.Empty;
            }
            // Both paths save and then invalidate, so the Login/Logout, Status, User and Dom
            // labels read the new state.
            Properties.Settings.Default.Save();
            QuavaNorRibbon.ribbon.Invalidate();
        }
        #endregion
        #region IRibbonExtensibility Members

        public string GetCustomUI(string ribbonID)
        {
            // The name must match the embedded XML's manifest resource name; GetResourceText
            // compares the two ignoring case.
            return GetResourceText("BellaRex.QuavaNorRibbon.xml");
        }

        #endregion

        #region Ribbon Callbacks

        /// <summary>
        /// Ribbon_Load stores the ribbon UI so the handlers can call Invalidate. It must run before
        /// any handler that calls QuavaNorRibbon.ribbon.Invalidate.
        /// </summary>
        public void Ribbon_Load(Office.IRibbonUI ribbonUI)
        {
            ribbon = ribbonUI;
        }

        #endregion

        #region Helpers

        private static string GetResourceText(string resourceName)
        {
            var asm = System.Reflection.Assembly.GetExecutingAssembly();
            string[] resourceNames = asm.GetManifestResourceNames();
            for (int i = 0; i < resourceNames.Length; ++i)
            {
                // The match is exact apart from case, the first matching resource is returned
                // whole, and the method returns null when no name matches.
                if (string.Compare(resourceName, resourceNames[i], StringComparison.OrdinalIgnoreCase) == 0)
                {
                    using (StreamReader resourceReader = new StreamReader(asm.GetManifestResourceStream(resourceNames[i])))
                    {
                        if (resourceReader != null)
                        {
                            return resourceReader.ReadToEnd();
                        }
                    }
                }
            }
            return null;
        }


        #endregion
    }
}
