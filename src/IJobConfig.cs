/*
 * Read-only job settings: the id, the project id, the number, the Name, InternalName and
 * NameOrInternalName strings, and the folder type, folder and folder path.
 */
using System;
using Dravidor.Business;

namespace Dravidor.Cooperative.Business
{
    public interface IJobConfig : IHasId, IHasProjectId
    {
        String Number { get; }
        String Name { get; }
        String InternalName { get; }
        String NameOrInternalName { get; }
        FolderTypeARF FolderType { get; }
        String Folder { get; }
        String FolderPath { get; }
    }
}
