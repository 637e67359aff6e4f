/*
 * Read-only drawing row used in lists. The list's fetch builds one per DrawingInfoDto through
 * Child_Fetch, which copies the ids and drawing number and stores the job number together with
 * that number in JobNumber. Comparison and ToString both go through Number, so instances order and
 * display by drawing number.
 */
using Csla;
using Dravidor.Business;
using Dravidor.Business.Csla;
using Dravidor.Cooperative.DalEf;
using System;

namespace Dravidor.Cooperative.Business
{
    [Serializable]
    public class CoDrawingInfo : SelectableReadOnlyBase<CoDrawingInfo>, IComparable, IComparable<CoDrawingInfo>, IDrawingBase, IHasId, IHasProjectId, IHasJobId
    {
        #region Properties

        public static readonly PropertyInfo<MultiValueSortItem> JobNumberProperty = RP<MultiValueSortItem>(p => p.JobNumber, StringsScb.JobNumber);
        public MultiValueSortItem JobNumber { get; private set; }

        public Guid ProjectId { get; private set; }
        public Guid JobId { get; private set; }

        public static readonly PropertyInfo<SortValueItem> NumberProperty = RP<SortValueItem>(p => p.Number, StringsBiz.Number);
        public SortValueItem Number { get; private set; }
        public static readonly PropertyInfo<string> NumberValueProperty = RP<string>(p => p.NumberValue, StringsBiz.Number);
        public string NumberValue
        {
            get { return Number.Value; }
        }
        /// <summary>
        /// The explicit implementation hands IDrawingBase callers the plain number string instead
        /// of the sort item.
        /// </summary>
        string IDrawingBase.Number
        {
            get { return NumberValue; }
        }

        public Guid? ModelId { get; private set; }
        #endregion

        public override string ToString()
        {
            return Number.Value;
        }

        #region IComparable

        /// <summary>
        /// A null argument counts as smaller and gives 1. Another CoDrawingInfo is compared by
        /// drawing number, and any other object is passed as is to Number.CompareTo.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
                return 1;

            CoDrawingInfo c = obj as CoDrawingInfo;
            if (c == null)
                return Number.CompareTo(obj);
            else
                return CompareTo(c);
        }

        public int CompareTo(CoDrawingInfo other)
        {
            // A null other gives 1, so this drawing counts as greater than null.
            if (other == null)
                return 1;

            return Number.CompareTo(other.Number);
        }

        #endregion

        #region DataAccess

        private void Child_Fetch(DrawingInfoDto dto)
        {
            Id = dto.Id;
            ProjectId = dto.ProjectId;
            JobId = dto.JobId;
            ModelId = dto.ModelId;
            // The DTO number becomes a SortValueItem through an explicit cast.
            Number = (SortValueItem)dto.Number;

            // JobNumber holds both the job number and the drawing number, and it reads the
            // already-set Number, so Number must be assigned before this point.
            SortValueItem sortJobNumber = new SortValueItem(dto.JobNumber);
            JobNumber = new MultiValueSortItem(sortJobNumber, Number);
        }

        #endregion
        #region Localisation

        protected override string FriendlyNameSingular => StringsScb.Drawing;

        protected override string FriendlyNamePlural => StringsScb.Drawings;

        #endregion
    }
}
