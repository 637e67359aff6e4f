/*
 * Maps the byte-backed DataTypeEnum to display names from StringsBiz and sorts its members into
 * string-like and integer-or-categorical groups. GetList passes GetFriendlyName to
 * DisplayValueItems.GetSortedList, so list labels come from the same switch as single lookups.
 */
using Dravidor.Business;
using System;

namespace Dravidor.Cooperative.Business
{
    public static class DataTypeEnumExtensions
    {
        public static DisplayValueItems GetList(this DataTypeEnum value)
        {
            // The list is built from the enum type itself, with the method group GetFriendlyName
            // as the label function.
            return DisplayValueItems.GetSortedList<DataTypeEnum>(GetFriendlyName);
        }

        /// <summary>
        /// Each named member maps to one StringsBiz entry, and the three Bool variants get distinct
        /// labels (TrueFalse, YesNo, OnOff).
        /// </summary>
        public static string GetFriendlyName(this DataTypeEnum value)
        {
            switch (value)
            {
                case DataTypeEnum.Date:
                    return StringsBiz.Date;
                case DataTypeEnum.Text:
                    return StringsBiz.Text;
                case DataTypeEnum.MultilineText:
                    return StringsBiz.MultilineText;
                case DataTypeEnum.Url:
                    return StringsBiz.Url;
                case DataTypeEnum.ImageUrl:
                    return StringsBiz.ImageUrl;
                case DataTypeEnum.Bool:
                    return StringsBiz.TrueFalse;
                case DataTypeEnum.BoolYesNo:
                    return StringsBiz.YesNo;
                case DataTypeEnum.BoolOnOff:
                    return StringsBiz.OnOff;
                case DataTypeEnum.Integer:
                    return StringsBiz.Integer;
                case DataTypeEnum.Decimal:
                    return StringsBiz.Decimal;
                case DataTypeEnum.Guid:
                    return StringsBiz.Guid;
                case DataTypeEnum.Categorical:
                    return StringsBiz.Categorical;
            }

            // Reached for any byte cast to DataTypeEnum that matches no member, such as
            // (DataTypeEnum)3, which gives an empty label rather than an exception.
            return string.Empty;
        }

        /// <summary>
        /// True only for Text, MultilineText, Url and ImageUrl. Date, Guid and the Bool members
        /// return false.
        /// </summary>
        public static bool IsString(this DataTypeEnum value)
        {
            switch (value)
            {
                case DataTypeEnum.Text:
                case DataTypeEnum.MultilineText:
                case DataTypeEnum.Url:
                case DataTypeEnum.ImageUrl:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Groups Integer with Categorical. Decimal and the Bool members return false.
        /// </summary>
        public static bool IsIntegerOrCategorical(this DataTypeEnum value)
        {
            switch (value)
            {
                case DataTypeEnum.Integer:
                case DataTypeEnum.Categorical:
                    return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Members carry explicit byte values, so reordering them leaves each stored number unchanged.
    /// Numbers in the gaps between them are not named members.
    /// </summary>
    public enum DataTypeEnum : byte
    {
        Date = 2,
        Text = 7,
        MultilineText = 9,
        Url = 12,
        ImageUrl = 13,
        Bool = 50,
        BoolYesNo = 51,
        BoolOnOff = 52,
        Integer = 60,
        Decimal = 70,
        Guid = 80,
        /// <summary>
        /// 0xFF is 255, the largest value a byte can hold.
        /// </summary>
        Categorical = 0xFF
    }
}
