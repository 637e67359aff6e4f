/*
 * A read-only project summary with its id, number, name, internal name, folder type, folder and
 * folder path.
 */
using System;
using Dravidor.Business;

namespace Dravidor.Cooperative.Business
{
    public interface IProjectInfo : IHasId
    {
        String Number { get; }
        String Name { get; }
        String InternalName { get; }
        FolderTypeAF FolderType { get; }
        String Folder { get; }
        String FolderPath { get; }
    }
}
