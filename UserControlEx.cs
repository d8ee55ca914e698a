/*
 * A user-control base that holds a MainForm and ServiceItem, given through the two-argument
 * constructor, offers an overridable closing hook taking CancelEventArgs, and raises
 * ControlDeactivated when asked.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace TeltaTia
{
    public class UserControlEx : System.Windows.Forms.UserControl
    {
        public MainForm MainForm
        {
            get;
            set;
        }
        
        public ServiceItem ServiceItem
        {
            get;
            set;
        }

        public UserControlEx()
            : base()
        {

        }

        /// <summary>
        /// Chains to the parameterless constructor first, then stores both references as given,
        /// null included.
        /// </summary>
        public UserControlEx(MainForm mainForm,ServiceItem serviceItem)
            : this()
        {
            MainForm = mainForm;
            this.ServiceItem = serviceItem;          
            
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        /// <summary>
        /// Does nothing here; subclasses override it to act on closing.
        /// </summary>
        public virtual void OnUserControlClosing(CancelEventArgs e)
        {

        }


        #region Deactivated

        public  event EventHandler ControlDeactivated;

        public void RaiseControlDeactivatedEvent()
        {
            // With no subscribers the event is null, so the check skips raising.
            if (ControlDeactivated != null)
                ControlDeactivated(this, EventArgs.Empty);          
        }
      
        #endregion

    }



}
