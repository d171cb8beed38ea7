using System;
using System.Diagnostics;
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
        const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// Path of a file the form keeps beside the executable, from the form's own LocalFilePath.
        /// </summary>
        public static string LocalFile(string sFileName)
        {
            MainForm form = (MainForm)FormatterServices.GetUninitializedObject(typeof(MainForm));
            GC.SuppressFinalize(form);
            return form.LocalFilePath(sFileName);
        }

        public static MainForm Start()
        {
            MainForm form = new MainForm();
            form.Show();
            Pump(100);
            return form;
        }

        public static void Pump(int ms)
        {
            Stopwatch sw = Stopwatch.StartNew();
            do
            {
                Application.DoEvents();
            } while (sw.ElapsedMilliseconds < ms);
        }

        public static bool PumpUntil(Func<bool> done, int ms = 10000)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (!done() && sw.ElapsedMilliseconds < ms)
            {
                Application.DoEvents();
            }
            return done();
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
            return o.GetType().GetMethod(name, All).Invoke(o, args);
        }
    }
}
