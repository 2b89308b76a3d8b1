/*
 * Three layout contracts. IGrowable reports whether a control can grow in each direction and holds
 * the growth amounts, and TabControl implements it. IWithdrawable exposes integer withdraw values.
 * IMeasurable holds a measure string with its length and a change event.
 */
using System;
using System.Windows.Forms;

namespace Optimum.Library
{
    public interface IGrowable
    {
        bool HCanGrow { get; }
        bool VCanGrow { get; }
        int HGrowth { get; set; }
        int VGrowth { get; set; }
    }

    public interface IWithdrawable
    {
        int Withdraw { get; set; }
        int PreferredWithdraw { get; }
        int InternalWithdraw { get; }
    }

    public interface IMeasurable
    {
        string Measure { get; set; }
        int MeasureLength { get; }
        event EventHandler MeasureChanged;       
    }
}
