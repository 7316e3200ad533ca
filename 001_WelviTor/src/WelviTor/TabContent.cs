/*
 * Base class for the main view's tabs: changeRunning records whether the tab is active, and
 * RefreshView is a no-op hook that subclasses override to redraw.
 */
namespace WelviTor
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class TabContent : UserControl
    {
        private ToolTip toolTip1;
        private IContainer components = null;
        protected bool running;

        public virtual void changeRunning(bool run)
        {
            this.running = run;
        }
        
        public virtual void RefreshView()
        {
            //this does nothing, but some need it!
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            this.BackColor = Color.FromKnownColor(KnownColor.ControlLightLight);
            this.Name = "TabContent";
            this.ResumeLayout(false);
        }
    }
}
