/*
 * Base engine that keeps the size computed by its last Layout call; subclasses set it, and forms
 * and tab pages read it.
 */
using System.Drawing;
using System.Windows.Forms.Layout;

namespace Optimum.Library {

    public abstract class LayoutEngine : System.Windows.Forms.Layout.LayoutEngine {

        private Size preferredSize;

        public Size PreferredSize {
            get {
                return preferredSize;
            }
            protected set {
                preferredSize = value;
            }
        }

    }

}
