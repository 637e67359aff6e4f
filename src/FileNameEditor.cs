/*
 * Holds and validates a file path that a parent business object edits. The path is stored as a
 * folder type, a file name and, for site-folder-relative paths, a site folder name. Static
 * factories pass their arguments to the CSLA child data portal, which calls the matching
 * Child_Create or Child_Fetch overload. Each of those runs SetUp to record which folder types the
 * chosen enum allows and to widen the type to FolderTypeAPSJF. Later changes to FolderType or
 * FileName can convert the path between absolute and relative forms by scanning against the
 * parent's owner folder or the current site configuration's folder. Two validation rules, linked
 * by dependencies, then check the result.
 */
using System;
using System.IO;
using System.ComponentModel.DataAnnotations;

using Csla;
using Csla.Rules;
using Csla.Rules.CommonRules;

using Dravidor.Business;
using Dravidor.Business.Csla;

namespace Dravidor.Cooperative.Business
{
    [Serializable]
    public class FileNameEditor : CoreBusinessBase<FileNameEditor>
    {
        #region Constructor
        /// <summary>
        /// A directly constructed instance skips SetUp, so every IsAllowed flag is false,
        /// PropertyFriendlyName is null and FolderType holds the enum's default.
        /// </summary>
        public FileNameEditor() { }
        #endregion

        #region Factory Methods
        // NOTE : This business object is a CHILD, so we can't use a criteria/fetch method
        //        because that would make the DataPortal think it's a ROOT itself. So,
        //        we bring it in via a Child_Fetch method override.

        #region NewFileNameEditor

        public static FileNameEditor NewFileNameEditor(string propertyFriendlyName, bool isRequired,
            FolderTypeAF folderType)
        {
            // The NewFileNameEditor overloads differ only in the folder-type enum. The data portal
            // picks the Child_Create overload by that argument's type, so each enum family has a
            // matching factory, Child_Create and SetUp overload.
            return DataPortal.CreateChild<FileNameEditor>(propertyFriendlyName, isRequired, folderType);
        }
        
        public static FileNameEditor NewFileNameEditor(string propertyFriendlyName, bool isRequired,
            FolderTypeAR folderType)
        {
            return DataPortal.CreateChild<FileNameEditor>(propertyFriendlyName, isRequired, folderType);
        }

        public static FileNameEditor NewFileNameEditor(string propertyFriendlyName, bool isRequired, 
            FolderTypeARF folderType)
        {
            return DataPortal.CreateChild<FileNameEditor>(propertyFriendlyName, isRequired, folderType);
        }

        public static FileNameEditor NewFileNameEditor(string propertyFriendlyName, bool isRequired, 
            FolderTypeAP folderType)
        {
            return DataPortal.CreateChild<FileNameEditor>(propertyFriendlyName, isRequired, folderType);
        }

        public static FileNameEditor NewFileNameEditor(string propertyFriendlyName, bool isRequired, 
            FolderTypeAPS folderType)
        {
            return DataPortal.CreateChild<FileNameEditor>(propertyFriendlyName, isRequired, folderType);
        }

        public static FileNameEditor NewFileNameEditor(string propertyFriendlyName, bool isRequired, 
            FolderTypeAPJ folderType)
        {
            return DataPortal.CreateChild<FileNameEditor>(propertyFriendlyName, isRequired, folderType);
        }

        public static FileNameEditor NewFileNameEditor(string propertyFriendlyName, bool isRequired, 
            FolderTypeAPF folderType)
        {
            return DataPortal.CreateChild<FileNameEditor>(propertyFriendlyName, isRequired, folderType);
        }

        public static FileNameEditor NewFileNameEditor(string propertyFriendlyName, bool isRequired, 
            FolderTypeAPSJ folderType)
        {
            return DataPortal.CreateChild<FileNameEditor>(propertyFriendlyName, isRequired, folderType);
        }

        public static FileNameEditor NewFileNameEditor(string propertyFriendlyName, bool isRequired, 
            FolderTypeAPSJF folderType)
        {
            return DataPortal.CreateChild<FileNameEditor>(propertyFriendlyName, isRequired, folderType);
        }

        #endregion

        #region GetFileNameEditor

        public static FileNameEditor GetFileNameEditor(string propertyFriendlyName, bool isRequired, 
            FolderTypeAF folderType, string value)
        {
            // The fetch counterparts also take the stored string, either in the <site folder>\file
            // form or as a plain path, and route to the matching Child_Fetch overload.
            return DataPortal.FetchChild<FileNameEditor>(propertyFriendlyName, isRequired, folderType, value);
        }

        public static FileNameEditor GetFileNameEditor(string propertyFriendlyName, bool isRequired,
            FolderTypeAR folderType, string value)
        {
            return DataPortal.FetchChild<FileNameEditor>(propertyFriendlyName, isRequired, folderType, value);
        }

        public static FileNameEditor GetFileNameEditor(string propertyFriendlyName, bool isRequired,
            FolderTypeARF folderType, string value)
        {
            return DataPortal.FetchChild<FileNameEditor>(propertyFriendlyName, isRequired, folderType, value);
        }

        public static FileNameEditor GetFileNameEditor(string propertyFriendlyName, bool isRequired,
            FolderTypeAP folderType, string value)
        {
            return DataPortal.FetchChild<FileNameEditor>(propertyFriendlyName, isRequired, folderType, value);
        }

        public static FileNameEditor GetFileNameEditor(string propertyFriendlyName, bool isRequired,
            FolderTypeAPS folderType, string value)
        {
            return DataPortal.FetchChild<FileNameEditor>(propertyFriendlyName, isRequired, folderType, value);
        }

        public static FileNameEditor GetFileNameEditor(string propertyFriendlyName, bool isRequired,
            FolderTypeAPJ folderType, string value)
        {
            return DataPortal.FetchChild<FileNameEditor>(propertyFriendlyName, isRequired, folderType, value);
        }

        public static FileNameEditor GetFileNameEditor(string propertyFriendlyName, bool isRequired,
            FolderTypeAPF folderType, string value)
        {
            return DataPortal.FetchChild<FileNameEditor>(propertyFriendlyName, isRequired, folderType, value);
        }

        public static FileNameEditor GetFileNameEditor(string propertyFriendlyName, bool isRequired,
            FolderTypeAPSJ folderType, string value)
        {
            return DataPortal.FetchChild<FileNameEditor>(propertyFriendlyName, isRequired, folderType, value);
        }

        public static FileNameEditor GetFileNameEditor(string propertyFriendlyName, bool isRequired,
            FolderTypeAPSJF folderType, string value)
        {
            return DataPortal.FetchChild<FileNameEditor>(propertyFriendlyName, isRequired, folderType, value);
        }

        #endregion

        #endregion

        #region Child Factory Methods

        #region Child_Create

        /// <summary>
        /// Each Child_Create sets up the allowed types and then runs every rule at once. For
        /// example, a new required editor starts with a required-field error on its empty file
        /// name.
        /// </summary>
        private void Child_Create(string propertyFriendlyName, bool isRequired, FolderTypeAF folderType)
        {
            SetUp(propertyFriendlyName, isRequired, folderType);
            
            BusinessRules.CheckRules();
        }

        private void Child_Create(string propertyFriendlyName, bool isRequired, FolderTypeAR folderType)
        {
            SetUp(propertyFriendlyName, isRequired, folderType);
            
            BusinessRules.CheckRules();
        }

        private void Child_Create(string propertyFriendlyName, bool isRequired, FolderTypeARF folderType)
        {
            SetUp(propertyFriendlyName, isRequired, folderType);

            BusinessRules.CheckRules();
        }

        private void Child_Create(string propertyFriendlyName, bool isRequired, FolderTypeAP folderType)
        {
            SetUp(propertyFriendlyName, isRequired, folderType);

            BusinessRules.CheckRules();
        }

        private void Child_Create(string propertyFriendlyName, bool isRequired, FolderTypeAPS folderType)
        {
            SetUp(propertyFriendlyName, isRequired, folderType);

            BusinessRules.CheckRules();
        }

        private void Child_Create(string propertyFriendlyName, bool isRequired, FolderTypeAPJ folderType)
        {
            SetUp(propertyFriendlyName, isRequired, folderType);

            BusinessRules.CheckRules();
        }

        private void Child_Create(string propertyFriendlyName, bool isRequired, FolderTypeAPF folderType)
        {
            SetUp(propertyFriendlyName, isRequired, folderType);

            BusinessRules.CheckRules();
        }

        private void Child_Create(string propertyFriendlyName, bool isRequired, FolderTypeAPSJ folderType)
        {
            SetUp(propertyFriendlyName, isRequired, folderType);

            BusinessRules.CheckRules();
        }

        private void Child_Create(string propertyFriendlyName, bool isRequired, FolderTypeAPSJF folderType)
        {
            SetUp(propertyFriendlyName, isRequired, folderType);

            BusinessRules.CheckRules();
        }

        #endregion

        #region Child_Fetch

        /// <summary>
        /// Each Child_Fetch loads the site folder name and file name straight into the fields after
        /// SetUp. It does not call CheckRules, so rules are not evaluated for the loaded value by
        /// this method.
        /// </summary>
        private void Child_Fetch(string propertyFriendlyName, bool isRequired,
            FolderTypeAF folderType, string value)
        {
            SetUp(propertyFriendlyName, isRequired, folderType);
            LoadSiteFolderNameAndFileName(value);
        }

        private void Child_Fetch(string propertyFriendlyName, bool isRequired,
            FolderTypeAR folderType, string value)
        {
            SetUp(propertyFriendlyName, isRequired, folderType);
            LoadSiteFolderNameAndFileName(value);
        }

        private void Child_Fetch(string propertyFriendlyName, bool isRequired,
            FolderTypeARF folderType, string value)
        {
            SetUp(propertyFriendlyName, isRequired, folderType);
            LoadSiteFolderNameAndFileName(value);
        }

        private void Child_Fetch(string propertyFriendlyName, bool isRequired,
            FolderTypeAP folderType, string value)
        {
            SetUp(propertyFriendlyName, isRequired, folderType);
            LoadSiteFolderNameAndFileName(value);
        }

        private void Child_Fetch(string propertyFriendlyName, bool isRequired,
            FolderTypeAPS folderType, string value)
        {
            SetUp(propertyFriendlyName, isRequired, folderType);
            LoadSiteFolderNameAndFileName(value);
        }

        private void Child_Fetch(string propertyFriendlyName, bool isRequired,
            FolderTypeAPJ folderType, string value)
        {
            SetUp(propertyFriendlyName, isRequired, folderType);
            LoadSiteFolderNameAndFileName(value);
        }

        private void Child_Fetch(string propertyFriendlyName, bool isRequired,
            FolderTypeAPF folderType, string value)
        {
            SetUp(propertyFriendlyName, isRequired, folderType);
            LoadSiteFolderNameAndFileName(value);
        }

        private void Child_Fetch(string propertyFriendlyName, bool isRequired,
            FolderTypeAPSJ folderType, string value)
        {
            SetUp(propertyFriendlyName, isRequired, folderType);
            LoadSiteFolderNameAndFileName(value);
        }

        private void Child_Fetch(string propertyFriendlyName, bool isRequired,
            FolderTypeAPSJF folderType, string value)
        {
            SetUp(propertyFriendlyName, isRequired, folderType);
            LoadSiteFolderNameAndFileName(value);
        }

        #endregion

        #region SetUp

        /// <summary>
        /// FolderTypeAF offers only absolute and site-folder-relative. The owner-relative label is
        /// left empty because IsAllowedOwnerRelative stays false and that entry is never listed.
        /// </summary>
        private void SetUp(string propertyFriendlyName, bool isRequired,
            FolderTypeAF folderType)
        {
            PropertyFriendlyName = propertyFriendlyName;
            IsRequired = isRequired;

            IsAllowedAbsolute = true;
            IsAllowedSiteFolderRelative = true;

            ProjectRelativeFriendlyName = string.Empty;

            // Assigned to the field rather than FolderType, so the setter's path conversion,
            // site-folder clearing and change notifications do not run during setup.
            m_folderType = folderType.ToFolderTypeAPSJF();
        }


        /// <summary>
        /// Absolute and owner-relative are allowed, and the owner-relative entry uses the AR enum's
        /// Relative name as its label.
        /// </summary>
        private void SetUp(string propertyFriendlyName, bool isRequired,
            FolderTypeAR folderType)
        {
            PropertyFriendlyName = propertyFriendlyName;
            IsRequired = isRequired;

            IsAllowedAbsolute = true;
            IsAllowedOwnerRelative = true;

            ProjectRelativeFriendlyName = FolderTypeARExtensions.GetFriendlyName(FolderTypeAR.Relative);

            m_folderType = folderType.ToFolderTypeAPSJF();
        }

        /// <summary>
        /// As for AR, with site-folder-relative also allowed.
        /// </summary>
        private void SetUp(string propertyFriendlyName, bool isRequired, 
            FolderTypeARF folderType)
        {
            PropertyFriendlyName = propertyFriendlyName;
            IsRequired = isRequired;

            IsAllowedAbsolute = true;
            IsAllowedOwnerRelative = true;
            IsAllowedSiteFolderRelative = true;

            ProjectRelativeFriendlyName = FolderTypeARExtensions.GetFriendlyName(FolderTypeAR.Relative);

            m_folderType = folderType.ToFolderTypeAPSJF();
        }

        private void SetUp(string propertyFriendlyName, bool isRequired,
            FolderTypeAP folderType)
        {
            PropertyFriendlyName = propertyFriendlyName;
            IsRequired = isRequired;

            IsAllowedAbsolute = true;
            IsAllowedOwnerRelative = true;

            ProjectRelativeFriendlyName = FolderTypeAPExtensions.GetFriendlyName(FolderTypeAP.ProjectRelative);

            m_folderType = folderType.ToFolderTypeAPSJF();
        }

        private void SetUp(string propertyFriendlyName, bool isRequired,
            FolderTypeAPS folderType)
        {
            PropertyFriendlyName = propertyFriendlyName;
            IsRequired = isRequired;

            IsAllowedAbsolute = true;
            IsAllowedServerRelative = true;
            IsAllowedOwnerRelative = true;

            ProjectRelativeFriendlyName = FolderTypeAPSExtensions.GetFriendlyName(FolderTypeAPS.ProjectRelative);

            m_folderType = folderType.ToFolderTypeAPSJF();
        }

        /// <summary>
        /// The APJ value is converted by a plain enum cast, which keeps its number, so it lands on
        /// whichever FolderTypeAPSJF member has that number.
        /// </summary>
        private void SetUp(string propertyFriendlyName, bool isRequired,
            FolderTypeAPJ folderType)
        {
            PropertyFriendlyName = propertyFriendlyName;
            IsRequired = isRequired;

            IsAllowedAbsolute = true;
            IsAllowedOwnerRelative = true;
            IsAllowedJobRelative = true;

            ProjectRelativeFriendlyName = FolderTypeAPSExtensions.GetFriendlyName(FolderTypeAPS.ProjectRelative);

            m_folderType = (FolderTypeAPSJF)folderType;
        }

        private void SetUp(string propertyFriendlyName, bool isRequired,
            FolderTypeAPF folderType)
        {
            PropertyFriendlyName = propertyFriendlyName;
            IsRequired = isRequired;

            IsAllowedAbsolute = true;
            IsAllowedOwnerRelative = true;
            IsAllowedSiteFolderRelative = true;

            ProjectRelativeFriendlyName = FolderTypeAPSExtensions.GetFriendlyName(FolderTypeAPS.ProjectRelative);

            m_folderType = folderType.ToFolderTypeAPSJF();
        }

        private void SetUp(string propertyFriendlyName, bool isRequired,
            FolderTypeAPSJ folderType)
        {
            PropertyFriendlyName = propertyFriendlyName;
            IsRequired = isRequired;

            IsAllowedAbsolute = true;
            IsAllowedServerRelative = true;
            IsAllowedOwnerRelative = true;
            IsAllowedJobRelative = true;

            ProjectRelativeFriendlyName = FolderTypeAPSJExtensions.GetFriendlyName(FolderTypeAPSJ.ProjectRelative);

            m_folderType = folderType.ToFolderTypeAPSJF();
        }

        /// <summary>
        /// The widest overload allows all five types and stores the value unchanged.
        /// </summary>
        private void SetUp(string propertyFriendlyName, bool isRequired,
            FolderTypeAPSJF folderType)
        {
            PropertyFriendlyName = propertyFriendlyName;
            IsRequired = isRequired;

            IsAllowedAbsolute = true;
            IsAllowedServerRelative = true;
            IsAllowedOwnerRelative = true;
            IsAllowedJobRelative = true;
            IsAllowedSiteFolderRelative = true;

            ProjectRelativeFriendlyName = FolderTypeAPSJExtensions.GetFriendlyName(FolderTypeAPSJ.ProjectRelative);

            m_folderType = folderType;
        }

        #endregion

        #endregion

        #region Friendly Names

        protected override string FriendlyNameSingular
        {
            get { return StringsBiz.FileName; }
        }

        protected override string FriendlyNamePlural
        {
            get { return StringsBiz.FileNames; }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Text naming the edited property. ValidatePath receives it so path errors can mention it,
        /// and it is set only by SetUp.
        /// </summary>
        public string PropertyFriendlyName { get; private set; }
        public static readonly PropertyInfo<string> PropertyFriendlyNameProperty =
            RP<string>(p => p.PropertyFriendlyName);

        /// <summary>
        /// When true, an empty or whitespace-only file name is an error. A missing site folder name
        /// is also an error under site-folder-relative.
        /// </summary>
        public bool IsRequired { get; private set; }
        
        /// <summary>
        /// The IsAllowed flags start false, and SetUp only turns some on. They gate the
        /// GetFolderTypeList entries, and the owner flag also chooses the GetPath overload and
        /// enables owner scanning.
        /// </summary>
        public bool IsAllowedAbsolute { get; private set; }

        public bool IsAllowedServerRelative { get; private set; }

        public bool IsAllowedOwnerRelative { get; private set; }

        public bool IsAllowedJobRelative { get; private set; }

        public bool IsAllowedSiteFolderRelative { get; private set; }


        /// <summary>
        /// Label for the ProjectRelative entry in GetFolderTypeList. Its wording depends on the
        /// enum family passed to SetUp.
        /// </summary>
        public string ProjectRelativeFriendlyName { get; private set; }

        /// <summary>
        /// SetUp writes this field directly, and the rules and path helpers read it instead of the
        /// property.
        /// </summary>
        private FolderTypeAPSJF m_folderType;
        public FolderTypeAPSJF FolderType
        {
            get { return GetProperty(FolderTypeProperty, m_folderType); }
            set
            {
                // Assigning the current type does nothing. This also ends the recursion when
                // TryScanForRelativeOwnerFileName assigns FolderType after the type is already
                // stored.
                if (m_folderType == value) return;

                // The absolute path is resolved before the type changes, because GetFilePath
                // interprets a relative name using the old type. If the editor is invalid,
                // GetFilePath returns empty and the name is left as it is.
                string filePath = null;
                if (value == FolderTypeAPSJF.Absolute) filePath = GetFilePath();

                // Leaving site-folder-relative clears the site folder name. This runs while the
                // old type is still stored, and the SiteFolderName setter accepts the empty string
                // in any state.
                if (value != FolderTypeAPSJF.SiteFolderRelative) SiteFolderName = string.Empty;

                SetProperty(FolderTypeProperty, ref m_folderType, value);

                // Only now, with the type set to Absolute, is the rooted path written back as
                // FileName.
                if (!string.IsNullOrEmpty(filePath)) FileName = filePath;

                // Switching to project-relative or site-folder-relative tries to shorten the
                // current file name against that base folder. Other types keep the name as typed.
                switch (value)
                {
                    case FolderTypeAPSJF.ProjectRelative:
                        TryScanForRelativeOwnerFileName();
                        break;
                    case FolderTypeAPSJF.SiteFolderRelative:
                        TryScanForRelativeSiteFileName();
                        break;

                }
                
                // The derived boolean properties have no setters, so their change notifications
                // are raised here by hand for bindings.
                OnPropertyChanged(IsFolderTypeAbsoluteProperty);
                OnPropertyChanged(IsFolderTypeRelativeProperty);
                OnPropertyChanged(IsFolderTypeSiteFolderRelativeProperty);
            }
        }
        public static readonly PropertyInfo<FolderTypeAPSJF> FolderTypeProperty =
            RP<FolderTypeAPSJF>(p => p.FolderType, StringsScb.FolderType);


        /// <summary>
        /// Raw number of the stored type, taken by a byte cast.
        /// </summary>
        public byte FolderTypeByte { get { return (byte)m_folderType; } }


        public bool IsFolderTypeAbsolute { get { return m_folderType == FolderTypeAPSJF.Absolute; } }
        public static readonly PropertyInfo<bool> IsFolderTypeAbsoluteProperty =
            RP<bool>(p => p.IsFolderTypeAbsolute);

        /// <summary>
        /// True for every type other than Absolute, including server-, job- and
        /// site-folder-relative.
        /// </summary>
        public bool IsFolderTypeRelative { get { return !IsFolderTypeAbsolute; } }
        public static readonly PropertyInfo<bool> IsFolderTypeRelativeProperty =
            RP<bool>(p => p.IsFolderTypeRelative);

        public bool IsFolderTypeSiteFolderRelative
        {
            get { return m_folderType == FolderTypeAPSJF.SiteFolderRelative; }
        }
        public static readonly PropertyInfo<bool> IsFolderTypeSiteFolderRelativeProperty =
        RP<bool>(p => p.IsFolderTypeSiteFolderRelative);


        /// <summary>
        /// These reinterpret the stored value through plain enum casts, keeping the number instead
        /// of mapping by name.
        /// </summary>
        public FolderTypeAF FolderTypeAF { get { return (FolderTypeAF)m_folderType; } }

        public FolderTypeARF FolderTypeARF { get { return (FolderTypeARF)m_folderType; } }

        public FolderTypeAPF FolderTypeAPF { get { return (FolderTypeAPF)m_folderType; } }

        /// <summary>
        /// Builds the choices for a folder-type picker from the IsAllowed flags. The list is then
        /// sorted by display text, so its order follows the labels rather than the enum values.
        /// </summary>
        public DisplayValueItems GetFolderTypeList()
        {
            DisplayValueItems list = new DisplayValueItems();

            if (IsAllowedAbsolute)
                list.Add(FolderTypeAPSJFExtensions.GetFriendlyName(FolderTypeAPSJF.Absolute), FolderTypeAPSJF.Absolute);
            if (IsAllowedServerRelative)
                list.Add(FolderTypeAPSJFExtensions.GetFriendlyName(FolderTypeAPSJF.ServerRelative), FolderTypeAPSJF.ServerRelative);
            if (IsAllowedOwnerRelative)
                list.Add(ProjectRelativeFriendlyName, FolderTypeAPSJF.ProjectRelative);
            if (IsAllowedJobRelative)
                list.Add(FolderTypeAPSJFExtensions.GetFriendlyName(FolderTypeAPSJF.JobRelative), FolderTypeAPSJF.JobRelative);
            if (IsAllowedSiteFolderRelative)
                list.Add(FolderTypeAPSJFExtensions.GetFriendlyName(FolderTypeAPSJF.SiteFolderRelative), FolderTypeAPSJF.SiteFolderRelative);

            list.SortByDisplay();
            return list;
        }

        private string m_siteFolderName = string.Empty;
        public string SiteFolderName
        {
            get { return GetProperty(SiteFolderNameProperty, m_siteFolderName); }
            set
            {
                // Unchanged values are ignored. A non-empty name is silently dropped unless the
                // type is already site-folder-relative, so FolderType has to be set first.
                if (m_siteFolderName == value) return;

                if (m_folderType != FolderTypeAPSJF.SiteFolderRelative && value != string.Empty) return;

                SetProperty(SiteFolderNameProperty, ref m_siteFolderName, value);

                // After storing the name, this tries to rewrite the existing FileName relative to
                // the newly chosen site folder.
                if (TryScanForRelativeSiteFileName())
                {

                }
            }
        }
        public static readonly PropertyInfo<string> SiteFolderNameProperty = RP<string>(p => p.SiteFolderName, StringsScb.SiteFolderName);

        /// <summary>
        /// Returns true only after rewriting FileName. It needs a stored site folder name, a file
        /// name, a named current site configuration and a folder entry for that pair, and then asks
        /// PathHelper for the path relative to that folder. It does not check the current type, and
        /// any exception is dumped and reported as false.
        /// </summary>
        private bool TryScanForRelativeSiteFileName()
        {
            if (m_siteFolderName == string.Empty) return false;

            if (m_fileName == string.Empty) return false;

            try
            {
                string siteConfigurationName = CurrentSiteConfiguration.Instance.Name;

                if (string.IsNullOrEmpty(siteConfigurationName)) return false;

                var siteConfigurationFolderInfo = SiteConfigurationFolderList.Instance.GetSiteConfigurationFolderInfo(
                    siteConfigurationName, m_siteFolderName);
                if (siteConfigurationFolderInfo == null) return false;

                string siteFolder = siteConfigurationFolderInfo.Folder;

                // Scan for a relative path
                string relativeFilePath;
                if (PathHelper.ScanForRelativePath(siteFolder,
                    m_fileName, out relativeFilePath, false))
                {
                    FileName = relativeFilePath;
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
        /// Needs owner-relative support and a non-empty OwnerFolder from the parent. On success it
        /// switches the type to ProjectRelative; that setter calls this method once more, and the
        /// nested call finds the type already set, so the recursion stops there.
        /// </summary>
        private bool TryScanForRelativeOwnerFileName()
        {
            if (!IsAllowedOwnerRelative) return false;

            string ownerFolder = OwnerFolder;
            if (string.IsNullOrEmpty(ownerFolder)) return false;

            try
            {
                // Scan for a relative path INSIDE the project's subfolder!
                string relativeFilePath;
                if (PathHelper.ScanForRelativePath(ownerFolder,
                    m_fileName, out relativeFilePath, false))
                {
                    // The owner-relative type is taken before the relative file name is set,
                    // because the FolderType setter may rewrite FileName.
                    FolderType = FolderTypeAPSJF.ProjectRelative;
                    FileName = relativeFilePath;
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
        /// Returns the folder holding the file; for example, C:\Data\a.txt gives C:\Data. A name
        /// that is not rooted, or whose rooting check throws, is resolved by type, with the owner
        /// folder used only when owner-relative is allowed.
        /// </summary>
        public string GetFolderPath()
        {
            try { if (Path.IsPathRooted(m_fileName)) return Path.GetDirectoryName(m_fileName); }
            catch { }

            string filePath;
            if (IsAllowedOwnerRelative)
                filePath = ((FolderTypeAPF)m_folderType).GetPath(m_fileName, OwnerFolder, m_siteFolderName);
            else
                filePath = ((FolderTypeAF)m_folderType).GetPath(m_fileName, m_siteFolderName);

            // Like the rooted branch, this gives the folder holding the file; with no file name the
            // resolved base folder itself is returned.
            return m_fileName.Trim() == string.Empty ? filePath : Path.GetDirectoryName(filePath);
        }

        private string m_fileName = string.Empty;
        /// <summary>
        /// Data-annotation validation limits the stored name to 255 characters.
        /// </summary>
        [StringLength(255)]
        public string FileName
        {
            get { return GetProperty(FileNameProperty, m_fileName); }
            // Goes through SetProperty, so the FileName rules and, by dependency, the
            // SiteFolderName rule rerun. No path conversion happens in this setter.
            set { SetProperty(FileNameProperty, ref m_fileName, value); }
        }


        /// <summary>
        /// Writes the field directly, skipping SetProperty and its change notification, then calls
        /// CheckRules so validation reflects the new name.
        /// </summary>
        public void LoadFileName(string fileName)
        {
            m_fileName = fileName;
            CheckRules();
        }

        /// <summary>
        /// Tries a site-folder-relative form first, then an owner-relative form, and falls back to
        /// Absolute when neither scan succeeds.
        /// </summary>
        public void SetFileNameAndTryScanForRelativeFolder(string filePath)
        {
            FileName = filePath;

            // Proceeds only when a site folder name is already stored; otherwise the owner scan is
            // tried next.
            if (TryScanForRelativeSiteFileName()) return;

            if (TryScanForRelativeOwnerFileName()) return;

            // Default, the Absolute file path...
            FolderType = FolderTypeAPSJF.Absolute;
            // Written again because the FolderType setter may have replaced the name with a path
            // resolved under the previous type. This restores exactly what the caller passed.
            FileName = filePath;
        }
        public static readonly PropertyInfo<string> FileNameProperty = RP<string>(p => p.FileName, StringsBiz.FileName);

        #region SiteFolderName\FileName

        /// <summary>
        /// For example, site folder Docs and file a.txt give &lt;Docs&gt;\a.txt. For any other type
        /// the site folder name is dropped and only the file name is returned.
        /// </summary>
        public string SiteFolderNameSLASHFileName
        {
            get
            {
                if (m_siteFolderName == string.Empty && m_fileName == string.Empty)
                    return string.Empty;

                if (m_folderType == FolderTypeAPSJF.SiteFolderRelative)
                    return "<" + m_siteFolderName + ">" + @"\" + m_fileName;
                else
                    return m_fileName;
            }
        }

        /// <summary>
        /// Used by Child_Fetch. It fills both fields through out parameters, bypassing SetProperty
        /// and rules.
        /// </summary>
        private void LoadSiteFolderNameAndFileName(string value)
        {
            LoadSiteFolderNameAndFileName(value, out m_siteFolderName, out m_fileName);
        }

        /// <summary>
        /// Parses the form built by SiteFolderNameSLASHFileName, and the input must be non-null.
        /// For &lt;Docs&gt;\a.txt, '&gt;' is at index 5, so the site folder is Docs and the file
        /// part starts at index 7, which gives a.txt.
        /// </summary>
        public static void LoadSiteFolderNameAndFileName(string siteFolderNameSlashFileName,
            out string siteFolderName, out string folder)
        {
            siteFolderName = string.Empty;

            if (siteFolderNameSlashFileName.StartsWith("<"))
            {
                int pos = siteFolderNameSlashFileName.IndexOf(">");
                // IndexOf returns -1 when there is no '>', and index 0 holds '<', so a positive
                // value means a closing '>' was found.
                if (pos > 0)
                {
                    siteFolderName = siteFolderNameSlashFileName.Substring(1, pos - 1);

                    pos++;
                    // With nothing after '>', as in <Docs>, the file part is empty.
                    if (pos < siteFolderNameSlashFileName.Length)
                    {
                        // Skips the separator character that follows '>'.
                        folder = siteFolderNameSlashFileName.Substring(pos + 1);

                        // A second leading backslash, as in <Docs>\\a.txt, is also stripped, but
                        // only when more text follows it.
                        if (folder.Length > 1)
                        {
                            // remove the next '\'
                            if (folder[0] == '\\') folder = folder.Substring(1);
                        }
                    }
                    else folder = string.Empty;

                    return;
                }

            }

            // A string that does not start with '<', or that has no later '>', is returned whole
            // as the file part with an empty site folder name.
            folder = siteFolderNameSlashFileName;
        }

        #endregion

        // The owner folder, for Relative\Project-Relative file paths
        // THIS CANNOT BE SET! THIS IS TAKEN DYNAMICALLY AT RUN TIME
        public string OwnerFolder
        {
            // Read from the parent on every call, so it follows whichever owner currently holds
            // this child. It is null when there is no parent or the parent does not implement
            // IOwnerFolder.
            get
            {
                IOwnerFolder ownerFolder = Parent as IOwnerFolder;
                if (ownerFolder != null) return ownerFolder.OwnerFolder;

                return null;
            }
        }

        public string GetFilePath()
        {
            // This is required for when the folder type becomes 'Absolute'
            //	so that the path is not converted again to a relative (Project-Folder-Relative presumably)
            try { if (Path.IsPathRooted(m_fileName)) return m_fileName; }
            catch { }

            // An invalid editor yields an empty string, which the FolderType setter treats as
            // nothing to write back.
            if (!IsValid) return string.Empty;

            // The owner-aware resolution is chosen whenever owner-relative is allowed, whatever
            // the current type.
            if (IsAllowedOwnerRelative)
                return GetFilePathAPF();
            else
                return GetFilePathAF();
        }

        /// <summary>
        /// Resolves without an owner folder. Rooted names pass through, an invalid state gives
        /// empty, and otherwise the type is cast to FolderTypeAF and resolved with the site folder
        /// name.
        /// </summary>
        public string GetFilePathAF()
        {
            try
            {
                if (Path.IsPathRooted(m_fileName)) return m_fileName;
            }
            catch { }

            if (!IsValid) return string.Empty;

            return ((FolderTypeAF)m_folderType).GetPath(m_fileName, m_siteFolderName);
        }


        /// <summary>
        /// Same steps as GetFilePathAF, but it also passes the parent's OwnerFolder, which may be
        /// null.
        /// </summary>
        public string GetFilePathAPF()
        {
            try
            {
                if (Path.IsPathRooted(m_fileName)) return m_fileName;
            }
            catch { }

            if (!IsValid) return string.Empty;

            return ((FolderTypeAPF)m_folderType).GetPath(m_fileName, OwnerFolder, m_siteFolderName);
        }
        #endregion

        #region Data Access

        #region Child_Insert

        /// <summary>
        /// Empty, so saving through the parent performs no data access for this child.
        /// </summary>
        private void Child_Insert()
        {

        }

        #endregion

        #region Child_Update

        private void Child_Update()
        {

        }

        #endregion

        #endregion

        #region Business Rules

        /// <summary>
        /// The dependencies make a FolderType change rerun the SiteFolderName and FileName rules. A
        /// FileName change reruns the SiteFolderName rule, because that rule looks at whether a
        /// file name is present.
        /// </summary>
        protected override void AddBusinessRules()
        {
            base.AddBusinessRules();

            BusinessRules.AddRule(new Dependency(FolderTypeProperty, SiteFolderNameProperty));
            BusinessRules.AddRule(new Dependency(FolderTypeProperty, FileNameProperty));
            BusinessRules.AddRule(new Dependency(FileNameProperty, SiteFolderNameProperty));

            BusinessRules.AddRule(new ValidateSiteFolderNameRule { PrimaryProperty = SiteFolderNameProperty });

            BusinessRules.AddRule(new ValidateFileNameRule { PrimaryProperty = FileNameProperty });
        }

        #region ValidateSiteFolderNameRule

        /// <summary>
        /// Applies only to site-folder-relative. A missing site folder name is an error when the
        /// editor is required or a file name has been given, while an optional editor with neither
        /// is valid.
        /// </summary>
        private class ValidateSiteFolderNameRule : Csla.Rules.BusinessRule
        {
            protected override void Execute(IRuleContext context)
            {
                FileNameEditor target = (FileNameEditor)context.Target;

                if (target.m_folderType != FolderTypeAPSJF.SiteFolderRelative) return;

                if (string.IsNullOrEmpty(target.m_siteFolderName))
                {
                    if (target.IsRequired || !string.IsNullOrEmpty(target.m_fileName))
                        context.AddErrorResultRequiredRule(FileNameEditor.SiteFolderNameProperty);
                }
            }
        }

        #endregion

        #region ValidateFileNameRule

        /// <summary>
        /// A whitespace-only name counts as empty. A required, empty name gives a required error;
        /// an optional, empty name passes; otherwise ValidatePath checks the name against the type,
        /// and any non-null message becomes the error.
        /// </summary>
        private class ValidateFileNameRule : Csla.Rules.BusinessRule
        {
            protected override void Execute(IRuleContext context)
            {
                FileNameEditor target = (FileNameEditor)context.Target;

                bool isFileNameEmpty = target.m_fileName.Trim() == string.Empty;

                if (target.IsRequired && isFileNameEmpty)
                {
                    context.AddErrorResultRequiredRule(FileNameEditor.FileNameProperty);
                    return;
                }

                // No file chosen
                if (!target.IsRequired && isFileNameEmpty) return;

                string ruleNotObeyed = FolderTypeAPSJFExtensions.ValidatePath(
                    target.m_folderType, target.m_fileName, target.PropertyFriendlyName);

                if (ruleNotObeyed != null) context.AddErrorResult(ruleNotObeyed);
            }

        }

        #endregion

        #endregion


    }
}
