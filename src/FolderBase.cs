/*
 * Represents a folder as a folder-type enum plus folder text, and each concrete subclass supplies
 * FolderPath to resolve that pair into a path. FolderAF splits its input into a site folder name
 * and a folder using FolderEditor.
 */
using System;

namespace Dravidor.Cooperative.Business
{
    [Serializable]
    public abstract class FolderBase<T> where T : struct, IConvertible
    {
        #region Properties

        public abstract string FolderPath { get; }

        public T FolderType { get; protected set; }
        public string Folder { get; protected set; }

        #endregion

        #region Constructors

        protected FolderBase() { }

        #endregion
    }

    [Serializable]
    public class FolderAF : FolderBase<FolderTypeAF>
    {
        #region Properties

        public string SiteFolderName { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// The combined string is split by FolderEditor.LoadSiteFolderNameAndFolder, and neither
        /// part can change after construction.
        /// </summary>
        public FolderAF(FolderTypeAF folderType, string siteFolderNameSlashFolder)
        {
            FolderType = folderType;

            string siteFolderName;
            string folder;
            FolderEditor.LoadSiteFolderNameAndFolder(siteFolderNameSlashFolder, out siteFolderName, out folder);

            SiteFolderName = siteFolderName;

            Folder = folder;
        }

        #endregion

        #region Methods      

        /// <summary>
        /// Resolved on every read from the stored type, folder and site folder name.
        /// </summary>
        public override string FolderPath
        {
            get
            {
                return FolderType.GetPath(Folder, SiteFolderName);
            }
        }

        #endregion

    }
}
