using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using VTCM_Manager;

namespace CAN_Sniffer.Tests
{
    /// <summary>
    /// Runs stubs/vtcm_device.py, the VTCM device stand-in, on a port name of the tests' own.
    /// </summary>
    sealed class Device : IDisposable
    {
        public const string Port = "/dev/ttyUSB97";
        readonly Process proc;
        readonly string sFrames = Path.GetTempFileName();
        readonly List<string> lines = new List<string>();

        public Device(params string[] frames)
        {
            File.WriteAllLines(sFrames, frames);
            string sDir = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test output folder until a folder holds stubs.
            while (!Directory.Exists(Path.Combine(sDir, "stubs")))
            {
                // BaseDirectory ends in '/'; without the trim, GetDirectoryName would give back
                // the same folder.
                sDir = Path.GetDirectoryName(sDir.TrimEnd('/'));
            }
            ProcessStartInfo psi = new ProcessStartInfo("python3",
                "\"" + Path.Combine(sDir, "stubs", "vtcm_device.py") + "\" \"" + sFrames + "\" --port " + Port + " --rate 50");
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            proc = Process.Start(psi);
            proc.OutputDataReceived += (s, e) => { if (e.Data != null) lock (lines) lines.Add(e.Data); };
            proc.BeginOutputReadLine();
            // Waits up to 5 s (100 × 50 ms) for the stub's first output line before the port is
            // used.
            for (int i = 0; i < 100 && lines.Count == 0; i++)
            {
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Saves this port (or another) with AUTO_CONNECT=True: the form then opens it at start.
        /// </summary>
        public static void AutoConnect(string sPort = Port)
        {
            IniFile ini = new IniFile(Sniffer.LocalFile("CAN_Sniffer.txt"));
            ini.IniWriteValue("GENERAL", "PORT", sPort);
            ini.IniWriteValue("GENERAL", "AUTO_CONNECT", "True");
        }

        /// <summary>
        /// The command lines the device has received, after its start line.
        /// </summary>
        public string[] Received
        {
            // Skip(1) drops the stub's start line; the copy is made under the lock because output
            // arrives on another thread.
            get { lock (lines) return lines.Skip(1).ToArray(); }
        }

        public void Dispose()
        {
            proc.Kill();
            proc.WaitForExit();
            // Removes the port path, so the next Device starts without it.
            File.Delete(Port);
            File.Delete(sFrames);
        }
    }
}
