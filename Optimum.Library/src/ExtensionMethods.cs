/*
 * Static extension helpers shared across the library. They format values as SQL literals and
 * report text, convert database and string values back to nullable types, and walk control trees
 * to focus, clear or reset editors. Further helpers cover sizes, colours, weeks, message boxes,
 * the registry, command-line arguments, embedded SQL scripts, grid columns and menus. Each SQL and
 * report formatter has a nullable overload that maps null to SqlNull or ReportNull and otherwise
 * delegates to the plain overload. The Object converters treat null and DBNull alike, so values
 * read from data rows can be passed in directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Optimum.Library
{
  public static class ExtensionMethods
  {
    /// <summary>
    /// An empty string is what report output shows for a missing value.
    /// </summary>
    public const String ReportNull = "";
    /// <summary>
    /// Unquoted SQL keyword, so a missing value is written as NULL rather than as the text 'null'.
    /// </summary>
    public const String SqlNull = "null";

// creation of SQL statements

    public static String ToSql(this Boolean value)
    {
      // Booleans become the bit literals 1 and 0.
      if (value) return "1"; else return "0" ;
    }

    public static String ToSql(this Int32 value)
    {
      // Invariant culture keeps the decimal point a dot, so 1234.5 becomes 1234.5 even where the
      // UI culture would write 1234,5.
      return value.ToString(CultureInfo.InvariantCulture.NumberFormat);
    }

    public static String ToSql(this Decimal value)
    {
      return value.ToString(CultureInfo.InvariantCulture.NumberFormat);
    }

    public static String ToSql(this DateTime value)
    {
      // The invariant general pattern gives MM/dd/yyyy HH:mm:ss inside single quotes, independent
      // of the user's culture.
      return "'{0}'".Arguments(value.ToString(CultureInfo.InvariantCulture.DateTimeFormat));
    }

    public static String ToSql(this String value)
    {
      // Null, empty or whitespace-only strings become the SQL null keyword instead of an empty
      // literal.
      if (!value.HasValue()) return SqlNull;
      // Embedded quotes are doubled, and the text is trimmed and then quoted, so "it's " becomes
      // 'it''s'.
      return "'{0}'".Arguments(value.Replace("'", "''").Trim());
    }

    #region nullable types

    public static String ToSql(this Boolean? value)
    {
      if (value.HasValue) return value.Value.ToSql();
      else return SqlNull;
    }

    public static String ToSql(this Int32? value)
    {
      if (value.HasValue) return value.Value.ToSql();
      else return SqlNull;
    }

    public static String ToSql(this Decimal? value)
    {
      if (value.HasValue) return value.Value.ToSql();
      else return SqlNull;
    }

    public static String ToSql(this DateTime? value)
    {
      if (value.HasValue) return value.Value.ToSql();
      else return SqlNull;
    }

    #endregion

// creation of report strings

    public static String ToReport(this Boolean value)
    {
      // Matches the SQL form: 1 or 0.
      if (value) return "1";
      else return "0";
    }

    public static String ToReport(this Int32 value)
    {
      // Uses the current culture, unlike ToSql, because report text is meant for display.
      return value.ToString();
    }

    public static String ToReport(this Decimal value)
    {
      return value.ToString();
    }

    public static String ToReport(this DateTime value)
    {
      return value.ToString();
    }

    public static String ToReport(this String value)
    {
      // Blank strings become ReportNull, so whitespace-only text prints as empty.
      if (value.HasValue()) return value;
      else return ReportNull;
    }

    #region nullable types

    public static String ToReport(this Boolean? value)
    {
      if (value.HasValue) return value.Value.ToReport();
      else return ReportNull;
    }

    public static String ToReport(this Int32? value)
    {
      if (value.HasValue) return value.Value.ToReport();
      else return ReportNull;
    }

    public static String ToReport(this Decimal? value)
    {
      if (value.HasValue) return value.Value.ToReport();
      else return ReportNull;
    }

    public static String ToReport(this DateTime? value)
    {
      if (value.HasValue) return value.Value.ToReport();
      else return ReportNull;
    }

    #endregion

// conversion of formatted values

    public static String ToStr(this Object value)
    {
      // Null and DBNull both map to null, and text that is blank after trimming also returns null,
      // so callers never receive an empty string.
      if (value == null || value == DBNull.Value) return null;
      String outcome = Convert.ToString(value).Trim();
      if (outcome.HasValue()) return outcome;
      else return null;
    }

    public static Boolean? ToBool(this Object value)
    {
      if (value == null || value == DBNull.Value) return null;
      // Any non-zero number is true; a Boolean also converts, while text such as "true" throws.
      return Convert.ToInt32(value) != 0;
    }

    public static Int32? ToInt(this Object value)
    {
      if (value == null || value == DBNull.Value) return null;
      return Convert.ToInt32(value);
    }

    public static Decimal? ToDecimal(this Object value)
    {
      if (value == null || value == DBNull.Value) return null;
      return Convert.ToDecimal(value);
    }

    public static DateTime? ToDateTime(this Object value)
    {
      if (value == null || value == DBNull.Value) return null;
      return Convert.ToDateTime(value);
    }

    /// <summary>
    /// Converts the string to <c>Boolean</c>. If the string is empty then retruns null.
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static Boolean? ToBool(this String value)
    {
      if (!value.HasValue()) return null;
      // Accepts only true or false text, ignoring case; anything else, including "1", throws
      // FormatException.
      return Convert.ToBoolean(value);
    }

    /// <summary>
    /// Converts the string to <c>Int32</c>. If the string is empty then retruns null.
    /// </summary>
    /// <param name="value"></param>
    /// <param name="applySqlCulture">Specifies whether SQL decimal notation (InvariantCulture) should be assumed. True if SQL notation should be assumed; otherwise, false.</param>
    /// <returns></returns>
    public static Int32? ToInt(this String value, Boolean applySqlCulture)
    {
      if (!value.HasValue()) return null;
      // With applySqlCulture the text is read in invariant notation; otherwise the current
      // culture's separators apply.
      if (applySqlCulture) return Convert.ToInt32(value, CultureInfo.InvariantCulture.NumberFormat);
      else return Convert.ToInt32(value);
    }

    /// <summary>
    /// Converts the string to <c>Decimal</c>. If the string is empty then retruns null.
    /// </summary>
    /// <param name="value"></param>
    /// <param name="applySqlCulture">Specifies whether SQL decimal notation (InvariantCulture) should be assumed. True if SQL notation should be assumed; otherwise, false.</param>
    /// <returns></returns>
    public static Decimal? ToDecimal(this String value, Boolean applySqlCulture)
    {
      if (!value.HasValue()) return null;
      // For example, "1.5" is read as one and a half with applySqlCulture, but under a culture
      // that uses a comma as its decimal separator the same text without it is read differently.
      if (applySqlCulture) return Convert.ToDecimal(value, CultureInfo.InvariantCulture.NumberFormat);
      else return Convert.ToDecimal(value);
    }

    /// <summary>
    /// Converts the string to <c>DateTime</c>. If the string is empty then retruns null.
    /// </summary>
    /// <param name="value"></param>
    /// <param name="applySqlCulture">Specifies whether SQL date notation (InvariantCulture) should be assumed. True if SQL notation should be assumed; otherwise, false.</param>
    /// <returns></returns>
    public static DateTime? ToDateTime(this String value, Boolean applySqlCulture)
    {
      if (!value.HasValue()) return null;
      // With applySqlCulture the text must follow invariant date notation, matching what
      // ToSql(DateTime) writes.
      if (applySqlCulture) return Convert.ToDateTime(value, CultureInfo.InvariantCulture.DateTimeFormat);
      else return Convert.ToDateTime(value);
    }

// UI Helpers

    #region manipulating the focus

    public static void SelectControl(this Control control)
    {
      // Visible is false while any ancestor is hidden, which includes sitting on an unselected tab
      // page.
      if (!control.Visible)
      {
        Control tabPage = control.Parent;
        // Walks up to the nearest enclosing TabPage; only that one page is brought to the front.
        while (tabPage != null && !(tabPage is TabPage))
          tabPage = tabPage.Parent;
        if (tabPage != null && tabPage is TabPage)
        {
          TabPage tab = tabPage as TabPage;
          if (tab.Parent != null)
          {
            TabControl tabs = tab.Parent as TabControl;
            tabs.SelectedTab = tab;
          }
        }
      }
      // Still hidden after switching tabs means something else hides it, so nothing is focused.
      if (!control.Visible) return;
      SelectControlRecursion(control);
    }

    /// <summary>
    /// Depth-first search: the control itself if it can take focus, otherwise its first selectable
    /// descendant in child order.
    /// </summary>
    private static Boolean SelectControlRecursion(Control control)  // stops recursion after successful control selection
    {
      if (control.CanSelect)
      {
        control.Select();
        return true;
      }
      foreach (Control child in control.Controls)
        if (SelectControlRecursion(child))
          return true;
      return false;
    }

    #endregion

    #region clearing data

    public static void ClearData(this Control control)
    {
      ClearDataRecursion(control);
    }

    private static void ClearDataRecursion(Control control)
    {
      // Measure entries are skipped, so their values survive a clear. Children are visited even
      // under a cleared editor or grid.
      if (control is IEditor && !(control is Entry.Measure))
        (control as IEditor).ClearValue();
      else if (control is Grid)
        (control as Grid).DataSource = null;
      foreach (Control child in control.Controls)
        ClearDataRecursion(child);
    }

    #endregion

    #region setting defaults

    public static void SetDefaults(this Control control)
    {
      SetDefaultsRecursion(control);
    }

    private static void SetDefaultsRecursion(Control control)
    {
      // Descent stops at a control that handles its own defaults, so its children are not visited
      // separately.
      if (control is IDefault)
        (control as IDefault).SetDefault();
      else
        foreach (Control child in control.Controls)
          SetDefaultsRecursion(child);
    }

    #endregion

    #region validation

    public static void ValidateValuePresence(this IEditor editor)
    {
      // validates the mandatory entry
      if (editor.HasValue) return;
      // Requires the editor to be a Control whose direct parent is an Entry; the resource message
      // is filled with that entry's label.
      throw new Exception(Resx.Optimum.Library.ExtensionMethods.xFieldHasNoValue.Arguments(((editor as Control).Parent as Entry).LabelText));
    }

    public static void ValidateValueAbsence(this IEditor editor)
    {
      // Mirror of the presence check: it throws when the field has a value that must be absent.
      if (!editor.HasValue) return;
      throw new Exception(Resx.Optimum.Library.ExtensionMethods.xFieldHasValue.Arguments(((editor as Control).Parent as Entry).LabelText));
    }

    #endregion

// other stuff

    #region size and color manipulation

    public static Size Add(this Size size, Double component)
    {
      // The same amount is added to both dimensions, and halves round away from zero, so a 10 by
      // 20 size plus 0.5 becomes 11 by 21.
      return new Size((Int32)Math.Round(size.Width + component, MidpointRounding.AwayFromZero),
        (Int32)Math.Round(size.Height + component, MidpointRounding.AwayFromZero));
    }

    public static Size Multiply(this Size size, Double multiplier)
    {
      return new Size((Int32)Math.Round(size.Width * multiplier, MidpointRounding.AwayFromZero),
        (Int32)Math.Round(size.Height * multiplier, MidpointRounding.AwayFromZero));
    }

    public static Color Multiply(this Color color, Double multiplier)
    {
      // Channels are truncated and capped at 255 while alpha is kept: R 200 times 1.5 gives 255,
      // and R 100 times 0.5 gives 50.
      Int32 r = Math.Min((Int32)((Double)color.R * multiplier), 255);
      Int32 g = Math.Min((Int32)((Double)color.G * multiplier), 255);
      Int32 b = Math.Min((Int32)((Double)color.B * multiplier), 255);
      return Color.FromArgb(color.A, r, g, b);
    }

    public static Color Blend(this Color color, Color addToBlend)
    {
      // Each channel, alpha included, is the integer mean, so 255 and 0 give 127.
      return Color.FromArgb((color.A + addToBlend.A) / 2, (color.R + addToBlend.R) / 2,
        (color.G + addToBlend.G) / 2, (color.B + addToBlend.B) / 2);
    }

    #endregion

    #region datetime

    public static DateTime WeekStartDate(this DateTime dateTime)
    {
      // Weeks run Monday to Sunday. Sunday has DayOfWeek 0, so it steps back six days to the
      // Monday before it.
      if (dateTime.DayOfWeek == DayOfWeek.Sunday) return dateTime.Date.AddDays(-6);
      // Other days subtract their index minus one: a Wednesday (3) moves back two days to Monday.
      // Time is removed first.
      return dateTime.Date.AddDays(-(Int32)dateTime.DayOfWeek + 1);
    }

    public static DateTime WeekEndDate(this DateTime dateTime)
    {
      // The Sunday that ends the Monday-based week, at midnight.
      return dateTime.WeekStartDate().AddDays(6);
    }

    #endregion

    #region string manipulations

    public static Boolean HasValue(this String s)
    {
      if (s == null) return false;
      // Whitespace-only strings count as having no value.
      return s.Trim() != String.Empty;
    }

    public static void ShowInformation(this String message)
    {
      // Message boxes are titled with the application's product name.
      MessageBox.Show(message, Application.ProductName, MessageBoxButtons.OK,
        MessageBoxIcon.Information);
    }

    public static void ShowWarningInformation(this String message)
    {
      MessageBox.Show(message, Application.ProductName, MessageBoxButtons.OK,
        MessageBoxIcon.Warning);
    }

    public static Boolean ShowQuestion(this String message)
    {
      // No is the default button, so pressing Enter answers no.
      return MessageBox.Show(message, Application.ProductName,
        MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) ==
        DialogResult.Yes;
    }

    public static Boolean ShowWarningQuestion(this String message)
    {
      return MessageBox.Show(message, Application.ProductName,
        MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) ==
        DialogResult.Yes;
    }

    public static String Arguments(this String format, params Object[] args)
    {
      // Plain String.Format with the current culture, used as a fluent call on format strings.
      return String.Format(format, args);
    }

    #endregion

    #region registry helpers

    public static String GetMachineRegistryValue(this String keyName, String valueName)
    {
      String outcome = null;
      RegistryKey key = Registry.LocalMachine.OpenSubKey(keyName);
      // Returns null when the key is missing, the value name is absent, or the stored value is
      // blank after ToString.
      if (key != null && key.GetValueNames().Any(x => x == valueName))
      {
        outcome = key.GetValue(valueName).ToString();
        if (outcome.Trim() == "") outcome = null;
      }
      return outcome;
    }

    public static String GetUserRegistryValue(this String keyName, String valueName)
    {
      String outcome = null;
      RegistryKey key = Registry.CurrentUser.OpenSubKey(keyName);
      if (key != null && key.GetValueNames().Any(x => x == valueName))
      {
        outcome = key.GetValue(valueName).ToString();
        if (outcome.Trim() == "") outcome = null;
      }
      return outcome;
    }

    public static void SetMachineRegistryValue(this String keyName, String valueName, String value)
    {
      // Opened writable; a missing key is created, then reopened for writing before the value is
      // set.
      RegistryKey key = Registry.LocalMachine.OpenSubKey(keyName, true);
      if (key == null) { // if key does not exist then creates a new one
        Registry.LocalMachine.CreateSubKey(keyName);
        key = Registry.LocalMachine.OpenSubKey(keyName, true);
      }
      // The value is always written as a string.
      key.SetValue(valueName, value);
    }

    public static void SetUserRegistryValue(this String keyName, String valueName, String value)
    {
      RegistryKey key = Registry.CurrentUser.OpenSubKey(keyName, true);
      if (key == null) { // if key does not exist then creates a new one
        Registry.CurrentUser.CreateSubKey(keyName);
        key = Registry.CurrentUser.OpenSubKey(keyName, true);
      }
      key.SetValue(valueName, value);
    }

    public static void DeleteMachineRegistryKey(this String keyName)
    {
      // A missing key is a no-op; otherwise the key and all of its subkeys are deleted.
      if (Registry.LocalMachine.OpenSubKey(keyName) == null) return;
      Registry.LocalMachine.DeleteSubKeyTree(keyName);
    }

    public static void DeleteUserRegistryKey(this String keyName)
    {
      if (Registry.CurrentUser.OpenSubKey(keyName) == null) return;
      Registry.CurrentUser.DeleteSubKeyTree(keyName);
    }

    #endregion

    #region CommandLine handling

    public static String GetCommandLineArgumentValue(this String[] arguments, String argumentKey)
    {
      // Matches by prefix, so with key "/db=" the argument "/db=Main" yields "Main"; when several
      // match, the first wins.
      String argument = arguments.FirstOrDefault(x => x.StartsWith(argumentKey));
      if (argument.HasValue()) argument = argument.Substring(argumentKey.Length).Trim();
      // No match, or nothing after the key, returns null.
      if (argument.HasValue()) return argument;
      else return null;
    }

    public static Boolean GetCommandLineArgumentPresence(this String[] arguments, String argumentKey)
    {
      // Prefix matching means a short key such as "/d" also matches "/db=Main".
      return arguments.Any(x => x.StartsWith(argumentKey));
    }

    #endregion

    #region Sql server

    public static void Execute(this String sql, Server targetServer)
    {
      // Forwards the SQL to the given server, so the query can be written as
      // "...".Execute(server).
      targetServer.Execute(sql);
    }

    public static DataSet GetDataSet(this String sql, Server targetServer)
    {
      return targetServer.GetDataSet(sql);
    }

    public static DataTable GetDataTable(this String sql, Server targetServer)
    {
      return targetServer.GetDataTable(sql);
    }

    public static DataRow GetDataRow(this String sql, Server targetServer)
    {
      return targetServer.GetDataRow(sql);
    }

    public static Object GetDataCell(this String sql, Server targetServer)
    {
      return targetServer.GetDataCell(sql);
    }

    #endregion

    #region array manipulation

    /// <summary>
    /// Every slot holds the same string reference; a zero length gives an empty array.
    /// </summary>
    public static String[] CreateArray(this String item, Int32 length)
    {
      String[] outcome = new String[length];
      for (Int32 i = 0; i < length; i++)
        outcome[i] = item;
      return outcome;
    }

    #endregion

    #region exception handling

    public static void ShowError(this Exception exception)
    {
      // Shows only the innermost exception's message, which is usually the underlying cause rather
      // than a wrapper.
      MessageBox.Show(exception.InnermostException().Message, Application.ProductName,
        MessageBoxButtons.OK, MessageBoxIcon.Error);
    }

    public static Exception InnermostException(this Exception exception)
    {
      while (exception.InnerException != null) exception = exception.InnerException;
      return exception;
    }

    #endregion

    #region sql scripts

    public static List<String> GetSqlBatch(this Object targetObject)
    {
      // The resource is looked up in the assembly that called this method, by the runtime type's
      // full name plus ".sql". A missing resource yields a null stream, which makes the
      // StreamReader constructor throw.
      using (Stream stream =
        Assembly.GetCallingAssembly().GetManifestResourceStream(
        "{0}.sql".Arguments(targetObject.GetType().FullName)))
      using (StreamReader streamReader = new StreamReader(stream))
        return Server.GetSqlBatch(streamReader);
    }

    public static List<String> GetSqlBatch(this Object targetObject, String batchName)
    {
      // Same lookup, with the batch name inserted before the extension, as in
      // TypeName.BatchName.sql.
      using (Stream stream =
        Assembly.GetCallingAssembly().GetManifestResourceStream(
        "{0}.{1}.sql".Arguments(targetObject.GetType().FullName, batchName)))
      using (StreamReader streamReader = new StreamReader(stream))
        return Server.GetSqlBatch(streamReader);
    }

    #endregion

    #region GridColumns helpers

    public static void AddColumns(this DataGridViewColumnCollection list, IEnumerable<GridColumn> columns)
    {
      foreach (GridColumn column in columns) list.Add(column);
    }

    public static void AddColumns(this List<GridColumn> list, IEnumerable<GridColumn> columns)
    {
      list.AddRange(columns);
    }

    #endregion

    #region menu helper

    public static void RemoveRedundantMenuItems(this ToolStripItemCollection items)
    {
      // Loops over a copy so that items can be removed from the collection during the loop. Only
      // menu items are considered here; separators are handled afterwards.
      foreach (ToolStripMenuItem item in items.OfType<ToolStripMenuItem>().ToArray())
      {
        if (item.DropDownItems.Count != 0)
        {
          RemoveRedundantMenuItems(item.DropDownItems);
          // A submenu is pruned first and then dropped if none of its children remain.
          if (item.DropDownItems.Count == 0) items.Remove(item);
        }
        else if (!item.Available) items.Remove(item);
      }
      // Runs after the item removals, because removing items can leave separators at the ends or
      // next to each other.
      RemoveRedundantMenuSeparators(items);
    }

    private static void RemoveRedundantMenuSeparators(ToolStripItemCollection items)
    {
      foreach (ToolStripSeparator item in items.OfType<ToolStripSeparator>().ToArray())
      {
        // if separator is first, last, or repeated item then remove it
        ToolStripSeparator separator = item;
        // Evaluated lazily, so every check sees the collection as it is after earlier removals.
        IEnumerable<ToolStripItem> x1 = items.OfType<ToolStripItem>();
        // A separator is removed when it is first, last, or directly followed by another
        // separator. In A, sep, sep, B the first separator goes and the second stays.
        if (separator == x1.First()) items.Remove(separator);
        else if (separator == x1.Last()) items.Remove(separator);
        else if (x1.SkipWhile(x => x != separator).Skip(1).First()
          is ToolStripSeparator) items.Remove(separator);
      }
    }

    #endregion

    #region column helper

    public static void EqualizeWidth(this GridColumn[] columns)
    {
      // Enumerable.Max throws on an empty array, so at least one column is required.
      Int32 maxWidth = columns.Max(x => x.Width);

      // Every column is set to the widest existing width.
      foreach (GridColumn column in columns)
        column.Width = maxWidth;
    }

    #endregion
  }
}
