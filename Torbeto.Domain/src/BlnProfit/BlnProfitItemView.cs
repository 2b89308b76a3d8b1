/*
 * Read model of a BlnProfit row for list display, implementing IShiftableNumber. It carries the
 * tree keys, code, number, name and flags, with FllNo and Sort as extra strings. Type, CodeType
 * and SortType are int ids here, where the entity holds CodeType and SortType as Booleans.
 */
using Torbeto.Domain.Common;
using Torbeto.Domain.Documents;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Torbeto.Domain.BlnProfit
{
    public class BlnProfitItemView : IShiftableNumber
    {
        public int? Id { get; set; }
        public int? ParentId { get; set; }
        public string Code { get; set; }
        public int No { get; set; }
        public string Name { get; set; }
        public int TypeId { get; set; }
        public int CodeTypeId { get; set; }
        public int SortTypeId { get; set; }
        public Boolean Debit { get; set; }
        public Boolean Accumulative { get; set; }
        /// <summary>
        /// The entity's AdtPrgSmrGroup flag, copied as is.
        /// </summary>
        public Boolean AdtPrgSmrGroup { get; set; }
        public int? SgnLvlGroupId { get; set; }
        /// <summary>
        /// FllNo and Sort have no counterpart on the BlnProfit entity.
        /// </summary>
        public string FllNo { get; set; }

        public string Sort { get; set; }
    }

}
