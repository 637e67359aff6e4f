/*
 * Exposes an owner folder and sets a default folder for a named property.
 */
using System;

namespace Dravidor.Cooperative.Business
{
    public interface IOwnerFolder
    {
        String OwnerFolder { get; }
        void SetDefaultFolder(String propertyName);
    }
}
