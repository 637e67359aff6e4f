/*
 * Maps each AlignmentHorizontal value to its localized display string, and builds a display/value
 * list of the enum by passing that mapping to DisplayValueItems.GetList.
 */
using Dravidor.Business;

namespace Dravidor.Cooperative.Business
{
    public static class AlignmentHorizontalExtensions
    {
        public static DisplayValueItems GetList()
        {
            return DisplayValueItems.GetList<AlignmentHorizontal>(GetFriendlyName);
        }

        public static string GetFriendlyName(this AlignmentHorizontal value)
        {
            switch (value)
            {
                case AlignmentHorizontal.Default: return StringsBiz.Default;
                case AlignmentHorizontal.Left: return StringsBiz.Left;
                case AlignmentHorizontal.Centre: return StringsBiz.Centre;
                case AlignmentHorizontal.Right: return StringsBiz.Right;
                // Values outside the four named cases yield an empty string rather than throwing.
                default: return string.Empty;
            }
        }
    }
}
