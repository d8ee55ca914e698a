/*
 * A TextBox that shows a placeholder string in its own colour while it is empty and has no focus.
 * The private IsWatermark flag drives every switch: entering the box clears the placeholder and
 * restores the normal colour, and leaving it empty puts the placeholder back. Text hides
 * base.Text, so callers read an empty string while the placeholder is shown. OnTextChanged
 * swallows the events caused by placeholder swaps.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace TeltaTia
{
    public class TextBoxWatermark : TextBox
    {
        private bool _IsWatermark = true;

        private Color _ForeColorNormal = SystemColors.ControlText;
        private Color _ForeColorWatermark = Color.Silver;

        private string _TextWatermark = string.Empty;

        public TextBoxWatermark()
        {
            // A new box starts with its watermark shown.
            ForeColor = this.ForeColorWatermark;
        }

        private bool IsWatermark
        {
            get { return _IsWatermark; }
            set
            {
                // The order of steps matters. The box is cleared before the flag flips, so
                // clearing real text still raises TextChanged. Writing the placeholder happens
                // after the flag is true, so that write stays silent. Going the other way,
                // clearing the placeholder happens while the flag is still true and raises
                // nothing.
                if (value != _IsWatermark)
                {
                    if (value)
                    {
                        base.Text = string.Empty;

                        ForeColor = this.ForeColorWatermark;
                        _IsWatermark = value;

                        base.Text = this._TextWatermark;
                    }
                    else
                    {
                        base.Text = string.Empty;

                        ForeColor = this.ForeColorNormal;
                        _IsWatermark = value;
                    }
                }
            }
        }

        /// <summary>
        /// Hidden from the designer because the two state colours below set it.
        /// </summary>
        [Browsable(false)]
        public override System.Drawing.Color ForeColor
        {
            get { return base.ForeColor; }
            set { base.ForeColor = value; }
        }

        public Color ForeColorNormal
        {
            get { return _ForeColorNormal; }
            set
            {
                _ForeColorNormal = value;

                // The colour is applied at once only while the matching state is showing.
                if (!_IsWatermark)
                    ForeColor = value;
            }
        }

        public Color ForeColorWatermark
        {
            get { return _ForeColorWatermark; }
            set
            {
                _ForeColorWatermark = value;

                if (_IsWatermark)
                    ForeColor = value;
            }
        }

        public string TextWatermark
        {
            get { return _TextWatermark; }
            set
            {
                _TextWatermark = value;

                if (IsWatermark)
                    base.Text = value;
            }
        }

        [Browsable(false)]
        public new string Text
        {
            get
            {
                // The placeholder never leaks out as user input.
                if (IsWatermark)
                    return string.Empty;
                else
                    return base.Text;
            }
            set
            {
                // Setting "" while unfocused shows the placeholder, and base.Text is left at that.
                // Setting "abc" leaves watermark mode and then writes "abc".
                IsWatermark = !this.Focused && string.IsNullOrEmpty(value);

                if (!IsWatermark)
                    base.Text = value;
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
        }

        protected override void OnEnter(EventArgs e)
        {
            // The switch happens before base.OnEnter, so Enter handlers see an already cleared
            // box.
            IsWatermark = false;

            base.OnEnter(e);
        }

        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);

            if (string.IsNullOrEmpty(base.Text))
                IsWatermark = true;
        }

        /// <summary>
        /// Only real edits reach TextChanged handlers.
        /// </summary>
        protected override void OnTextChanged(EventArgs e)
        {
            if (!IsWatermark)
                base.OnTextChanged(e);
        }
    }
}
