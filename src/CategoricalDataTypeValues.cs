/*
 * Keeps the list of values that belong to one categorical data type and assigns each value its
 * numeric code. New items get the next code in sequence, or the next power of two when the parent
 * type is a flags type. SetItemCodeFlags renumbers every existing item as a flag after the parent
 * switches to flags. Items are loaded in bulk from data-layer rows through Child_Fetch.
 */
using System.Linq;

namespace Dravidor.Cooperative.Business
{
    [System.Serializable()]
    public class CategoricalDataTypeValues : Dravidor.Business.Csla.CoreBusinessListBase<CategoricalDataTypeValues, CategoricalDataTypeValue>
    {

        /// <summary>
        /// The list's parent cast to its owning type; null when the parent is missing or of another
        /// type.
        /// </summary>
        internal CategoricalDataType CategoricalDataType
        {
            get { return this.Parent as CategoricalDataType; }
        }

        /// <summary>
        /// The item is added before its code is chosen, so Count already includes it. With flags,
        /// the third item gets 1 &lt;&lt; 2 = 4. Otherwise it takes the previous item's code plus
        /// one, so codes 5 and 6 are followed by 7. The first item keeps the code it was created
        /// with.
        /// </summary>
        protected override object AddNewCore()
        {
            var v = CategoricalDataTypeValue.NewCategoricalDataTypeValue();
            this.Add(v);
            if (this.CategoricalDataType.IsFlags)
                v.Code = GetCodeFlag(this.Count - 1);
            else
            {
                if (this.Count > 1)
                {
                    var lv = this[this.Count - 2];
                    v.Code = lv.Code + 1;
                }
            }
            return v;
        }

        internal void SetItemCodeFlags()
        {
            // Sorting by the current code keeps the existing order, so codes 3, 7 and 10 become 1,
            // 2 and 4.
            var items = this.OrderBy(v => v.Code).ToArray();
            for (int i = 0; i < items.Length; i++)
            {
                var v = items[i];
                v.Code = GetCodeFlag(i);
                v.OnCanEditCodeChanged();
            }
        }

        /// <summary>
        /// C# uses only the low six bits of a long shift count, so index 64 yields 1 again.
        /// </summary>
        private static long GetCodeFlag(int index)
        {
            return 1L << index;
        }

        /// <summary>
        /// Linear scan that returns the first match, or null when no item has the id.
        /// </summary>
        public CategoricalDataTypeValue GetCategoricalDataTypeValue(System.Guid id)
        {
            foreach (var i in this)
                if (i.Id == id)
                    return i;

            return null;
        }

        #region Factory Methods

        internal static CategoricalDataTypeValues NewCategoricalDataTypeValues()
        {
            return Csla.DataPortal.CreateChild<CategoricalDataTypeValues>();
        }

        internal static CategoricalDataTypeValues GetCategoricalDataTypeValues(Dravidor.Cooperative.DalEf.CategoricalDataTypeValue[] data)
        {
            return Csla.DataPortal.FetchChild<CategoricalDataTypeValues>(data);
        }

        #endregion

        #region Data Access

        /// <summary>
        /// A null array leaves the list empty. Change notifications are switched off during the
        /// bulk add and back on afterwards, so listeners see one load rather than one event per
        /// row.
        /// </summary>
        private void Child_Fetch(Dravidor.Cooperative.DalEf.CategoricalDataTypeValue[] data)
        {
            if (data != null)
            {
                this.RaiseListChangedEvents = false;

                foreach (var d in data)
                    this.Add(Dravidor.Cooperative.Business.CategoricalDataTypeValue.GetCategoricalDataTypeValue(d));

                this.RaiseListChangedEvents = true;
            }
        }
        #endregion
    }
}
