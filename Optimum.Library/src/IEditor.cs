/*
 * Contract for editor controls. It covers whether a value is present, the value rendered as SQL,
 * report and report-parameter strings, and flags for optional, read-only and compact use, with
 * change events. StoreValue, RestoreValue and ClearValue act on the value. SumCondition lists
 * three conditions for summing.
 */
using System;

namespace Optimum.Library
{
    public interface IEditor
    {
        bool HasValue { get; }
        bool Optional { get; set; }
        bool ReadOnly { get; set; }
        bool Compact { get; set; }
        string SqlValue { get; }
        string ReportValue { get; }
        string ReportParameterValue { get; }
        string CustomValidationMessage { get; }

        event EventHandler ReadOnlyChanged;
        event EventHandler CompactChanged;
        event EventHandler ValueChanged;
        event EventHandler ValueModified;
        
        void StoreValue();
        void RestoreValue();
        void ClearValue();
    }

    public enum SumCondition
    {
        Always,
        WhenAllHasValue,
        WhenAnyHasValue,
    }
}
