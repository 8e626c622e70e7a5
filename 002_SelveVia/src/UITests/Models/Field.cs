/*
 * Holds a field record; ToString gives a name-and-id label.
 */
using System;

namespace SelveVia.UITests.Models
{
    public class Field
    {
        #region Properties

        public int FieldId { get; set; }

        public string FieldName { get; set; }

        public int CompanyId { get; set; }

        public bool IsDisabled { get; set; }

        public int? PreviousId { get; set; }

        public DateTime? CreationDate { get; set; }

        public int? BasinId { get; set; }

        #endregion

        public override string ToString()
        {
            // Yields the name, then the id in parentheses: FieldName North with FieldId 12 gives
            // North (12). A null name leaves only a space before (12).
            return string.Format("{0} ({1})", FieldName, FieldId);
        }
    }
}
