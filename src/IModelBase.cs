using System;
using Dravidor.Business;

namespace Dravidor.Cooperative.Business
{
    /// <summary>
    /// Only FileName and Notes are settable here, and the paths and Name are read-only. JobId is
    /// declared directly rather than through IHasJobId, so an IModelBase is not an IHasJobId,
    /// unlike IModelInfo.
    /// </summary>
    public interface IModelBase : IHasId, IHasProjectId, IHasCategoryEdit, IHasTags
    {
        /// <summary>
        /// The path to the project folder this model is contained in.
        /// </summary>
        String ProjectFolderPath { get; }

        /// <summary>
        /// The unique job id.
        /// </summary>
        Guid JobId { get; }

        /// <summary>
        /// The path to the job folder this model is contained in.
        /// </summary>
        String JobFolderPath { get; }

        /// <summary>
        /// Indicates the folder type for the file.
        /// </summary>
        FolderTypeAPJ FolderType { get; }

        /// <summary>
        /// The file name of the model with optional extension.
        /// </summary>
        String FileName { get; set; }

        /// <summary>
        /// The full path to the file that includes the file name and extension.
        /// </summary>
        String FilePath { get; }

        /// <summary>
        /// The name of the model which defaults to the FileName.
        /// </summary>
        String Name { get; }

        /// <summary>
        /// Gets or sets the notes for the model.
        /// </summary>
        String Notes { get; set; }
    }
}
