/*
 * Numeric generic object kinds; the extended data kinds are numbered from 100.
 */
namespace Dravidor.Cooperative.Business
{
    public enum GenericObjectType
    {
        Project = 0,
        ProjectExtendedData = 100,
        JobExtendedData = 101,
        DrawingExtendedData = 102,
    }
}
