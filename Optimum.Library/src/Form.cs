/*
 * Base form whose layout is delegated to a supplied engine; after each layout pass it resizes
 * itself to the size that engine computed, and once shown it focuses an optional default control.
 * Exceptions in these handlers go to ShowError instead of propagating.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Layout;

namespace Optimum.Library {

    public abstract class Form : System.Windows.Forms.Form {

        private LayoutEngine layoutEngine;

        public override System.Windows.Forms.Layout.LayoutEngine LayoutEngine {
            get {
                return layoutEngine;
            }
        }

        protected Control DefaultControl { get; set; }

        public Form(LayoutEngine layoutEngine) {
            this.layoutEngine = layoutEngine;
            this.Padding = Metrics.Padding;
        }

        protected override void OnLayout(LayoutEventArgs levent) {
            try {
                base.OnLayout(levent);
                // The engine stores PreferredSize during base.OnLayout, so reading it afterwards
                // gives this pass's result.
                Size = layoutEngine.PreferredSize;
            } catch(Exception ex) { ex.ShowError(); }
        }

        protected override void OnShown(EventArgs e) {
            try {
                base.OnShown(e);
                if(DefaultControl != null) DefaultControl.SelectControl();
            } catch(Exception ex) { ex.ShowError(); }
        }

    }

}
