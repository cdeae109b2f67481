/*
 * Turns one row of loosely typed cell values into a command object, checks it, and flattens it
 * back into a row. Parse reads fixed positions: the active flag, the command name, the source and
 * destination domain and info, a pipe-separated options string, and then any trailing values. For
 * the commands that have an options object, those trailing values are handed to it. Initialize
 * fills the shared static template rows and then builds the private list of accepted names from
 * position 1 of each row, and IsValid depends on that list; the private constructor calls
 * Initialize, so every object Parse returns has run it. IsValid stops at the first rule that
 * fails, writes its message into Result and returns false, and ToObjectList uses reflection over
 * the public properties to produce a row again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melletra.DotNetCore.Connections.Account;

namespace SylaTra.Domain
{
    /// <summary>
    /// Instances come only from Parse because the constructor is private. The static template lists
    /// are shared by every instance and every caller, so a change to one of them is seen by all
    /// later code.
    /// </summary>
    public class ContentCommand
    {
        //command constants
        public const string AllowDuplicateCommand = "allowduplicate";
        /// <summary>
        /// IsValid compares these exactly against the lowercased names Parse puts in Options, so
        /// they must stay lowercase to be accepted. Together with AllowDuplicateCommand they are
        /// the only four options IsValid allows.
        /// </summary>
        public const string AddToExistingPageCommand = "addtoexistingpage";
        public const string SendNotificationCommand = "sendnotification";
        public const string AddUserToDirectSignOnListCommand = "addusertodirectsignonlist";

        /// <summary>
        /// Each template below is a sample row in the column layout Parse reads: 0 active flag, 1
        /// command name, 2 source domain, 3 source info, 4 destination domain, 5 destination info,
        /// 6 options string, and from 7 on the command-specific values. Initialize fills them, and
        /// the value at index 1 of each non-header template becomes an accepted command name.
        /// </summary>
        public static List<string> CopyCardCommand;
        public static List<string> SyncCardCommand;
        public static List<string> ChangeDatasetCommand;

        public static List<string> CopyPageCommand;
        public static List<string> SyncPageCommand;
        public static List<string> ChangeParentPageCommand;
        public static List<string> CreatePageCommand;
        public static List<string> DeleteDataSetCommand;

        public static List<string> AddUserCommand;
        public static List<string> UpdateUserCommand;
        public static List<string> DeleteUserCommand;
        public static List<string> CopyUserCommand;

        public static List<string> CopyUserGroupCommand;
        public static List<string> SyncUserGroupCommand;

        public static List<string> SharePageCommand;
        /// <summary>
        /// The Header lists give column titles for the same positions as their matching command
        /// rows, for example "Command" at 1 and "Options" at 6. They are not read when the accepted
        /// names are built.
        /// </summary>
        public static List<string> SharePageCommandHeader;

        public static List<string> DeletePublicationGroupCommand;
        public static List<string> CreatePublicationGroupCommand;
        public static List<string> DeletePublicationGroupCommandHeader;

        public static List<string> UpdatePDPPolicyCommand;
        public static List<string> UpdatePDPPolicyCommandHeader;
        public static List<string> DeletePDPPolicyCommand;
        public static List<string> DeletePDPPolicyCommandHeader;

        /// <summary>
        /// Holds the accepted command names, 19 in all, built by Initialize from index 1 of every
        /// non-header template. IsValid looks up the lowercased Command here.
        /// </summary>
        private static List<string> _validCommands;

        /// <summary>
        /// Parse sets this to null. IsValid writes its error text here when a check fails and
        /// leaves it as it was when every check passes.
        /// </summary>
        public string Result {get;set;}

        public DateTime Timestamp { get; set; }
        public bool Active { get; set; }
        /// <summary>
        /// Keeps the name exactly as typed. Each check lowercases it at the point of comparison
        /// instead of storing a lowercased copy.
        /// </summary>
        public string Command { get; set; }
        public string SourceDomain { get; set; }
        public string SourceInfo { get; set; }
        public string DestinationDomain { get; set; }
        public string DestinationInfo { get; set; }
        /// <summary>
        /// Holds only the lowercased names of options that were set to true or given bare.
        /// OptionsString keeps the raw text, and that raw text is what ToObjectList writes back.
        /// </summary>
        public List<string> Options { get; set; }
        public string OptionsString { get; set; }
        /// <summary>
        /// Parse sets at most one of these five, chosen by Command, and the rest stay null.
        /// ToObjectList adds nothing for a null one.
        /// </summary>
        public AddUserOptions AddUserOptions { get; set; }
        public AddPageOptions AddPageOptions { get; set; }
        public AddCardOptions AddCardOptions { get; set; }
        public AddDeletePubGroupOptions AddDeletePubGroupOptions { get; set; }
        public AddCreatePolicyOptions AddCreatePolicyOptions { get; set; }

        /// <summary>
        /// Initialize runs first so the static lists exist for any instance. The defaults that
        /// follow hold until Parse overwrites them.
        /// </summary>
        private ContentCommand()
        {
            Initialize();
            //set default values
            Active = true;
            Options = new List<string>();
            OptionsString = "";
            // Local time at which the object was built, not a value read from the row.
            Timestamp = DateTime.Now;
        }

        /// <summary>
        /// Returns null when values is null or has fewer than 7 entries. Otherwise it always
        /// returns an object, even for an unknown command, and leaves the checking to IsValid. For
        /// example, a 9-entry row with "CopyCard" at index 1 gets Command "CopyCard" and an
        /// AddCardOptions built from the two values at indices 7 and 8.
        /// </summary>
        public static ContentCommand Parse(List<object> values)
        {
            ContentCommand cmd = null;
            if (values != null && values.Count >= 7)
            {
                // The constructor has already set Active to true, made Options empty and taken the
                // timestamp. The assignment that follows overwrites Active from the row.
                cmd = new ContentCommand();
                // Active is true only for a bool true or for the string "true" in any case, so the
                // templates' "TRUE" reads as true.
                cmd.Active = GetActiveValue(values[0]);
                // GetStringValue turns null into an empty string, so these fields are never null
                // after Parse. It uses ToString, so a numeric cell becomes its text form.
                cmd.Command = GetStringValue(values[1]);
                cmd.SourceDomain = GetStringValue(values[2]);
                cmd.SourceInfo = GetStringValue(values[3]);
                cmd.DestinationDomain = GetStringValue(values[4]);
                cmd.DestinationInfo = GetStringValue(values[5]);
                // Cleared so a newly parsed command starts with no message.
                cmd.Result = null;
                // The as cast gives null for anything that is not a string, such as a number. The
                // check that follows treats that null the same as an empty options cell.
                cmd.OptionsString = values[6] as string;
                if (!string.IsNullOrEmpty(cmd.OptionsString))
                {
                    //separate options string into list
                    string[] optionSyntax = cmd.OptionsString.Split(new[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                    // Split does not return null, and RemoveEmptyEntries drops empty segments, so
                    // "allowduplicate=true||" yields a single segment.
                    if (optionSyntax != null && optionSyntax.Length > 0)
                    {
                        //for each option syntax parse the values
                        foreach (string option in optionSyntax)
                        {
                            // "allowduplicate=true" splits into two parts and adds
                            // "allowduplicate". "allowduplicate=false" also splits into two parts
                            // but is dropped, so false and absent mean the same. With three parts,
                            // as in "a=b=true", only the second part is tested, so that segment is
                            // dropped.
                            string[] nameAndValue = option.Split(new[] {"="}, StringSplitOptions.RemoveEmptyEntries);
                            if (nameAndValue.Length >= 2)
                            {
                                // The value must be exactly "true" after lowercasing. "TRUE"
                                // passes, but "true " with a trailing space, or "yes", is dropped
                                // without any error.
                                if (nameAndValue[1].ToLower() == "true")
                                {
                                    //add the option if it was set to true ex: allowduplicate=true
                                    cmd.Options.Add(nameAndValue[0].ToLower());
                                }
                            }
                            else
                            {
                                // A segment that does not split into a name and a value is a bare
                                // option name and adds itself, lowercased. RemoveEmptyEntries
                                // makes "allowduplicate=" and "=true" count as one part each. For
                                // example, "allowduplicate|sendnotification=true" adds
                                // "allowduplicate" and then "sendnotification". IsValid rejects a
                                // segment that matches no option name.
                                cmd.Options.Add(option.ToLower());
                            }
                        }
                    }
                }

                //get the rest
                int idx = 7;
                // Every value from index 7 on is turned into text, and a row of exactly 7 values
                // gives an empty list. For a command with no branch below, such as copypage, these
                // values are collected and then not kept anywhere.
                var cmdValues = new List<string>(10);
                while (idx < values.Count)
                {

                    cmdValues.Add(GetStringValue(values[idx]));
                    idx++;
                }

                // Matching uses the current culture and ignores case, so "AddUser" and "ADDUSER"
                // both reach the first branch. The flag passed to AddUserOptions is false for
                // adduser and true for updateuser; what it does lives in that class. Sharepage,
                // copycard and synccard, the two publication group commands and the two policy
                // commands each get their own options object, and every other command gets none.
                if (cmd.Command.Equals("adduser", StringComparison.CurrentCultureIgnoreCase))
                {
                    //store add user values
                    cmd.AddUserOptions = new AddUserOptions(cmdValues, false);
                }
                else if (cmd.Command.Equals("updateuser", StringComparison.CurrentCultureIgnoreCase))
                {
                    //store update user values
                    cmd.AddUserOptions = new AddUserOptions(cmdValues, true);
                }
                else if (cmd.Command.Equals("sharepage", StringComparison.CurrentCultureIgnoreCase)) // Share page
                {
                    // store add page values
                    cmd.AddPageOptions = new AddPageOptions(cmdValues);
                }
                else if (cmd.Command.Equals("copycard", StringComparison.CurrentCultureIgnoreCase) || cmd.Command.Equals("synccard", StringComparison.CurrentCultureIgnoreCase)) // Copy & sync card
                {
                    //store card values
                    cmd.AddCardOptions = new AddCardOptions(cmdValues);
                }
                else if (cmd.Command.Equals("deletepublicationgroup", StringComparison.CurrentCultureIgnoreCase)
                    || cmd.Command.Equals("createpublicationgroup", StringComparison.CurrentCultureIgnoreCase)) // Delete & Create Publication Group
                {
                    //store publication group values
                    cmd.AddDeletePubGroupOptions = new AddDeletePubGroupOptions(cmdValues);
                }
                else if (cmd.Command.Equals("updatepolicy", StringComparison.CurrentCultureIgnoreCase)
                    || cmd.Command.Equals("deletepolicy", StringComparison.CurrentCultureIgnoreCase))
                {
                    //store policy values
                    cmd.AddCreatePolicyOptions = new AddCreatePolicyOptions(cmdValues);
                }
            }
            // cmd is still null here only when the row was null or had fewer than 7 entries.
            return cmd;
        }


        /// <summary>
        /// Only a boxed bool or a string is read. Null, numbers and any other type give false, so a
        /// missing Active cell yields Active false.
        /// </summary>
        private static bool GetActiveValue(object value)
        {
            if (value is bool)
            {
                return Convert.ToBoolean(value);
            }
            if (value is string)
            {
                var s = value as string;
                // ToLower lets "True" and "TRUE" both match; an empty string gives false.
                return !string.IsNullOrEmpty(s) && s.ToLower() == "true";
            }
            return false;
        }

        private static string GetStringValue(object value)
        {
            // Returning an empty string instead of null keeps the later Equals and ToLower calls
            // on these fields from throwing.
            return value == null ? "" : value.ToString();
        }

        /// <summary>
        /// Fills each template only when it is null or empty, so the call made from every
        /// constructor changes nothing after the first one, and a list that a caller has cleared is
        /// refilled on the next call. The templates must be filled before the accepted-name list at
        /// the end, because that list reads their index 1.
        /// </summary>
        public static void Initialize()
        {
            if (ContentCommand.CopyCardCommand == null || ContentCommand.CopyCardCommand.Count <= 0)
            {
                ContentCommand.CopyCardCommand = new List<string>(7);
                ContentCommand.CopyCardCommand.Add("TRUE");
                ContentCommand.CopyCardCommand.Add("copycard");
                ContentCommand.CopyCardCommand.Add("[source_domain.melletra.com]");
                ContentCommand.CopyCardCommand.Add("[source_card_id_or_name]");
                ContentCommand.CopyCardCommand.Add("[destination_domain.melletra.com]");
                ContentCommand.CopyCardCommand.Add("[destination_page_id_or_name]");
                ContentCommand.CopyCardCommand.Add("allowduplicate=true");
                // This entry sits at index 7, the first command-specific value, which Parse hands
                // to AddCardOptions for copycard.
                ContentCommand.CopyCardCommand.Add("[Data Set Id]");
            }

            if (ContentCommand.SyncCardCommand == null || ContentCommand.SyncCardCommand.Count <= 0)
            {
                ContentCommand.SyncCardCommand = new List<string>(7);
                ContentCommand.SyncCardCommand.Add("TRUE");
                ContentCommand.SyncCardCommand.Add("synccard");
                ContentCommand.SyncCardCommand.Add("[source_domain.melletra.com]");
                ContentCommand.SyncCardCommand.Add("[source_card_id]");
                ContentCommand.SyncCardCommand.Add("[destination_domain.melletra.com]");
                ContentCommand.SyncCardCommand.Add("[destination_card_id]");
                // An empty options cell means Parse adds no options for this row.
                ContentCommand.SyncCardCommand.Add("");
                ContentCommand.SyncCardCommand.Add("[Data Set Id]");
            }

            if (ContentCommand.ChangeDatasetCommand == null || ContentCommand.ChangeDatasetCommand.Count <= 0)
            {
                ContentCommand.ChangeDatasetCommand = new List<string>(7);
                ContentCommand.ChangeDatasetCommand.Add("TRUE");
                ContentCommand.ChangeDatasetCommand.Add("changedataset");
                ContentCommand.ChangeDatasetCommand.Add("[domain.melletra.com]");
                ContentCommand.ChangeDatasetCommand.Add("[card_id]");
                // Position 4 is empty and the data set id sits at 5, the destination info slot.
                // IsValid therefore does not require a destination domain for changedataset, but
                // it does require destination info.
                ContentCommand.ChangeDatasetCommand.Add("");
                ContentCommand.ChangeDatasetCommand.Add("[data_set_id]");
                ContentCommand.ChangeDatasetCommand.Add("");
            }

            if (ContentCommand.CopyPageCommand == null || ContentCommand.CopyPageCommand.Count <= 0)
            {
                ContentCommand.CopyPageCommand = new List<string>(7);
                ContentCommand.CopyPageCommand.Add("TRUE");
                ContentCommand.CopyPageCommand.Add("copypage");
                ContentCommand.CopyPageCommand.Add("[source_domain.melletra.com]");
                ContentCommand.CopyPageCommand.Add("[source_page_id_or_name]");
                ContentCommand.CopyPageCommand.Add("[destination_domain.melletra.com]");
                ContentCommand.CopyPageCommand.Add("[page_id_or_new_page_name]");
                // Parse drops "addtoexistingpage=false", so a row copied from this template
                // carries no options until the value is changed to true.
                ContentCommand.CopyPageCommand.Add("addtoexistingpage=false");
            }

            if (ContentCommand.SyncPageCommand == null || ContentCommand.SyncPageCommand.Count <= 0)
            {
                ContentCommand.SyncPageCommand = new List<string>(7);
                ContentCommand.SyncPageCommand.Add("TRUE");
                ContentCommand.SyncPageCommand.Add("syncpage");
                ContentCommand.SyncPageCommand.Add("[source_domain.melletra.com]");
                ContentCommand.SyncPageCommand.Add("[source_page_id_or_name]");
                ContentCommand.SyncPageCommand.Add("[destination_domain.melletra.com]");
                ContentCommand.SyncPageCommand.Add("[destination_page_id_or_name]");
                ContentCommand.SyncPageCommand.Add("");
            }

            if (ContentCommand.ChangeParentPageCommand == null || ContentCommand.ChangeParentPageCommand.Count <= 0)
            {
                ContentCommand.ChangeParentPageCommand = new List<string>(7);
                ContentCommand.ChangeParentPageCommand.Add("TRUE");
                ContentCommand.ChangeParentPageCommand.Add("changeparentpage");
                ContentCommand.ChangeParentPageCommand.Add("[source_domain.melletra.com]");
                ContentCommand.ChangeParentPageCommand.Add("[source_page_id_or_name]");
                // No destination domain is shown. IsValid skips both destination checks for
                // changeparentpage.
                ContentCommand.ChangeParentPageCommand.Add("");
                ContentCommand.ChangeParentPageCommand.Add("[optional_parent_page_id_or_name]");
                ContentCommand.ChangeParentPageCommand.Add("");
            }

            if (ContentCommand.CreatePageCommand == null || ContentCommand.CreatePageCommand.Count <= 0)
            {
                ContentCommand.CreatePageCommand = new List<string>(7);
                ContentCommand.CreatePageCommand.Add("TRUE");
                ContentCommand.CreatePageCommand.Add("createpage");
                ContentCommand.CreatePageCommand.Add("[domain.melletra.com]");
                ContentCommand.CreatePageCommand.Add("[new_page_title]");
                ContentCommand.CreatePageCommand.Add("");
                ContentCommand.CreatePageCommand.Add("[optional_parent_page_name_or_id]");
                // Index 5 holds the optional parent. IsValid requires neither a destination domain
                // nor destination info for createpage.
                ContentCommand.CreatePageCommand.Add("allowduplicate=true");
            }

            if (ContentCommand.DeleteDataSetCommand == null || ContentCommand.DeleteDataSetCommand.Count <= 0)
            {
                ContentCommand.DeleteDataSetCommand = new List<string>(7);
                ContentCommand.DeleteDataSetCommand.Add("TRUE");
                ContentCommand.DeleteDataSetCommand.Add("deletedataset");
                ContentCommand.DeleteDataSetCommand.Add("[domain.melletra.com]");
                ContentCommand.DeleteDataSetCommand.Add("[dataset_id]");
                ContentCommand.DeleteDataSetCommand.Add("");
                ContentCommand.DeleteDataSetCommand.Add("");
                ContentCommand.DeleteDataSetCommand.Add("");
            }

            if (ContentCommand.AddUserCommand == null || ContentCommand.AddUserCommand.Count <= 0)
            {
                ContentCommand.AddUserCommand = new List<string>(15);
                ContentCommand.AddUserCommand.Add("TRUE");
                ContentCommand.AddUserCommand.Add("adduser");
                ContentCommand.AddUserCommand.Add("[source_domain.melletra.com]");
                ContentCommand.AddUserCommand.Add("");
                ContentCommand.AddUserCommand.Add("");
                ContentCommand.AddUserCommand.Add("");
                // Shows how options combine: Parse splits on "|", so this cell adds
                // "sendnotification" and drops "addusertodirectsignonlist".
                ContentCommand.AddUserCommand.Add("sendnotification=true|addusertodirectsignonlist=false");
                // The values from here on are at index 7 and later, the list Parse passes to
                // AddUserOptions.
                ContentCommand.AddUserCommand.Add("[full_name]");
                ContentCommand.AddUserCommand.Add("[email_address]");
                ContentCommand.AddUserCommand.Add("[user_type]");
                ContentCommand.AddUserCommand.Add("[title (optional)]");
                ContentCommand.AddUserCommand.Add("[phone_number(optional)]");
                ContentCommand.AddUserCommand.Add("[employee_number(optional)]");
                ContentCommand.AddUserCommand.Add("[add_list_of_group_names_or_ids (pipe delimited)]");
                ContentCommand.AddUserCommand.Add("[password (optional)]");
            }

            if (ContentCommand.UpdateUserCommand == null || ContentCommand.UpdateUserCommand.Count <= 0)
            {
                ContentCommand.UpdateUserCommand = new List<string>(16);
                ContentCommand.UpdateUserCommand.Add("TRUE");
                ContentCommand.UpdateUserCommand.Add("updateuser");
                ContentCommand.UpdateUserCommand.Add("[source_domain.melletra.com]");
                ContentCommand.UpdateUserCommand.Add("[source_userid_or_name_or_email]");
                ContentCommand.UpdateUserCommand.Add("");
                ContentCommand.UpdateUserCommand.Add("");
                ContentCommand.UpdateUserCommand.Add("addusertodirectsignonlist=false");
                ContentCommand.UpdateUserCommand.Add("[full_name]");
                ContentCommand.UpdateUserCommand.Add("[email_address]");
                ContentCommand.UpdateUserCommand.Add("[user_type]");
                ContentCommand.UpdateUserCommand.Add("[title]");
                ContentCommand.UpdateUserCommand.Add("[phone_number]");
                ContentCommand.UpdateUserCommand.Add("[employee_number]");
                ContentCommand.UpdateUserCommand.Add("[add_list_of_group_names_or_ids (pipe delimited)]");
                // Updateuser has one more entry than adduser, the remove-groups list at index 14,
                // which moves the password to index 15. Code reading these values by index must
                // take that shift into account.
                ContentCommand.UpdateUserCommand.Add("[remove_list_of_group_names_or_ids (pipe delimited)]");
                ContentCommand.UpdateUserCommand.Add("[password]");
            }

            if (ContentCommand.DeleteUserCommand == null || ContentCommand.DeleteUserCommand.Count <= 0)
            {
                // IsValid needs only the source domain and source info for deleteuser, so
                // positions 4 and 5 stay empty.
                ContentCommand.DeleteUserCommand = new List<string>(6);
                ContentCommand.DeleteUserCommand.Add("TRUE");
                ContentCommand.DeleteUserCommand.Add("deleteuser");
                ContentCommand.DeleteUserCommand.Add("[source_domain.melletra.com]");
                ContentCommand.DeleteUserCommand.Add("[source_userid_or_name_or_email]");
                ContentCommand.DeleteUserCommand.Add("");
                ContentCommand.DeleteUserCommand.Add("");
            }

            if (ContentCommand.CopyUserCommand == null || ContentCommand.CopyUserCommand.Count <= 0)
            {
                ContentCommand.CopyUserCommand = new List<string>(7);
                ContentCommand.CopyUserCommand.Add("TRUE");
                ContentCommand.CopyUserCommand.Add("copyuser");
                ContentCommand.CopyUserCommand.Add("[source_domain.melletra.com]");
                ContentCommand.CopyUserCommand.Add("[source_userid_or_name_or_email]");
                ContentCommand.CopyUserCommand.Add("[destination_domain.melletra.com]");
                // Copyuser is the only command for which IsValid requires a destination domain but
                // not destination info, so this slot stays empty.
                ContentCommand.CopyUserCommand.Add("");
                ContentCommand.CopyUserCommand.Add("sendnotification=true");
            }

            if (ContentCommand.CopyUserGroupCommand == null || ContentCommand.CopyUserGroupCommand.Count <= 0)
            {
                ContentCommand.CopyUserGroupCommand = new List<string>(7);
                ContentCommand.CopyUserGroupCommand.Add("TRUE");
                ContentCommand.CopyUserGroupCommand.Add("copyusergroup");
                ContentCommand.CopyUserGroupCommand.Add("[source_domain.melletra.com]");
                ContentCommand.CopyUserGroupCommand.Add("[source_user_group_id_or_name]");
                ContentCommand.CopyUserGroupCommand.Add("[destination_domain.melletra.com]");
                ContentCommand.CopyUserGroupCommand.Add("[destination_user_group_name]");
                ContentCommand.CopyUserGroupCommand.Add("sendnotification=true");
            }

            if (ContentCommand.SyncUserGroupCommand == null || ContentCommand.SyncUserGroupCommand.Count <= 0)
            {
                ContentCommand.SyncUserGroupCommand = new List<string>(7);
                ContentCommand.SyncUserGroupCommand.Add("TRUE");
                ContentCommand.SyncUserGroupCommand.Add("syncusergroup");
                ContentCommand.SyncUserGroupCommand.Add("[source_domain.melletra.com]");
                ContentCommand.SyncUserGroupCommand.Add("[source_user_group_id_or_name]");
                ContentCommand.SyncUserGroupCommand.Add("[destination_domain.melletra.com]");
                ContentCommand.SyncUserGroupCommand.Add("[destination_user_group_id_or_name]");
                ContentCommand.SyncUserGroupCommand.Add("sendnotification=true");
            }

            if (ContentCommand.SharePageCommand == null || ContentCommand.SharePageCommand.Count <= 0)
            {
                ContentCommand.SharePageCommand = new List<string>(15);
                ContentCommand.SharePageCommand.Add("TRUE");
                ContentCommand.SharePageCommand.Add("sharepage");
                // Sharepage, the publication group rows and the policy rows use plain titles at 2
                // and from 7 on, and leave positions 3 to 6 empty. IsValid needs no destination
                // for them, and an empty Source Info passes because only null is rejected.
                ContentCommand.SharePageCommand.Add("Source Domain");
                ContentCommand.SharePageCommand.Add("");
                ContentCommand.SharePageCommand.Add("");
                ContentCommand.SharePageCommand.Add("");
                ContentCommand.SharePageCommand.Add("");
                // From here the values line up with SharePageCommandHeader from index 7 on; this
                // is the list Parse hands to AddPageOptions.
                ContentCommand.SharePageCommand.Add("Publication Group Id");
                ContentCommand.SharePageCommand.Add("Publication Group Title");
                ContentCommand.SharePageCommand.Add("Publication Group Page Id");
                ContentCommand.SharePageCommand.Add("Publication Group Page Title");
                ContentCommand.SharePageCommand.Add("User Id");
                ContentCommand.SharePageCommand.Add("User Name");
                ContentCommand.SharePageCommand.Add("User Group Id");
                ContentCommand.SharePageCommand.Add("User Group Name");
            }

            if (ContentCommand.SharePageCommandHeader == null || ContentCommand.SharePageCommandHeader.Count <= 0)
            {
                ContentCommand.SharePageCommandHeader = new List<string>(15);
                ContentCommand.SharePageCommandHeader.Add("Active");
                ContentCommand.SharePageCommandHeader.Add("Command");
                ContentCommand.SharePageCommandHeader.Add("Source Domain");
                ContentCommand.SharePageCommandHeader.Add("[Source Info]");
                ContentCommand.SharePageCommandHeader.Add("[Destination Domain]");
                ContentCommand.SharePageCommandHeader.Add("[Destination Info]");
                ContentCommand.SharePageCommandHeader.Add("[Options]");
                ContentCommand.SharePageCommandHeader.Add("Publication Group Id");
                ContentCommand.SharePageCommandHeader.Add("Publication Group Title");
                ContentCommand.SharePageCommandHeader.Add("Publication Group Page Id");
                ContentCommand.SharePageCommandHeader.Add("Publication Group Page Title");
                ContentCommand.SharePageCommandHeader.Add("User Id");
                ContentCommand.SharePageCommandHeader.Add("User Name");
                ContentCommand.SharePageCommandHeader.Add("User Group Id");
                ContentCommand.SharePageCommandHeader.Add("User Group Name");
            }

            if (ContentCommand.DeletePublicationGroupCommand == null || ContentCommand.DeletePublicationGroupCommand.Count <= 0)
            {
                ContentCommand.DeletePublicationGroupCommand = new List<string>(10);
                ContentCommand.DeletePublicationGroupCommand.Add("TRUE");
                ContentCommand.DeletePublicationGroupCommand.Add("deletepublicationgroup");
                ContentCommand.DeletePublicationGroupCommand.Add("Source Domain");
                ContentCommand.DeletePublicationGroupCommand.Add("");
                ContentCommand.DeletePublicationGroupCommand.Add("");
                ContentCommand.DeletePublicationGroupCommand.Add("");
                ContentCommand.DeletePublicationGroupCommand.Add("");
                ContentCommand.DeletePublicationGroupCommand.Add("Publication Group Id");
                ContentCommand.DeletePublicationGroupCommand.Add("Publication Group Title");
                ContentCommand.DeletePublicationGroupCommand.Add("Publication Group Contents");
            }

            if (ContentCommand.CreatePublicationGroupCommand == null || ContentCommand.CreatePublicationGroupCommand.Count <= 0)
            {
                ContentCommand.CreatePublicationGroupCommand = new List<string>(10);
                ContentCommand.CreatePublicationGroupCommand.Add("TRUE");
                ContentCommand.CreatePublicationGroupCommand.Add("createpublicationgroup");
                ContentCommand.CreatePublicationGroupCommand.Add("Source Domain");
                ContentCommand.CreatePublicationGroupCommand.Add("");
                ContentCommand.CreatePublicationGroupCommand.Add("");
                ContentCommand.CreatePublicationGroupCommand.Add("");
                ContentCommand.CreatePublicationGroupCommand.Add("");
                // Same ten positions as the delete row. Both commands share
                // DeletePublicationGroupCommandHeader and are parsed into AddDeletePubGroupOptions
                // from the three values at 7 to 9.
                ContentCommand.CreatePublicationGroupCommand.Add("Publication Group Id");
                ContentCommand.CreatePublicationGroupCommand.Add("Publication Group Title");
                ContentCommand.CreatePublicationGroupCommand.Add("Publication Group Contents");
            }

            if (ContentCommand.DeletePublicationGroupCommandHeader == null || ContentCommand.DeletePublicationGroupCommandHeader.Count <= 0)
            {
                ContentCommand.DeletePublicationGroupCommandHeader = new List<string>(10);
                ContentCommand.DeletePublicationGroupCommandHeader.Add("Active");
                ContentCommand.DeletePublicationGroupCommandHeader.Add("Command");
                ContentCommand.DeletePublicationGroupCommandHeader.Add("Source Domain");
                ContentCommand.DeletePublicationGroupCommandHeader.Add("[Source Info]");
                ContentCommand.DeletePublicationGroupCommandHeader.Add("[Destination Domain]");
                ContentCommand.DeletePublicationGroupCommandHeader.Add("[Destination Info]");
                ContentCommand.DeletePublicationGroupCommandHeader.Add("[Options]");
                ContentCommand.DeletePublicationGroupCommandHeader.Add("Publication Group Id");
                ContentCommand.DeletePublicationGroupCommandHeader.Add("Publication Group Title");
                ContentCommand.DeletePublicationGroupCommandHeader.Add("Publication Group Contents");
            }

            if (ContentCommand.UpdatePDPPolicyCommand == null || ContentCommand.UpdatePDPPolicyCommand.Count <= 0)
            {
                // The ten values at indices 7 to 16 go to AddCreatePolicyOptions. Updatepolicy and
                // deletepolicy share this layout and the same options class.
                ContentCommand.UpdatePDPPolicyCommand = new List<string>(17);
                ContentCommand.UpdatePDPPolicyCommand.Add("TRUE");
                ContentCommand.UpdatePDPPolicyCommand.Add("updatepolicy");
                ContentCommand.UpdatePDPPolicyCommand.Add("Source Domain");
                ContentCommand.UpdatePDPPolicyCommand.Add("");
                ContentCommand.UpdatePDPPolicyCommand.Add("");
                ContentCommand.UpdatePDPPolicyCommand.Add("");
                ContentCommand.UpdatePDPPolicyCommand.Add("");
                ContentCommand.UpdatePDPPolicyCommand.Add("Data Set Id");
                ContentCommand.UpdatePDPPolicyCommand.Add("Data Set Name");
                ContentCommand.UpdatePDPPolicyCommand.Add("PDP Policy Id");
                ContentCommand.UpdatePDPPolicyCommand.Add("PDP Policy Name");
                ContentCommand.UpdatePDPPolicyCommand.Add("Filter Field Name");
                ContentCommand.UpdatePDPPolicyCommand.Add("Filter Field Value");
                ContentCommand.UpdatePDPPolicyCommand.Add("User Id");
                ContentCommand.UpdatePDPPolicyCommand.Add("User Name");
                ContentCommand.UpdatePDPPolicyCommand.Add("User Group Id");
                ContentCommand.UpdatePDPPolicyCommand.Add("User Group Name");
            }

            if (ContentCommand.UpdatePDPPolicyCommandHeader == null || ContentCommand.UpdatePDPPolicyCommandHeader.Count <= 0)
            {
                ContentCommand.UpdatePDPPolicyCommandHeader = new List<string>(17);
                ContentCommand.UpdatePDPPolicyCommandHeader.Add("Active");
                ContentCommand.UpdatePDPPolicyCommandHeader.Add("Command");
                ContentCommand.UpdatePDPPolicyCommandHeader.Add("Source Domain");
                ContentCommand.UpdatePDPPolicyCommandHeader.Add("Source Info");
                ContentCommand.UpdatePDPPolicyCommandHeader.Add("Destination Domain");
                ContentCommand.UpdatePDPPolicyCommandHeader.Add("Destination Info");
                ContentCommand.UpdatePDPPolicyCommandHeader.Add("Options");
                ContentCommand.UpdatePDPPolicyCommandHeader.Add("Data Set Id");
                ContentCommand.UpdatePDPPolicyCommandHeader.Add("Data Set Name");
                ContentCommand.UpdatePDPPolicyCommandHeader.Add("PDP Policy Id");
                ContentCommand.UpdatePDPPolicyCommandHeader.Add("PDP Policy Name");
                ContentCommand.UpdatePDPPolicyCommandHeader.Add("Filter Field Name");
                ContentCommand.UpdatePDPPolicyCommandHeader.Add("Filter Field Value");
                ContentCommand.UpdatePDPPolicyCommandHeader.Add("User Id");
                ContentCommand.UpdatePDPPolicyCommandHeader.Add("User Name");
                ContentCommand.UpdatePDPPolicyCommandHeader.Add("User Group Id");
                ContentCommand.UpdatePDPPolicyCommandHeader.Add("User Group Name");
            }

            if (ContentCommand.DeletePDPPolicyCommand == null || ContentCommand.DeletePDPPolicyCommand.Count <= 0)
            {
                // Same as the update row except for the command name at index 1.
                ContentCommand.DeletePDPPolicyCommand = new List<string>(17);
                ContentCommand.DeletePDPPolicyCommand.Add("TRUE");
                ContentCommand.DeletePDPPolicyCommand.Add("deletepolicy");
                ContentCommand.DeletePDPPolicyCommand.Add("Source Domain");
                ContentCommand.DeletePDPPolicyCommand.Add("");
                ContentCommand.DeletePDPPolicyCommand.Add("");
                ContentCommand.DeletePDPPolicyCommand.Add("");
                ContentCommand.DeletePDPPolicyCommand.Add("");
                ContentCommand.DeletePDPPolicyCommand.Add("Data Set Id");
                ContentCommand.DeletePDPPolicyCommand.Add("Data Set Name");
                ContentCommand.DeletePDPPolicyCommand.Add("PDP Policy Id");
                ContentCommand.DeletePDPPolicyCommand.Add("PDP Policy Name");
                ContentCommand.DeletePDPPolicyCommand.Add("Filter Field Name");
                ContentCommand.DeletePDPPolicyCommand.Add("Filter Field Value");
                ContentCommand.DeletePDPPolicyCommand.Add("User Id");
                ContentCommand.DeletePDPPolicyCommand.Add("User Name");
                ContentCommand.DeletePDPPolicyCommand.Add("User Group Id");
                ContentCommand.DeletePDPPolicyCommand.Add("User Group Name");
            }

            if (ContentCommand.DeletePDPPolicyCommandHeader == null || ContentCommand.DeletePDPPolicyCommandHeader.Count <= 0)
            {
                ContentCommand.DeletePDPPolicyCommandHeader = new List<string>(17);
                ContentCommand.DeletePDPPolicyCommandHeader.Add("Active");
                ContentCommand.DeletePDPPolicyCommandHeader.Add("Command");
                ContentCommand.DeletePDPPolicyCommandHeader.Add("Source Domain");
                ContentCommand.DeletePDPPolicyCommandHeader.Add("Source Info");
                ContentCommand.DeletePDPPolicyCommandHeader.Add("Destination Domain");
                ContentCommand.DeletePDPPolicyCommandHeader.Add("Destination Info");
                ContentCommand.DeletePDPPolicyCommandHeader.Add("Options");
                ContentCommand.DeletePDPPolicyCommandHeader.Add("Data Set Id");
                ContentCommand.DeletePDPPolicyCommandHeader.Add("Data Set Name");
                ContentCommand.DeletePDPPolicyCommandHeader.Add("PDP Policy Id");
                ContentCommand.DeletePDPPolicyCommandHeader.Add("PDP Policy Name");
                ContentCommand.DeletePDPPolicyCommandHeader.Add("Filter Field Name");
                ContentCommand.DeletePDPPolicyCommandHeader.Add("Filter Field Value");
                ContentCommand.DeletePDPPolicyCommandHeader.Add("User Id");
                ContentCommand.DeletePDPPolicyCommandHeader.Add("User Name");
                ContentCommand.DeletePDPPolicyCommandHeader.Add("User Group Id");
                ContentCommand.DeletePDPPolicyCommandHeader.Add("User Group Name");
            }

            // Built last because each entry reads index 1 of a filled template; if a template put
            // something else at index 1, that string would become an accepted name. The Header
            // lists are left out.
            if (_validCommands == null || _validCommands.Count <= 0)
            {
                _validCommands = new List<string>(20);
                _validCommands.Add(CopyCardCommand[1]);
                _validCommands.Add(SyncCardCommand[1]);
                _validCommands.Add(ChangeDatasetCommand[1]);
                _validCommands.Add(CopyPageCommand[1]);
                _validCommands.Add(SyncPageCommand[1]);
                _validCommands.Add(ChangeParentPageCommand[1]);
                _validCommands.Add(CreatePageCommand[1]);
                _validCommands.Add(DeleteDataSetCommand[1]);
                _validCommands.Add(AddUserCommand[1]);
                _validCommands.Add(UpdateUserCommand[1]);
                _validCommands.Add(DeleteUserCommand[1]);
                _validCommands.Add(CopyUserCommand[1]);
                _validCommands.Add(CopyUserGroupCommand[1]);
                _validCommands.Add(SyncUserGroupCommand[1]);
                _validCommands.Add(SharePageCommand[1]);
                _validCommands.Add(DeletePublicationGroupCommand[1]);
                _validCommands.Add(CreatePublicationGroupCommand[1]);
                _validCommands.Add(UpdatePDPPolicyCommand[1]);
                _validCommands.Add(DeletePDPPolicyCommand[1]);
            }
        }

        /// <summary>
        /// Runs its checks in a fixed order and stops at the first failure, so Result holds one
        /// message. Destination rules depend on the command: a copyuser row with an empty
        /// DestinationInfo passes the info check, while a copypage row with the same values fails
        /// it.
        /// </summary>
        public bool IsValid()
        {
            if (string.IsNullOrEmpty(Command))
            {
                Result = "Error - You must enter a 'Command'.";
                return false;
            }
            // Command is lowercased with the current culture before the lookup because the
            // accepted names are lowercase. "CopyPage" passes and "copy page" fails.
            if (!_validCommands.Contains(Command.ToLower()))
            {
                Result = string.Format("Error - Command '{0}' is not valid. Please enter a different command and try again.", Command);
                return false;
            }
            if (string.IsNullOrEmpty(SourceDomain))
            {
                Result = string.Format("Error - 'Source Domain' is required for command '{0}'. Please enter a Source Domain and run again.", Command);
                return false;
            }
            // The account lookup runs only after the domain is known to be non-empty. A false
            // result ends validation with a message that names the domain.
            if (!MelletraAccount.Exists(SourceDomain))
            {
                Result = string.Format("Error - No connection exists for Source Domain '{0}'. Click on 'Accounts' and create a new account for '{0}'.", SourceDomain);
                return false;
            }
            // Parse never leaves SourceInfo null, so after Parse an empty Source Info passes this
            // check; only a value set to null afterwards fails here.
            if (SourceInfo == null)
            {
                Result = string.Format("Error - 'Source Info' is required for command '{0}'. Please enter a Source Info and run again.", Command);
                return false;
            }
            // Lists the twelve commands that need no destination domain. The other seven,
            // copycard, synccard, copypage, syncpage, copyuser, copyusergroup and syncusergroup,
            // must name an existing destination account. A new command without a destination must
            // be added to this list as well.
            if (Command.ToLower() != ChangeParentPageCommand[1] && Command.ToLower() != CreatePageCommand[1] && Command.ToLower() != DeleteDataSetCommand[1] && Command.ToLower() != AddUserCommand[1] && Command.ToLower() != UpdateUserCommand[1] && Command.ToLower() != DeleteUserCommand[1] && Command.ToLower() != SharePageCommand[1] && Command.ToLower() != DeletePublicationGroupCommand[1]
                && Command.ToLower() != CreatePublicationGroupCommand[1] && Command.ToLower() != UpdatePDPPolicyCommand[1] && Command.ToLower() != DeletePDPPolicyCommand[1] && Command.ToLower() != ChangeDatasetCommand[1])
            {
                if (string.IsNullOrEmpty(DestinationDomain))
                {
                    Result = string.Format("Error - 'Destination Domain' is required for command '{0}'. Please enter a Destination Domain and run again.", Command);
                    return false;
                }
                if (!MelletraAccount.Exists(DestinationDomain))
                {
                    Result = string.Format("Error - No connection exists for Destination Domain '{0}'. Click on 'Accounts' and create a new account for '{0}'.", DestinationDomain);
                    return false;
                }
            }
            // Destination info is also waived for twelve commands. The sets differ from the domain
            // check: changedataset must supply destination info, but copyuser need not.
            if (Command.ToLower() != CopyUserCommand[1] && Command.ToLower() != ChangeParentPageCommand[1] && Command.ToLower() != AddUserCommand[1]
                && Command.ToLower() != UpdateUserCommand[1] && Command.ToLower() != DeleteUserCommand[1] && Command.ToLower() != SharePageCommand[1] && Command.ToLower() != CreatePageCommand[1] && Command.ToLower() != DeleteDataSetCommand[1] && Command.ToLower() != DeletePublicationGroupCommand[1]
                && Command.ToLower() != CreatePublicationGroupCommand[1] && Command.ToLower() != UpdatePDPPolicyCommand[1] && Command.ToLower() != DeletePDPPolicyCommand[1]
                && string.IsNullOrEmpty(DestinationInfo))
            {
                Result = string.Format("Error - 'Destination Info' is required for command '{0}'. Please enter your Destination Info and run again.", Command);
                return false;
            }
            // Options holds only names that Parse kept, so an option set to false never reaches
            // this loop. A misspelled bare option, or one set to true, does reach it and fails.
            if (Options.Count > 0)
            {
                foreach (var option in Options)
                {
                    // Any of the four options is accepted for any command; nothing here ties an
                    // option to particular commands.
                    if (option != AddToExistingPageCommand && option != AllowDuplicateCommand && option != SendNotificationCommand && option != AddUserToDirectSignOnListCommand)
                    {
                        Result = string.Format("Error - 'Option' {0} is not a valid option. Please use {1}, {2}, {3}, or {4}.",
                            option, AddToExistingPageCommand, AllowDuplicateCommand, SendNotificationCommand, AddUserToDirectSignOnListCommand);
                        return false;
                    }
                }
            }
            // For an adduser or updateuser row that came through Parse, AddUserOptions is set, so
            // the null branch fires only if it is cleared later. A non-empty ErrorMessage from
            // AddUserOptions becomes Result unchanged.
            if (Command.ToLower() == AddUserCommand[1] || Command.ToLower() == UpdateUserCommand[1])
            {
                if (AddUserOptions == null)
                {
                    Result = "Error - You must provide information about the user you wish to add.";
                    return false;
                }
                if (!string.IsNullOrEmpty(AddUserOptions.ErrorMessage))
                {
                    Result = AddUserOptions.ErrorMessage;
                    return false;
                }
            }
            // Reaching this line leaves Result untouched, which is null for a command straight
            // from Parse.
            return true;
        }

        /// <summary>
        /// Flattens the public properties into one row of values using reflection. Options is
        /// skipped because OptionsString already carries the same information as text. Each
        /// option object is expanded into its own values. The column order follows the order
        /// GetProperties returns, which .NET does not promise to be declaration order.
        /// </summary>
        public List<object> ToObjectList()
        {
            var res = new List<object>(9);
            foreach (var property in this.GetType().GetProperties())
            {
                // Skipped by name, so a list property under any other name would be written as the
                // list object itself.
                if (property.Name == "Options")
                    continue;
                // Matched by name: all five option properties begin with "Add" and end with
                // "Options", and any new property named that way is expanded the same way.
                if (property.Name.StartsWith("Add") && property.Name.EndsWith("Options"))
                {
                    var options = property.GetValue(this, null);
                    // A command without these options adds nothing for this property, so rows
                    // differ in length from command to command.
                    if (options != null)
                    {
                        // Called through reflection, so the option type needs a public
                        // parameterless ToObjectList that returns List<object>. If it has none,
                        // GetMethod gives null and the call throws; if it returns another type,
                        // the cast throws. The returned values are appended in that object's own
                        // order.
                        res.AddRange((List<object>)options.GetType().GetMethod("ToObjectList").Invoke(options, null));
                    }
                }
                else
                {
                    // Values are added as objects, so Timestamp stays a DateTime and Active a bool
                    // rather than text. Result is included too and is null unless IsValid has
                    // failed.
                    res.Add(property.GetValue(this, null));
                }
            }
            return res;
        }
    }

    
}
