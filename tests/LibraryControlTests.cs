/*
 * Drives the program's custom WinForms controls on a real, shown form and checks what a program
 * would see through their public members. Reflection reaches protected members, such as column
 * clicks and handle recreation. Each UI test goes through OnForm, which passes the work to
 * UiThread.Run, shows a fresh 500 by 300 form and disposes it afterwards, so every control added
 * with Add goes with it. Timing-dependent checks, such as the slide animations and the watermark's
 * focus handling, poll with UiThread.WaitFor or UiThread.Pump instead of asserting at once. The
 * comparer test needs no form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace TeltaTia.Tests
{
    /// <summary>
    /// The program's library controls on a shown form, as a program uses them.
    /// </summary>
    public class LibraryControlTests
    {
        /// <summary>
        /// The form is shown before the test runs, so the controls it receives sit on a visible
        /// form. The using block disposes the form and every control on it even when an assertion
        /// throws.
        /// </summary>
        private static void OnForm(Action<Form> test)
        {
            UiThread.Run(() =>
            {
                using (Form form = new Form { ClientSize = new Size(500, 300) })
                {
                    form.Show();
                    test(form);
                }
            });
        }

        /// <summary>
        /// Returns the same control, typed as T, so a test can build, add and keep a control in one
        /// expression.
        /// </summary>
        private static T Add<T>(Form form, T control) where T : Control
        {
            form.Controls.Add(control);
            return control;
        }

        [Fact]
        public void ProgressFormCoversAndReenablesItsControlAndPacksItsRows()
        {
            OnForm(form =>
            {
                Panel panel = Add(form, new Panel { Name = "panel", Bounds = new Rectangle(10, 10, 300, 80) });
                ProgressForm progress = new ProgressForm();
                progress.SetTextInRow1("Step one");
                // Shown over the panel, the progress control must disable the panel and join the
                // panel's parent at the front (child index 0). It must also sit 10 pixels inside
                // the panel on each side: the panel's 10,10,300,80 becomes 20,20,280,60.
                progress.Show(panel);
                Assert.False(panel.Enabled);
                Assert.Same(form, progress.Parent);
                Assert.Equal(0, form.Controls.GetChildIndex(progress));
                Assert.Equal(new Rectangle(20, 20, 280, 60), progress.Bounds);

                progress.SetTextInRow2("Detail");
                progress.ShowProgress(0, 10);
                TableLayoutPanel rows = UiThread.Find<TableLayoutPanel>(progress, "tableLayoutPanel2");
                Label row1 = UiThread.Find<Label>(progress, "ctrlMessageLabelRow1");
                Label row2 = UiThread.Find<Label>(progress, "ctrlMessageLabelRow2");
                ProgressBar bar = UiThread.Find<ProgressBar>(progress, "ctrlProgressBar");
                // A value of 11, above the range given to ShowProgress(0, 10), must not throw. The
                // 7 that follows is the value read back.
                progress.SetProgressValue(11);
                progress.SetProgressValue(7);
                // With both texts shown, the rows are packed in order: the row-one label in table
                // row 0, the row-two label in 1 and the bar in 2.
                Assert.Equal(new[] { 0, 1, 2 }, new Control[] { row1, row2, bar }.Select(rows.GetRow));
                Assert.Equal(7, progress.GetProgressValue());

                // Hiding row one moves row two and the bar up to table rows 0 and 1, so no empty
                // row is left.
                progress.SetTextInRow1(null, false);
                Assert.False(row1.Visible);
                Assert.Equal(new[] { 0, 1 }, new Control[] { row2, bar }.Select(rows.GetRow));
                // Setting a new row-one text must hide row two. Row one then takes table row 0
                // again and the bar follows in row 1.
                progress.SetTextInRow1("Step two");
                Assert.False(row2.Visible);
                Assert.Equal(new[] { 0, 1 }, new Control[] { row1, bar }.Select(rows.GetRow));

                // Hiding re-enables the covered panel and also hides the inner rows and the bar,
                // not only the progress control itself.
                progress.Hide();
                Assert.True(panel.Enabled);
                Assert.False(progress.Visible);
                Assert.False(row1.Visible || bar.Visible);
            });
        }

        [Fact]
        public void ControlAnimatorSlidesAFormInAndBackOut()
        {
            OnForm(owner =>
            {
                using (Form slider = new Form { FormBorderStyle = FormBorderStyle.None, StartPosition = FormStartPosition.Manual, ShowInTaskbar = false })
                {
                    Rectangle bounds = new Rectangle(100, 100, 200, 60);
                    // Records the slider's height at the moment it turns invisible, to show how
                    // far it slid out before hiding. It stays at -1 if the slider is never hidden,
                    // which fails the range check below.
                    int heightWhenHidden = -1;
                    slider.VisibleChanged += (s, e) => { if (!slider.Visible) heightWhenHidden = slider.Height; };
                    // Slides the borderless slider up (VertDownToUp) toward the given bounds in
                    // owner. The test expects it to slide back out on its own, with no further
                    // calls.
                    using (ControlAnimator animator = new ControlAnimator(slider, owner, bounds, AnimateDirection.VertDownToUp, 300))
                    {
                        // Animate must return with the slide-in done. Left edge, width and bottom
                        // match the bounds, so an upward slide grows from the bottom edge. The
                        // height may exceed the target by up to 2 pixels.
                        animator.Animate();
                        Assert.True(slider.Visible);
                        // Mono keeps a form at least 2 pixels high, which the slide adds on top.
                        Assert.Equal(new[] { bounds.Left, bounds.Width, bounds.Bottom }, new[] { slider.Left, slider.Width, slider.Bottom });
                        Assert.InRange(slider.Height, bounds.Height, bounds.Height + 2);
                        // The slide-out must hide the slider within the 10000 given to WaitFor,
                        // and the height recorded at hiding must be between 0 and 5.
                        Assert.True(UiThread.WaitFor(() => !slider.Visible, 10000));
                        Assert.InRange(heightWhenHidden, 0, 5);
                    }
                }
            });
        }

        [Fact]
        public void ControlAnimatorSlidesSidewaysAndSlidesBackInWhenAskedDuringTheSlideOut()
        {
            OnForm(owner =>
            {
                Rectangle bounds = new Rectangle(100, 100, 200, 60);
                using (Form slider = new Form { FormBorderStyle = FormBorderStyle.None, StartPosition = FormStartPosition.Manual, ShowInTaskbar = false })
                using (ControlAnimator animator = new ControlAnimator(slider, owner, bounds, AnimateDirection.HorzRightToLeft, 300))
                {
                    animator.Animate();
                    Assert.True(slider.Visible);
                    // Right to left keeps the right edge fixed: top, height and right edge match
                    // the bounds while the width changes.
                    Assert.Equal(new[] { bounds.Top, bounds.Height, bounds.Right }, new[] { slider.Top, slider.Height, slider.Right });
                    // Mono's 2 pixels at least, and the last step of 2 that the slide overshoots by.
                    Assert.InRange(slider.Width, bounds.Width, bounds.Width + 4);

                    // Asked again while it slides out, it slides back in and stays until the next interval.
                    bool asked = false;
                    // When the slide-out shrinks the width below half of 200, that is under 100,
                    // the handler asks for Animate exactly once. It uses BeginInvoke, so Animate
                    // runs after the resize handler returns rather than inside it.
                    slider.Resize += (s, e) =>
                    {
                        if (!asked && slider.Width < bounds.Width / 2)
                        {
                            asked = true;
                            slider.BeginInvoke(new Action(animator.Animate));
                        }
                    };
                    Assert.True(UiThread.WaitFor(() => asked, 10000));
                    // After the pump the slider must be visible at full width again. It then has
                    // to hide once more without being asked.
                    UiThread.Pump(150);
                    Assert.True(slider.Visible);
                    Assert.InRange(slider.Width, bounds.Width, bounds.Width + 4);
                    Assert.True(UiThread.WaitFor(() => !slider.Visible, 10000));
                }
            });
        }

        [Fact]
        public void ControlAnimatorLeavesAFormClosedBeforeItsInterval()
        {
            OnForm(owner =>
            {
                // No using block for this form: the test closes it itself. Close on a shown
                // modeless form disposes it, as the next assertion checks.
                Form slider = new Form { FormBorderStyle = FormBorderStyle.None, StartPosition = FormStartPosition.Manual, ShowInTaskbar = false };
                using (ControlAnimator animator = new ControlAnimator(slider, owner, new Rectangle(100, 100, 200, 60), AnimateDirection.VertDownToUp, 200))
                {
                    animator.Animate();
                    slider.Close();
                    Assert.True(slider.IsDisposed);
                    // Pumping 600, well past the 200 given to the animator, lets any pending
                    // animation work run against the disposed form. The test passes as long as
                    // nothing throws.
                    UiThread.Pump(600);
                }
            });
        }

        [Fact]
        public void EncryptedTextBoxMasksThePasswordAndGivesItBack()
        {
            OnForm(form =>
            {
                EncryptedTextBox box = new EncryptedTextBox { Width = 400 };
                // Set before the box is on the form. The displayed Text replaces each character of
                // the password value with one ●, six for a six-character value, while OriginalText
                // keeps the full string.
                box.Text = "Data Source=db;User ID=sa;Password=secret;Pooling=false";
                Add(form, box);
                Assert.Equal("Data Source=db;User ID=sa;Password=●●●●●●;Pooling=false", box.Text);
                Assert.Equal("Data Source=db;User ID=sa;Password=secret;Pooling=false", box.OriginalText);

                // The lower-case key is masked too. The quoted value is masked as a whole: its
                // five characters, both quotes included, become five ●, so the semicolon inside
                // the quotes does not end the value.
                box.Text = "Server=db;password=\"a;b\"";
                Assert.Equal("Server=db;password=●●●●●", box.Text);
                Assert.Equal("Server=db;password=\"a;b\"", box.OriginalText);

                // A new window for the box keeps its text.
                typeof(Control).GetMethod("RecreateHandle", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, null);
                Assert.Equal("Server=db;password=●●●●●", box.Text);
                Assert.Equal("Server=db;password=\"a;b\"", box.OriginalText);
            });
        }

        /// <summary>
        /// Property sample for the grid filter. The test sets Port to 1500, so Port is the one
        /// property that differs from its default at first.
        /// </summary>
        public class Sample
        {
            [DefaultValue(1433)]
            public int Port { get; set; } = 1433;
            [DefaultValue("")]
            public string Host { get; set; } = "";
            /// <summary>
            /// HostAlias has no DefaultValue attribute and starts as null. It only passes the
            /// non-default filter once the test gives it a value.
            /// </summary>
            public string HostAlias { get; set; }
            [DefaultValue(false)]
            public bool Secure { get; set; }
        }

        [Fact]
        public void FilteredPropertyGridFiltersByTextAndByNonDefaultValues()
        {
            OnForm(form =>
            {
                FilteredPropertyGrid grid = Add(form, new FilteredPropertyGrid { Dock = DockStyle.Fill });
                Sample sample = new Sample { Port = 1500 };
                grid.SelectedObject = sample;
                // Lists the sorted labels of every property row. It starts from the selected
                // item's parent, or the item itself, and Rows climbs from there to the root.
                Func<string> shown = () => string.Join(",", Rows(grid.SelectedGridItem.Parent ?? grid.SelectedGridItem).OrderBy(n => n));
                // Mono's grid rebuilds its toolbar on each selection: the filter items stay on it.
                ToolStrip toolbar = grid.Controls.OfType<ToolStrip>().First();
                // Checks that the toolbar ends with a separator followed by the filter text box,
                // the clear button and the non-default button, in that order, and that the text
                // box has a width. It is rerun after each change that could rebuild the toolbar.
                Action onToolbar = () =>
                {
                    ToolStripItem[] items = toolbar.Items.Cast<ToolStripItem>().ToArray();
                    Assert.IsType<ToolStripSeparator>(items[items.Length - 4]);
                    Assert.Equal(new ToolStripItem[] { grid.FilterTextBox, grid.FilterClearButton, grid.FilterNonDefaultValuesButton }, items.Skip(items.Length - 3));
                    Assert.True(grid.FilterTextBox.Bounds.Width > 0);
                };
                Assert.Same(sample, grid.SelectedObject);
                Assert.Equal("Host,HostAlias,Port,Secure", shown());
                onToolbar();

                grid.FilterTextBox.Focus();
                // Types one character at a time to check that each filter change keeps the toolbar
                // and the focus in the text box. HOST keeping Host and HostAlias shows that
                // matching ignores case.
                foreach (char typed in "HOST")
                {
                    grid.FilterTextBox.AppendText(typed.ToString());
                    onToolbar();
                    Assert.True(grid.FilterTextBox.Focused);
                }
                Assert.Equal("HOST", grid.FilterTextBox.Text);
                Assert.Equal("Host,HostAlias", shown());
                // The clear button must empty Filter, and with it the text filter.
                grid.FilterClearButton.PerformClick();
                Assert.Equal("", grid.Filter);
                onToolbar();

                // The non-default toggle alone leaves only Port, whose 1500 differs from its 1433
                // default.
                grid.FilterNonDefaultValuesButton.PerformClick();
                Assert.Equal("Port", shown());
                onToolbar();
                // The two filters combine. Once HostAlias has a value, the text host plus the
                // non-default toggle leaves only HostAlias, since Host still holds its default
                // empty string.
                sample.HostAlias = "db";
                grid.FilterTextBox.Text = "host";
                Assert.Equal("HostAlias", shown());

                // Cleared, the grid shows no object at all.
                grid.SelectedObject = null;
                // The cast reads SelectedObject through the PropertyGrid type, so this checks the
                // base grid's own selection.
                Assert.Null(((PropertyGrid)grid).SelectedObject);
                Assert.Null(grid.SelectedGridItem);
                onToolbar();
            });
        }

        /// <summary>
        /// Climbs to the root item, so the listing covers the whole grid whichever item is
        /// selected.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<string> Rows(GridItem item)
        {
            while (item.Parent != null)
                item = item.Parent;
            return Rows(item.GridItems);
        }

        /// <summary>
        /// Property rows give their label. Any other row, such as a category, is replaced by its
        /// children, so labels are collected depth-first.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<string> Rows(GridItemCollection items)
        {
            return items.Cast<GridItem>().SelectMany(i => i.GridItemType == GridItemType.Property ? new[] { i.Label } : Rows(i.GridItems));
        }

        /// <summary>
        /// Joins the item texts in display order, for example c,a,b.
        /// </summary>
        private static string Order(ListView list)
        {
            return string.Join(",", list.Items.Cast<ListViewItem>().Select(i => i.Text));
        }

        [Fact]
        public void ListViewExSortsByTheClickedColumnBothWaysAndKeepsCheckAndSelectionInStep()
        {
            OnForm(form =>
            {
                ListViewEx list = Add(form, new ListViewEx { View = View.Details, CheckBoxes = true, Dock = DockStyle.Fill });
                list.SmallImageList = new ImageList();
                list.SmallImageList.Images.Add(new Bitmap(16, 16));
                list.SmallImageList.Images.Add(new Bitmap(16, 16));
                list.SmallImageList.Images.Add(new Bitmap(16, 16));
                list.Columns.Add("Name");
                list.Columns.Add("Size");
                foreach (string[] row in new[] { new[] { "b", "2" }, new[] { "c", "1" }, new[] { "a", "2" } })
                    list.Items.Add(new ListViewItem(row));
                // OnColumnClick is protected on ListView, so it is called through reflection to
                // act like a header click.
                MethodInfo click = typeof(ListView).GetMethod("OnColumnClick", BindingFlags.NonPublic | BindingFlags.Instance);

                // The first click on Size sorts ascending, with ties broken by Name ascending: c
                // (1), then a and b (both 2). It sets that column's image to index 1.
                click.Invoke(list, new object[] { new ColumnClickEventArgs(1) });
                Assert.Equal("c,a,b", Order(list));
                Assert.Equal(1, list.Columns[1].ImageIndex);
                // A second click on the same column turns to descending: the 2s come first, still
                // a before b, then c, and the image becomes index 2.
                click.Invoke(list, new object[] { new ColumnClickEventArgs(1) });
                Assert.Equal(SortOrder.Descending, list.Sorting);
                Assert.Equal("a,b,c", Order(list));
                Assert.Equal(2, list.Columns[1].ImageIndex);
                // A different column starts ascending (a,b,c) and clears the image on Size to -1.
                // Clicking it again gives c,b,a.
                click.Invoke(list, new object[] { new ColumnClickEventArgs(0) });
                Assert.Equal("a,b,c", Order(list));
                Assert.Equal(-1, list.Columns[1].ImageIndex);
                click.Invoke(list, new object[] { new ColumnClickEventArgs(0) });
                Assert.Equal("c,b,a", Order(list));

                // With SelectOnCheck, checking selects the same item, selecting checks it and
                // deselecting unchecks it.
                list.Appearance.SelectOnCheck = true;
                list.Items[0].Checked = true;
                Assert.True(list.Items[0].Selected);
                list.Items[1].Selected = true;
                Assert.True(list.Items[1].Checked);
                list.Items[0].Selected = false;
                Assert.False(list.Items[0].Checked);
            });
        }

        [Fact]
        public void ListViewItemComparerBreaksTiesByTheFirstColumnAscending()
        {
            // Ties on column 1 are broken by column 0 ascending even in a descending sort, so a2
            // comes before b2 in both orders. Descending by size puts b2 (2) before c1 (1).
            ListViewItem a2 = new ListViewItem(new[] { "a", "2" }), b2 = new ListViewItem(new[] { "b", "2" }), c1 = new ListViewItem(new[] { "c", "1" });
            ListViewItemComparer descending = new ListViewItemComparer(1, SortOrder.Descending);
            Assert.True(descending.Compare(a2, b2) < 0);
            Assert.True(descending.Compare(b2, c1) < 0);
            Assert.True(new ListViewItemComparer(1, SortOrder.Ascending).Compare(a2, b2) < 0);
            // On column 0 itself the order is reversed: descending puts b before a, so a2 compares
            // greater.
            Assert.True(new ListViewItemComparer(0, SortOrder.Descending).Compare(a2, b2) > 0);
        }

        [Fact]
        public void ToggleButtonTogglesAndSwitchesAppearance()
        {
            OnForm(form =>
            {
                ToggleButton button = Add(form, new ToggleButton { Text = "Lock", ImageList = new ImageList() });
                button.ImageList.Images.AddRange(new Image[] { new Bitmap(16, 16), new Bitmap(16, 16) });
                // Appearance holds the unchecked look and CheckedAppearance the checked one.
                // Unchecked values apply at once, while checked ones such as border size 3 wait
                // for Checked, so the border stays at 0.
                button.Appearance.ImageIndex = 0;
                button.CheckedAppearance.ImageIndex = 1;
                Assert.Equal(0, button.ImageIndex);
                button.Appearance.BackColor = Color.White;
                Assert.Equal(Color.White, button.BackColor);
                button.CheckedAppearance.BorderSize = 3;
                Assert.Equal(0, button.FlatAppearance.BorderSize);
                int changes = 0;
                button.CheckChanged += (s, e) => changes++;

                // Checking applies the whole checked look. The DarkGray back color and Gray border
                // color were never set by the test, so they come from CheckedAppearance itself,
                // together with the border size 3 and image 1 that were set.
                button.PerformClick();
                Assert.True(button.Checked);
                Assert.Equal(CheckState.Checked, button.CheckState);
                Assert.Equal(Color.DarkGray, button.BackColor);
                Assert.Equal(3, button.FlatAppearance.BorderSize);
                Assert.Equal(Color.Gray, button.FlatAppearance.BorderColor);
                Assert.Equal(1, button.ImageIndex);

                // Unchecking restores the white back color, image 0 and border 0 from Appearance.
                // Each of the two toggles raised CheckChanged once.
                button.PerformClick();
                Assert.False(button.Checked);
                Assert.Equal(Color.White, button.BackColor);
                Assert.Equal(0, button.ImageIndex);
                Assert.Equal(0, button.FlatAppearance.BorderSize);
                Assert.Equal(2, changes);

                // With CheckOnClick off, a click leaves Checked unchanged and raises no
                // CheckChanged.
                button.CheckOnClick = false;
                button.PerformClick();
                Assert.False(button.Checked);
                Assert.Equal(2, changes);
            });
        }

        [Fact]
        public void TextBoxWatermarkShowsAndHidesItsWatermark()
        {
            OnForm(form =>
            {
                Button other = Add(form, new Button());
                TextBoxWatermark box = Add(form, new TextBoxWatermark { TextWatermark = "Search", Top = 40 });
                // Read through the TextBox type, plain shows what is displayed, the watermark
                // Search, while box.Text reports the empty real text.
                TextBox plain = box;
                form.Activate();
                // Focus goes to the other button, so the box is unfocused and shows its watermark.
                other.Focus();
                Assert.Equal("Search", plain.Text);
                Assert.Equal("", box.Text);

                box.Text = "abc";
                Assert.Equal("abc", plain.Text);
                // Real text is drawn in ForeColorNormal. Emptying the text brings the watermark
                // back in ForeColorWatermark.
                Assert.Equal(box.ForeColorNormal, box.ForeColor);
                box.Text = "";
                Assert.Equal("Search", plain.Text);
                Assert.Equal(box.ForeColorWatermark, box.ForeColor);

                // Focusing removes the watermark and losing focus restores it. Both changes are
                // awaited with WaitFor rather than asserted at once.
                box.Focus();
                Assert.True(UiThread.WaitFor(() => plain.Text == "", 2000));
                Assert.Equal(box.ForeColorNormal, box.ForeColor);
                other.Focus();
                Assert.True(UiThread.WaitFor(() => plain.Text == "Search", 2000));
                Assert.Equal("", box.Text);

                // Text set before the box has a window, as a form's constructor sets it.
                TextBoxWatermark preset = new TextBoxWatermark { TextWatermark = "Search", Text = "abc", Top = 80 };
                Assert.Equal("abc", preset.Text);
                // Once the box is on the form, the preset text must still show as real text in the
                // normal color, not be replaced by the watermark.
                Add(form, preset);
                Assert.Equal("abc", ((TextBox)preset).Text);
                Assert.Equal(preset.ForeColorNormal, preset.ForeColor);
            });
        }

        [Fact]
        public void TransparentControlPutsItselfOverAControlAndTakesItselfOff()
        {
            OnForm(form =>
            {
                Panel target = Add(form, new Panel { Bounds = new Rectangle(10, 10, 100, 50) });
                Add(form, new Button { Top = 100 });
                using (TransparentControl cover = new TransparentControl())
                {
                    // PutOn places the cover in the target's parent, at the front (child index 0)
                    // and with the target's bounds. It then follows any later bounds change of the
                    // target.
                    cover.PutOn(target);
                    Assert.Same(form, cover.Parent);
                    Assert.Equal(0, form.Controls.GetChildIndex(cover));
                    Assert.Equal(target.Bounds, cover.Bounds);
                    target.Bounds = new Rectangle(20, 30, 120, 60);
                    Assert.Equal(target.Bounds, cover.Bounds);

                    // TakeOff removes the cover from the form but leaves the target in place. The
                    // using block then disposes the cover.
                    cover.TakeOff();
                    Assert.Null(cover.Parent);
                    Assert.True(form.Controls.Contains(target));
                }
            });
        }
    }
}
