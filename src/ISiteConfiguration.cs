/*
 * A site configuration with an id, a name and its configured folders.
 */
using System;
using Dravidor.Business;

namespace Dravidor.Cooperative.Business
{
    public interface ISiteConfiguration : IHasId
    {
        String Name { get; }
        SiteConfigurationFolders Folders { get; }
    }
}
