/*
 * A factory for ModelBase-derived models that creates a model for a project and job, validates
 * project and job ids, and resolves their folders.
 */
using System;

namespace Dravidor.Cooperative.Business
{
    public interface IModelFactory<M> where M : ModelBase<M>
    {
        M NewModel(Guid projectId, Guid jobId);
        Boolean ValidateProject(Guid projectId);
        Boolean ValidateJob(Guid projectId, Guid jobId);
        String GetProjectFolder(Guid projectId);
        String GetJobFolder(Guid jobId);
    }
}
