/*
 * A date-only text editor that keeps a nullable date in step with its text and lets the user
 * change it by typing, with the arrow keys, or from a drop-down calendar. The Value setter is the
 * only place in the class that rewrites Text or raises events, so other members reassign Value =
 * Value just to reformat the text. While the box has focus, the text uses the culture's short date
 * pattern so it can be retyped; after validation it switches to DisplayFormat. The nested calendar
 * form writes back through the same setter and marks the box modified, so a picked date raises
 * ValueModified as well as ValueChanged.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace Optimum.Library
{
  /// <summary>
  /// Serves as a quick way to select dates from calendar for text box.
  /// </summary>
  public class DateBox : TextBox
  {
    public DateBox()
      : base(8, true)
    {
      // Editing text uses the current culture's short date pattern, which ParseText's
      // DateTime.TryParse, also using the current culture, can read back.
      editingFormat = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
    }

    #region public members

    /// <summary>
    /// Gets or sets the date/time value assigned to the control.
    /// </summary>
    public DateTime? Value
    {
      get
      {
        // Typed text that is still pending is parsed through the setter before the value is
        // returned, so reading Value can itself reformat the text and raise both events; text that
        // does not parse yields null.
        if (Modified) Value = ParseText();
        return _value;
      }
      set
      {
        DateTime? oldValue = _value;
        // Captured before Text is rewritten below, so ValueModified reflects whether the user had
        // edited the text before this assignment.
        Boolean wasModified = Modified;
        if (value.HasValue)
        {
          // The time of day is dropped and only the calendar date is stored.
          _value = new DateTime(value.Value.Year, value.Value.Month, value.Value.Day);
          if (editing)
            Text = _value.Value.ToString(editingFormat);
          else
            Text = _value.Value.ToString(DisplayFormat);
        }
        else
        {
          _value = null;
          Text = "";
        }
        // Events fire only when the stored date actually changes; reassigning the same date only
        // reformats the text.
        if (_value != oldValue)
        {
          if (ValueChanged != null)
            ValueChanged(this, new EventArgs());
          if (wasModified && ValueModified != null)
            ValueModified(this, new EventArgs());
        }
      }
    }

    public override String SqlValue
    {
      get
      {
        return Value.ToSql();
      }
    }

    public override String ReportValue
    {
      get
      {
        return Value.ToReport();
      }
    }

    public override Boolean HasValue
    {
      get
      {
        return Value != null;
      }
    }

    /// <summary>
    /// Gets or sets the format that is applied to the displayed text when editing ends.
    /// </summary>
    public String DisplayFormat
    {
      get
      {
        // Falls back to the editing format when no display format is set or it is blank.
        if (displayFormat.HasValue()) return displayFormat;
        return editingFormat;
      }
      set
      {
        displayFormat = value;
        // Reassigning the value re-renders the text in the new format.
        Value = Value;
      }
    }

    #endregion

    #region event handlers

    public event EventHandler ValueChanged;
    public event EventHandler ValueModified;

    #endregion

    #region overridden methods

    protected override void OnEnter(EventArgs e)
    {
      try
      {
        base.OnEnter(e);
        if (ReadOnly) return;
        editing = true;
        // Re-renders the current value in the editing format, then selects all of the text so that
        // typing replaces it.
        Value = Value;
        SelectionStart = 0;
        SelectionLength = Text.Length;
      } catch (Exception x) { x.ShowError(); }
    }

    protected override void OnValidating(CancelEventArgs e)
    {
      try
      {
        // Unparseable text becomes null rather than an error; an exception thrown here or by an
        // event handler sets Cancel, so focus stays in the box.
        if (!ReadOnly) Value = ParseText();
        base.OnValidating(e);
      }
      catch (Exception x) { e.Cancel = true; x.ShowError(); }
    }

    protected override void OnValidated(EventArgs e)
    {
      try
      {
        base.OnValidated(e);
        if (ReadOnly) return;
        editing = false;
        // With editing off, this reassignment renders the text in DisplayFormat.
        Value = Value;
      } catch (Exception x) { x.ShowError(); }
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
      try
      {
        base.OnKeyDown(e);
        // Only Up and Down without Alt are handled; every other key keeps the base behaviour.
        if (ReadOnly || e.Alt || (e.KeyCode != Keys.Up && e.KeyCode != Keys.Down)) return;
        // Marks the change as user-made so that the Value setter raises ValueModified.
        Modified = true;
        DateTime today = DateTime.Today;
        if (e.KeyCode == Keys.Up)
        {
          // Ctrl+Shift steps a year, Ctrl alone a month, and any other modifiers a day; an empty
          // box applies the step to today. AddMonths clamps to the end of the month, so the 31st
          // stepped with Ctrl+Up lands on the last day of a shorter following month.
          Value = HasValue ?
            e.Modifiers == (Keys.Shift | Keys.Control) ? Value.Value.AddYears(1) :
            e.Modifiers == Keys.Control ? Value.Value.AddMonths(1) : Value.Value.AddDays(1) :
            e.Modifiers == (Keys.Shift | Keys.Control) ? today.AddYears(1) :
            e.Modifiers == Keys.Control ? today.AddMonths(1) : today.AddDays(1);
          SelectionStart = 0;
        }
        else
        {
          // Down steps back the same way, but an empty box becomes today itself rather than today
          // minus one step.
          Value = HasValue ?
            e.Modifiers == (Keys.Shift | Keys.Control) ? Value.Value.AddYears(-1) :
            e.Modifiers == Keys.Control ? Value.Value.AddMonths(-1) : Value.Value.AddDays(-1) :
            today;
          SelectionStart = Text.Length;
        }
      }
      catch (Exception x) { x.ShowError(); }
    }

    protected override void DropDownButton_Click(Object sender, EventArgs e)
    {
      try
      {
        // Any earlier calendar form is closed so each box has at most one; the new form shows
        // itself from its constructor.
        if (dropDownForm != null) dropDownForm.Close();
        dropDownForm = new DropDownForm(this);
      } catch (Exception x) { x.ShowError(); }
    }
    
    #endregion

    #region IEditor implementation

    public override void StoreValue()
    {
      // Reading Value first commits any typed text, so the snapshot matches what is on screen.
      storedValue = Value;
      storedEnabled = Enabled;
    }

    public override void RestoreValue()
    {
      Value = storedValue;
      Enabled = storedEnabled;
    }

    public override void ClearValue()
    {
      Value = null;
    }

    #endregion

    #region private members

    private DateTime? _value;
    private DateTime? storedValue;
    private DropDownForm dropDownForm;
    private String editingFormat;
    private String displayFormat;
    private Boolean editing;

    /// <summary>
    /// Parses with the current culture; empty or unparseable text returns null instead of throwing.
    /// </summary>
    private DateTime? ParseText()
    {
      DateTime outcome;
      if (DateTime.TryParse(Text, out outcome)) return outcome;
      return null;
    }

    #region private authorities

    /// <summary>
    /// Tool window holding a single MonthCalendar. It is placed under the owning box whenever it is
    /// activated and hidden, not closed, when it loses activation.
    /// </summary>
    private class DropDownForm : System.Windows.Forms.Form
    {
      private DateTime? Date
      {
        get
        {
          return dateTextBox.Value;
        }
        set
        {
          // Marks the box as user-edited so that the assignment below raises ValueModified.
          dateTextBox.Modified = true;
          dateTextBox.Value = value;
        }
      }

      public DropDownForm(DateBox dateTextBox)
      {
        // setting form properties
        FormBorderStyle = FormBorderStyle.FixedToolWindow;
        ControlBox = false;
        ShowInTaskbar = false;
        this.dateTextBox = dateTextBox;
        // creating calendar
        calendar = new MonthCalendar();
        calendar.MaxSelectionCount = 1;
        calendar.TitleForeColor = SystemColors.ControlText;
        calendar.TitleBackColor = SystemColors.Control;
        calendar.DateSelected += calendar_DateSelected;
        calendar.PreviewKeyDown += calendar_PreviewKeyDown;
        // Opens on the box's current date, or on today when the box is empty.
        calendar.SelectionStart = Date ?? DateTime.Today;
        Controls.Add(calendar);
        // showing it
        Show();
      }

      protected override void OnLayout(LayoutEventArgs e)
      {
        try
        {
          base.OnLayout(e);
          // The client area is made the calendar's preferred size, so the window fits the calendar
          // exactly.
          ClientSize = calendar.PreferredSize;
        }
        catch (Exception x) { x.ShowError(); }
      }

      protected override void OnActivated(EventArgs e)
      {
        try
        {
          base.OnActivated(e);
          // Converts the box's bottom-left corner from its parent's coordinates to screen
          // coordinates, so the form appears directly below the box.
          Location = dateTextBox.Parent.PointToScreen(new Point(dateTextBox.Left, dateTextBox.Bottom));
        }
        catch (Exception x) { x.ShowError(); }
      }

      protected override void OnDeactivate(EventArgs e)
      {
        try
        {
          // The hidden form stays alive until the next drop-down click closes it.
          Hide();
        }
        catch (Exception x) { x.ShowError(); }
      }

      #region event handlers

      private void calendar_DateSelected(Object sender, DateRangeEventArgs e)
      {
        try
        {
          Hide();
          // Writes the picked date through Date, which marks the box modified before assigning.
          Date = calendar.SelectionStart;
        }
        catch (Exception x) { x.ShowError(); }
      }

      private void calendar_PreviewKeyDown(Object sender, PreviewKeyDownEventArgs e)
      {
        try
        {
          // Enter commits the highlighted date in the same way as a click; Escape hides the form
          // and leaves the box unchanged.
          if (e.KeyCode == Keys.Return)
          {
            Hide();
            Date = calendar.SelectionStart;
          }
          else if (e.KeyCode == Keys.Escape) Hide();
        }
        catch (Exception x) { x.ShowError(); }
      }

      #endregion

      #region private members
      
      MonthCalendar calendar;
      DateBox dateTextBox;
      
      #endregion
    }

    #endregion

    #endregion
  }
}
