using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace VelreRo.Tests
{
    /// <summary>
    /// Plays the user of VelreRo's modal windows: while an action runs, each dialog that opens gets
    /// the next step meant for its class, and each message box is read and answered Yes/OK.
    /// (Under Mono a button with a DialogResult closes its dialog even when its handler keeps it
    /// open, so a dialog that refused its input is opened again.)
    /// </summary>
    public class Ui
    {
        readonly Queue<KeyValuePair<string, Action<Form>>> steps = new Queue<KeyValuePair<string, Action<Form>>>();
        public readonly List<string> Messages = new List<string>();

        public Ui On(string formClass, Action<Form> step)
        {
            steps.Enqueue(new KeyValuePair<string, Action<Form>>(formClass, step));
            return this;
        }

        public Ui Run(Action action)
        {
            var started = DateTime.Now;
            bool pending = false;
            var running = new HashSet<Form>();
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                var top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal);
                if (top == null || pending || running.Contains(top)) return;
                if (top.GetType().Name == "MessageBoxForm")
                {
                    Messages.Add((string)top.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(top));
                    top.DialogResult = DialogResult.Yes;
                }
                else if (steps.Count > 0 && steps.Peek().Key == top.GetType().Name)
                {
                    // A step may open modal windows of its own: it runs from the message loop,
                    // not inside this tick, so that the timer goes on answering them.
                    var step = steps.Dequeue().Value;
                    pending = true;
                    top.BeginInvoke(new Action(() =>
                    {
                        pending = false;
                        running.Add(top);
                        try { step(top); }
                        catch (Exception x) { Messages.Add("step failed: " + x); top.DialogResult = DialogResult.Cancel; }
                        finally { running.Remove(top); }
                    }));
                }
                else if (steps.Count == 0 || (DateTime.Now - started).TotalSeconds > 60)
                    top.DialogResult = DialogResult.Cancel;
            };
            timer.Start();
            try { action(); }
            finally { timer.Stop(); timer.Dispose(); }
            return this;
        }

        /// <summary>Types a value into a dialog's field, as its editor shows it.</summary>
        public static void Type(Form form, string field, object value)
        {
            var f = form.GetType().GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            var editor = f.GetValue(form);
            var property = editor.GetType().GetProperties().Where(p => p.Name == "Value").OrderBy(p => p.DeclaringType == editor.GetType() ? 0 : 1).FirstOrDefault();
            if (property != null && property.CanWrite && (value == null || property.PropertyType.IsInstanceOfType(value) || Nullable.GetUnderlyingType(property.PropertyType) == value.GetType()))
                property.SetValue(editor, value, null);
            else
                ((Control)editor).Text = Convert.ToString(value);
        }

        public static void Ok(Form form) => ((Optimum.Library.DialogForm)form).OkButton.PerformClick();

        /// <summary>Presses a button of a window by the name of its click handler.</summary>
        public static void Press(object window, string handler)
        {
            try { window.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(window, new object[] { null, EventArgs.Empty }); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }
    }
}
