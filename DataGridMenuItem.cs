/*
 * Describes one menu row: its image, its text, an enabled flag, and an associated control type and
 * instance.
 */
using System;
using System.Drawing;

namespace TeltaTia
{
    public class DataGridMenuItem
    {
        public Image Image { get; set; }
        public string Text { get; set; }
        public Type UserControlType { get; set; }
        public UserControlEx UserControl { get; set; }
        public bool Enabled { get; set; }
        public DataGridMenuItem() { Enabled = true; }
    }
}
