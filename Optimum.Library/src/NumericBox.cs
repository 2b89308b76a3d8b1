/*
 * Keeps a nullable decimal limited to a set number of whole and fraction digits and mirrors it
 * into the box text. The Value setter is the one path that rounds, formats the text and raises
 * events, and the getter first re-parses the text whenever it has been modified. Entering the box
 * switches to the editing format and selects everything, validating rejects values outside
 * ValidMinValue to ValidMaxValue and keeps focus, and validated switches back to the display
 * format. Up and Down keys step the value, and SetSumSource turns the box into a read-only total
 * of a grid column refreshed on each requery.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace Optimum.Library
{
    public class NumericBox : TextBox
    {
        #region Fields

        /// <summary>
        /// Backing store, already rounded to fractionDigits; null means an empty box.
        /// </summary>
        private decimal? _value = null;
        /// <summary>
        /// Snapshot taken by StoreValue and written back through the setter by RestoreValue.
        /// </summary>
        private decimal? storedValue;
        private int wholeDigits = 0;
        private int fractionDigits = 0;
        private string editingFormat;
        private string displayFormat;
        /// <summary>
        /// True between OnEnter and OnValidated; makes the setter format Text with editingFormat
        /// instead of DisplayFormat.
        /// </summary>
        bool editing = false;

        #endregion

        #region Events

        /// <summary>
        /// ValueChanged fires on every change of the stored value; ValueModified fires only when
        /// Modified was true before the assignment, as after typing or the arrow keys.
        /// </summary>
        public event EventHandler ValueChanged;
        public event EventHandler ValueModified;

        #endregion

        #region Properties

        public int WholeDigits
        {
            get { return wholeDigits; }
        }

        public int FractionDigits
        {
            get { return fractionDigits; }
        }

        public decimal? Value
        {
            get
            {
                // Unparseable text yields null, so reading Value after typing "abc" empties the
                // box and, if a value was there, raises the events.
                if (Modified)
                {
                    Value = ParseText();
                    return _value;
                }
                else
                {
                    return _value;
                }
            }
            set
            {
                decimal? valueSave = _value;
                bool modifiedSave = Modified;

                // Rounds half away from zero: with two fraction digits 1.005 becomes 1.01 and
                // -1.005 becomes -1.01. No clamping happens here; the range is enforced only in
                // OnValidating.
                if (value.HasValue)
                {
                    _value = Math.Round(value.Value, fractionDigits, MidpointRounding.AwayFromZero);
                    if (editing)
                    {
                        Text = (_value.Value).ToString(editingFormat);
                    }
                    else
                    {
                        Text = (_value.Value).ToString(DisplayFormat);
                    }
                }
                else
                {
                    _value = null;
                    Text = "";
                }

                // Events fire only on a real change, so the Value = Value reassignments used to
                // reformat the text stay silent.
                if (_value != valueSave)
                {
                    ValueChanged?.Invoke(this, new EventArgs());

                    if (modifiedSave && ValueModified != null)
                    {
                        ValueModified?.Invoke(this, new EventArgs());
                    }
                }
            }
        }

        /// <summary>
        /// These read through the Value getter, so pending typed text is parsed before conversion.
        /// </summary>
        public override string SqlValue
        {
            get { return Value.ToSql(); }
        }

        public override string ReportValue
        {
            get { return Value.ToReport(); }
        }

        public override bool HasValue
        {
            get { return Value.HasValue; }
        }

        public decimal MinValue
        {
            get
            {
                // Smallest positive amount the digits allow: two fraction digits build "0.01",
                // none gives 1. The string uses the current culture's separator, matching
                // Convert.ToDecimal's current-culture parse.
                return fractionDigits > 0 ? Convert.ToDecimal("0" + NumberFormatInfo.CurrentInfo.NumberDecimalSeparator + new string('0', fractionDigits - 1) + "1") : 1;
            }
        }

        public decimal MaxValue
        {
            get
            {
                // All nines: three whole and two fraction digits give 999.99, and zero whole
                // digits with two fraction digits give 0.99.
                return Convert.ToDecimal(
                    (wholeDigits > 0 ? new string('9', wholeDigits) : "0") +
                    (fractionDigits > 0 ? NumberFormatInfo.CurrentInfo.NumberDecimalSeparator + new string('9', fractionDigits) : ""));
            }
        }

        public decimal ValidMinValue { get; set; }

        public decimal ValidMaxValue { get; set; }

        public decimal SmallStep { get; set; }

        public decimal MediumStep { get; set; }

        public decimal LargeStep { get; set; }

        public string DisplayFormat
        {
            get { return displayFormat.HasValue() ? displayFormat : editingFormat; }
            // Reassigning Value rewrites the current text in the new format; with no display
            // format the getter falls back to editingFormat.
            set { displayFormat = value; Value = Value; }
        }

        #endregion

        #region Behavior

        public NumericBox()
            : base(10)
        {
            TextAlign = HorizontalAlignment.Right;
            // Also initialises editingFormat, which every later text formatting relies on.
            SetDigits(10, 0);
            SmallStep = 1;
            MediumStep = 10;
            LargeStep = 100;
        }

        protected override void OnEnter(EventArgs e)
        {
            try
            {
                base.OnEnter(e);

                if (ReadOnly)
                {
                    return;
                }

                // editing must be set before Value = Value so the text is rewritten in
                // editingFormat; the whole text is then selected so typing replaces it.
                editing = true;
                Value = Value;
                SelectionStart = 0;
                SelectionLength = Text.Length;
            }
            catch (Exception ex)
            {
                ex.ShowError();
            }
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            try
            {
                base.OnKeyPress(e);

                // Both comma and period type the culture's decimal separator, so either key works
                // in any locale.
                if (e.KeyChar == ',' || e.KeyChar == '.')
                {
                    e.KeyChar = Convert.ToChar(NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
                }
            }
            catch (Exception ex)
            {
                ex.ShowError();
            }
        }

        protected override void OnValidating(CancelEventArgs e)
        {
            try
            {
                if (!ReadOnly)
                {
                    // HasValue guards the comparisons so an empty box always passes. A thrown
                    // message is caught below, which skips base.OnValidating and sets Cancel so
                    // focus stays in the box.
                    if (HasValue && Value < ValidMinValue)
                    {
                        throw new Exception(Resx.Optimum.Library.NumericBox.xEntryIsLessThan.Arguments(ValidMinValue.ToString(DisplayFormat)));
                    }

                    if (HasValue && Value > ValidMaxValue)
                    {
                        throw new Exception(Resx.Optimum.Library.NumericBox.xEntryIsGreaterThan.Arguments(ValidMaxValue.ToString(DisplayFormat)));
                    }
                }

                base.OnValidating(e);
            }
            catch (Exception ex)
            {
                e.Cancel = true;
                ex.ShowError();
            }
        }

        protected override void OnValidated(EventArgs e)
        {
            try
            {
                base.OnValidated(e);

                if (ReadOnly)
                {
                    return;
                }

                // Leaving edit mode before reassigning rewrites the text in DisplayFormat.
                editing = false;
                Value = Value;
            }
            catch (Exception ex)
            {
                ex.ShowError();
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            try
            {
                base.OnKeyDown(e);

                // Only Up and Down without Alt are handled, and read-only boxes ignore them.
                if (ReadOnly || e.Alt || e.KeyCode != Keys.Up && e.KeyCode != Keys.Down)
                {
                    return;
                }

                // Setting Modified makes the setter raise ValueModified as well as ValueChanged
                // for this step.
                Modified = true;
                decimal defaultingValue = 0;

                if (e.KeyCode == Keys.Up)
                {
                    // Ctrl+Shift adds LargeStep, Ctrl MediumStep, anything else SmallStep; with
                    // defaults 5 and Ctrl+Up gives 15. An empty box counts from 0, so Up gives 1.
                    Value = HasValue
                        ? e.Modifiers == (Keys.Shift | Keys.Control)
                            ? Value.Value + LargeStep
                            : e.Modifiers == Keys.Control
                                ? (decimal?)Value.Value + MediumStep
                                : (decimal?)Value.Value + SmallStep
                        : e.Modifiers == (Keys.Shift | Keys.Control)
                            ? defaultingValue + LargeStep
                            : e.Modifiers == Keys.Control
                                ? (decimal?)defaultingValue + MediumStep
                                : (decimal?)defaultingValue + SmallStep;

                    SelectionStart = 0;
                }
                else
                {
                    // Down on an empty box only sets 0 instead of stepping; with defaults 20 and
                    // Ctrl+Shift+Down gives -80. The caret goes to the end here and to the start
                    // on Up.
                    Value = HasValue
                        ? e.Modifiers == (Keys.Shift | Keys.Control)
                            ? (decimal?)Value.Value - LargeStep
                            : e.Modifiers == Keys.Control
                                ? (decimal?)Value.Value - MediumStep
                                : (decimal?)Value.Value - SmallStep
                        : (decimal?)defaultingValue;

                    SelectionStart = Text.Length;
                }
            }
            catch (Exception ex)
            {
                ex.ShowError();
            }
        }

        public override void StoreValue()
        {
            // Restoring goes through the setter, so it may raise the events if the value differs.
            this.storedValue = this.Value;
            this.storedEnabled = this.Enabled;
        }

        public override void RestoreValue()
        {
            this.Value = this.storedValue;
            this.Enabled = this.storedEnabled;
        }

        public override void ClearValue()
        {
            this.Value = null;
        }

        #endregion

        #region Helpers

        private decimal? ParseText()
        {
            decimal result;
            // Parses with the current culture; any failure, including empty text, gives null.
            return decimal.TryParse(Text, out result) ? result : (decimal?)null;
        }

        public void SetSumSource(Grid grid, string columnName)
        {
            SetSumSource(grid, columnName, SumCondition.Always);
        }

        public void SetSumSource(Grid grid, string columnName, SumCondition sumCondition)
        {
            if (grid == null)
            {
                throw new ArgumentNullException(nameof(grid));
            }

            if (!columnName.HasValue())
            {
                throw new ArgumentNullException(nameof(columnName));
            }

            // Read-only makes OnEnter, the range check, OnValidated and the arrow keys skip their
            // work, so only the grid handler sets the value.
            ReadOnly = true;

            switch (sumCondition)
            {
                case SumCondition.Always:
                    // Sum skips null cells, so an empty grid or an all-null column gives 0.
                    grid.Requeried += delegate
                     {
                         try
                         {
                             Value = grid.DataRows.Sum(x => x[columnName].ToDecimal());
                         }
                         catch (Exception ex)
                         {
                             ex.ShowError();
                         }
                     };
                    break;
                case SumCondition.WhenAllHasValue:
                    // Any null cell gives null; an empty grid passes All and gives 0.
                    grid.Requeried += delegate
                     {
                         try
                         {
                             if (grid.DataRows.All(x => x[columnName].ToDecimal().HasValue))
                             {
                                 Value = grid.DataRows.Sum(x => x[columnName].ToDecimal());
                             }
                             else
                             {
                                 Value = null;
                             }
                         }
                         catch (Exception ex)
                         {
                             ex.ShowError();
                         }
                     };
                    break;
                case SumCondition.WhenAnyHasValue:
                    // Null when the grid is empty or every cell is null; otherwise null cells are
                    // skipped in the sum.
                    grid.Requeried += delegate
                     {
                         try
                         {
                             if (grid.DataRows.Any(x => x[columnName].ToDecimal().HasValue))
                             {
                                 Value = grid.DataRows.Sum(x => x[columnName].ToDecimal());
                             }
                             else
                             {
                                 Value = null;
                             }
                         }
                         catch (Exception ex)
                         {
                             ex.ShowError();
                         }
                     };
                    break;
                // Other conditions attach no handler, yet the box has already been made read-only.
                default:
                    break;
            }
        }

        public void SetDigits(int wholeDigits, int fractionDigits)
        {
            if (wholeDigits < 0)
            {
                throw new ArgumentException("wholeDigits < 0");
            }

            if (fractionDigits < 0)
            {
                throw new ArgumentException("fractionDigits < 0");
            }

            if (wholeDigits + fractionDigits == 0)
            {
                throw new ArgumentException("wholeDigits + fractionDigits == 0");
            }

            // At most 27 digits keeps MaxValue's digit string within the precision a decimal
            // holds.
            if (wholeDigits + fractionDigits > 27)
            {
                throw new ArgumentException("wholeDigits + fractionDigits > 27");
            }

            // Digits are stored before MaxValue is read, since it is built from them; the value is
            // then cleared and the valid range reset to plus or minus MaxValue, e.g. -99.9 to 99.9
            // for (2, 1).
            this.wholeDigits = wholeDigits;
            this.fractionDigits = fractionDigits;
            Value = null;
            ValidMinValue = -MaxValue;
            ValidMaxValue = MaxValue;
            // One fraction digit gives "#0.0"; three give "#0.0##", one forced decimal with the
            // rest shown only when nonzero; none gives "#0".
            editingFormat = "#0" + (fractionDigits > 1 ? ".0" + new string('#', fractionDigits - 1) : fractionDigits > 0 ? "." + new string('0', fractionDigits) : "");
        }

        #endregion
    }
}
