/*
 * A SplitContainer that paints a solid one-pixel border around each of its two panels in
 * BorderColor and always reports no BorderStyle. The border is drawn by a Paint handler that the
 * constructor attaches to both panels and Dispose detaches.
 */
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace TeltaTia
{
    public class SplitContainerEx : SplitContainer
    {
        #region Public Properties

        /// <summary>
        /// Set to SystemColors.ActiveBorder in the constructor, matching the DefaultValue, so the
        /// designer does not save it; a new value appears only when the panels next paint.
        /// </summary>
        private Color _BorderColor;
        /// <summary>
        /// Gets or sets the border color of the control
        /// </summary>
        [DefaultValue(typeof(Color), "ActiveBorder")]
        [Browsable(true)]
        public Color BorderColor
        {
            get { return this._BorderColor; }
            set { this._BorderColor = value; }
        }

        /// <summary>
        /// BorderStyle not supported.
        /// </summary>
        [Browsable(false)]
        [ReadOnly(true)]
        public new BorderStyle BorderStyle
        {
            // Always reads None, and the setter discards any value.
            get { return BorderStyle.None; }
            set { }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Constructs a new instance of a splitter with border.
        /// </summary>
        public SplitContainerEx()
        {
            this._BorderColor = SystemColors.ActiveBorder;

            this.Panel1.Paint += Panel_Paint;
            this.Panel2.Paint += Panel_Paint;
        }
        #endregion

        #region Event Methods
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
        }
       
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            
            this.Panel1.Paint -= Panel_Paint;
            this.Panel2.Paint -= Panel_Paint;
        }

        private void Panel_Paint(object sender, PaintEventArgs e)
        {
            // Draws on each panel's own client rectangle, so the border sits inside the panel.
            ControlPaint.DrawBorder(e.Graphics, ((Control)sender).ClientRectangle, this.BorderColor, ButtonBorderStyle.Solid);
        }

        #endregion
    }
}
