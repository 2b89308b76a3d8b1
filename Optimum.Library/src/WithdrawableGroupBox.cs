/*
 * A vertically laid out group box that works out an indent from its withdrawable children and lets
 * a caller widen it.
 */
namespace Optimum.Library {
	using System;
	using System.Linq;
	using System.Windows.Forms;

	public class WithdrawableGroupBox : GroupBox, IWithdrawable {
		private int withdraw;
		private bool withdrawNotSet = true;
		private bool applyWithdrawIncrease = true;

		public int Withdraw {
			get {
				// Until a value is set, the indent follows what the children currently prefer.
				if (withdrawNotSet) {
					return PreferredWithdraw;
				}
				return withdraw;
			}
			set {
				// A value below the current preferred indent is rejected, so the children's needs
				// are always met.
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
				var x = Controls.OfType<IWithdrawable>();
				// With no withdrawable children the result is 0, with no increase added.
				if (!x.Any()) {
					return 0;
				}
				if (ApplyWithdrawIncrease) {
					// Children preferring 40 and 55, with a left margin of 3 and a left padding of
					// 6, give 55 + 9 = 64.
					return x.Max(x1 => x1.PreferredWithdraw) + WithdrawIncrease;
				}
				return x.Max(x1 => x1.PreferredWithdraw);
			}
		}

		public int InternalWithdraw {
			get {
				if (ApplyWithdrawIncrease) {
					// The indent without the box's own margin and padding, so 64 above gives 55.
					return Withdraw - WithdrawIncrease;
				}
				return Withdraw;
			}
		}

		public int WithdrawIncrease {
			get {
				return Metrics.Margin.Left + Padding.Left;
			}
		}

		public bool ApplyWithdrawIncrease {
			get {
				return applyWithdrawIncrease;
			}
			set {
				applyWithdrawIncrease = value;
			}
		}

		public WithdrawableGroupBox(string text) : base(text, new VLayoutEngine()) {
		}

	}

}
