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
        private static readonly System.Collections.Concurrent.BlockingCollection<Action> Work =
            new System.Collections.Concurrent.BlockingCollection<Action>();
        private static Thread _thread;

        /// <summary>
        /// Runs body on the one UI thread of the test run, and fails on timeout. Mono posts every
        /// async continuation to the thread that first made a window, so all tests share it.
        /// </summary>
        public static void Run(Action body, int timeoutMs = 90000) => Run(body, timeoutMs, false);

        private static void Run(Action body, int timeoutMs, bool alone)
        {
            lock (Work)
            {
                if (_thread == null)
                {
                    _thread = new Thread(() => { foreach (Action a in Work.GetConsumingEnumerable()) a(); }) { IsBackground = true };
                    _thread.SetApartmentState(ApartmentState.STA);
                    _thread.Start();
                }
            }
            Exception error = null;
            var done = new ManualResetEventSlim();
            Action job = () =>
            {
                try
                {
                    Drain();
                    body();
                }
                catch (Exception ex) { error = ex; }
                finally { done.Set(); }
            };
            if (alone)
            {
                // Mono binds async continuations to the first thread that makes a control: make
                // sure that is the shared one before a program starts on a thread of its own.
                Run(() => new Control().Dispose());
                var t = new Thread(() => job());
                t.SetApartmentState(ApartmentState.STA);
                t.Start();
            }
            else Work.Add(job);
            Assert.True(done.Wait(timeoutMs), "UI thread timed out");
            if (error != null) throw new Exception("UI thread failed", error);
        }

        /// <summary>
        /// Runs start, which enters the program's message loop, on a thread of its own (Mono keeps
        /// a loop's state on its thread after it ends), and calls inside once the main window is
        /// open, then leaves through the tray's "Quitter". Returns the dialogs answered.
        /// </summary>
        public static List<string> InLoop(Action start, Action<Form1> inside)
        {
            List<string> seen = null;
            Exception error = null;
            Run(() =>
            {
                var earlier = new HashSet<Form1>(Application.OpenForms.OfType<Form1>());
                var timer = new System.Windows.Forms.Timer { Interval = 200 };
                timer.Tick += (s, e) =>
                {
                    Form1 form = Application.OpenForms.OfType<Form1>().FirstOrDefault(f => !earlier.Contains(f));
                    if (form == null || !(form.Visible || R.Get<NotifyIcon>(form, "notifyIcon").Visible)) return;
                    timer.Stop();
                    try { inside(form); }
                    catch (Exception ex) { error = ex; }
                    R.Get<ToolStripMenuItem>(form, "menuItemExit").PerformClick();
                };
                timer.Start();
                seen = Answer(start);
                timer.Dispose();
            }, 90000, true);
            if (error != null) throw new Exception("inside the loop", error);
            return seen;
        }

        /// <summary>
        /// Drops what an earlier test left queued: its quit message, and the window manager's late
        /// events for windows whose forms are gone, which Mono fails on when it reads them.
        /// </summary>
        private static void Drain()
        {
            for (int i = 0; i < 20; i++)
            {
                try { Application.DoEvents(); }
                catch (ObjectDisposedException) { }
                Thread.Sleep(10);
            }
        }

        /// <summary>Pumps messages for a while, as time passes between two things a person does.</summary>
        public static void Settle(int ms)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            Pump(() => DateTime.Now >= end);
        }

        /// <summary>Pumps messages until the condition holds; fails after the timeout.</summary>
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

        /// <summary>What the innermost running Answer has answered so far.</summary>
        public static List<string> Answered { get; private set; }

        /// <summary>
        /// Runs body while a timer answers every dialog that opens: a message box gets reply, a
        /// folder or file dialog gets path and OK, any other form is closed. Returns what each
        /// showed ("caption | text" for message boxes, the title for other forms).
        /// </summary>
        public static List<string> Answer(Action body, string path = null, DialogResult reply = DialogResult.Yes)
        {
            var seen = new List<string>();
            List<string> outer = Answered;
            Answered = seen;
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
            finally { timer.Stop(); timer.Dispose(); Answered = outer; }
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
