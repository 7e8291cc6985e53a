using System;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AiTrackerX.Tests
{
    /// <summary>
    /// One UI thread for all tests: the program's windows are made and pump their messages there,
    /// as under Application.Run in the program. Tests act on it through Run and Post.
    /// </summary>
    static class Ui
    {
        static Control anchor;

        static Ui()
        {
            // The thread touches only locals: a static field of Ui would wait for this constructor.
            ManualResetEvent ready = new ManualResetEvent(false);
            Control control = null;
            Thread thread = new Thread(() =>
            {
                control = new Control();
                control.CreateControl();
                ready.Set();
                Application.Run();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            ready.WaitOne();
            anchor = control;
        }

        public static T Run<T>(Func<T> f) { return (T)anchor.Invoke(f); }
        public static void Run(Action a) { anchor.Invoke(a); }
        /// <summary>For actions that open a modal window: they go on while the test waits.</summary>
        public static void Post(Action a) { anchor.BeginInvoke(a); }

        public static void WaitFor(Func<bool> condition, int seconds = 10, [CallerFilePath] string file = "", [CallerLineNumber] int line = 0)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!Run(condition))
            {
                Assert.True(DateTime.Now < end, "condition at " + Path.GetFileName(file) + ":" + line + " not met within " + seconds + " s");
                Thread.Sleep(50);
            }
        }

        public static object Get(object target, string name)
        {
            Type t = target as Type ?? target.GetType();
            for (; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                if (f != null) return f.GetValue(target is Type ? null : target);
            }
            throw new MissingFieldException(name);
        }

        public static void Set(object target, string name, object value)
        {
            Type t = target as Type ?? target.GetType();
            t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target is Type ? null : target, value);
        }

        public static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, args);
        }

        public static Button Button(object form, string name) { return (Button)Get(form, name); }

        /// <summary>Clicks a button as the user does; the click may open a modal window.</summary>
        public static void Click(object form, string name) { Post(() => Button(form, name).PerformClick()); }

        /// <summary>
        /// Waits for an open window of type T other than the main window (a message box, a
        /// dialog) and returns it.
        /// </summary>
        public static Form WaitForWindow(Func<Form, bool> match, int seconds = 10)
        {
            Form found = null;
            WaitFor(() => (found = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && match(f))) != null, seconds);
            return found;
        }

        /// <summary>
        /// Answers the next message box with the button of that text; returns the box's text.
        /// </summary>
        public static string Answer(string buttonText, int seconds = 10)
        {
            Form box = WaitForWindow(f => f.GetType().Name == "MessageBoxForm", seconds);
            return Run(() =>
            {
                string text = (string)Get(box, "msgbox_text");
                Control.ControlCollection buttons = box.Controls;
                buttons.OfType<Button>().First(b => b.Text.Replace("&", "") == buttonText).PerformClick();
                return text;
            });
        }
    }
}
