/*
 * Edits one folder setting that belongs to a parent object. The setting is held as a folder type
 * plus a folder string, with an optional named site folder used by the site-folder-relative type.
 * The static NewFolderEditor and GetFolderEditor overloads go through the CSLA data portal to the
 * matching Child_Create or Child_Fetch, and the SetUp overload called there fixes which folder
 * types may be chosen; Child_Fetch also splits a stored "<site>\folder" string into the two
 * fields. The setters then keep type, site folder name and folder consistent, rewriting Folder to
 * a relative path when it lies under the configured site folder or the owner's folder, and two
 * rules validate the result. The parent takes part through IOwnerFolder, supplying the owner
 * folder and receiving SetDefaultFolder calls when a site folder change finds no relative match.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using Csla;
using Csla.Core;
using Csla.Data;
using Csla.Rules;
using Csla.Rules.CommonRules;
using Dravidor.Business;
using Dravidor.Business.Csla;

namespace Dravidor.Cooperative.Business
{
    /// <summary>
    /// A CSLA child object built only through the data portal child methods below; its value is
    /// read from the parent through members such as SiteFolderNameSLASHFolder, since its own insert
    /// and update methods do nothing.
    /// </summary>
    [Serializable]
    public class FolderEditor : CoreBusinessBase<FolderEditor>
    {
        /// <summary>
        /// Registers FolderType with the CSLA property metadata so GetProperty, SetProperty,
        /// OnPropertyChanged and the Dependency rules can refer to it.
        /// </summary>
        public static readonly PropertyInfo<FolderTypeAPSJF> FolderTypeProperty = RP<FolderTypeAPSJF>(p => p.FolderType, StringsScb.FolderType);
        /// <summary>
        /// Backing field holding the type as the widest enum, FolderTypeAPSJF, whichever narrower
        /// enum the editor was created with; most of the class reads it directly rather than
        /// through the FolderType getter.
        /// </summary>
        private FolderTypeAPSJF m_folderType;
        /// <summary>
        /// These three are set once by SetUp. PropertyName is passed back to the owner's
        /// SetDefaultFolder, PropertyFriendlyName goes into ValidatePath messages, and IsRequired
        /// is read by both validation rules.
        /// </summary>
        public string PropertyName { get; private set; }
        public string PropertyFriendlyName { get; private set; }
        public bool IsRequired { get; private set; }
        /// <summary>
        /// Which folder types may be offered; each SetUp overload turns on only the flags its enum
        /// covers and the rest stay false. They drive GetFolderTypeList, and
        /// IsAllowedProjectRelative also gates the owner-folder scan.
        /// </summary>
        public bool IsAllowedAbsolute { get; private set; }
        public bool IsAllowedServerRelative { get; private set; }
        public bool IsAllowedProjectRelative { get; private set; }
        public bool IsAllowedJobRelative { get; private set; }
        public bool IsAllowedSiteFolderRelative { get; private set; }
        /// <summary>
        /// Label for the project-relative choice, which differs between the narrower enums; it is
        /// empty for the FolderTypeAF variant, where that choice is not allowed.
        /// </summary>
        public string ProjectRelativeFriendlyName { get; private set; }

        public FolderTypeAPSJF FolderType
        {
            get { return GetProperty<FolderTypeAPSJF>(FolderTypeProperty, m_folderType); }
            set
            {
                // Returning on an unchanged value keeps a no-op assignment from clearing the site
                // folder name and raising the derived-flag notifications.
                if (m_folderType == value) 
                    return;
                // When leaving site-folder-relative for absolute, the full path is resolved now,
                // while the old type and the site folder name are still in place, because
                // resolution needs both and the name is cleared just below. Example: type
                // site-relative, site "Logs", folder "Daily" gives whatever FolderTypeAF.GetPath
                // builds from "Daily" and "Logs", and that becomes Folder.
                string folderPathAF = null;
                if (value == FolderTypeAPSJF.Absolute)
                {
                    if (m_folderType == FolderTypeAPSJF.SiteFolderRelative)
                        folderPathAF = GetFolderPathAF();
                }
                // No other type uses a site folder, so the name is emptied. This goes through the
                // SiteFolderName setter while the old type is still set, and that setter accepts
                // an empty value under any type.
                if (value != FolderTypeAPSJF.SiteFolderRelative)
                    SiteFolderName = string.Empty;
                SetProperty<FolderTypeAPSJF>(FolderTypeProperty, ref m_folderType, value);
                // The resolved path is stored only after the type has become Absolute, so the
                // Folder rules run against the new type.
                if (folderPathAF != null)
                    Folder = folderPathAF;
                // The three boolean properties are computed from m_folderType and have no setters,
                // so their change notifications are raised by hand here.
                OnPropertyChanged(IsFolderTypeAbsoluteProperty);
                OnPropertyChanged(IsFolderTypeRelativeProperty);
                OnPropertyChanged(IsFolderTypeSiteFolderRelativeProperty);
            }
        }

        /// <summary>
        /// Raw numeric value of the stored type, by plain cast of the backing field.
        /// </summary>
        public byte FolderTypeByte
        {
            get { return (byte)m_folderType; }
        }

        public static readonly PropertyInfo<bool> IsFolderTypeAbsoluteProperty = RP<bool>(p => p.IsFolderTypeAbsolute);
        public bool IsFolderTypeAbsolute
        {
            get { return m_folderType == FolderTypeAPSJF.Absolute; }
        }

        public static readonly PropertyInfo<bool> IsFolderTypeRelativeProperty = RP<bool>(p => p.IsFolderTypeRelative);
        /// <summary>
        /// True for every type except Absolute, so site-folder-relative also counts as relative
        /// here.
        /// </summary>
        public bool IsFolderTypeRelative
        {
            get { return !IsFolderTypeAbsolute; }
        }

        public static readonly PropertyInfo<bool> IsFolderTypeSiteFolderRelativeProperty = RP<bool>(p => p.IsFolderTypeSiteFolderRelative);
        public bool IsFolderTypeSiteFolderRelative
        {
            get { return m_folderType == FolderTypeAPSJF.SiteFolderRelative; }
        }

        /// <summary>
        /// Reinterprets the stored value as the narrower enum by plain cast, which relies on the
        /// enums sharing numeric values; a value with no counterpart in the narrower enum is not
        /// rejected by the cast.
        /// </summary>
        public FolderTypeAF FolderTypeAF
        {
            get { return (FolderTypeAF)m_folderType; }
        }

        public FolderTypeARF FolderTypeARF
        {
            get { return (FolderTypeARF)m_folderType; }
        }

        /// <summary>Returns list of folder types.</summary>
        public DisplayValueItems GetFolderTypeList()
        {
            // Builds the type choices from the IsAllowed flags; the project-relative entry takes
            // its label from ProjectRelativeFriendlyName instead of the enum. The list is sorted
            // by display text, so its order follows the labels, not the enum values.
            var list = new DisplayValueItems();
            if (IsAllowedAbsolute) list.Add(FolderTypeAPSJF.Absolute.GetFriendlyName(), FolderTypeAPSJF.Absolute);
            if (IsAllowedServerRelative) list.Add(FolderTypeAPSJF.ServerRelative.GetFriendlyName(), FolderTypeAPSJF.ServerRelative);
            if (IsAllowedProjectRelative) list.Add(ProjectRelativeFriendlyName, FolderTypeAPSJF.ProjectRelative);
            if (IsAllowedJobRelative) list.Add(FolderTypeAPSJF.JobRelative.GetFriendlyName(), FolderTypeAPSJF.JobRelative);
            if (IsAllowedSiteFolderRelative) list.Add(FolderTypeAPSJF.SiteFolderRelative.GetFriendlyName(), FolderTypeAPSJF.SiteFolderRelative);
            list.SortByDisplay();
            return list;
        }

        /// <summary>
        /// Starts empty; every assignment inside the class stores a string, and several checks
        /// compare it with string.Empty.
        /// </summary>
        private string m_siteFolderName = string.Empty;
        public static readonly PropertyInfo<string> SiteFolderNameProperty = RP<string>(p => p.SiteFolderName, StringsScb.SiteFolderName);
        public string SiteFolderName
        {
            get { return GetProperty<string>(SiteFolderNameProperty, m_siteFolderName); }
            set
            {
                if (m_siteFolderName == value)
                    return;
                // Outside the site-folder-relative type a non-empty name is dropped without an
                // error; only clearing is accepted, which is the case the FolderType setter relies
                // on.
                if (m_folderType != FolderTypeAPSJF.SiteFolderRelative)
                {
                    if (value != string.Empty) return;
                }
                SetProperty<string>(SiteFolderNameProperty, ref m_siteFolderName, value);
                // After a real change, Folder is first rewritten relative to the new site folder
                // when it lies under it. If that does not happen, including when the name was just
                // cleared, an IOwnerFolder parent is asked to apply its default folder for this
                // property; without such a parent nothing more happens.
                if (TryScanForRelativeSiteFolder()) return;
                var owner = Parent as IOwnerFolder;
                if (owner != null) owner.SetDefaultFolder(PropertyName);
            }
        }

        /// <summary>
        /// Tries to express m_folder relative to the folder configured for m_siteFolderName in the
        /// current site configuration, and on success stores the relative form in Folder. Returns
        /// false when either field is empty, when there is no site configuration name or folder
        /// entry, when PathHelper finds no relative path, or when any step throws; exceptions are
        /// dumped, not passed on. The folder type is left unchanged.
        /// </summary>
        private bool TryScanForRelativeSiteFolder()
        {
            if (m_siteFolderName == string.Empty) return false;
            if (m_folder == string.Empty) return false;
            try
            {
                var siteConfigurationName = CurrentSiteConfiguration.Instance.Name;
                if (string.IsNullOrEmpty(siteConfigurationName)) return false;
                var siteFolderConfig = SiteConfigurationFolderList.Instance.GetSiteConfigurationFolderInfo(siteConfigurationName, m_siteFolderName);
                if (siteFolderConfig == null) return false;
                var siteFolder = siteFolderConfig.Folder;
                string folder;
                if (PathHelper.ScanForRelativePath(siteFolder, m_folder, out folder, false))
                {
                    Folder = folder;
                    return true;
                }
            }
            catch (Exception ex)
            {
                ex.Dump();
            }
            return false;
        }

        /// <summary>
        /// Same scan against the owner's folder from IOwnerFolder, only for editors that allow
        /// project-relative paths; on success it also switches the type to ProjectRelative. That
        /// switch clears the site folder name, which can in turn call the owner's SetDefaultFolder
        /// before the relative folder is stored.
        /// </summary>
        private bool TryScanForRelativeOwnerFolder()
        {
            if (!IsAllowedProjectRelative) return false;
            var ownerFolder = OwnerFolder;
            if (string.IsNullOrEmpty(ownerFolder)) return false;
            try
            {
                string folder;
                if (PathHelper.ScanForRelativePath(ownerFolder, m_folder, out folder, false))
                {
                    // The owner-relative type is taken before the relative folder is set,
                    // because the FolderType setter may rewrite Folder.
                    FolderType = FolderTypeAPSJF.ProjectRelative;
                    Folder = folder;
                    return true;
                }
            }
            catch (Exception ex)
            {
                ex.Dump();
            }
            return false;
        }

        /// <summary>
        /// Starts empty so the Trim in ValidateFolderRule and the string.Empty checks work on a new
        /// editor.
        /// </summary>
        private string m_folder = string.Empty;
        public static readonly PropertyInfo<string> FolderProperty = RP<string>(p => p.Folder, StringsBiz.Folder);
        [StringLength(255)]
        public string Folder
        {
            get { return GetProperty<string>(FolderProperty, m_folder); }
            // The setter only stores the value and runs its rules; no relative-path scan happens
            // here, which is what SetFolderAndTryScanForRelativeFolder adds.
            set
            {
                SetProperty<string>(FolderProperty, ref m_folder, value);
            }
        }

        /// <summary>Sets the folder in the editor and asks the editor to try to scan for a relative folder type.</summary>
        public void SetFolderAndTryScanForRelativeFolder(string folderPath)
        {
            // Folder is stored first because both scans read m_folder.
            Folder = folderPath;
            // A site-folder match keeps the current type; an owner-folder match switches to
            // ProjectRelative.
            if (TryScanForRelativeSiteFolder()) return;
            if (TryScanForRelativeOwnerFolder()) return;
            // With no match the path is kept as absolute. Folder is assigned again because the
            // type change may have rewritten it with a resolved site-folder path, or clearing the
            // site folder name may have led the owner to set a default, and the caller's path has
            // to be the final value.
            FolderType = FolderTypeAPSJF.Absolute;
            Folder = folderPath;
        }

        public string SiteFolderNameSLASHFolder
        {
            get
            {
                // Combined form of the two fields, for example "<Logs>\Daily" for site-relative
                // with site "Logs" and folder "Daily", only the folder for other types, and empty
                // when both fields are empty. LoadSiteFolderNameAndFolder parses this form back.
                if (m_siteFolderName == string.Empty && m_folder == string.Empty)
                    return string.Empty;
                if (m_folderType == FolderTypeAPSJF.SiteFolderRelative)
                    return "<" + m_siteFolderName + ">\\" + m_folder;
                return m_folder;
            }
        }

        /// <summary>
        /// Used by Child_Fetch; it writes the backing fields directly, so no property-changed
        /// events or rules run for the loaded values.
        /// </summary>
        private void LoadSiteFolderNameAndFolder(string value)
        {
            LoadSiteFolderNameAndFolder(value, out m_siteFolderName, out m_folder);
        }

        /// <summary>
        /// Trace for "&lt;Logs&gt;\Daily": "&gt;" is at index 5, the name is Substring(1, 4) =
        /// "Logs", n becomes 6, and the folder is Substring(7) = "Daily", skipping the single
        /// character after "&gt;" whatever it is. Without a leading "&lt;" or without a "&gt;", the
        /// whole input becomes the folder and the name is empty. A null input throws at StartsWith.
        /// </summary>
        public static void LoadSiteFolderNameAndFolder(string siteFolderNameSlashFolder, out string siteFolderName, out string folder)
        {
            siteFolderName = string.Empty;
            if (siteFolderNameSlashFolder.StartsWith("<"))
            {
                // IndexOf gives -1 when there is no ">", and it cannot give 0 here because index 0
                // holds "<", so the check means a ">" was found.
                var n = siteFolderNameSlashFolder.IndexOf(">");
                if (n > 0)
                {
                    siteFolderName = siteFolderNameSlashFolder.Substring(1, n - 1);
                    n++;
                    // For "<Logs>" n is 6, equal to the length, so the folder is empty; "<Logs>"
                    // followed by one backslash gives Substring(7), which is also empty.
                    if (n < siteFolderNameSlashFolder.Length)
                    {
                        folder = siteFolderNameSlashFolder.Substring(n + 1);
                        // One further leading backslash is removed, so input with two backslashes
                        // after ">" also yields "Daily"; a folder that is a single backslash is
                        // kept as is.
                        if (folder.Length > 1)
                        {
                            if (folder[0] == '\\')
                                folder = folder.Substring(1);
                        }
                    }
                    else folder = string.Empty;
                    return;
                }
            }
            folder = siteFolderNameSlashFolder;
        }

        public string OwnerFolder
        {
            get
            {
                // Null when the parent is not an IOwnerFolder; the owner-folder scan treats that
                // as no match and GetFolderPathAPF passes it on to GetPath.
                var owner = Parent as IOwnerFolder;
                if (owner != null) return owner.OwnerFolder;
                return null;
            }
        }

        /// <summary>Returns path without relative portion.</summary>
        public string GetFolderPath()
        {
            // Same result as GetFolderPathAF, so no owner folder is supplied to the resolution.
            return GetFolderPathAF();
        }

        /// <summary>Returns path without relative portion.</summary>
        public string GetFolderPathAF()
        {
            try
            {
                // A rooted folder is returned unchanged under any type; any exception from the
                // rooted check is swallowed and resolution continues below.
                if (System.IO.Path.IsPathRooted(m_folder))
                    return m_folder;
            }
            catch { }
            // An invalid editor yields an empty string instead of a path built from input that
            // failed the rules. Otherwise the type is cast to FolderTypeAF, whose GetPath passes
            // null for the three middle arguments of the full resolver.
            if (!IsValid) return string.Empty;
            return ((FolderTypeAF)m_folderType).GetPath(m_folder, m_siteFolderName);
        }

        /// <summary>Returns path without relative portion.</summary>
        public string GetFolderPathAPF()
        {
            // Also supplies OwnerFolder, so project-relative folders can be resolved; unlike
            // GetFolderPathAF there is no early return for a rooted folder.
            if (!IsValid) return string.Empty;
            return ((FolderTypeAPF)m_folderType).GetPath(m_folder, OwnerFolder, m_siteFolderName);
        }

        protected override void AddBusinessRules()
        {
            base.AddBusinessRules();
            // A type change rechecks both SiteFolderName and Folder, and a Folder change rechecks
            // SiteFolderName, because the site-folder rule depends on the type and on whether the
            // folder is empty.
            BusinessRules.AddRule(new Dependency(FolderTypeProperty, SiteFolderNameProperty));
            BusinessRules.AddRule(new Dependency(FolderTypeProperty, FolderProperty));
            BusinessRules.AddRule(new Dependency(FolderProperty, SiteFolderNameProperty));
            BusinessRules.AddRule(new ValidateSiteFolderNameRule { PrimaryProperty = SiteFolderNameProperty });
            BusinessRules.AddRule(new ValidateFolderRule { PrimaryProperty = FolderProperty });
        }

        /// <summary>
        /// Applies only to the site-folder-relative type. A missing site name is an error when a
        /// value is required or a folder was entered; for example, not required with folder "Daily"
        /// and no site name gives a required error, while both fields empty passes.
        /// </summary>
        private class ValidateSiteFolderNameRule : BusinessRule
        {
            protected override void Execute(IRuleContext context)
            {
                var target = (FolderEditor)context.Target;
                if (target.m_folderType != FolderTypeAPSJF.SiteFolderRelative) return;
                if (string.IsNullOrEmpty(target.m_siteFolderName))
                {
                    if (target.IsRequired || !string.IsNullOrEmpty(target.m_folder))
                        context.AddErrorResultRequiredRule(SiteFolderNameProperty);
                }
            }
        }

        /// <summary>
        /// Empty means empty after trimming. Required and empty is an error for every type except
        /// ProjectRelative, where an empty folder falls through to ValidatePath. Not required and
        /// empty passes with no further check; otherwise ValidatePath for the type decides and a
        /// non-null message becomes the error.
        /// </summary>
        private class ValidateFolderRule : BusinessRule
        {
            protected override void Execute(IRuleContext context)
            {
                var target = (FolderEditor)context.Target;
                var folderIsEmpty = target.m_folder.Trim() == string.Empty;
                if (target.IsRequired && folderIsEmpty)
                {
                    if (target.m_folderType != FolderTypeAPSJF.ProjectRelative)
                    {
                        context.AddErrorResultRequiredRule(FolderProperty);
                        return;
                    }
                }
                if (!target.IsRequired && folderIsEmpty) return;
                var errorMessage = target.m_folderType.ValidatePath(target.m_folder, target.PropertyFriendlyName);
                if (errorMessage != null) context.AddErrorResult(errorMessage);
            }
        }

        /// <summary>
        /// The enum type of the last argument selects the overload; the data portal then calls the
        /// Child_Create whose parameter types match, and its SetUp overload fixes which folder
        /// types this editor allows.
        /// </summary>
        public static FolderEditor NewFolderEditor(IPropertyInfo propertyInfo, bool isRequired, FolderTypeAF folderType)
        {
            return DataPortal.CreateChild<FolderEditor>(propertyInfo.Name, propertyInfo.FriendlyName, isRequired, folderType);
        }

        public static FolderEditor NewFolderEditor(IPropertyInfo propertyInfo, bool isRequired, FolderTypeAR folderType)
        {
            return DataPortal.CreateChild<FolderEditor>(propertyInfo.Name, propertyInfo.FriendlyName, isRequired, folderType);
        }

        public static FolderEditor NewFolderEditor(IPropertyInfo propertyInfo, bool isRequired, FolderTypeARF folderType)
        {
            return DataPortal.CreateChild<FolderEditor>(propertyInfo.Name, propertyInfo.FriendlyName, isRequired, folderType);
        }

        public static FolderEditor NewFolderEditor(IPropertyInfo propertyInfo, bool isRequired, FolderTypeAP folderType)
        {
            return DataPortal.CreateChild<FolderEditor>(propertyInfo.Name, propertyInfo.FriendlyName, isRequired, folderType);
        }

        public static FolderEditor NewFolderEditor(IPropertyInfo propertyInfo, bool isRequired, FolderTypeAPS folderType)
        {
            return DataPortal.CreateChild<FolderEditor>(propertyInfo.Name, propertyInfo.FriendlyName, isRequired, folderType);
        }

        public static FolderEditor NewFolderEditor(IPropertyInfo propertyInfo, bool isRequired, FolderTypeAPJ folderType)
        {
            return DataPortal.CreateChild<FolderEditor>(propertyInfo.Name, propertyInfo.FriendlyName, isRequired, folderType);
        }

        public static FolderEditor NewFolderEditor(IPropertyInfo propertyInfo, bool isRequired, FolderTypeAPF folderType)
        {
            return DataPortal.CreateChild<FolderEditor>(propertyInfo.Name, propertyInfo.FriendlyName, isRequired, folderType);
        }

        public static FolderEditor NewFolderEditor(IPropertyInfo propertyInfo, bool isRequired, FolderTypeAPSJ folderType)
        {
            return DataPortal.CreateChild<FolderEditor>(propertyInfo.Name, propertyInfo.FriendlyName, isRequired, folderType);
        }

        public static FolderEditor NewFolderEditor(IPropertyInfo propertyInfo, bool isRequired, FolderTypeAPSJF folderType)
        {
            return DataPortal.CreateChild<FolderEditor>(propertyInfo.Name, propertyInfo.FriendlyName, isRequired, folderType);
        }

        /// <summary>
        /// Same overload scheme for an existing value, which reaches the matching Child_Fetch and
        /// is parsed from the combined "&lt;site&gt;\folder" form.
        /// </summary>
        public static FolderEditor GetFolderEditor(IPropertyInfo propertyInfo, bool isRequired, FolderTypeAF folderType, string value)
        {
            return DataPortal.FetchChild<FolderEditor>(propertyInfo.Name, propertyInfo.FriendlyName, isRequired, folderType, value);
        }

        public static FolderEditor GetFolderEditor(IPropertyInfo propertyInfo, bool isRequired, FolderTypeAR folderType, string value)
        {
            return DataPortal.FetchChild<FolderEditor>(propertyInfo.Name, propertyInfo.FriendlyName, isRequired, folderType, value);
        }

        public static FolderEditor GetFolderEditor(IPropertyInfo propertyInfo, bool isRequired, FolderTypeARF folderType, string value)
        {
            return DataPortal.FetchChild<FolderEditor>(propertyInfo.Name, propertyInfo.FriendlyName, isRequired, folderType, value);
        }

        public static FolderEditor GetFolderEditor(IPropertyInfo propertyInfo, bool isRequired, FolderTypeAP folderType, string value)
        {
            return DataPortal.FetchChild<FolderEditor>(propertyInfo.Name, propertyInfo.FriendlyName, isRequired, folderType, value);
        }

        public static FolderEditor GetFolderEditor(IPropertyInfo propertyInfo, bool isRequired, FolderTypeAPS folderType, string value)
        {
            return DataPortal.FetchChild<FolderEditor>(propertyInfo.Name, propertyInfo.FriendlyName, isRequired, folderType, value);
        }

        public static FolderEditor GetFolderEditor(IPropertyInfo propertyInfo, bool isRequired, FolderTypeAPJ folderType, string value)
        {
            return DataPortal.FetchChild<FolderEditor>(propertyInfo.Name, propertyInfo.FriendlyName, isRequired, folderType, value);
        }

        public static FolderEditor GetFolderEditor(IPropertyInfo propertyInfo, bool isRequired, FolderTypeAPF folderType, string value)
        {
            return DataPortal.FetchChild<FolderEditor>(propertyInfo.Name, propertyInfo.FriendlyName, isRequired, folderType, value);
        }

        public static FolderEditor GetFolderEditor(IPropertyInfo propertyInfo, bool isRequired, FolderTypeAPSJ folderType, string value)
        {
            return DataPortal.FetchChild<FolderEditor>(propertyInfo.Name, propertyInfo.FriendlyName, isRequired, folderType, value);
        }

        public static FolderEditor GetFolderEditor(IPropertyInfo propertyInfo, bool isRequired, FolderTypeAPSJF folderType, string value)
        {
            return DataPortal.FetchChild<FolderEditor>(propertyInfo.Name, propertyInfo.FriendlyName, isRequired, folderType, value);
        }

        /// <summary>
        /// After SetUp a full rule check runs, so a new editor shows any required-value errors at
        /// once; the other Child_Create overloads do the same for their enums.
        /// </summary>
        private void Child_Create(string propertyName, string propertyFriendlyName, bool isRequired, FolderTypeAF folderType)
        {
            SetUp(propertyName, propertyFriendlyName, isRequired, folderType);
            BusinessRules.CheckRules();
        }

        private void Child_Create(string propertyName, string propertyFriendlyName, bool isRequired, FolderTypeAR folderType)
        {
            SetUp(propertyName, propertyFriendlyName, isRequired, folderType);
            BusinessRules.CheckRules();
        }

        private void Child_Create(string propertyName, string propertyFriendlyName, bool isRequired, FolderTypeARF folderType)
        {
            SetUp(propertyName, propertyFriendlyName, isRequired, folderType);
            BusinessRules.CheckRules();
        }

        private void Child_Create(string propertyName, string propertyFriendlyName, bool isRequired, FolderTypeAP folderType)
        {
            SetUp(propertyName, propertyFriendlyName, isRequired, folderType);
            BusinessRules.CheckRules();
        }

        private void Child_Create(string propertyName, string propertyFriendlyName, bool isRequired, FolderTypeAPS folderType)
        {
            SetUp(propertyName, propertyFriendlyName, isRequired, folderType);
            BusinessRules.CheckRules();
        }

        private void Child_Create(string propertyName, string propertyFriendlyName, bool isRequired, FolderTypeAPJ folderType)
        {
            SetUp(propertyName, propertyFriendlyName, isRequired, folderType);
            BusinessRules.CheckRules();
        }

        private void Child_Create(string propertyName, string propertyFriendlyName, bool isRequired, FolderTypeAPF folderType)
        {
            SetUp(propertyName, propertyFriendlyName, isRequired, folderType);
            BusinessRules.CheckRules();
        }

        private void Child_Create(string propertyName, string propertyFriendlyName, bool isRequired, FolderTypeAPSJ folderType)
        {
            SetUp(propertyName, propertyFriendlyName, isRequired, folderType);
            BusinessRules.CheckRules();
        }

        private void Child_Create(string propertyName, string propertyFriendlyName, bool isRequired, FolderTypeAPSJF folderType)
        {
            SetUp(propertyName, propertyFriendlyName, isRequired, folderType);
            BusinessRules.CheckRules();
        }

        /// <summary>
        /// Sets up the allowed types, then loads the stored value into the fields; unlike
        /// Child_Create, no rule check is called after loading.
        /// </summary>
        private void Child_Fetch(string propertyName, string propertyFriendlyName, bool isRequired, FolderTypeAF folderType, string value)
        {
            SetUp(propertyName, propertyFriendlyName, isRequired, folderType);
            LoadSiteFolderNameAndFolder(value);
        }

        private void Child_Fetch(string propertyName, string propertyFriendlyName, bool isRequired, FolderTypeAR folderType, string value)
        {
            SetUp(propertyName, propertyFriendlyName, isRequired, folderType);
            LoadSiteFolderNameAndFolder(value);
        }

        private void Child_Fetch(string propertyName, string propertyFriendlyName, bool isRequired, FolderTypeARF folderType, string value)
        {
            SetUp(propertyName, propertyFriendlyName, isRequired, folderType);
            LoadSiteFolderNameAndFolder(value);
        }

        private void Child_Fetch(string propertyName, string propertyFriendlyName, bool isRequired, FolderTypeAP folderType, string value)
        {
            SetUp(propertyName, propertyFriendlyName, isRequired, folderType);
            LoadSiteFolderNameAndFolder(value);
        }

        private void Child_Fetch(string propertyName, string propertyFriendlyName, bool isRequired, FolderTypeAPS folderType, string value)
        {
            SetUp(propertyName, propertyFriendlyName, isRequired, folderType);
            LoadSiteFolderNameAndFolder(value);
        }

        private void Child_Fetch(string propertyName, string propertyFriendlyName, bool isRequired, FolderTypeAPJ folderType, string value)
        {
            SetUp(propertyName, propertyFriendlyName, isRequired, folderType);
            LoadSiteFolderNameAndFolder(value);
        }

        private void Child_Fetch(string propertyName, string propertyFriendlyName, bool isRequired, FolderTypeAPF folderType, string value)
        {
            SetUp(propertyName, propertyFriendlyName, isRequired, folderType);
            LoadSiteFolderNameAndFolder(value);
        }

        private void Child_Fetch(string propertyName, string propertyFriendlyName, bool isRequired, FolderTypeAPSJ folderType, string value)
        {
            SetUp(propertyName, propertyFriendlyName, isRequired, folderType);
            LoadSiteFolderNameAndFolder(value);
        }

        private void Child_Fetch(string propertyName, string propertyFriendlyName, bool isRequired, FolderTypeAPSJF folderType, string value)
        {
            SetUp(propertyName, propertyFriendlyName, isRequired, folderType);
            LoadSiteFolderNameAndFolder(value);
        }

        /// <summary>
        /// Each SetUp overload first stores name, friendly name and required flag, then enables the
        /// types its enum covers and converts the initial type to FolderTypeAPSJF. This one allows
        /// absolute and site-folder-relative only, with no project-relative label.
        /// </summary>
        private void SetUp(string propertyName, string propertyFriendlyName, bool isRequired, FolderTypeAF folderType)
        {
            SetUp(propertyName, propertyFriendlyName, isRequired);
            IsAllowedAbsolute = true;
            IsAllowedSiteFolderRelative = true;
            ProjectRelativeFriendlyName = string.Empty;
            m_folderType = folderType.ToFolderTypeAPSJF();
        }

        /// <summary>
        /// Absolute and project-relative, with the project-relative choice labelled from
        /// FolderTypeAR.Relative.
        /// </summary>
        private void SetUp(string propertyName, string propertyFriendlyName, bool isRequired, FolderTypeAR folderType)
        {
            SetUp(propertyName, propertyFriendlyName, isRequired);
            IsAllowedAbsolute = true;
            IsAllowedProjectRelative = true;
            ProjectRelativeFriendlyName = FolderTypeAR.Relative.GetFriendlyName();
            m_folderType = folderType.ToFolderTypeAPSJF();
        }

        /// <summary>
        /// As the FolderTypeAR setup plus site-folder-relative.
        /// </summary>
        private void SetUp(string propertyName, string propertyFriendlyName, bool isRequired, FolderTypeARF folderType)
        {
            SetUp(propertyName, propertyFriendlyName, isRequired);
            IsAllowedAbsolute = true;
            IsAllowedProjectRelative = true;
            IsAllowedSiteFolderRelative = true;
            ProjectRelativeFriendlyName = FolderTypeAR.Relative.GetFriendlyName();
            m_folderType = folderType.ToFolderTypeAPSJF();
        }

        private void SetUp(string propertyName, string propertyFriendlyName, bool isRequired, FolderTypeAP folderType)
        {
            SetUp(propertyName, propertyFriendlyName, isRequired);
            IsAllowedAbsolute = true;
            IsAllowedProjectRelative = true;
            ProjectRelativeFriendlyName = FolderTypeAP.ProjectRelative.GetFriendlyName();
            m_folderType = folderType.ToFolderTypeAPSJF();
        }

        private void SetUp(string propertyName, string propertyFriendlyName, bool isRequired, FolderTypeAPS folderType)
        {
            SetUp(propertyName, propertyFriendlyName, isRequired);
            IsAllowedAbsolute = true;
            IsAllowedServerRelative = true;
            IsAllowedProjectRelative = true;
            ProjectRelativeFriendlyName = FolderTypeAPS.ProjectRelative.GetFriendlyName();
            m_folderType = folderType.ToFolderTypeAPSJF();
        }

        /// <summary>
        /// Converts by direct cast instead of an extension method, which again relies on shared
        /// numeric values; the label comes from FolderTypeAPS.
        /// </summary>
        private void SetUp(string propertyName, string propertyFriendlyName, bool isRequired, FolderTypeAPJ folderType)
        {
            SetUp(propertyName, propertyFriendlyName, isRequired);
            IsAllowedAbsolute = true;
            IsAllowedProjectRelative = true;
            IsAllowedJobRelative = true;
            ProjectRelativeFriendlyName = FolderTypeAPS.ProjectRelative.GetFriendlyName();
            m_folderType = (FolderTypeAPSJF)folderType;
        }

        private void SetUp(string propertyName, string propertyFriendlyName, bool isRequired, FolderTypeAPF folderType)
        {
            SetUp(propertyName, propertyFriendlyName, isRequired);
            IsAllowedAbsolute = true;
            IsAllowedProjectRelative = true;
            IsAllowedSiteFolderRelative = true;
            ProjectRelativeFriendlyName = FolderTypeAPS.ProjectRelative.GetFriendlyName();
            m_folderType = folderType.ToFolderTypeAPSJF();
        }

        private void SetUp(string propertyName, string propertyFriendlyName, bool isRequired, FolderTypeAPSJ folderType)
        {
            SetUp(propertyName, propertyFriendlyName, isRequired);
            IsAllowedAbsolute = true;
            IsAllowedServerRelative = true;
            IsAllowedProjectRelative = true;
            IsAllowedJobRelative = true;
            ProjectRelativeFriendlyName = FolderTypeAPSJ.ProjectRelative.GetFriendlyName();
            m_folderType = folderType.ToFolderTypeAPSJF();
        }

        /// <summary>
        /// Enables every type and stores the given value unchanged.
        /// </summary>
        private void SetUp(string propertyName, string propertyFriendlyName, bool isRequired, FolderTypeAPSJF folderType)
        {
            SetUp(propertyName, propertyFriendlyName, isRequired);
            IsAllowedAbsolute = true;
            IsAllowedServerRelative = true;
            IsAllowedProjectRelative = true;
            IsAllowedJobRelative = true;
            IsAllowedSiteFolderRelative = true;
            ProjectRelativeFriendlyName = FolderTypeAPSJ.ProjectRelative.GetFriendlyName();
            m_folderType = folderType;
        }

        /// <summary>
        /// Common part used by every typed SetUp overload before it sets its flags.
        /// </summary>
        private void SetUp(string propertyName, string propertyFriendlyName, bool isRequired)
        {
            PropertyName = propertyName;
            PropertyFriendlyName = propertyFriendlyName;
            IsRequired = isRequired;
        }

        /// <summary>
        /// Saving the parent reaches these child methods; both are empty, so the editor does no
        /// data access of its own.
        /// </summary>
        private void Child_Insert()
        {
        }

        private void Child_Update()
        {
        }

        /// <summary>
        /// Names the base class uses for this object in singular and plural form.
        /// </summary>
        protected override string FriendlyNameSingular { get { return StringsBiz.Folder; } }
        protected override string FriendlyNamePlural { get { return StringsBiz.Folders; } }
    }

    /// <summary>
    /// Helpers for FolderTypeAF; path resolution and validation cast to FolderTypeAPSJF and call
    /// its methods, so the two enums must share numeric values.
    /// </summary>
    public static class FolderTypeAFExtensions
    {
        public static bool IsAbsolute(this FolderTypeAF value) { return value == FolderTypeAF.Absolute; }
        public static string GetFriendlyName(this FolderTypeAF value)
        {
            // Any value other than Absolute gets the "relative to" label built around the
            // lower-cased site folder text.
            if (value == FolderTypeAF.Absolute)
                return StringsScb.AbsolutePath;
            return string.Format(StringsScb.RelativeTo0, StringsScb.SiteFolder.ToLower());
        }
        /// <summary>
        /// Accepts the combined form: "&lt;Logs&gt;\Daily" is split into folder "Daily" and site
        /// "Logs" and resolved by the overload below.
        /// </summary>
        public static string GetPath(this FolderTypeAF value, string siteFolderNameSlashFolder)
        {
            string siteFolderName, folder;
            FolderEditor.LoadSiteFolderNameAndFolder(siteFolderNameSlashFolder, out siteFolderName, out folder);
            return value.GetPath(folder, siteFolderName);
        }
        public static string GetPath(this FolderTypeAF value, string path, string siteFolderName)
        {
            // Null is passed for the three middle arguments, so only the folder and the site
            // folder name take part in the resolution.
            return ((FolderTypeAPSJF)value).GetPath(path, null, null, null, siteFolderName);
        }
        /// <summary>
        /// Sorted display list of FolderTypeAF values labelled by GetFriendlyName; the value it is
        /// called on does not change the result.
        /// </summary>
        public static DisplayValueItems GetList(this FolderTypeAF value)
        {
            return DisplayValueItems.GetSortedList<FolderTypeAF>(GetFriendlyName);
        }
        /// <summary>
        /// Plain cast, valid only because the enums share numeric values.
        /// </summary>
        public static FolderTypeAPSJF ToFolderTypeAPSJF(this FolderTypeAF value) { return (FolderTypeAPSJF)value; }
        /// <summary>
        /// Validation is the same as for the matching FolderTypeAPSJF value.
        /// </summary>
        public static string ValidatePath(this FolderTypeAF value, string folder, string propertyFriendlyName)
        {
            return ((FolderTypeAPSJF)value).ValidatePath(folder, propertyFriendlyName);
        }
    }
}
