/*
 * Vertical panel whose Withdraw amount defaults to the largest PreferredWithdraw among its
 * IWithdrawable children. An explicit value, which may not be smaller than that default, replaces
 * it.
 */
using System;
using System.Linq;

namespace Optimum.Library {
  public class WithdrawablePanel : Panel, IWithdrawable {

    public WithdrawablePanel()
      : base(new VLayoutEngine()) {
    }
      
    private bool withdrawNotSet = true;

    private int withdraw;
    public int Withdraw { 
      // Until set, the value follows the children and changes as they are added or removed. After
      // the first set it stays fixed.
      get { return withdrawNotSet ? PreferredWithdraw : withdraw; }
      set {
        if (value < PreferredWithdraw) {
          throw new Exception("value < PreferredWithdraw");
        }
        withdraw = value;
        withdrawNotSet = false;
        PerformLayout();
      }
    }

    public int PreferredWithdraw {
      get {
        var withdrawables = Controls.OfType<IWithdrawable>();
        // With no IWithdrawable children the preferred amount is 0, so any non-negative value can
        // be set.
        return withdrawables.Any() ? withdrawables.Max(x => x.PreferredWithdraw) : 0;
      }
    }

    public int InternalWithdraw { get { return Withdraw; } }

  }

}
