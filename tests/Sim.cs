using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace AiTrackerX.Tests
{
    /// <summary>
    /// The simulator side of the tests: lines typed on the stand-in's standard input, and what it
    /// writes to standard error (the client events and weather the program sent).
    /// </summary>
    static class Sim
    {
        class Lines : TextReader
        {
            public BlockingCollection<string> Queue = new BlockingCollection<string>();
            public override string ReadLine() { return Queue.Take(); }
        }

        static Lines input = new Lines();
        static StringWriter said = new StringWriter();
        static TextWriter error = TextWriter.Synchronized(said);

        static Sim()
        {
            Console.SetIn(input);
            Console.SetError(error);
        }

        public static void Type(string line) { input.Queue.Add(line); }

        /// <summary>Everything the stand-in wrote to standard error so far.</summary>
        public static string Said { get { lock (error) return said.ToString(); } }

        public static MainDialog Main { get { return Ui.Run(() => { MainDialog m = MainDialog.Instance; m.Show(); return m; }); } }

        /// <summary>
        /// A main window as the program starts it: the one before is disconnected and dropped.
        /// </summary>
        public static MainDialog Start()
        {
            Ui.Run(() =>
            {
                // Windows a failed test left open would stand in the way of this one.
                foreach (Form left in Application.OpenForms.Cast<Form>().Where(f => !(f is MainDialog)).ToList())
                {
                    left.Close();
                }
                MainDialog old = (MainDialog)Ui.Get(typeof(MainDialog), "instance");
                if (old == null) return;
                // Its connection timer is not part of the window and would tick on.
                ((Timer)Ui.Get(old, "connectionTimer")).Stop();
                if (Ui.Get(old, "simconnect") != null) Ui.Call(old, "buttonDisconnect_Click", null, EventArgs.Empty);
                Ui.Set(typeof(MainDialog), "instance", null);
                old.Dispose();
            });
            return Main;
        }

        /// <summary>
        /// Connects the main window to the stand-in as Connect does, and waits until the aircraft
        /// data has come in.
        /// </summary>
        public static MainDialog Connect()
        {
            MainDialog main = Main;
            if (Ui.Run(() => Ui.Get(main, "simconnect") == null))
            {
                Ui.Click(main, "buttonConnect");
            }
            Ui.WaitFor(() => main.airFile != null && main.aircraftName.title != null);
            return main;
        }

        public static void Disconnect()
        {
            MainDialog main = Main;
            Ui.Run(() => Ui.Call(main, "buttonDisconnect_Click", null, EventArgs.Empty));
        }
    }
}
