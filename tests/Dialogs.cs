using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace TeltaTia.Tests
{
    /// <summary>
    /// Answers the modal dialogs and message boxes that open on the UI thread while it lives, in
    /// order, and records the text each one showed. Create it on the UI thread.
    /// </summary>
    public sealed class Dialogs : IDisposable
    {
        private readonly Queue<Action<Form>> answers = new Queue<Action<Form>>();
        private readonly HashSet<Form> handled = new HashSet<Form>();
        private readonly Timer timer = new Timer { Interval = 50 };

        /// <summary>Title and all control texts of every dialog answered.</summary>
        public readonly List<string> Shown = new List<string>();

        public Dialogs(params Action<Form>[] answers)
        {
            foreach (Action<Form> answer in answers)
                this.answers.Enqueue(answer);
            timer.Tick += (s, e) => Check();
            timer.Start();
        }

        private void Check()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                if (!form.Modal || !form.Visible || handled.Contains(form))
                    continue;
                handled.Add(form);
                Shown.Add(form.Text + ": " + MessageText(form) + string.Join(" | ", AllControls(form).Select(c => c.Text)));
                Action<Form> answer = answers.Count > 0 ? answers.Dequeue() : Click("Cancel");
                form.BeginInvoke(new Action(() => answer(form)));
            }
        }

        /// <summary>The text of a Mono message box, which draws it rather than holding a label.</summary>
        private static string MessageText(Form form)
        {
            var field = form.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            return field == null ? string.Empty : field.GetValue(form) + " | ";
        }

        public static IEnumerable<Control> AllControls(Control parent)
        {
            foreach (Control control in parent.Controls)
            {
                yield return control;
                foreach (Control child in AllControls(control))
                    yield return child;
            }
        }

        /// <summary>Clicks the button whose text is given (ampersands ignored).</summary>
        public static Action<Form> Click(string buttonText)
        {
            return form =>
            {
                Button button = AllControls(form).OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == buttonText);
                if (button != null)
                    button.PerformClick();
                else
                    form.Close();
            };
        }

        public void Dispose()
        {
            timer.Stop();
            timer.Dispose();
        }
    }
}
