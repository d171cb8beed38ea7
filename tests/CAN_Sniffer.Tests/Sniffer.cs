using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using VTCM_Manager;
using Xunit;

// Two MainForms built at once in one Mono process fail: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CAN_Sniffer.Tests
{
    /// <summary>
    /// Creates MainForm as Program does and reaches its members.
    /// </summary>
    static class Sniffer
    {
        /// <summary>
        /// Reaches private fields and handlers as well; static members are not found.
        /// </summary>
        const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// Path of a file the form keeps beside the executable, from the form's own LocalFilePath.
        /// </summary>
        public static string LocalFile(string sFileName)
        {
            return Bare().LocalFilePath(sFileName);
        }

        /// <summary>
        /// A MainForm that is not built, for its methods that use no field.
        /// </summary>
        public static MainForm Bare()
        {
            // Skips the constructor, so no controls or port are made and every field holds its
            // default.
            MainForm form = (MainForm)FormatterServices.GetUninitializedObject(typeof(MainForm));
            // Keeps the finalizer from running on an object that was never built.
            GC.SuppressFinalize(form);
            return form;
        }

        /// <summary>
        /// No settings file, and only these known ids.
        /// </summary>
        public static void Fresh(params string[] ids)
        {
            // With the settings file removed, each test starts from the defaults.
            File.Delete(LocalFile("CAN_Sniffer.txt"));
            File.WriteAllLines(LocalFile("CAN_Sniffer_IDs.txt"), ids);
        }

        public static MainForm Start()
        {
            MainForm form = new MainForm();
            form.Show();
            // Lets the form's load and first timer ticks run.
            Pump(100);
            return form;
        }

        public static void Pump(int ms)
        {
            PumpUntil(() => false, ms);
        }

        public static bool PumpUntil(Func<bool> done, int ms = 10000)
        {
            Stopwatch sw = Stopwatch.StartNew();
            // DoEvents keeps the form's timers and invokes running while the test waits on the
            // same thread.
            while (!done() && sw.ElapsedMilliseconds < ms)
            {
                Application.DoEvents();
            }
            // Checked once more, so a condition met right at the deadline still counts.
            return done();
        }

        /// <summary>
        /// A menu's DropDownItemClicked handler with the real item, as a click on it raises it.
        /// </summary>
        public static void Click(MainForm form, string sHandler, string sItem)
        {
            Call(form, sHandler, null, new ToolStripItemClickedEventArgs(Get<ToolStripItem>(form, sItem)));
        }

        /// <summary>
        /// Runs a call, closes the message boxes it shows, and tells whether it showed one.
        /// </summary>
        public static bool ShowsMessage(MainForm form, Action call)
        {
            bool bShown = false;
            // A Windows Forms timer, so it ticks inside the message box's own modal loop on this
            // thread.
            System.Windows.Forms.Timer close = new System.Windows.Forms.Timer();
            close.Interval = 200;
            close.Tick += (s, e) =>
            {
                // ToArray first: closing a form changes OpenForms during the loop.
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f != form).ToArray())
                {
                    bShown = true;
                    f.Close();
                }
            };
            close.Start();
            try
            {
                call();
            }
            finally
            {
                // Disposed, so it cannot close forms that open after the call.
                close.Dispose();
            }
            return bShown;
        }

        public static void SetFilters(MainForm form, params string[] ids)
        {
            ListBox filters = Get<ListBox>(form, "listBoxMsgFltr");
            foreach (string id in ids)
            {
                // Every id must be in the list: IndexOf gives -1 otherwise, and SetSelected throws
                // on it.
                filters.SetSelected(filters.Items.IndexOf(id), true);
            }
            Get<Button>(form, "cmd_SetCanFilters").PerformClick();
        }

        /// <summary>
        /// The data bytes graph panel n (1 to 9) draws.
        /// </summary>
        public static string Graph(MainForm form, int n)
        {
            object cd = Get<object>(form, "cd" + n);
            // data is a public field of the cd object; it is null while nothing has been graphed.
            return (string)cd.GetType().GetField("data").GetValue(cd);
        }

        public static T Get<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, All).GetValue(o);
        }

        public static void Set(object o, string name, object value)
        {
            o.GetType().GetField(name, All).SetValue(o, value);
        }

        public static object Call(object o, string name, params object[] args)
        {
            // The method must not be overloaded, or GetMethod by name throws; args must match its
            // parameters.
            return o.GetType().GetMethod(name, All).Invoke(o, args);
        }
    }
}
