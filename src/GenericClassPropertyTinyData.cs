/*
 * Holds only a property's Id, type name and sort order.
 */
using System;

namespace Dravidor.Cooperative.Business
{
  public class GenericClassPropertyTinyData
  {
    public Guid Id { get; set; }
    public string PropertyTypeName { get; set; }
    public int SortOrder { get; set; }
  }
}
