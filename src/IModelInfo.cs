using System;
using Dravidor.Business;

namespace Dravidor.Cooperative.Business
{
    /// <summary>
    /// Exposes only ids, the file path and the name, and nothing here is settable.
    /// </summary>
    public interface IModelInfo : IHasId, IHasProjectId, IHasJobId
    {
        /// <summary>
        /// Gets the full path to the model file.
        /// </summary>
        String FilePath { get; }

        /// <summary>
        /// The name of the model.
        /// </summary>
        String Name { get; }
    }
}
