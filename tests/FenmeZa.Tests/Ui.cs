/*
 * Test helpers: a private settings folder per test, reflection access to the program's private
 * members, a UI thread with a message pump, and an answerer that closes the dialogs a job opens.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FenmeZa.Tests
{
    /// <summary>Base of every test class: points the settings folder at a fresh temp folder.</summary>
    public abstract class TestBase : IDisposable
    {
        protected readonly string Root;

        protected TestBase()
        {
            Root = Path.Combine(Path.GetTempPath(), "fenmeza-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
        }

        protected string Dir(string name)
        {
            string d = Path.Combine(Root, name);
            Directory.CreateDirectory(d);
            return d;
        }

        protected static string Write(string path, string text, int daysOld = 0)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            if (daysOld > 0) File.SetLastWriteTime(path, DateTime.Now.AddDays(-daysOld));
            return path;
        }

        protected static string ConfigXml => Path.Combine(AppConfig.GetAppDataFolder(), "config.xml");

        public void Dispose()
        {
            try { Directory.Delete(Root, true); } catch { }
        }
    }

    public static class R
    {
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        public static T Get<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, Any).GetValue(target);
        }

        public static object Call(object target, string name, params object[] args)
        {
            Type t = target as Type ?? target.GetType();
            try { return t.GetMethod(name, Any).Invoke(target is Type ? null : target, args); }
            catch (TargetInvocationException ex) { throw ex.InnerException; }
        }

        /// <summary>Raises a control's protected On... event method, as a user action would.</summary>
        public static void Raise(Control c, string onMethod)
        {
            typeof(Control).GetMethod(onMethod, Any, null, new[] { typeof(EventArgs) }, null).Invoke(c, new object[] { EventArgs.Empty });
        }
    }

    public static class Ui
    {
        /// <summary>Runs body on a thread of its own that serves as the UI thread; fails on timeout.</summary>
        public static void Run(Action body, int timeoutMs = 90000)
        {
            Exception error = null;
            var t = new Thread(() =>
            {
                try { body(); }
                catch (Exception ex) { error = ex; }
            });
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            Assert.True(t.Join(timeoutMs), "UI thread timed out");
            if (error != null) throw new Exception("UI thread failed", error);
        }

        public static void Pump(Func<bool> until, int timeoutMs = 30000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
            while (!until())
            {
                Assert.True(DateTime.Now < end, "condition not reached in time");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Runs body while a timer answers every dialog that opens: a message box gets reply, a
        /// folder or file dialog gets path and OK, any other form is closed. Returns what each
        /// showed ("caption | text" for message boxes, the title for other forms).
        /// </summary>
        public static List<string> Answer(Action body, string path = null, DialogResult reply = DialogResult.Yes)
        {
            var seen = new List<string>();
            var handled = new HashSet<Form>(Application.OpenForms.Cast<Form>());
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Visible && !handled.Contains(f)).ToList())
                {
                    handled.Add(f);
                    string kind = f.GetType().Name;
                    if (kind == "MessageBoxForm")
                    {
                        seen.Add(f.Text + " | " + R.Get<string>(f, "msgbox_text"));
                        f.DialogResult = reply;
                    }
                    else if (kind == "DialogForm")
                    {
                        seen.Add(f.Text);
                        var all = Descendants(f).ToList();
                        Control tree = all.FirstOrDefault(c => c.GetType().Name == "FolderBrowserTreeView");
                        if (tree != null) ((FolderBrowserDialog)R.Get<object>(tree, "parentDialog")).SelectedPath = path;
                        ComboBox name = all.OfType<ComboBox>().FirstOrDefault(c => c.DropDownStyle == ComboBoxStyle.DropDown);
                        if (tree == null && name != null) name.Text = path;
                        ((Button)f.AcceptButton).PerformClick();
                    }
                    else if (f.Modal)
                    {
                        seen.Add(f.Text);
                        f.Close();
                    }
                }
            };
            timer.Start();
            try { body(); }
            finally { timer.Stop(); timer.Dispose(); }
            return seen;
        }

        private static IEnumerable<Control> Descendants(Control c)
        {
            foreach (Control k in c.Controls)
            {
                yield return k;
                foreach (Control d in Descendants(k)) yield return d;
            }
        }
    }
}
