using System;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using VTCM_Manager;
using Xunit;

namespace CAN_Sniffer.Tests
{
    /// <summary>
    /// One test a job of the program, from App Size to the capture copy, each through the real MainForm.
    /// </summary>
    public class JobTests
    {
        static IniFile Settings()
        {
            // Points at the same settings file the form uses, found through the form's own
            // LocalFilePath.
            return new IniFile(Sniffer.LocalFile("CAN_Sniffer.txt"));
        }

        static int Occurrences(string sText, string sPart)
        {
            // Counts non-overlapping matches by the length removed. For "AxAx" and "Ax": 4 minus 0
            // is 4, divided by 2 gives 2. sPart must not be empty, because Replace rejects an
            // empty search string.
            return (sText.Length - sText.Replace(sPart, "").Length) / sPart.Length;
        }

        [Fact]
        public void AppSize_ScalesTheWindow_AndSavesAppSize()
        {
            Sniffer.Fresh();
            MainForm form = Sniffer.Start();
            try
            {
                int nWidth = form.Width;
                Sniffer.Click(form, "menuAppSize_DropDownItemClicked", "menuAppSize50");
                // 8.25 is the tab control's font size at 100%, so 50% must give 4.125, compared to
                // three decimal places.
                Assert.Equal(8.25f * 0.5f, Sniffer.Get<TabControl>(form, "tabControl1").Font.Size, 3);
                Assert.True(form.Width < nWidth);
                Assert.Equal("0.5", Settings().IniReadValue("GENERAL", "APP_SIZE"));

                // 100% after 50% is the size at the start again
                Sniffer.Click(form, "menuAppSize_DropDownItemClicked", "menuAppSize100");
                Assert.Equal(8.25f, Sniffer.Get<TabControl>(form, "tabControl1").Font.Size, 3);
                // Scaling down and back up can lose a few pixels to rounding, so a width up to 8
                // narrower is accepted, but never a wider one.
                Assert.InRange(form.Width, nWidth - 8, nWidth);
            }
            finally
            {
                form.Close();
            }
        }

        [Fact]
        public void Terminal_ShowsDeviceLines_SendsCommands_Clears_AndResets()
        {
            Sniffer.Fresh();
            Device.AutoConnect();
            using (Device device = new Device("C1=0F040A0B0C0D;"))
            {
                MainForm form = Sniffer.Start();
                try
                {
                    TextBox tb = Sniffer.Get<TextBox>(form, "tbData");
                    ToolStripStatusLabel status = Sniffer.Get<ToolStripStatusLabel>(form, "tsLabel2");
                    // Waits for both the device's frame in the terminal and a RowsPerSec rate in
                    // the status label.
                    Assert.True(Sniffer.PumpUntil(() => tb.Text.Contains("C1=0F040A0B0C0D;") && status.Text.Contains("RowsPerSec=")));

                    // The first command is sent through the Send menu item. The second is sent by
                    // pressing Enter in menuSendTextBox1, after which the terminal is expected to
                    // be empty.
                    Sniffer.Get<ToolStripTextBox>(form, "menuSendTextBox").Text = "V?";
                    Sniffer.Click(form, "menuTerminalRoot_DropDownItemClicked", "menuSendRoot");
                    ToolStripTextBox box = Sniffer.Get<ToolStripTextBox>(form, "menuSendTextBox1");
                    box.Text = "FV2";
                    Sniffer.Call(form, "menuSendTextBox1_KeyPress", box, new KeyPressEventArgs('\r'));
                    Assert.Equal("", tb.Text);
                    Sniffer.Click(form, "menuTerminalRoot_DropDownItemClicked", "rebootResetToolStripMenuItem");
                    // Two RESET lines are expected: the one the form sends at start, also awaited
                    // in the log test, and the one from Reboot/Reset.
                    Assert.True(Sniffer.PumpUntil(() => device.Received.Contains("V?") && device.Received.Contains("FV2")
                        && device.Received.Count(c => c == "RESET") == 2));

                    // Waits for new text from the device after the reset, so Clear is checked on a
                    // box that is not already empty.
                    Assert.True(Sniffer.PumpUntil(() => tb.Text.Length > 0));
                    Sniffer.Click(form, "menuTerminalRoot_DropDownItemClicked", "menuTerminalClear");
                    Assert.Equal("", tb.Text);
                }
                finally
                {
                    form.Close();
                }
            }
        }

        [Fact]
        public void Modes_FromMenuAndDevice_ReloadTheChannelsIds()
        {
            // Three known ids on two channels. Each mode should list only the ids of its own
            // channel.
            Sniffer.Fresh("C1:008", "C2:100", "C2:2A1");
            Device.AutoConnect();
            using (Device device = new Device())
            {
                MainForm form = Sniffer.Start();
                try
                {
                    ListBox filters = Sniffer.Get<ListBox>(form, "listBoxMsgFltr");
                    ToolStripMenuItem modes = Sniffer.Get<ToolStripMenuItem>(form, "menuModesRoot");
                    Sniffer.Click(form, "menuModeRoot_DropDownItemClicked", "menuMode2");
                    // The filter list is expected to change right on the menu click, before any
                    // device reply.
                    Assert.Equal(new[] { "C2:100", "C2:2A1" }, filters.Items.Cast<string>());
                    // Both the MODE=C2 sent to the device and the menu title showing C2 are
                    // awaited by pumping.
                    Assert.True(Sniffer.PumpUntil(() => device.Received.Contains("MODE=C2") && modes.Text == "Mode ( C2 )"));
                    // Lets any late reply settle before the mode is changed from the device side.
                    Sniffer.Pump(300);

                    // A MODE line such as the device sends switches the mode too, with no menu
                    // click, and reloads the list with only C1:008.
                    Sniffer.Call(form, "ProcessMessage", "MODE=C1;");
                    Assert.True(Sniffer.PumpUntil(() => modes.Text == "Mode ( C1 )"));
                    Assert.Equal(new[] { "C1:008" }, filters.Items.Cast<string>());
                }
                finally
                {
                    form.Close();
                }
            }
        }

        [Fact]
        public void Frames_AddNewIds_ToTheModesFilterList_AndToTheIdsFile()
        {
            // Only C1:008 is known, so the frames bring two new ids: C1:0F0 and C2:100.
            Sniffer.Fresh("C1:008");
            MainForm form = Sniffer.Start();
            try
            {
                Sniffer.Call(form, "ProcessMessage", "C1=0F040A0B0C0D;");
                Sniffer.Call(form, "ProcessMessage", "C2=1008FFEEDDCCBBAA9988;");
                Sniffer.Call(form, "ProcessMessage", "C1=0F040A0B0C0D;");
                Sniffer.Call(form, "ProcessMessage", "C1=00880011223344556677;");
                // The filter list holds only the C1 ids, with the repeated C1:0F0 added once. The
                // ids file gains every new id once, in the order first seen.
                Assert.Equal(new[] { "C1:008", "C1:0F0" }, Sniffer.Get<ListBox>(form, "listBoxMsgFltr").Items.Cast<string>());
                Assert.Equal(new[] { "C1:008", "C1:0F0", "C2:100" }, File.ReadAllLines(Sniffer.LocalFile("CAN_Sniffer_IDs.txt")));
            }
            finally
            {
                form.Close();
            }
        }

        static int BarPixels(MainForm form, int n)
        {
            // Panels are named panelCanMsgs_01 to panelCanMsgs_09, so n must be 1 to 9.
            Panel panel = Sniffer.Get<Panel>(form, "panelCanMsgs_0" + n);
            using (Bitmap bmp = new Bitmap(panel.Width, panel.Height))
            using (Graphics g = Graphics.FromImage(bmp))
            {
                // Paints the panel into an offscreen bitmap by calling its Paint handler directly,
                // so nothing has to be drawn on screen.
                Sniffer.Call(form, "panel" + n + "CanMsgs_Paint", panel, new PaintEventArgs(g, panel.ClientRectangle));
                int nBar = 0;
                for (int x = 0; x < bmp.Width; x++)
                {
                    for (int y = 0; y < bmp.Height; y++)
                    {
                        // The bar is measured as the count of pixels exactly LightBlue. Any other
                        // colour is not counted.
                        if (bmp.GetPixel(x, y).ToArgb() == Color.LightBlue.ToArgb())
                        {
                            nBar++;
                        }
                    }
                }
                return nBar;
            }
        }

        [Fact]
        public void Filters_DoubleClickSetsNine_EachGraphedInItsPanel_AndClear()
        {
            // Ten ids, C1:000 to C1:009, which is one more than the nine graph panels.
            Sniffer.Fresh(Enumerable.Range(0, 10).Select(i => "C1:00" + i).ToArray());
            Device.AutoConnect();
            using (Device device = new Device())
            {
                MainForm form = Sniffer.Start();
                try
                {
                    ListBox filters = Sniffer.Get<ListBox>(form, "listBoxMsgFltr");
                    // With nothing selected, the double-click is expected to stay on the first
                    // tab.
                    Sniffer.Call(form, "listBoxMsgFltr_DoubleClick", filters, EventArgs.Empty);
                    Assert.Equal(0, Sniffer.Get<TabControl>(form, "tabControl1").SelectedIndex);
                    filters.SelectedIndex = 0;
                    // With the first item selected, the double-click is expected to switch to the
                    // graphs tab and to set filters from there.
                    Sniffer.Call(form, "listBoxMsgFltr_DoubleClick", filters, EventArgs.Empty);
                    Assert.Equal(1, Sniffer.Get<TabControl>(form, "tabControl1").SelectedIndex);
                    // Expected command is MSG_FLTRS=F0[C1:000]F1[C1:001]... through F8[C1:008],
                    // which is nine filters. C1:009, the tenth, is left out.
                    string sSent = string.Concat(Enumerable.Range(0, 9).Select(i => "F" + i + "[C1:00" + i + "]"));
                    Assert.True(Sniffer.PumpUntil(() => device.Received.Contains("MSG_FLTRS=" + sSent)));
                    Label label = Sniffer.Get<Label>(form, "lbl_CanMessageSelectios");
                    string sLabel = "CAN Filters: " + string.Concat(Enumerable.Range(0, 9).Select(i => " [C1:00" + i + "]"));
                    Assert.True(Sniffer.PumpUntil(() => label.Text == sLabel));

                    // Frames are read as id, length digit, then data. C1=0008 gives id C1:000 and
                    // 8 bytes for panel 1. C1=0062A1B2 gives C1:006 and A1B2 for panel 7.
                    // C1=0081FF gives C1:008 and FF for panel 9. C1:009 is not filtered, so it is
                    // graphed nowhere. Panel 8 (C1:007) gets no frame, so its data stays null.
                    Sniffer.Call(form, "ProcessMessage", "C1=00080102030405060708;");
                    Sniffer.Call(form, "ProcessMessage", "C1=0062A1B2;");
                    Sniffer.Call(form, "ProcessMessage", "C1=0081FF;");
                    Sniffer.Call(form, "ProcessMessage", "C1=00910F;");
                    Assert.Equal("0102030405060708", Sniffer.Graph(form, 1));
                    Assert.Equal("A1B2", Sniffer.Graph(form, 7));
                    Assert.Null(Sniffer.Graph(form, 8));
                    Assert.Equal("FF", Sniffer.Graph(form, 9));
                    // Panel 7 has data and must draw a bar. Panel 8 has none and must draw no
                    // LightBlue at all.
                    Assert.True(BarPixels(form, 7) > 0);
                    Assert.Equal(0, BarPixels(form, 8));

                    // Counts the empty MSG_FLTRS= commands already received, so the one sent by
                    // Clear can be told apart from them.
                    int nCleared = device.Received.Count(c => c == "MSG_FLTRS=");
                    Sniffer.Get<Button>(form, "cmd_ClearCanFilters").PerformClick();
                    Assert.Empty(filters.SelectedItems);
                    Assert.Null(Sniffer.Graph(form, 1));
                    Assert.True(Sniffer.PumpUntil(() => device.Received.Count(c => c == "MSG_FLTRS=") > nCleared));
                    // After Clear, the label goes back to its prompt text.
                    Assert.True(Sniffer.PumpUntil(() => label.Text == "Make Up to 9 Message Selections..."));
                }
                finally
                {
                    form.Close();
                }
            }
        }

        [Fact]
        public void LogWrite_WritesTheTerminal_EveryThousandRowsAndAtStop()
        {
            Sniffer.Fresh();
            Device.AutoConnect();
            using (Device device = new Device())
            {
                MainForm form = Sniffer.Start();
                string sLog = "";
                try
                {
                    // Waits for the RESET sent at start, then pumps a while so start-up traffic is
                    // over before logging begins.
                    Assert.True(Sniffer.PumpUntil(() => device.Received.Contains("RESET")));
                    Sniffer.Pump(300);
                    Sniffer.Click(form, "menuLogs_DropDownItemClicked", "menuLogsWriteOut");
                    // The log file name is only read after the click that starts writing.
                    sLog = Sniffer.Get<string>(form, "LogRunFileName");
                    Assert.Contains("CanSniffLog_", sLog);
                    TextBox tb = Sniffer.Get<TextBox>(form, "tbData");
                    // 1001 rows pass the thousand-row mark. On the next main loop tick, the
                    // terminal is expected to be written to the log file and emptied.
                    for (int i = 1; i <= 1001; i++)
                    {
                        Sniffer.Call(form, "ProcessMessage", "ROW " + i);
                    }
                    Assert.True(Sniffer.Get<int>(form, "RowCount") > 1000);
                    Sniffer.Call(form, "timerMainLoop_Tick", null, EventArgs.Empty);
                    // Checking "ROW 1" together with its line end keeps ROW 10 through ROW 1001
                    // from matching.
                    Assert.DoesNotContain("ROW 1\r\n", tb.Text);
                    Assert.Contains("ROW 1\r\n", File.ReadAllText(sLog));

                    Sniffer.Call(form, "ProcessMessage", "ROW LAST");
                    // The second click stops writing. After the stop, the file must also hold ROW
                    // 1001 and ROW LAST, and a flush is expected at the device.
                    Sniffer.Click(form, "menuLogs_DropDownItemClicked", "menuLogsWriteOut");
                    Assert.Contains("ROW 1001\r\n", File.ReadAllText(sLog));
                    Assert.Contains("ROW LAST\r\n", File.ReadAllText(sLog));
                    Assert.False(form.IsLogWriting());
                    Assert.True(Sniffer.PumpUntil(() => device.Received.Contains("flush")));
                }
                finally
                {
                    form.Close();
                    File.Delete(sLog);
                }
            }
        }

        [Fact]
        public void LogRead_ReplaysTheFile_ReadAgain_AndStop()
        {
            Sniffer.Fresh("C1:008");
            // Set before Start so the form picks it up. Speed 1 lets each replay finish quickly,
            // while 1000 is used later to keep one running long enough to stop it.
            Settings().IniWriteValue("GENERAL", "LOG_READ_SPEED", "1");
            string sLog = Path.Combine(Path.GetTempPath(), "CanSniffLog_test.txt");
            File.WriteAllLines(sLog, new[] { "C1=00880011223344556677;", "C1=0F040A0B0C0D;", "REPLAYED" });
            MainForm form = Sniffer.Start();
            try
            {
                TextBox tb = Sniffer.Get<TextBox>(form, "tbData");
                // Filter C1:008 goes to panel 1, where the data of the file's first line is
                // expected.
                Sniffer.SetFilters(form, "C1:008");
                // The file name is set by reflection in place of choosing a file.
                Sniffer.Set(form, "StreamInFileName", sLog);
                Sniffer.Call(form, "LogReadClick");
                Assert.True(Sniffer.PumpUntil(() => !form.IsLogReading()));
                Assert.Equal(1, Occurrences(tb.Text, "REPLAYED"));
                Assert.Equal("0011223344556677", Sniffer.Graph(form, 1));
                // The replayed C1:0F0 frame also adds its id to the filter list, as a live frame
                // does.
                Assert.Contains("C1:0F0", Sniffer.Get<ListBox>(form, "listBoxMsgFltr").Items.Cast<string>());

                Sniffer.Pump(100);
                ToolStripMenuItem again = Sniffer.Get<ToolStripMenuItem>(form, "menuLogsReadIn_Again");
                // Read Again replays the same file, so REPLAYED is expected twice in the terminal.
                again.PerformClick();
                Assert.True(form.IsLogReading());
                Assert.True(Sniffer.PumpUntil(() => !form.IsLogReading()));
                Assert.Equal(2, Occurrences(tb.Text, "REPLAYED"));

                // At speed 1000, the replay is still running when the Read In item stops it. The
                // thread must then end within 3 seconds, and no third REPLAYED may appear.
                Sniffer.Set(form, "nLogReadSpeed", 1000);
                again.PerformClick();
                Sniffer.Click(form, "menuLogs_DropDownItemClicked", "menuLogsReadIn");
                Assert.False(form.IsLogReading());
                Assert.True(Sniffer.Get<Thread>(form, "ReadFileThr").Join(3000));
                Sniffer.Pump(100);
                Assert.Equal(2, Occurrences(tb.Text, "REPLAYED"));

                // the replayed lines are processed on the form's thread: START; clears the terminal there
                File.WriteAllLines(sLog, new[] { "START;", "REPLAYED" });
                bool bOtherThread = false;
                // Records whether any terminal change happened off the form's thread, where
                // InvokeRequired is true.
                tb.TextChanged += (s, e) => bOtherThread |= tb.InvokeRequired;
                Sniffer.Set(form, "nLogReadSpeed", 1);
                again.PerformClick();
                Assert.True(Sniffer.PumpUntil(() => !form.IsLogReading()));
                // START; clears the terminal, so only the one REPLAYED after it remains.
                Assert.Equal(1, Occurrences(tb.Text, "REPLAYED"));
                Assert.False(bOtherThread);
            }
            finally
            {
                form.Close();
                File.Delete(sLog);
            }
        }

        [Fact]
        public void Close_SendsModeC0_StopsTheReadingThread_AndClosesThePort()
        {
            Sniffer.Fresh();
            Device.AutoConnect();
            // Speed 1000 keeps the reader thread alive at the moment Close is called.
            Settings().IniWriteValue("GENERAL", "LOG_READ_SPEED", "1000");
            string sLog = Path.Combine(Path.GetTempPath(), "CanSniffLog_close.txt");
            File.WriteAllLines(sLog, new[] { "ROW 1", "ROW 2", "ROW 3" });
            using (Device device = new Device())
            {
                MainForm form = Sniffer.Start();
                SerialPort port = Sniffer.Get<SerialPort>(form, "_serialPort");
                Assert.True(port.IsOpen);
                Sniffer.Set(form, "StreamInFileName", sLog);
                Sniffer.Call(form, "LogReadClick");
                Thread reader = Sniffer.Get<Thread>(form, "ReadFileThr");
                Assert.True(reader.IsAlive);

                // The port is closed by the time Close returns, so MODE=C0 must have been written
                // before that. The reader thread must then end within 3 seconds.
                form.Close();
                Assert.False(port.IsOpen);
                Assert.True(reader.Join(3000));
                Assert.True(Sniffer.PumpUntil(() => device.Received.Contains("MODE=C0")));
            }
            File.Delete(sLog);
        }

        [Fact]
        public void GraphsPageDoubleClick_ShowsAndCopiesTheFirstCapture()
        {
            Sniffer.Fresh();
            MainForm form = Sniffer.Start();
            // The capture folder and its copy both sit under the form's AppPath.
            string sDir = form.AppPath() + "CAN_SNIFF";
            string sCopy = form.AppPath() + "CAN_SNIFF.bin";
            try
            {
                // The folder is removed so the first double-click finds no capture and shows no
                // message.
                if (Directory.Exists(sDir))
                {
                    Directory.Delete(sDir, true);
                }
                Assert.False(Sniffer.ShowsMessage(form, () => Sniffer.Call(form, "tab_VTCM_Sniffer_DoubleClick", null, EventArgs.Empty)));

                Directory.CreateDirectory(sDir);
                // Makes one capture file, whose three bytes are expected in CAN_SNIFF.bin along
                // with a message box.
                File.WriteAllBytes(Path.Combine(sDir, "run1.bin"), new byte[] { 1, 2, 3 });
                // Any old copy is deleted so the byte check reads the copy made by this call.
                File.Delete(sCopy);
                Assert.True(Sniffer.ShowsMessage(form, () => Sniffer.Call(form, "tab_VTCM_Sniffer_DoubleClick", null, EventArgs.Empty)));
                Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(sCopy));
            }
            finally
            {
                form.Close();
            }
        }
    }
}
