/*
 * An editable CSLA business object with an id that exposes its GenericObject, an integer Type and
 * a ParentId, and can copy from another generic object.
 */
using System;
using Csla.Core;
using Dravidor.Business;

namespace Dravidor.Cooperative.Business
{
    public interface IGenericObject : IEditableBusinessObject, IHasId
    {
        GenericObject GenericObject { get; }
        Int32 Type { get; }
        Guid ParentId { get; }
        void CopyFrom(IGenericObject copyFrom, Boolean copyName);
    }
}
