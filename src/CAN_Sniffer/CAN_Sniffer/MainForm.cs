using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using System.Text.RegularExpressions;

namespace VTCM_Manager
{
    /// <summary>
    /// Single form holding all UI, serial, parsing, logging and drawing state; timers and event
    /// handlers run on the UI thread, while the log replay thread reads form fields directly and
    /// marshals its ProcessMessage calls through Invoke.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// Enabled at startup with a 10 ms interval; its tick drives reading, parsing, dashboard
        /// refresh and the periodic terminal export.
        /// </summary>
        private System.Windows.Forms.Timer timerMainLoop;
        private System.Windows.Forms.Timer timerRefreshGraphs;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.ToolStripStatusLabel ssSpacer1;
        private System.Windows.Forms.OpenFileDialog openFD;
        private System.Windows.Forms.Timer timerRefreshModeData;
        /// <summary>
        /// Its Enabled flag is switched on and off by timerMainLoop_Tick and by the log read and
        /// write methods, following whether a port is open or a log is active.
        /// </summary>
        private System.Windows.Forms.Timer timerLogTicker;
        private System.Windows.Forms.TabPage tab_VTCM_Sniffer;
        private System.Windows.Forms.Button cmd_ClearCanFilters;
        private System.Windows.Forms.Button cmd_SetCanFilters;
        private System.Windows.Forms.Label lbl_CanMessageSelectios;
        private System.Windows.Forms.Label label6;
        /// <summary>
        /// Nine drawing panels map one-to-one to filter slots 0–8 and to cd1–cd9; panel n paints
        /// slot cd n.
        /// </summary>
        private DoubleBufferPanel panelCanMsgs_09;
        private DoubleBufferPanel panelCanMsgs_06;
        private DoubleBufferPanel panelCanMsgs_08;
        private DoubleBufferPanel panelCanMsgs_03;
        private DoubleBufferPanel panelCanMsgs_07;
        private DoubleBufferPanel panelCanMsgs_05;
        private DoubleBufferPanel panelCanMsgs_02;
        private DoubleBufferPanel panelCanMsgs_04;
        private DoubleBufferPanel panelCanMsgs_01;
        /// <summary>
        /// Hidden, sorted list of every message ID seen live or loaded from the ID file, in the
        /// six-character form prefix:ID such as "C1:1A0"; ProcessMessage uses its FindString
        /// lookups to detect IDs not yet recorded.
        /// </summary>
        private System.Windows.Forms.ListBox listBoxMsgs;
        private System.Windows.Forms.TabPage tab_VTCM_Terminal;
        private System.Windows.Forms.TextBox tbData;
        private System.Windows.Forms.TabControl tabControl1;
        /// <summary>
        /// Visible multi-select list holding only IDs whose two-character prefix matches sMode; its
        /// selection is what cmd_SetCanFilters_Click turns into the filter string.
        /// </summary>
        private System.Windows.Forms.ListBox listBoxMsgFltr;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem menuSerialPortRoot;
        private System.Windows.Forms.ToolStripMenuItem menuSerialPortConnect;
        private System.Windows.Forms.ToolStripMenuItem menuSerialPortDisconnect;
        private System.Windows.Forms.ToolStripMenuItem menuSerialPortAutoConnect;
        private System.Windows.Forms.ToolStripMenuItem menuAppSize;
        private System.Windows.Forms.ToolStripMenuItem menuAppSize50;
        private System.Windows.Forms.ToolStripMenuItem menuAppSize60;
        private System.Windows.Forms.ToolStripMenuItem menuAppSize70;
        private System.Windows.Forms.ToolStripMenuItem menuTerminalRoot;
        private System.Windows.Forms.ToolStripMenuItem menuSendRoot;
        private System.Windows.Forms.ToolStripTextBox menuSendTextBox;
        private System.Windows.Forms.ToolStripMenuItem menuTerminalClear;
        private System.Windows.Forms.ToolStripMenuItem rebootResetToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem menuModesRoot;
        private System.Windows.Forms.ToolStripMenuItem menuMode1;
        private System.Windows.Forms.ToolStripMenuItem menuMode2;
        private System.Windows.Forms.ToolStripMenuItem menuLogs;
        private System.Windows.Forms.ToolStripMenuItem menuLogsWriteOut;
        private System.Windows.Forms.ToolStripMenuItem menuLogsReadIn;
        private System.Windows.Forms.ToolStripMenuItem menuLogsReadIn_Again;
        private System.Windows.Forms.ToolStripTextBox menuSendTextBox1;
        private System.Windows.Forms.ToolStripMenuItem menuAppSize80;
        private System.Windows.Forms.ToolStripMenuItem menuAppSize85;
        private System.Windows.Forms.ToolStripMenuItem menuAppSize90;
        private System.Windows.Forms.ToolStripMenuItem menuAppSize95;
        private System.Windows.Forms.ToolStripMenuItem menuAppSize100;
        private System.Windows.Forms.ToolStripMenuItem menuAppSize105;
        private System.Windows.Forms.ToolStripMenuItem menuAppSize110;
        /// <summary>
        /// Enabled 1000 ms timer whose tick rebuilds and retries the port while it is closed.
        /// </summary>
        private System.Windows.Forms.Timer timerTicker;
        private System.Windows.Forms.ToolStripStatusLabel tsLabel1;
        private System.Windows.Forms.ToolStripMenuItem menuMode0;
        private System.Windows.Forms.Panel panel_MsgFltr;
        /// <summary>
        /// Shows the rows-per-second, append limit and appends-per-second figures, refreshed once
        /// per second by ProcessMessage.
        /// </summary>
        private System.Windows.Forms.ToolStripStatusLabel tsLabel2;

        static public RGB rgbm;
        static public RGB rgbs;
        static public RGB rgbc;
        #region VTCMGLOBALS

        static public string sColorMode = "RGBM";
        /// <summary>
        /// Static alias that UserInitialization points at tbData so the static sendMessage can
        /// print its not-open notice; until then it is an unparented TextBox.
        /// </summary>
        static public TextBox tb = new TextBox();
        public static strings Str = new strings();
        /// <summary>
        /// Static port used by sendMessage; SP_Initialization assigns it the same object as
        /// _serialPort, so replacing one without the other would send commands to a stale port.
        /// </summary>
        static public SerialPort sp = new SerialPort();
        /// <summary>
        /// Replaced in INI_Initialization with the settings file in the executable folder; every
        /// GENERAL key read or written by this form goes through it.
        /// </summary>
        static public IniFile vtcmIni = new IniFile("");
        /// <summary>
        /// Checked first by sendMessage; while false every outgoing command is dropped without any
        /// notice.
        /// </summary>
        static public bool bAllowSendMsg = true;
        /// <summary>
        /// Received lines not yet shown in tbData; ProcessMessage flushes it in one append when
        /// RowAppendCounter reaches RowAppendLimit.
        /// </summary>
        private string sTbDataAppend;
        /// <summary>
        /// Snapshot of port names from the last SetAvailablePorts call; bPortExists checks against
        /// this snapshot, not the live system list.
        /// </summary>
        string[] SerialPortNames;
        /// <summary>
        /// The port actually read and written; SP_Initialization replaces it with a new object on
        /// each call, including every timerTicker retry while the port is closed.
        /// </summary>
        SerialPort _serialPort;        

        private int logTicker = 0;
        private int logTicker2 = 0;
        private int logTickerDelta = 0;
        private int logTickerDeltaLast = 0;
        private Thread SerialPortThr;
        /// <summary>
        /// Makes RefreshDashboard send RESET exactly once, on the first tick that finds the static
        /// port open.
        /// </summary>
        private bool bRunStartUpDataFlush = true;
        private int MainLoopCount = 0;
        /// <summary>
        /// Target scale read from APP_SIZE; stays 1.00 when the ini value is missing or not
        /// numeric.
        /// </summary>
        double dAppSize = 1.00;
        /// <summary>
        /// Scale currently applied to the controls; adjustAppSize passes target divided by this to
        /// ResizeControls so changes don't compound, e.g. 1.0 to 0.8 multiplies by 0.8, then 0.8
        /// back to 1.0 multiplies by 1.25.
        /// </summary>
        double dAppSizeNow = 1.00;
        /// <summary>
        /// Last tab index seen; whenever it differs from the current selection the main loop
        /// advances the tab by one.
        /// </summary>
        private int nTabIndx = 0;
        /// <summary>
        /// Current mode tag, "C0", "C1" or "C2"; its two characters are compared with ID prefixes
        /// to fill the filter list, and a two-character MODE reply from the device overwrites it.
        /// </summary>
        private string sMode = "C0";
        /// <summary>
        /// Mode the filter list was last built for; RefreshDashboard rebuilds the list whenever
        /// sMode differs from it.
        /// </summary>
        private string sModeList = "C0";
        /// <summary>
        /// Lines processed since the terminal was last cleared; the main loop exports and clears
        /// once it exceeds RowCountXport.
        /// </summary>
        private int RowCount = 0;
        private int RowsPerSecCounter = 0;
        private int RowsPerSec = 0;
        private int RowAppendsPerSec = 0;
        private int RowAppendCounter = 0;
        /// <summary>
        /// Number of lines batched per text-box append: 1 below 100 lines per second, otherwise 10
        /// % of the rate, e.g. 450 lines per second gives 45, about ten appends a second.
        /// </summary>
        private int RowAppendLimit = 1;

        private int RowCountXport = 1000;

        #endregion // VTCMGLOBALS
        private int nAvailablePortCount = 0;
        private bool bConected2Mbed = false;
        private bool bSPConected = false;
        private bool bSetPort = false;
        private string sPort = "";
        private string scmd_ConnectText = "Connect";
        private bool b_spManagerPortStatus = false;
        /// <summary>
        /// Filter string sent to the device as one "F&lt;i&gt;[&lt;id&gt;]" entry per slot, ten
        /// characters each for six-character IDs; ProcessMessage divides an ID's match offset by
        /// ten to recover its slot.
        /// </summary>
        private string sCanMsgFilter = "";
        /// <summary>
        /// Readable form of the selected IDs, shown in lbl_CanMessageSelectios, e.g. " [C1:1A0]
        /// [C1:2B0]".
        /// </summary>
        private string sCanMsgFilterDisplay = "";
        Queue multiplesOfFive = new Queue();
        Queue messages = new Queue();
        /// <summary>
        /// Start of the current one-second window used to compute RowsPerSec.
        /// </summary>
        DateTime last_time = DateTime.Now;
        DateTime this_time = DateTime.Now;

        #region Logging
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Desktop path of the active write log; while empty Add2Log writes nothing.
        /// </summary>
        private string LogRunFileName = "";
        private string ReadLogDisplayName = "";
        private string WriteLogDisplayName = "";
        /// <summary>
        /// The caption doubles as state: "( Stop )" means writing is in progress, and IsLogWriting
        /// and LogWriting compare against this exact text, so changing the wording changes the
        /// logic.
        /// </summary>
        private string sLogWriteCommand = "Log Write ( Start )";
        /// <summary>
        /// Same caption-as-state rule for replay: "( Stop )" means a replay is running, and the
        /// replay thread loops only while it holds that value.
        /// </summary>
        private string sLogReadCommand = "Log Read ( Start )";
        /// <summary>
        /// File to replay; when empty, LogReadClick asks for one with the open dialog.
        /// </summary>
        private string StreamInFileName = "";
        /// <summary>
        /// Set by the replay thread once its file exists; RefreshDashboard shows Read Again only
        /// while it is non-empty.
        /// </summary>
        private string StreamInFileNameLast = "";
        /// <summary>
        /// Created unstarted in Log_Initialization so the IsAlive checks in ReadMessage and CleanUp
        /// work before any replay; LogReadClick replaces it on each start.
        /// </summary>
        private Thread ReadFileThr;
        /// <summary>
        /// Milliseconds slept between replayed lines, 25 by default; loaded from and saved back to
        /// LOG_READ_SPEED.
        /// </summary>
        private int nLogReadSpeed = 25;
        #endregion // Logging

        #region CANData
        private bool bGraphReset = false;
        private int nMonitorScale = 100;
        /// <summary>
        /// RefreshDashboard compares the first nine entries with DataVtcmMonitorLast and copies any
        /// changes across.
        /// </summary>
        private int[] DataVtcmMonitor = new int[20];
        private int[] DataVtcmMonitorLast = new int[20];
        private int[] DataVtcmSettings = new int[20];
        private int[] DataVtcmSettingsLast = new int[20];
        /// <summary>
        /// Snapshot of the latest filtered message for one slot: ID label, single-digit data length
        /// and hex payload; being a struct, assigning it to a cd field copies it.
        /// </summary>
        private struct CanData
        {
            /// <summary>
            /// Set on every store into a slot; RefreshDashboard repaints that slot's panel and
            /// clears the flag.
            /// </summary>
            public bool doRefresh;
            public string MsgID;
            public int DL;
            public string data;
        }
        /// <summary>
        /// Nine eight-entry char buffers; Graph_Initialization fills CanData1 and the panel 1
        /// double click changes it, while the panels themselves paint from cd1–cd9.
        /// </summary>
        char[] CanData1 = new char[8];
        char[] CanData2 = new char[8];
        char[] CanData3 = new char[8];
        char[] CanData4 = new char[8];
        char[] CanData5 = new char[8];
        char[] CanData6 = new char[8];
        char[] CanData7 = new char[8];
        char[] CanData8 = new char[8];
        char[] CanData9 = new char[8];
        /// <summary>
        /// Slots 0–8 for filtered messages; a default slot has null data, which CanMsgGraph leaves
        /// as a plain grey panel.
        /// </summary>
        CanData cd1;
        CanData cd2;
        CanData cd3;
        CanData cd4;
        CanData cd5;
        CanData cd6;
        CanData cd7;
        CanData cd8;
        CanData cd9;
        /// <summary>
        /// Font for the byte labels and ID caption drawn by CanMsgGraph.
        /// </summary>
        Font CanMsgFont = new Font("Arial", 11);
        #endregion // CANData
        /// <summary>
        /// Order matters: the ini must be loaded before the port reads PORT and AUTO_CONNECT,
        /// SP_Initialization creates the _serialPort that timers and RefreshDashboard dereference,
        /// Log_Initialization creates the ReadFileThr that ReadMessage checks, and
        /// UserInitialization needs tbData and the ini. Timer ticks only start once the message
        /// loop runs, after this returns.
        /// </summary>
        public MainForm()
        {
            InitializeComponent();
            INI_Initialization();
            SP_Initialization();
            Graph_Initialization();
            Log_Initialization();
            UserInitialization();
        }
        #region Utilities
        /// <summary>
        /// Turns on double-buffered user painting for the form itself so full redraws don't
        /// flicker; the graph panels are their own DoubleBufferPanel type.
        /// </summary>
        public void EnableDoubleBuffering()
        {
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            this.UpdateStyles();
        }
        /// <summary>
        /// Routes tb to the terminal, loads known IDs, applies the saved size, forces mode C1 and
        /// tells the device, then rebuilds the filter list for C1 and clears filters and slots.
        /// GetCanIDs runs twice: the first call fills the hidden list with the filter list matched
        /// to whatever sMode was then, the second refills the freshly cleared filter list for C1.
        /// </summary>
        private void UserInitialization()
        {
            Str = new strings();
            tb = tbData;
            GetCanIDs();
            // A missing or non-numeric APP_SIZE keeps dAppSize at 1.00; adjustAppSize writes the
            // value back either way.
            string sVal = vtcmIni.IniReadValue("GENERAL", "APP_SIZE");
            if (isNumeric(sVal, System.Globalization.NumberStyles.Float))
            {
                dAppSize = Convert.ToDouble(sVal);
            }
            adjustAppSize(dAppSize);
            //Modes MenuItems default = C1
            sMode = "C1";
            // If auto-connect has already opened the port the device receives this; otherwise
            // sendMessage prints the not-open notice in the terminal.
            sendMessage("MODE=" + sMode);

            listBoxMsgFltr.Items.Clear();
            GetCanIDs();
            // PerformClick runs cmd_ClearCanFilters_Click, which also clears the list selection,
            // empties the slots and sends an empty MSG_FLTRS= to the device.
            cmd_ClearCanFilters.PerformClick();
            sCanMsgFilter = "";
            sCanMsgFilterDisplay = "";
            ClearCanGraphData();

        }
        /// <summary>
        /// Sends C0, closes and disposes the port through CleanUp, then reruns user setup;
        /// reopening is left to timerTicker_Tick, which creates a fresh port while the old one is
        /// not open.
        /// </summary>
        private void ReInitialize()
        {
            CleanUp();
            UserInitialization();
        }
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            CleanUp();
        }
        /// <summary>
        /// Tells the device to stop with MODE=C0 before closing, clears the log file name so no
        /// further chunks are written, stops a running replay and releases the port.
        /// </summary>
        private void CleanUp()
        {
            // Written only if the port is still open at this point; otherwise the notice goes to
            // the terminal.
            sendMessage("MODE=C0");
            bConected2Mbed = false;
            LogRunFileName = "";
            // ReadFileThr is never null here because Log_Initialization creates it in the
            // constructor.
            if (ReadFileThr.IsAlive)
            {
                ReadFileThr.Abort();
            }
            if (_serialPort != null)
            {
                if (_serialPort.IsOpen)
                {
                    _serialPort.Close();
                    _serialPort.Dispose();
                }
            }
        }
        /// <summary>
        /// True only while _serialPort exists and is open.
        /// </summary>
        public bool IsReadingVehData()
        {
            bool Yn = false;
            if (_serialPort != null)
            {
                Yn = _serialPort.IsOpen;
            }
            return Yn;
        }
        /// <summary>
        /// Builds a desktop path from a base name and extension, optionally inserting a local
        /// timestamp in the form "_yyyy-MM-dd_(HH-mm-ss)" plus the AM/PM designator before the
        /// extension. It also stores the file name in WriteLogDisplayName as a side effect.
        /// </summary>
        public string GetDeskTopPath(string sFileName, string sFileExten, bool bAddTimeStamp)
        {
            string sflname = System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            if (bAddTimeStamp)
            {
                string DateTimeSr = "";
                // Quoted literals keep '-', '_', '(' and ')' from being read as format characters,
                // while HH gives a 24-hour hour alongside the tt designator.
                DateTimeSr = DateTime.Now.ToString("yyyy'-'MM'-'dd'_('HH'-'mm'-'ss')'tt");
                sFileName += "_" + DateTimeSr; // time capture of run...
                sFileName += sFileExten;
            }
            else
            {
                sFileName += sFileExten;                
            }
            // The extension is always appended above, so with any non-empty extension the name is
            // always added to the desktop folder.
            if (sFileName.Length > 0)
            {
                WriteLogDisplayName = sFileName;
                sflname += '\\' + sFileName;
            }
            return sflname;
        }
        /// <summary>
        /// Parses with the current culture, so decimal separators follow the Windows locale; values
        /// saved with ToString() use the same culture and therefore read back. A null string
        /// returns false.
        /// </summary>
        public bool isNumeric(string val, System.Globalization.NumberStyles NumberStyle)
        {
            Double result;
            return Double.TryParse(val, NumberStyle,
                System.Globalization.CultureInfo.CurrentCulture, out result);
        }
        /// <summary>
        /// Matches only a whole string of one or more hex digits: "0A" passes, while "0G", "0A "
        /// and "" fail.
        /// </summary>
        public bool IsHexStr(string test)
        {
            return Regex.IsMatch(test, @"\A\b[0-9a-fA-F]+\b\Z");
        }
        /// <summary>
        /// Parses with the default culture and styles; null, empty or non-numeric text gives false.
        /// </summary>
        public Boolean strIsNumber(string testVar)
        {
            double i = 0;
            if (double.TryParse(testVar, out i))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion // Utilities
        #region Form Methods

        #region Timers

        /// <summary>
        /// Runs every 10 ms on the UI thread: drain serial input, refresh menus and panels, advance
        /// the tab if nTabIndx no longer matches, export and clear the terminal once it grows past
        /// RowCountXport lines, and keep timerLogTicker running while any data source or log is
        /// active.
        /// </summary>
        private void timerMainLoop_Tick(object sender, EventArgs e)
        {
            // Wraps back to 0 at 10000 so the counter stays small.
            MainLoopCount++;

            if (MainLoopCount >= 10000)
                MainLoopCount = 0;

            ReadMessage();
            RefreshDashboard();

            if (nTabIndx != tabControl1.SelectedIndex)
                UpdateTabSelection();
            //Keep the Text Box from Hanging or beomming to large
            if (RowCount > RowCountXport)
            {
                // Export happens before the clear, so the terminal text is written to the log
                // (only while writing) before it is discarded.
                ProcessLogOut();
                ClearList();
            }

            // Recomputed every tick, so the timer follows the port and log state without the other
            // methods having to undo each other's settings.
            timerLogTicker.Enabled = IsReadingVehData() || IsLogReading() || IsLogWriting();
        }

        #endregion // Timers

        #endregion // Form Methods
        #region User Methods


        /// <summary>
        /// Advances to the next tab, wrapping at the end; with the two tabs here, index 1 goes to
        /// 0. Setting SelectedIndex raises SelectedIndexChanged, which stores the new index in
        /// nTabIndx, so the main loop stops advancing after one step.
        /// </summary>
        private void UpdateTabSelection()
        {
            int nIndx = tabControl1.SelectedIndex;
            nIndx++;
            if (nIndx == tabControl1.TabCount)
                nIndx = 0;
            tabControl1.SelectedIndex = nIndx;
            SetMonitorBars();
        }

        /// <summary>
        /// Keeps nTabIndx equal to the selection, so the main loop only moves the tab when other
        /// code changes nTabIndx.
        /// </summary>
        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            nTabIndx = tabControl1.SelectedIndex;
            SetMonitorBars();
        }

       
        /// <summary>
        /// Searches only the form's direct children, not controls nested in tabs or panels; returns
        /// null when nothing matches.
        /// </summary>
        private Control GetControlByName(string Name)
        {
            foreach (Control C in this.Controls)
                if (C.Name == Name)
                    return C;
            return null;
        }
        /// <summary>
        /// Same top-level, exact-name search as GetControlByName.
        /// </summary>
        private Control GetControlByName1(string Name)
        {
            foreach (Control C in this.Controls)
                if (C.Name == Name)
                    return C;
            return null;
        }
        /// <summary>
        /// Expects at least three tab pages, since it walks TabPages[2]; in the named list box it
        /// selects the first item starting with sVal unless already selected, and appends every
        /// visited control name to the terminal.
        /// </summary>
        private void listBoxSet(string lbName, string sVal)
        {
            string sName = "";
            foreach (Control C in tabControl1.TabPages[2].Controls)
            {
                sName += C.Name + '\n';
                if (C is ListBox)
                {
                    if (C.Name == lbName)
                    {
                        MessageBox.Show(C.Name);
                        int nInx=((ListBox)C).FindString(sVal);
                        if (nInx != -1 && nInx != ((ListBox)C).SelectedIndex)
                        {
                            ((ListBox)C).SetSelected(nInx, true);
                        }
                    }
                }
            }
            tbData.AppendText(sName);
            
        }

        /// <summary>
        /// Returns iVal as a whole percentage of the span iMax − iMin, truncated and capped at 100;
        /// iVal itself is not shifted by iMin. CanMsgGraph calls it as (0, 255, byte): 128 gives
        /// 128/255·100 = 50.19, so 50.
        /// </summary>
        private int GetPct(int iMin, int iMax, int iVal)
        {

            double dMod = ((double)iVal / (iMax - iMin)) * 100;
            dMod = (int)dMod;
            if (dMod > 100)
                return 100;
            return (int)dMod;
            
        }

        /// <summary>
        /// Shifts all three values up by |iMin| when iMin is negative so the range starts at zero,
        /// then returns the truncated percentage capped at 100; an empty or inverted range returns
        /// 0. Example (−50, 50, 0): shifted to (0, 100, 50), giving 50.
        /// </summary>
        private int GetPct_Dec(decimal iMin, decimal iMax, decimal iVal)
        {            
            decimal iPosPlus = 0;
            if (iMin < 0)
            {
                iPosPlus = Math.Abs(iMin);
            }
            iMin += iPosPlus;
            iMax += iPosPlus;
            iVal += iPosPlus;
            if (iMax - iMin <= 0)
            {
                return 0;
            }
            else
            {
                decimal dMod = (iVal / (iMax - iMin)) * 100;
                dMod = (int)dMod;
                if (dMod > 100)
                    return 100;
                return (int)dMod;
            }
        }
        /// <summary>
        /// Same shifting as GetPct_Dec but scaled to iScale instead of 100 and not capped. Example
        /// (−10, 10, 5, 1000): shifted to (0, 20, 15), giving 15/20·1000 = 750.
        /// </summary>
        private int GetPctScale_Dec(decimal iMin, decimal iMax, decimal iVal, int iScale)
        {
            decimal iPosPlus = 0;
            if (iMin < 0)
            {
                iPosPlus = Math.Abs(iMin);
            }
            iMin += iPosPlus;
            iMax += iPosPlus;
            iVal += iPosPlus;
            if (iMax - iMin <= 0)
            {
                return 0;
            }
            else
            {
                decimal dMod = (iVal / (iMax - iMin)) * iScale;
                dMod = (int)dMod;
                return (int)dMod;
            }
        }

        /// <summary>
        /// Converts a percentage back into an amount of the span, measured from zero rather than
        /// from iMin and truncated; 0 % returns 0. CanMsgGraph uses (0, 147, 50) for a 167-pixel
        /// panel and gets 73.5, truncated to 73.
        /// </summary>
        private int GetPctValue(int iMin, int iMax, int iPct)
        {
            if (iPct == 0)
                return 0;
            double dMod = iPct / 100.0;
            double ddMod = (iMax - iMin) * dMod;
            return (int)ddMod;

        }
        /// <summary>
        /// Maps a percentage onto iMin..iMax: 0 and 100 return the ends exactly, other values are
        /// computed on the shifted span, shifted back and clamped. Example (−50, 50, 25): span 100,
        /// 100·0.25 − 50 = −25.
        /// </summary>
        private decimal GetPctValue_Dec(decimal iMin, decimal iMax, decimal iPct)
        {
            if (iPct == 0)
                return iMin;
            if (iPct == 100)
                return iMax;
            decimal iPosPlus = 0;
            if (iMin < 0)
            {
                iPosPlus = Math.Abs(iMin);
            }
            iMin += iPosPlus;
            iMax += iPosPlus;

            // Decimal division, so 25 / 100 is 0.25 rather than integer 0.
            decimal dMod = iPct / 100;
            decimal dVal = ((iMax - iMin) * dMod)-iPosPlus;
            iMin -= iPosPlus;
            iMax -= iPosPlus;
            if (dVal > iMax)
                dVal = iMax;
            if (dVal < iMin)
                dVal = iMin;
            return dVal;
        }
        /// <summary>
        /// Maps iVal on a 0..iScale scale by multiplying it by the shifted maximum divided by
        /// iScale, then shifting back and clamping; 0 and 100 return the range ends whatever iScale
        /// is. Example (−50, 50, 25): shifted max 100, 100/100 = 1, 25·1 − 50 = −25.
        /// </summary>
        private decimal GetScaleValue_Dec(decimal iMin, decimal iMax, decimal iVal, int iScale=100)
        {
            if (iVal == 0)
                return iMin;
            if (iVal == 100)
                return iMax;
            decimal iPosPlus = 0;
            if (iMin < 0)
            {
                iPosPlus = Math.Abs(iMin);
            }
            iMin += iPosPlus;
            iMax += iPosPlus;

            decimal dMod = iMax / iScale;
            decimal dVal = (iVal * dMod) - iPosPlus;
            iMin -= iPosPlus;
            iMax -= iPosPlus;
            if (dVal > iMax)
                dVal = iMax;
            if (dVal < iMin)
                dVal = iMin;
            return dVal;
        }

        
        
        #endregion // UserMethods

        /// <summary>
        /// Each panel handler clears its panel to dark grey and draws its own slot; the later
        /// handlers repeat this with panel n and cd n.
        /// </summary>
        private void panel1CanMsgs_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            
            g.FillRectangle(Brushes.DimGray, 0, 0, panelCanMsgs_01.Width, panelCanMsgs_01.Height);
            CanMsgGraph(g, panelCanMsgs_01.Height, panelCanMsgs_01.Width, cd1);
            
        }

        private void panel2CanMsgs_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.FillRectangle(Brushes.DimGray, 0, 0, panelCanMsgs_02.Width, panelCanMsgs_02.Height);
            CanMsgGraph(g, panelCanMsgs_02.Height, panelCanMsgs_02.Width, cd2);
        }

        private void panel3CanMsgs_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.FillRectangle(Brushes.DimGray, 0, 0, panelCanMsgs_03.Width, panelCanMsgs_03.Height);
            CanMsgGraph(g, panelCanMsgs_03.Height, panelCanMsgs_03.Width, cd3);
        }

        private void panel4CanMsgs_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.FillRectangle(Brushes.DimGray, 0, 0, panelCanMsgs_04.Width, panelCanMsgs_04.Height);
            CanMsgGraph(g, panelCanMsgs_04.Height, panelCanMsgs_04.Width, cd4);
        }

        private void panel5CanMsgs_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.FillRectangle(Brushes.DimGray, 0, 0, panelCanMsgs_05.Width, panelCanMsgs_05.Height);
            CanMsgGraph(g, panelCanMsgs_05.Height, panelCanMsgs_05.Width, cd5);
        }

        private void panel6CanMsgs_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.FillRectangle(Brushes.DimGray, 0, 0, panelCanMsgs_06.Width, panelCanMsgs_06.Height);
            CanMsgGraph(g, panelCanMsgs_06.Height, panelCanMsgs_06.Width, cd6);
        }

        private void panel7CanMsgs_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.FillRectangle(Brushes.DimGray, 0, 0, panelCanMsgs_07.Width, panelCanMsgs_07.Height);
            CanMsgGraph(g, panelCanMsgs_07.Height, panelCanMsgs_07.Width, cd7);
        }

        private void panel8CanMsgs_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.FillRectangle(Brushes.DimGray, 0, 0, panelCanMsgs_08.Width, panelCanMsgs_08.Height);
            CanMsgGraph(g, panelCanMsgs_08.Height, panelCanMsgs_08.Width, cd8);
        }

        private void panel9CanMsgs_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.FillRectangle(Brushes.DimGray, 0, 0, panelCanMsgs_09.Width, panelCanMsgs_09.Height);
            CanMsgGraph(g, panelCanMsgs_09.Height, panelCanMsgs_09.Width, cd9);
        }

        /// <summary>
        /// Reports whether "C1:008" is among the selected items of the hidden list, then changes
        /// three CanData1 entries and repaints panel 1, which paints from cd1.
        /// </summary>
        private void panelCanMsgs_01_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            string sMsgID = "C1:008";
            int nPosition = listBoxMsgs.SelectedItems.IndexOf(sMsgID);
            if (nPosition > -1)
            {
                MessageBox.Show("YES Pos (" + nPosition + ")");
            }
            
            CanData1[2] = Convert.ToChar(150);
            CanData1[3] = Convert.ToChar(150);
            CanData1[4] = Convert.ToChar(150);

            panelCanMsgs_01.Refresh();
        }

        private void listBoxMsgs_MouseDoubleClick(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Dispatches on the clicked item's Tag: "Disconnect" closes the port, and "AutoConnect"
        /// flips the check and saves it as "True" or "False", the exact text SP_Initialization
        /// compares with. A disconnect lasts only until the next timerTicker tick when auto-connect
        /// is on and the saved port is present.
        /// </summary>
        private void menuSerialPortRoot_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (_serialPort != null && Convert.ToString(e.ClickedItem.Tag) == "Disconnect")
            {
                if (_serialPort.IsOpen)
                {
                    _serialPort.Close();
                }
            }
            if (Convert.ToString(e.ClickedItem.Tag) == "AutoConnect")
            {
                menuSerialPortAutoConnect.Checked = !menuSerialPortAutoConnect.Checked;
                vtcmIni.IniWriteValue("GENERAL", "AUTO_CONNECT", menuSerialPortAutoConnect.Checked.ToString());
            }
        }

        /// <summary>
        /// The clicked item's text is a port name added by SetAvailablePorts. Refuses to reconnect
        /// to the port already open, closes the current one, checks the name against the cached
        /// list and opens it; on success clears the terminal and sends PORT=&lt;name&gt;, whose
        /// &lt;PORT reply makes ProcessMessage save the name as the default.
        /// </summary>
        private void menuSerialPortConnect_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            sPort = e.ClickedItem.Text;
            if (_serialPort.IsOpen && sPort == _serialPort.PortName)
            {
                MessageBox.Show("Port ( " + _serialPort.PortName + " ) Is Already Connected!");                
                return;
            }
            _serialPort.Close();
            if (!bPortExists(sPort))
            {
                MessageBox.Show(sPort + " is not a valid Port to Connect To...");
                return;
            }
            _serialPort.PortName = sPort;
            // An open failure only shows a message; IsOpen stays false, so the clear and PORT
            // command below are skipped.
            try
            {
                _serialPort.Open();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Port ( " + sPort + " ) Could Not Be Opened!\n\n" + ex.Message);
            }
            if (_serialPort.IsOpen)
            {
                ClearList();                
                sendMessage("PORT=" + sPort);
            }
        }

        private void menuSerialPortRoot_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Clear and Send are matched by item name; any item with a Tag, such as Reboot / Reset
        /// tagged "RESET", also clears the terminal and sends the tag text as a command.
        /// </summary>
        private void menuTerminalRoot_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            switch (e.ClickedItem.Name)
            {
                case "menuTerminalClear":
                    ClearList();
                    break;
                case "menuSendRoot":
                    sendMessage(menuSendTextBox.Text);
                    break;
            }
            // Runs after the name switch, so an item with both a known name and a Tag does both
            // actions.
            if (e.ClickedItem.Tag != null)
            {
                ClearList();
                sendMessage(e.ClickedItem.Tag.ToString());
            }
        }

        private void menuTerminalRoot_Click(object sender, EventArgs e)
        {

        }

        private void menuModesRoot_Click(object sender, EventArgs e)
        {

        }

        private void menuTerminalRoot_MouseMove(object sender, MouseEventArgs e)
        {
            
        }

        private void menuMonitorRoot_MouseMove(object sender, MouseEventArgs e)
        {
            nTabIndx = 1;
        }

        private void menuSnifferRoot_MouseMove(object sender, MouseEventArgs e)
        {
            nTabIndx = 3;
        }

        /// <summary>
        /// Clears the terminal and sends a tagged item's Tag as a raw command.
        /// </summary>
        private void menuLogs_DropDownItemClicked_1(object sender, ToolStripItemClickedEventArgs e)
        {
            if (e.ClickedItem.Tag != null)
            {
                ClearList();
                sendMessage(e.ClickedItem.Tag.ToString());
            }
        }

        private void menuTerminalRoot_MouseEnter(object sender, EventArgs e)
        {
            menuTerminalRoot.ForeColor = Color.Blue;
        }

        private void menuTerminalRoot_MouseLeave(object sender, EventArgs e)
        {
            menuTerminalRoot.ForeColor = Color.Black;
        }

        /// <summary>
        /// Builds the filter from the first nine selected items in list order; two selections
        /// "C1:1A0" and "C1:2B0" give "F0[C1:1A0]F1[C1:2B0]" and " [C1:1A0] [C1:2B0]", and later
        /// selections are skipped. Slots are cleared first so no panel keeps data under the old
        /// slot mapping.
        /// </summary>
        private void cmd_SetCanFilters_Click(object sender, EventArgs e)
        {
            ClearCanGraphData();
            sCanMsgFilter = "";
            sCanMsgFilterDisplay = "";
            for (int i = 0; i < listBoxMsgFltr.SelectedItems.Count; i++)
            {
                if (i < 9)
                {
                    sCanMsgFilter = sCanMsgFilter + "F" + i.ToString() + "[" + listBoxMsgFltr.SelectedItems[i].ToString() + "]";
                }
                if (i < 9)
                {
                    sCanMsgFilterDisplay = sCanMsgFilterDisplay + " [" + listBoxMsgFltr.SelectedItems[i].ToString() + "]";
                }
            }
            sendMessage("MSG_FLTRS=" + sCanMsgFilter);
        }

        /// <summary>
        /// Clears the selection and both filter strings, blanks every slot and sends an empty
        /// MSG_FLTRS= so the device stops filtering.
        /// </summary>
        private void cmd_ClearCanFilters_Click(object sender, EventArgs e)
        {
            listBoxMsgFltr.SelectedItems.Clear();
            sCanMsgFilter = "";
            sCanMsgFilterDisplay = "";
            ClearCanGraphData();
            sendMessage("MSG_FLTRS=");
        }

        private void panelMonitorBar2_MouseUp(object sender, MouseEventArgs e)
        {
        }
        /// <summary>
        /// Among the form's direct children, disables each whose Tag text equals sTagVal and
        /// enables every other tagged control; untagged controls are left unchanged.
        /// </summary>
        private void LockControls(string sTagVal)
        {
            string sVal = "";
            string defTag = "";
            foreach (Control C in this.Controls)
            {
                if (C.Tag != null)
                {
                    defTag = C.Tag.ToString();
                    C.Enabled = (defTag != sTagVal);
                    if (defTag == sTagVal)
                    {
                        sVal += C.Name + "\r\n";
                    }
                }
                defTag = "";
            }
        }
        /// <summary>
        /// Behaves as a one-shot: the first tick disables the timer again.
        /// </summary>
        private void timerRefreshModeData_Tick(object sender, EventArgs e)
        {
            timerRefreshModeData.Enabled = false;
        }

        /// <summary>
        /// Because StreamInFileName is non-empty, LogReadClick skips the dialog and replays the
        /// previous file directly.
        /// </summary>
        private void menuLogsReadIn_Again_Click(object sender, EventArgs e)
        {
            StreamInFileName = StreamInFileNameLast;
            LogReadClick();
        }

        /// <summary>
        /// Shows the sender's name for the two named track bars and ignores any other sender.
        /// </summary>
        private void tbRAMP_0_Scroll(object sender, EventArgs e)
        {
            switch (((Control)sender).Name){
                case "tbRAMP_0":
                    MessageBox.Show("tbRAMP_0");
                    break;
                case "tbRAMP_1":
                    MessageBox.Show("tbRAMP_1");
                    break;

            }
        }

        private void tb_US_RPM_1_2_Validated(object sender, EventArgs e)
        {
        }

        private void tb_US_RPM_1_2_ValueChanged(object sender, EventArgs e)
        {
            MessageBox.Show("Test");
        }

        private void panelMonitorBarClick(object sender, MouseEventArgs e)
        {
            MessageBox.Show(e.Location.ToString());
        }
        /// <summary>
        /// Sizes the form from the tab control and filter panel bounds. With the designer layout,
        /// height is 33 + 39 + 685 = 757 and width is 828 + 4·12 + 118 = 994.
        /// </summary>
        private void ResizeMainForm(double dSize)
        {
            this.Height = (menuStrip1.Height + tabControl1.Top + tabControl1.Bottom);
            this.Width = (tabControl1.Width + tabControl1.Left * 4 + panel_MsgFltr.Width);

        }
        /// <summary>
        /// Multiplies each child's position, size and font by dSize and recurses into containers
        /// other than labels; since it scales current values, callers must pass a ratio. Integer
        /// truncation accumulates: a 251-pixel panel at 0.8 becomes 200, and at 1.25 back to 250.
        /// </summary>
        private void ResizeControls(Control Page, Color clr, double dSize)
        {
            foreach (Control C in Page.Controls)
            {
                int iTop = C.Top;
                int iLeft = C.Left;
                int iHeight = C.Height;
                int iWidth = C.Width;
                C.Top = (int)(iTop * dSize);
                C.Left = (int)(iLeft * dSize);
                C.Height = (int)(iHeight * dSize);
                C.Width = (int)(iWidth * dSize);
                C.Font = ChangeFontSize(C.Font, C.Font.Size * (float)dSize);

                // The empty statement makes labels skip recursion only; they have already been
                // scaled above.
                if (C is Label)
                    ;
                else if (C.Controls.Count > 0)
                {
                    ResizeControls(C, clr,dSize);
                }
            }
        }
        /// <summary>
        /// Returns the same Font instance when it is null or already the requested size; otherwise
        /// builds a new Font with the same face, style, unit, charset and vertical flag.
        /// </summary>
        public static Font ChangeFontSize(Font font, float fontSize)
        {
            if (font != null)
            {
                if (font.Size != fontSize)
                {
                    font = new Font(font.Name, fontSize, font.Style, font.Unit, font.GdiCharSet, font.GdiVerticalFont);
                }
            }
            return font;
        }

        /// <summary>
        /// The tag "C0", "C1" or "C2" becomes the mode and is sent to the device, then the filter
        /// list is refilled from the ID file for that prefix and filters are cleared on both sides.
        /// </summary>
        private void menuModeRoot_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (e.ClickedItem.Tag != null)
            {
                sMode = e.ClickedItem.Tag.ToString();
                sendMessage("MODE=" + sMode);

                listBoxMsgFltr.Items.Clear();
                GetCanIDs();
                cmd_ClearCanFilters.PerformClick();
                sCanMsgFilter = "";
                sCanMsgFilterDisplay = "";
                ClearCanGraphData();
            }
        }

        /// <summary>
        /// Selects the clicked item plus up to eight that follow, nine in all to match the slot
        /// count, applies them as filters and switches to tab 1, the graph page.
        /// </summary>
        private void listBoxMsgFltr_DoubleClick(object sender, EventArgs e)
        {
            if (listBoxMsgFltr.Items.Count <= 0 || listBoxMsgFltr.SelectedIndex < 0)
                return;
            int index = listBoxMsgFltr.SelectedIndex;
            for (int i = 0; i <= 8; i++)
            {
                if (index + i < listBoxMsgFltr.Items.Count)
                    listBoxMsgFltr.SetSelected(index + i, true);
            }
            cmd_SetCanFilters.PerformClick();
            tabControl1.SelectedIndex = 1;
        }

        /// <summary>
        /// While the port is closed, resets the counters and rebuilds the port with
        /// SP_Initialization(false), which only opens it when auto-connect is on and the saved port
        /// is listed; after a successful reopen the current mode is resent so the device resumes
        /// sending.
        /// </summary>
        private void timerTicker_Tick(object sender, EventArgs e)
        {
            //Keep an eye on the comm port and reconnect as necessary
            if (!_serialPort.IsOpen)
            {
                // Zeroing here keeps stale rates and the export threshold from carrying over into
                // the next connection.
                RowCount = RowsPerSecCounter = RowsPerSec = 0;
                SP_Initialization(false);
                if (_serialPort.IsOpen)
                {
                    menuModesRoot.PerformClick();
                    sendMessage("MODE=" + sMode);
                }
            }
        }
        /// <summary>
        /// LOG_OUT toggles writing; LOG_IN clears StreamInFileName so LogReadClick prompts for a
        /// file, or stops a replay already running.
        /// </summary>
        private void menuLogs_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (e.ClickedItem.Tag != null)
            {
                switch (e.ClickedItem.Tag.ToString())
                {
                    case "LOG_OUT":
                        LogWriteClick();
                        break;
                    case "LOG_IN":
                        StreamInFileName = "";
                        LogReadClick();
                        break;
                }                
            }
        }

        /// <summary>
        /// Rebuilds the port submenu each time the pointer enters Connect, so ports plugged in
        /// since the last scan appear.
        /// </summary>
        private void menuSerialPortConnect_MouseEnter(object sender, EventArgs e)
        {
            SetAvailablePorts();
        }
        /// <summary>
        /// Changes Size of the App
        /// </summary>
        /// <param name="nAdj"></param>
        private void adjustAppSize(double nAdj)
        {
            // Scales by new size over current size, e.g. 0.8 when going from 1.0 to 0.8, then
            // records the new size, resizes the form and saves APP_SIZE in current-culture format.
            ResizeControls(this, Color.Red, nAdj / dAppSizeNow);
            dAppSizeNow = nAdj;
            ResizeMainForm(nAdj + .01);
            vtcmIni.IniWriteValue("GENERAL", "APP_SIZE", nAdj.ToString());
        }

        /// <summary>
        /// Item tags hold scale factors such as ".85" or "1.1"; untagged or non-numeric items are
        /// ignored.
        /// </summary>
        private void menuAppSize_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (e.ClickedItem.Tag != null)
            {
                string sVal = e.ClickedItem.Tag.ToString();
                if (isNumeric(sVal, System.Globalization.NumberStyles.Float))
                {
                    adjustAppSize(Convert.ToDouble(sVal));
                }
            }
        }

        /// <summary>
        /// When a CAN_SNIFF folder exists beside the executable, shows the first *.bin file
        /// returned and copies it over CAN_SNIFF.bin in the executable folder; Directory.GetFiles
        /// does not guarantee an order.
        /// </summary>
        private void tab_VTCM_Sniffer_DoubleClick(object sender, EventArgs e)
        {
            if (!Directory.Exists(AppPath() + "CAN_SNIFF"))
            {
                return;
            }
            var logFiles = Directory.GetFiles(AppPath() + "CAN_SNIFF", "*.bin");
            if (logFiles.Length > 0)
            {
                MessageBox.Show(logFiles[0]);
                File.Copy(logFiles[0], AppPath() + "CAN_SNIFF.bin", true);
            }
        }

        /// <summary>
        /// Enter (character 13) sends the box text as a command, clearing the terminal first when
        /// it starts with "FV" in any case, and marks the key handled; the empty catch ignores any
        /// exception raised while sending.
        /// </summary>
        private void menuSendTextBox1_KeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {
                if (e.KeyChar == 13)
                {
                    if (menuSendTextBox1.Text.ToUpper().StartsWith("FV"))
                    {
                        ClearList();
                    }
                    sendMessage(menuSendTextBox1.Text);
                    e.Handled = true;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Enter performs a click on the Send menu item, the same action as clicking it with the
        /// mouse.
        /// </summary>
        private void menuSendTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == 13)
            {
                menuSendRoot.PerformClick();
                e.Handled = true;
            }
        }

        private void timerTerminal_Tick(object sender, EventArgs e)
        {

        }

        private void listBoxMsgFltr_MouseClick(object sender, MouseEventArgs e)
        {

        }

        /// <summary>
        /// A right-click applies the current selection as filters.
        /// </summary>
        private void listBoxMsgFltr_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                cmd_SetCanFilters.PerformClick();
            }
        }
        #region SP_Configure

        /// <summary>
        /// Creates a new port configured as 115200 baud, 8N1, 500 ms timeouts and "\n" line ends,
        /// points the static sp at it and refreshes the port list. It opens only when the saved
        /// PORT is listed and AUTO_CONNECT is "True"; an open failure is swallowed and the port
        /// stays closed. Passing false keeps the terminal text on timer reconnects.
        /// </summary>
        private void SP_Initialization(bool bClearList = true)
        {
            bConected2Mbed = false;
            _serialPort = new SerialPort();
            _serialPort.ReadTimeout = 500;
            _serialPort.WriteTimeout = 500;
            _serialPort.NewLine = "\n";
            _serialPort.BaudRate = 115200;
            _serialPort.StopBits = StopBits.One;
            _serialPort.DataBits = 8;
            _serialPort.Parity = Parity.None;
            sp = _serialPort;
            SetAvailablePorts();
            // An empty or missing PORT fails bPortExists's length check and ends setup with the
            // port closed.
            sPort = vtcmIni.IniReadValue("GENERAL", "PORT");
            if (!bPortExists(sPort))
                return;
            // The auto-connect check is only refreshed from the ini when the saved port exists;
            // otherwise it keeps its previous state.
            menuSerialPortAutoConnect.Checked = vtcmIni.IniReadValue("GENERAL", "AUTO_CONNECT") == "True";
            if (menuSerialPortAutoConnect.Checked && sPort.Length > 0 && bPortExists(sPort))
            {
                _serialPort.PortName = sPort;
                try
                {
                    _serialPort.Open();
                }
                catch (Exception)
                {
                    return;
                }
                // The startup call clears the terminal after a successful open, while timer
                // retries pass false to keep it.
                if (bClearList)
                {
                    ClearList();
                }
            }
        }
        /// <summary>
        /// Caches the names for bPortExists and rebuilds the Connect submenu with one plain item
        /// per port; clicks on those items reach menuSerialPortConnect_DropDownItemClicked.
        /// </summary>
        private void SetAvailablePorts()
        {
            SerialPortNames = SerialPort.GetPortNames();
            nAvailablePortCount = SerialPortNames.Count();
            menuSerialPortConnect.DropDownItems.Clear();
            foreach (string port in SerialPort.GetPortNames())
            {
                menuSerialPortConnect.DropDownItems.Add(port);
            }
        }

        /// <summary>
        /// Reconfigures the existing port, opens it if the name is listed, the port is closed and
        /// the name is not COM3, records the open state and sends REFRESH; an exception from Open
        /// propagates to the caller.
        /// </summary>
        private void AttemptSerialPortConnect(string sPort)
        {
            MessageBox.Show("AttemptSerialPortConnect");

            bConected2Mbed = false;
            if (_serialPort.IsOpen)
            {
                _serialPort.Close();
            }
            _serialPort.ReadTimeout = 500;
            _serialPort.WriteTimeout = 500;
            _serialPort.NewLine = "\n";
            _serialPort.BaudRate = 115200;
            _serialPort.StopBits = StopBits.One;
            _serialPort.DataBits = 8;
            _serialPort.Parity = Parity.None;
            bSetPort = true;
            if (bPortExists(sPort) && !_serialPort.IsOpen && sPort != "COM3")
            {
                _serialPort.PortName = sPort;
                _serialPort.Open();
            }

            b_spManagerPortStatus = _serialPort.IsOpen;

            sendMessage("REFRESH");
        }

        public bool SerialPortIsConnected()
        {
            if (_serialPort == null)
                return false;
            return _serialPort.IsOpen;
        }
        /// <summary>
        /// Creates and configures a port only when none exists; it does not open it.
        /// </summary>
        private void RunSerialPortThread()
        {
            if (_serialPort == null)
            {
                _serialPort = new SerialPort();
                _serialPort.ReadTimeout = 500;
                _serialPort.WriteTimeout = 500;
                _serialPort.NewLine = "\n";
                _serialPort.BaudRate = 115200;
                _serialPort.StopBits = StopBits.One;
                _serialPort.DataBits = 8;
                _serialPort.Parity = Parity.None;                
            }
        }
        /// <summary>
        /// Toggles scmd_ConnectText; on "Connect" it starts RunSerialPortThread on a new thread
        /// unless SerialPortThr is still alive, otherwise it calls it on the current thread.
        /// </summary>
        private void SerialPortClick()
        {
            if (scmd_ConnectText == "Connect")
            {
                if (SerialPortThr.IsAlive)
                {
                    return;
                }
                scmd_ConnectText = "Disconnect";
                SerialPortThr = new Thread(RunSerialPortThread);
                SerialPortThr.Start();
            }
            else
            {
                RunSerialPortThread();
            }
        }
        /// <summary>
        /// Passes the message to Str.GetAssignVal with "HELLO=" and ";"; a non-empty result marks
        /// the device found, echoes the message after a 500 ms pause on the calling thread and
        /// returns true.
        /// </summary>
        private bool mBedCheck(string sMsg)
        {
            string sHello = Str.GetAssignVal(sMsg, "HELLO=", false, ";");
            if (sHello.Length > 0)
            {
                bConected2Mbed = true;
                tbData.AppendText("VTCM Found On Port..." + sPort + "\n");
                Thread.Sleep(500);
                tbData.AppendText(sMsg);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Exact, case-sensitive match against the cached SerialPortNames; an empty name is false,
        /// and SetAvailablePorts must have run first so the array exists.
        /// </summary>
        public bool bPortExists(string sPortName)
        {
            bool bExists = false;
            if (sPortName.Length > 0)
            {
                for (int i = 0; i < SerialPortNames.Count(); i++)
                {
                    if (sPortName == SerialPortNames[i])
                    {
                        bExists = true;
                    }
                }
            }
            return bExists;
        }
        /// <summary>
        /// Drains whole lines while bytes are waiting. ReadLine can wait up to the 500 ms
        /// ReadTimeout when only part of a line has arrived, and any exception, that timeout
        /// included, ends the drain for this tick.
        /// </summary>
        private void ReadMessage()
        {
            string message;
            if (_serialPort == null)
            {
                // Zeroing here means RowCount resets on every tick while no port exists, including
                // during a replay.
                RowCount = 0;
                return;
            }
            if (_serialPort.IsOpen == false)
            {
                RowCount = 0;
                return;
            }

            try
            {
                while (_serialPort.BytesToRead > 0)
                {
                    message = _serialPort.ReadLine();
                    // While a replay thread is alive, live lines are read and dropped, so only
                    // replayed lines reach ProcessMessage.
                    if (!ReadFileThr.IsAlive && message.Length > 0)
                    {
                        ProcessMessage(message);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// True for strings of at least four characters starting with "C1" or "C2".
        /// </summary>
        private bool bMsgIsCanMsg(string sMsg)
        {
            if (sMsg.Length < 4)
                return false;
            string sVal = sMsg.Substring(0, 2);
            if (sVal == "C2" || sVal == "C1")
                return true;
            else
                return false;
        }

        #endregion

        delegate void ProcessMessageDelegate(string message);
        /// <summary>
        /// Runs on the UI thread for live lines and, through Invoke, for replayed ones. It batches
        /// the raw line for the terminal and updates the rate counters, then parses "KEY=VALUE;":
        /// for key C1 or C2 the first three value characters form an ID such as "C1:1A0", which is
        /// recorded if new and, when filtered, stored in its slot; other keys handle the &lt;PORT
        /// and MODE replies.
        /// </summary>
        private void ProcessMessage(string message)
        {
            sTbDataAppend += message + "\r\n";
            RowCount++;
            RowsPerSecCounter++;
            RowAppendCounter++;
            this_time = DateTime.Now;
            double delta_time = (this_time - last_time).TotalSeconds;
            // Once a second or more has passed since the window start, RowsPerSec is latched and
            // the append batch size is recomputed.
            if (delta_time >= 1.00)
            {
                last_time = this_time;
                RowsPerSec = RowsPerSecCounter;
                if (RowsPerSec < 100)
                {
                    RowAppendLimit = 1;
                }
                else
                {
                    // At 450 lines per second this gives 45, so the terminal is appended about ten
                    // times a second instead of 450.
                    RowAppendLimit = (int)(RowsPerSec * .1);
                }
                // Built from the counter before it is reset below, the same value just copied into
                // RowsPerSec.
                string sStatus = "  RowsPerSec=" + RowsPerSecCounter.ToString();
                sStatus += "  AppendsLimit=" + RowAppendLimit.ToString();
                sStatus += "  AppendsPerSec=" + RowAppendsPerSec.ToString();
                tsLabel2.Text = sStatus;
                RowAppendsPerSec = RowsPerSecCounter = 0;
            }
            // Lines wait in sTbDataAppend until the counter reaches the limit; with a limit of 1
            // every line is appended at once.
            if (RowAppendCounter >= RowAppendLimit)
            {
                RowAppendCounter = 0;
                RowAppendsPerSec++;
                tbData_AppendText(sTbDataAppend);
                sTbDataAppend = "";
            }
            // ReadLine with a "\n" NewLine leaves a trailing '\r' when the device sends CRLF, and
            // replay adds one; Trim removes it along with surrounding spaces, and every '>' is
            // stripped.
            string smsgfrom = message.Replace("\r\n", "").Trim();
            smsgfrom = smsgfrom.Replace(">", "").Trim();
            if (smsgfrom.Length == 0) { 
                return; 
            }

            // A REFRESH; or START; line marks the device as connected and clears the terminal,
            // including text appended just above.
            if (smsgfrom == "REFRESH;" || smsgfrom == "START;")
            {
                bConected2Mbed = true;
                ClearList();
            }
            // The search starts at index 1, so a leading '=' is never used as the split point; a
            // line without '=' after that is shown but not parsed.
            int iLastPos = smsgfrom.IndexOf("=",1);
            if (iLastPos <= 0)
            {
                return;
            }
            string sPreAmble = smsgfrom.Substring(0, iLastPos);
            // Appending ';' guarantees a terminator, so a value without one runs to the end of the
            // line. Example "C1=1A0 8 0102030405060708;" gives preamble "C1" and value "1A0 8
            // 0102030405060708".
            int iEndData = (smsgfrom + ";").IndexOf(";", iLastPos);
            if (iEndData <= 0)
            {
                return;
            }
            iLastPos += 1;
            string sVal = smsgfrom.Substring(iLastPos, iEndData - iLastPos);
            if ((sPreAmble == "C1" || sPreAmble == "C2") && sVal.Length >= 3)
            {
                // FindString is a case-insensitive prefix search, so "C1:1A0" matches any item
                // starting with that text.
                if (listBoxMsgs.Sorted == false)
                    listBoxMsgs.Sorted = true;
                sPreAmble = sPreAmble + ":" + sVal.Substring(0, 3);
                int nCanMsgIndex = listBoxMsgs.FindString(sPreAmble);
                if (nCanMsgIndex < 0)
                {
                    // IDs already loaded from the file or seen earlier are found above and not
                    // written again; new ones go to the lists and are appended to the ID file.
                    SetCanID(sPreAmble);
                }

                // With filter "F0[C1:1A0]F1[C1:2B0]", "C1:2B0" is found at offset 13 and 13/10 =
                // 1, so it fills slot 1; "C1:1A0" at offset 3 fills slot 0.
                int nCanFltrIndex = sCanMsgFilter.IndexOf(sPreAmble, 0);
                if (nCanFltrIndex > -1)
                {
                    nCanFltrIndex = nCanFltrIndex / 10;
                    SetCanGraphData(sPreAmble, sVal, nCanFltrIndex);
                }
            }
            else
            {
                bool bValFound = sVal.Length > 0;
                switch (sPreAmble)
                {
                    // Only '>' is stripped above, so the device's reply key keeps its '<'; it
                    // saves the port chosen from the menu as the default for auto-connect.
                    case "<PORT":
                        bConected2Mbed = true;
                        vtcmIni.IniWriteValue("GENERAL", "PORT", sPort);
                        break;
                    // A two-character value replaces sMode; RefreshDashboard then sees sMode
                    // differ from sModeList and rebuilds the filter list for the new prefix.
                    case "MODE":
                        if (bValFound &&
                            sVal.Length ==2 )
                        {
                            sMode = sVal;
                        }
                        break;
                }

            }
        }
        /// <summary>
        /// Strips commas, spaces and ';', reads the single digit at position 3 as the byte count
        /// and takes the rest as hex payload, storing nothing unless the payload has exactly twice
        /// that many characters. Example "1A0 8 0102030405060708" becomes "1A080102030405060708",
        /// giving 8 bytes and payload "0102030405060708"; index 0–8 picks cd1–cd9 and other indexes
        /// store nothing.
        /// </summary>
        private void SetCanGraphData(string sMsgID,string sVal, int Index){
            CanData _cd=new CanData();
            sVal = sVal.Replace(",","").Replace(" ","").Replace(";","");
            _cd.doRefresh = true;
            _cd.MsgID = sMsgID;
            if (sVal.Length < 5)
                return;
            // Only one digit is read, so the byte count can be 0–9 and a non-digit at this
            // position drops the message.
            if (strIsNumber(sVal.Substring(3, 1)))
            {
                _cd.DL = Convert.ToInt32(sVal.Substring(3, 1));
            }
            else
            {
                return;
            }
            _cd.data = sVal.Substring(4).Trim();
            // A payload that does not match the declared length, such as 14 characters for 8
            // bytes, is dropped and the slot keeps its previous data.
            if (_cd.data.Length != _cd.DL*2)
            {
                return;
            }
            switch (Index)
            {
                case 0:
                    cd1 = _cd;
                    break;
                case 1:
                    cd2 = _cd;
                    break;
                case 2:
                    cd3 = _cd;
                    break;
                case 3:
                    cd4 = _cd;
                    break;
                case 4:
                    cd5 = _cd;
                    break;
                case 5:
                    cd6 = _cd;
                    break;
                case 6:
                    cd7 = _cd;
                    break;
                case 7:
                    cd8 = _cd;
                    break;
                case 8:
                    cd9 = _cd;
                    break;
            }
        }
        /// <summary>
        /// Resets all nine slots to null data with doRefresh set, so the next RefreshDashboard
        /// repaints every panel as a plain grey background.
        /// </summary>
        private void ClearCanGraphData()
        {
            CanData _cd = new CanData();
            _cd.doRefresh = true;
            cd1 = cd2 = cd3 = cd4 = cd5 = cd6 = cd7 = cd8 = cd9 = _cd;
        }
        /// <summary>
        /// Adds the ID to the filter list only when its first two characters equal sMode; the ID
        /// must have at least two characters.
        /// </summary>
        private void SetFilterList(string sMsgID)
        {
            if (sMode == sMsgID.Substring(0, 2))
            {
                listBoxMsgFltr.Items.Add(sMsgID);
            }
        }
        /// <summary>
        /// 1. Add MessageID to CanMessage ListBox With checks and balances for valid IDs for that mode
        /// 2. Add MesageID to CanMessage file if not already there.
        /// </summary>
        /// <param name="sMsgID"></param>
        private void SetCanID(string sMsgID)
        {
            // Unseen IDs reach the lists first, then the file, so the hidden list's FindString
            // finds them on the very next line.
            Add2CanMsgList(sMsgID);
            //Add to file
            string sFilename = LocalFilePath("CAN_Sniffer_IDs.txt");
            // LocalFilePath always returns a non-empty path, so the ID file is always written:
            // created when absent, appended otherwise, and closed after each ID.
            if (sFilename.Length > 0)
            {
                StreamWriter streamWriter;
                if (!File.Exists(sFilename))
                {
                    streamWriter = new StreamWriter(sFilename);
                }
                else
                {
                    streamWriter = File.AppendText(sFilename);
                }
                streamWriter.WriteLine(sMsgID);
                streamWriter.Close();
            }
        }
        /// <summary>
        /// Reads each line of the ID file through Add2CanMsgList, which ignores lines that are not
        /// six characters and puts only those matching sMode in the filter list; a missing file
        /// returns early, leaving the lists and sModeList unchanged.
        /// </summary>
        private void GetCanIDs()
        {
            string sFilename = LocalFilePath("CAN_Sniffer_IDs.txt");
            if (sFilename.Length > 0)
            {
                if (!File.Exists(sFilename))
                {
                    return;
                }
                string line;
                StreamReader file = null;
                try
                {
                    
                    file = new StreamReader(sFilename);
                    while ((line = file.ReadLine()) != null)
                    {
                        Add2CanMsgList(line);
                    }
                }
                finally
                {
                    if (file != null)
                        file.Close();
                }
                // Recording the mode the list was built for stops RefreshDashboard from rebuilding
                // it again on the next tick.
                sModeList = sMode;
            }
        }

        /// <summary>
        /// Adds id + msg to the hidden list when the list is empty or, for a non-empty id, when no
        /// item starts with that text.
        /// </summary>
        private void UpdateCanMsgList(string id, string msg)
        {
            string sm = id + msg;
            if (listBoxMsgs.Items.Count==0)
            {
                Add2CanMsgList(sm);
                return;
            }
            if (id != string.Empty) //This if statement prevents null IDs from printing in the debug stream.
            {
                int itm = getCanMsgIndex(sm);
                if (itm != -1)
                {
                }
                else
                    Add2CanMsgList(sm);
            }
            
        }
        /// <summary>
        /// Creates and Sorts the DropDown and FilterList
        /// </summary>
        /// <param name="newText"></param>
        delegate void Add2CanMsgListDelegate(string newText);
        /// <summary>
        /// Ignores anything not exactly six characters, as in "C1:1A0". Adds to the sorted hidden
        /// list and, when the prefix equals sMode, to the sorted filter list; a call from another
        /// thread reruns the whole method on the UI thread through listBoxMsgs.Invoke and returns.
        /// </summary>
        private void Add2CanMsgList(string newText)
        {
            if (newText.Length != 6)
            {
                return;
            }
            // After the Invoke above returns, the rest of the method runs only on the UI thread,
            // so the filter list branch below normally takes its direct path.
            if (listBoxMsgs.InvokeRequired)
            {
                Add2CanMsgListDelegate d = new Add2CanMsgListDelegate(Add2CanMsgList);
                listBoxMsgs.Invoke(d, new object[] { newText });
                return;
            }
            
            else
            {
                listBoxMsgs.Items.Add(newText);
            }
            if (listBoxMsgFltr.InvokeRequired)
            {
                Add2CanMsgListDelegate d = new Add2CanMsgListDelegate(Add2CanMsgList);
                if (sMode == newText.Substring(0, 2))
                {
                    listBoxMsgFltr.Invoke(d, new object[] { newText });
                }
            }
            else
            {
                if (sMode == newText.Substring(0, 2))
                {
                    listBoxMsgFltr.Items.Add(newText);
                }
            }
        }

        delegate int GetCanListIndexDelegate(string id);
        /// <summary>
        /// Returns the index of the first item starting with id, or −1 when none, running the
        /// lookup on the UI thread when called from another thread.
        /// </summary>
        private int getCanMsgIndex(string id)
        {
            int nRes = 0;
            if (listBoxMsgs.InvokeRequired)
            {
                GetCanListIndexDelegate d = new GetCanListIndexDelegate(getCanMsgIndex);
                nRes = (int)listBoxMsgs.Invoke(d, new object[] { id });
            }
            else
            {
                nRes = listBoxMsgs.FindString(id);
            }
            return nRes;
        }

        delegate int GetCanListSelIndexDelegate(string id);
        /// <summary>
        /// Returns id's position among the selected items of the hidden list, or −1 when it is not
        /// selected, marshalled like getCanMsgIndex.
        /// </summary>
        private int getCanMsgSelIndex(string id)
        {
            int nRes = 0;
            if (listBoxMsgs.InvokeRequired)
            {
                GetCanListSelIndexDelegate d = new GetCanListSelIndexDelegate(getCanMsgSelIndex);
                nRes = (int)listBoxMsgs.Invoke(d, new object[] { id });
            }
            else
            {
                nRes = listBoxMsgs.SelectedItems.IndexOf(id);
            }
            return nRes;
        }

        /// <summary>
        /// Checked items turn dark red and unchecked ones dark slate grey; both get their text
        /// wrapped as "( text )", with an empty sText falling back to the item's current text.
        /// </summary>
        private void SetMenuStyle(ToolStripMenuItem menu, bool CheckedYN, string sText)
        {
            if (sText.Length == 0)
                sText = menu.Text;
            if (CheckedYN)
            {
                menu.Checked = true;
                menu.ForeColor = Color.DarkRed;
                menu.Text = "( " + sText + " )";
            }
            else
            {
                menu.Checked = false;
                menu.ForeColor = Color.DarkSlateGray;
                menu.Text = "( " + sText + " )";
            }
        }
        /// <summary>
        /// Runs every main-loop tick: one RESET after the port first opens, mode menu checks, a
        /// filter list rebuild when the mode changed, log and connection captions, the filter
        /// label, repaints of flagged panels, and bookkeeping of monitor values and log names.
        /// </summary>
        private void RefreshDashboard()
        {
            // Uses the static sp, which SP_Initialization keeps equal to _serialPort.
            if (bRunStartUpDataFlush && sp != null)
            {
                if (sp.IsOpen)
                {
                    sendMessage("RESET");
                    bRunStartUpDataFlush = false;
                }
            }

            // Exactly one mode item is checked when sMode is C0, C1 or C2; any other value leaves
            // all three unchecked.
            menuMode0.Checked = sMode == "C0";
            menuMode1.Checked = sMode == "C1";
            menuMode2.Checked = sMode == "C2";
            menuModesRoot.Text = "Mode ( " + sMode + " )";

            // Clearing filters first also blanks the slots and sends an empty filter to the
            // device, then the list is refilled from the ID file for the new prefix.
            if (sMode != sModeList)
            {
                cmd_ClearCanFilters.PerformClick();
                listBoxMsgFltr.Items.Clear();
                GetCanIDs();
                sModeList = sMode;
            }


            // Captions are derived from the caption-state strings every tick, so menus follow
            // state changes made on the replay thread.
            bool bWrite = LogWriting();
            bool bRead = LogReading();
            SetMenuStyle(menuLogsWriteOut, bWrite, sLogWriteCommand);
            SetMenuStyle(menuLogsReadIn, bRead , sLogReadCommand);
            string sText = "Logs:";
            if (bWrite)
            {
                sText += " *writing";
            }
            if (bRead)
            {
                sText += " *reading";
            }
            SetMenuStyle(menuLogs, bWrite|bRead, sText);            

            // _serialPort is never null here because the constructor runs SP_Initialization before
            // the first tick.
            if (_serialPort.IsOpen)
            {
                SetMenuStyle(menuSerialPortRoot, true, _serialPort.PortName);
                SetMenuStyle(menuSerialPortConnect, true, "Connected: " + _serialPort.PortName);
                SetMenuStyle(menuSerialPortDisconnect, false, "Disconnect");
            }
            else
            {
                SetMenuStyle(menuSerialPortRoot, false, "Not Connected:");
                SetMenuStyle(menuSerialPortConnect, false, "Connect");
                SetMenuStyle(menuSerialPortDisconnect, true, "Disconnected");
                if (bSPConected)
                {
                    SetAvailablePorts();
                }
                bSPConected = false;
            }
            if (menuSerialPortAutoConnect.Checked)
            {
                SetMenuStyle(menuSerialPortAutoConnect, true, "Auto-Connect ON");
            }
            else
            {
                SetMenuStyle(menuSerialPortAutoConnect, false, "Auto-Connect");
            }
            // Falls back to the prompt text whenever no filter is active.
            if (sCanMsgFilterDisplay.Length == 0)
            {
                lbl_CanMessageSelectios.Text = "Make Up to 9 Message Selections...";
            }
            else
            {
                lbl_CanMessageSelectios.Text = "CAN Filters: " + sCanMsgFilterDisplay;
            }

            // Refresh paints synchronously, and clearing the flag afterwards means each slot
            // redraws once per stored message rather than every tick; cd1 is a field, so the flag
            // is cleared in place.
            if (cd1.doRefresh)
            {
                panelCanMsgs_01.Refresh();
                cd1.doRefresh = false;
            }
            if (cd2.doRefresh)
            {
                panelCanMsgs_02.Refresh();
                cd2.doRefresh = false;
            }
            if (cd3.doRefresh)
            {
                panelCanMsgs_03.Refresh();
                cd3.doRefresh = false;
            }
            if (cd4.doRefresh)
            {
                panelCanMsgs_04.Refresh();
                cd4.doRefresh = false;
            }
            if (cd5.doRefresh)
            {
                panelCanMsgs_05.Refresh();
                cd5.doRefresh = false;
            }
            if (cd6.doRefresh)
            {
                panelCanMsgs_06.Refresh();
                cd6.doRefresh = false;
            }
            if (cd7.doRefresh)
            {
                panelCanMsgs_07.Refresh();
                cd7.doRefresh = false;
            }
            if (cd8.doRefresh)
            {
                panelCanMsgs_08.Refresh();
                cd8.doRefresh = false;
            }
            if (cd9.doRefresh)
            {
                panelCanMsgs_09.Refresh();
                cd9.doRefresh = false;
            }

            // Copies any changed entries among the first nine monitor values into
            // DataVtcmMonitorLast.
            bool bUpdate=false;
            int i = 0;
            for (i = 0; i < 9; i++)
            {
                if (DataVtcmMonitorLast[i] != DataVtcmMonitor[i])
                {
                    DataVtcmMonitorLast[i] = DataVtcmMonitor[i];
                    bUpdate = true;
                }
            }
            // Display names are cleared once their log is no longer active.
            if (!IsLogReading())
            {
                ReadLogDisplayName = "";
            }
            if (!IsLogWriting())
            {
                WriteLogDisplayName = "";
            }
            // Read Again appears only after a replay has opened a file.
            menuLogsReadIn_Again.Visible = StreamInFileNameLast.Length > 0;
        }

        /// <summary>
        /// Returns whether the two values differ.
        /// </summary>
        private bool DataHasChanged(int iVal1, int iVal2)
        {
            bool bChanged = (iVal1 != iVal2);
            if (bChanged)
            {
                iVal1 = iVal2;
            }
            return bChanged;
        }
        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The components container owns the timers created with it, so disposing it stops and
            // releases them.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.timerMainLoop = new System.Windows.Forms.Timer(this.components);
            this.timerRefreshGraphs = new System.Windows.Forms.Timer(this.components);
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.tsLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.tsLabel2 = new System.Windows.Forms.ToolStripStatusLabel();
            this.ssSpacer1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.openFD = new System.Windows.Forms.OpenFileDialog();
            this.timerRefreshModeData = new System.Windows.Forms.Timer(this.components);
            this.timerLogTicker = new System.Windows.Forms.Timer(this.components);
            this.tab_VTCM_Sniffer = new System.Windows.Forms.TabPage();
            this.lbl_CanMessageSelectios = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.panelCanMsgs_09 = new VTCM_Manager.DoubleBufferPanel();
            this.panelCanMsgs_06 = new VTCM_Manager.DoubleBufferPanel();
            this.panelCanMsgs_08 = new VTCM_Manager.DoubleBufferPanel();
            this.panelCanMsgs_03 = new VTCM_Manager.DoubleBufferPanel();
            this.panelCanMsgs_07 = new VTCM_Manager.DoubleBufferPanel();
            this.panelCanMsgs_05 = new VTCM_Manager.DoubleBufferPanel();
            this.panelCanMsgs_02 = new VTCM_Manager.DoubleBufferPanel();
            this.panelCanMsgs_04 = new VTCM_Manager.DoubleBufferPanel();
            this.panelCanMsgs_01 = new VTCM_Manager.DoubleBufferPanel();
            this.listBoxMsgFltr = new System.Windows.Forms.ListBox();
            this.cmd_ClearCanFilters = new System.Windows.Forms.Button();
            this.cmd_SetCanFilters = new System.Windows.Forms.Button();
            this.listBoxMsgs = new System.Windows.Forms.ListBox();
            this.tab_VTCM_Terminal = new System.Windows.Forms.TabPage();
            this.tbData = new System.Windows.Forms.TextBox();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.menuSerialPortRoot = new System.Windows.Forms.ToolStripMenuItem();
            this.menuSerialPortConnect = new System.Windows.Forms.ToolStripMenuItem();
            this.menuSerialPortDisconnect = new System.Windows.Forms.ToolStripMenuItem();
            this.menuSerialPortAutoConnect = new System.Windows.Forms.ToolStripMenuItem();
            this.menuAppSize = new System.Windows.Forms.ToolStripMenuItem();
            this.menuAppSize50 = new System.Windows.Forms.ToolStripMenuItem();
            this.menuAppSize60 = new System.Windows.Forms.ToolStripMenuItem();
            this.menuAppSize70 = new System.Windows.Forms.ToolStripMenuItem();
            this.menuAppSize80 = new System.Windows.Forms.ToolStripMenuItem();
            this.menuAppSize85 = new System.Windows.Forms.ToolStripMenuItem();
            this.menuAppSize90 = new System.Windows.Forms.ToolStripMenuItem();
            this.menuAppSize95 = new System.Windows.Forms.ToolStripMenuItem();
            this.menuAppSize100 = new System.Windows.Forms.ToolStripMenuItem();
            this.menuAppSize105 = new System.Windows.Forms.ToolStripMenuItem();
            this.menuAppSize110 = new System.Windows.Forms.ToolStripMenuItem();
            this.menuTerminalRoot = new System.Windows.Forms.ToolStripMenuItem();
            this.menuSendRoot = new System.Windows.Forms.ToolStripMenuItem();
            this.menuSendTextBox = new System.Windows.Forms.ToolStripTextBox();
            this.menuTerminalClear = new System.Windows.Forms.ToolStripMenuItem();
            this.rebootResetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuModesRoot = new System.Windows.Forms.ToolStripMenuItem();
            this.menuMode0 = new System.Windows.Forms.ToolStripMenuItem();
            this.menuMode1 = new System.Windows.Forms.ToolStripMenuItem();
            this.menuMode2 = new System.Windows.Forms.ToolStripMenuItem();
            this.menuLogs = new System.Windows.Forms.ToolStripMenuItem();
            this.menuLogsWriteOut = new System.Windows.Forms.ToolStripMenuItem();
            this.menuLogsReadIn = new System.Windows.Forms.ToolStripMenuItem();
            this.menuLogsReadIn_Again = new System.Windows.Forms.ToolStripMenuItem();
            this.menuSendTextBox1 = new System.Windows.Forms.ToolStripTextBox();
            this.timerTicker = new System.Windows.Forms.Timer(this.components);
            this.panel_MsgFltr = new System.Windows.Forms.Panel();
            this.statusStrip.SuspendLayout();
            this.tab_VTCM_Sniffer.SuspendLayout();
            this.tab_VTCM_Terminal.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            this.panel_MsgFltr.SuspendLayout();
            this.SuspendLayout();
            // 
            // timerMainLoop
            // 
            this.timerMainLoop.Enabled = true;
            this.timerMainLoop.Interval = 10;
            this.timerMainLoop.Tick += new System.EventHandler(this.timerMainLoop_Tick);
            // 
            // statusStrip
            // 
            this.statusStrip.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsLabel1,
            this.tsLabel2});
            this.statusStrip.Location = new System.Drawing.Point(0, 690);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Size = new System.Drawing.Size(959, 29);
            this.statusStrip.TabIndex = 33;
            this.statusStrip.Text = "statusStrip1";
            // 
            // tsLabel1
            // 
            this.tsLabel1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tsLabel1.ForeColor = System.Drawing.Color.Black;
            this.tsLabel1.Name = "tsLabel1";
            this.tsLabel1.Size = new System.Drawing.Size(25, 24);
            this.tsLabel1.Text = "    ";
            // 
            // tsLabel2
            // 
            this.tsLabel2.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tsLabel2.Name = "tsLabel2";
            this.tsLabel2.Size = new System.Drawing.Size(25, 24);
            this.tsLabel2.Text = "...";
            //
            // ssSpacer1
            //
            this.ssSpacer1.Name = "ssSpacer1";
            this.ssSpacer1.Size = new System.Drawing.Size(25, 17);
            this.ssSpacer1.Text = "      ";
            this.openFD.FileName = "openFileDialog1";
            // 
            // timerRefreshModeData
            // 
            this.timerRefreshModeData.Interval = 500;
            this.timerRefreshModeData.Tick += new System.EventHandler(this.timerRefreshModeData_Tick);
            // 
            // timerLogTicker
            // 
            this.timerLogTicker.Interval = 10;
            // 
            // tab_VTCM_Sniffer
            // 
            this.tab_VTCM_Sniffer.BackColor = System.Drawing.Color.Black;
            this.tab_VTCM_Sniffer.Controls.Add(this.lbl_CanMessageSelectios);
            this.tab_VTCM_Sniffer.Controls.Add(this.label6);
            this.tab_VTCM_Sniffer.Controls.Add(this.panelCanMsgs_09);
            this.tab_VTCM_Sniffer.Controls.Add(this.panelCanMsgs_06);
            this.tab_VTCM_Sniffer.Controls.Add(this.panelCanMsgs_08);
            this.tab_VTCM_Sniffer.Controls.Add(this.panelCanMsgs_03);
            this.tab_VTCM_Sniffer.Controls.Add(this.panelCanMsgs_07);
            this.tab_VTCM_Sniffer.Controls.Add(this.panelCanMsgs_05);
            this.tab_VTCM_Sniffer.Controls.Add(this.panelCanMsgs_02);
            this.tab_VTCM_Sniffer.Controls.Add(this.panelCanMsgs_04);
            this.tab_VTCM_Sniffer.Controls.Add(this.panelCanMsgs_01);
            this.tab_VTCM_Sniffer.Location = new System.Drawing.Point(4, 22);
            this.tab_VTCM_Sniffer.Name = "tab_VTCM_Sniffer";
            this.tab_VTCM_Sniffer.Padding = new System.Windows.Forms.Padding(3);
            this.tab_VTCM_Sniffer.Size = new System.Drawing.Size(820, 620);
            this.tab_VTCM_Sniffer.TabIndex = 4;
            this.tab_VTCM_Sniffer.Text = "CAN Data Graphs";
            this.tab_VTCM_Sniffer.DoubleClick += new System.EventHandler(this.tab_VTCM_Sniffer_DoubleClick);
            // 
            // lbl_CanMessageSelectios
            // 
            this.lbl_CanMessageSelectios.AutoSize = true;
            this.lbl_CanMessageSelectios.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbl_CanMessageSelectios.ForeColor = System.Drawing.Color.Lime;
            this.lbl_CanMessageSelectios.Location = new System.Drawing.Point(23, 8);
            this.lbl_CanMessageSelectios.Name = "lbl_CanMessageSelectios";
            this.lbl_CanMessageSelectios.Size = new System.Drawing.Size(199, 24);
            this.lbl_CanMessageSelectios.TabIndex = 21;
            this.lbl_CanMessageSelectios.Text = "Message Selections....";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(197, 2);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(35, 13);
            this.label6.TabIndex = 20;
            this.label6.Text = "label6";
            // 
            // panelCanMsgs_09
            // 
            this.panelCanMsgs_09.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this.panelCanMsgs_09.Location = new System.Drawing.Point(547, 414);
            this.panelCanMsgs_09.Name = "panelCanMsgs_09";
            this.panelCanMsgs_09.Size = new System.Drawing.Size(251, 183);
            this.panelCanMsgs_09.TabIndex = 19;
            this.panelCanMsgs_09.Paint += new System.Windows.Forms.PaintEventHandler(this.panel9CanMsgs_Paint);
            // 
            // panelCanMsgs_06
            // 
            this.panelCanMsgs_06.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this.panelCanMsgs_06.Location = new System.Drawing.Point(547, 222);
            this.panelCanMsgs_06.Name = "panelCanMsgs_06";
            this.panelCanMsgs_06.Size = new System.Drawing.Size(251, 183);
            this.panelCanMsgs_06.TabIndex = 16;
            this.panelCanMsgs_06.Paint += new System.Windows.Forms.PaintEventHandler(this.panel6CanMsgs_Paint);
            // 
            // panelCanMsgs_08
            // 
            this.panelCanMsgs_08.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this.panelCanMsgs_08.Location = new System.Drawing.Point(287, 414);
            this.panelCanMsgs_08.Name = "panelCanMsgs_08";
            this.panelCanMsgs_08.Size = new System.Drawing.Size(251, 183);
            this.panelCanMsgs_08.TabIndex = 18;
            this.panelCanMsgs_08.Paint += new System.Windows.Forms.PaintEventHandler(this.panel8CanMsgs_Paint);
            // 
            // panelCanMsgs_03
            // 
            this.panelCanMsgs_03.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this.panelCanMsgs_03.Location = new System.Drawing.Point(548, 45);
            this.panelCanMsgs_03.Name = "panelCanMsgs_03";
            this.panelCanMsgs_03.Size = new System.Drawing.Size(251, 166);
            this.panelCanMsgs_03.TabIndex = 13;
            this.panelCanMsgs_03.Paint += new System.Windows.Forms.PaintEventHandler(this.panel3CanMsgs_Paint);
            // 
            // panelCanMsgs_07
            // 
            this.panelCanMsgs_07.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this.panelCanMsgs_07.Location = new System.Drawing.Point(25, 414);
            this.panelCanMsgs_07.Name = "panelCanMsgs_07";
            this.panelCanMsgs_07.Size = new System.Drawing.Size(251, 183);
            this.panelCanMsgs_07.TabIndex = 17;
            this.panelCanMsgs_07.Paint += new System.Windows.Forms.PaintEventHandler(this.panel7CanMsgs_Paint);
            // 
            // panelCanMsgs_05
            // 
            this.panelCanMsgs_05.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this.panelCanMsgs_05.Location = new System.Drawing.Point(287, 222);
            this.panelCanMsgs_05.Name = "panelCanMsgs_05";
            this.panelCanMsgs_05.Size = new System.Drawing.Size(251, 183);
            this.panelCanMsgs_05.TabIndex = 15;
            this.panelCanMsgs_05.Paint += new System.Windows.Forms.PaintEventHandler(this.panel5CanMsgs_Paint);
            // 
            // panelCanMsgs_02
            // 
            this.panelCanMsgs_02.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this.panelCanMsgs_02.Location = new System.Drawing.Point(287, 45);
            this.panelCanMsgs_02.Name = "panelCanMsgs_02";
            this.panelCanMsgs_02.Size = new System.Drawing.Size(251, 166);
            this.panelCanMsgs_02.TabIndex = 12;
            this.panelCanMsgs_02.Paint += new System.Windows.Forms.PaintEventHandler(this.panel2CanMsgs_Paint);
            // 
            // panelCanMsgs_04
            // 
            this.panelCanMsgs_04.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this.panelCanMsgs_04.Location = new System.Drawing.Point(25, 222);
            this.panelCanMsgs_04.Name = "panelCanMsgs_04";
            this.panelCanMsgs_04.Size = new System.Drawing.Size(251, 183);
            this.panelCanMsgs_04.TabIndex = 14;
            this.panelCanMsgs_04.Paint += new System.Windows.Forms.PaintEventHandler(this.panel4CanMsgs_Paint);
            // 
            // panelCanMsgs_01
            // 
            this.panelCanMsgs_01.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this.panelCanMsgs_01.Location = new System.Drawing.Point(26, 45);
            this.panelCanMsgs_01.Name = "panelCanMsgs_01";
            this.panelCanMsgs_01.Size = new System.Drawing.Size(251, 167);
            this.panelCanMsgs_01.TabIndex = 11;
            this.panelCanMsgs_01.Paint += new System.Windows.Forms.PaintEventHandler(this.panel1CanMsgs_Paint);
            this.panelCanMsgs_01.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.panelCanMsgs_01_MouseDoubleClick);
            // 
            // listBoxMsgFltr
            // 
            this.listBoxMsgFltr.BackColor = System.Drawing.Color.Black;
            this.listBoxMsgFltr.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.listBoxMsgFltr.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.listBoxMsgFltr.ForeColor = System.Drawing.Color.Lime;
            this.listBoxMsgFltr.FormattingEnabled = true;
            this.listBoxMsgFltr.ItemHeight = 25;
            this.listBoxMsgFltr.Location = new System.Drawing.Point(7, 82);
            this.listBoxMsgFltr.Name = "listBoxMsgFltr";
            this.listBoxMsgFltr.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.listBoxMsgFltr.Size = new System.Drawing.Size(102, 525);
            this.listBoxMsgFltr.Sorted = true;
            this.listBoxMsgFltr.TabIndex = 24;
            this.listBoxMsgFltr.DoubleClick += new System.EventHandler(this.listBoxMsgFltr_DoubleClick);
            this.listBoxMsgFltr.MouseDown += new System.Windows.Forms.MouseEventHandler(this.listBoxMsgFltr_MouseDown);
            // 
            // cmd_ClearCanFilters
            // 
            this.cmd_ClearCanFilters.BackColor = System.Drawing.SystemColors.Control;
            this.cmd_ClearCanFilters.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmd_ClearCanFilters.ForeColor = System.Drawing.Color.Blue;
            this.cmd_ClearCanFilters.Location = new System.Drawing.Point(7, 8);
            this.cmd_ClearCanFilters.Name = "cmd_ClearCanFilters";
            this.cmd_ClearCanFilters.Size = new System.Drawing.Size(102, 31);
            this.cmd_ClearCanFilters.TabIndex = 23;
            this.cmd_ClearCanFilters.Text = "Clear Filters";
            this.cmd_ClearCanFilters.UseVisualStyleBackColor = false;
            this.cmd_ClearCanFilters.Click += new System.EventHandler(this.cmd_ClearCanFilters_Click);
            // 
            // cmd_SetCanFilters
            // 
            this.cmd_SetCanFilters.BackColor = System.Drawing.SystemColors.Control;
            this.cmd_SetCanFilters.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmd_SetCanFilters.ForeColor = System.Drawing.Color.Blue;
            this.cmd_SetCanFilters.Location = new System.Drawing.Point(7, 45);
            this.cmd_SetCanFilters.Name = "cmd_SetCanFilters";
            this.cmd_SetCanFilters.Size = new System.Drawing.Size(102, 31);
            this.cmd_SetCanFilters.TabIndex = 22;
            this.cmd_SetCanFilters.Text = "Set Filters";
            this.cmd_SetCanFilters.UseVisualStyleBackColor = false;
            this.cmd_SetCanFilters.Click += new System.EventHandler(this.cmd_SetCanFilters_Click);
            // 
            // listBoxMsgs
            // 
            this.listBoxMsgs.BackColor = System.Drawing.Color.Black;
            this.listBoxMsgs.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.listBoxMsgs.ForeColor = System.Drawing.Color.Lime;
            this.listBoxMsgs.FormattingEnabled = true;
            this.listBoxMsgs.ItemHeight = 25;
            this.listBoxMsgs.Location = new System.Drawing.Point(918, 165);
            this.listBoxMsgs.Name = "listBoxMsgs";
            this.listBoxMsgs.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.listBoxMsgs.Size = new System.Drawing.Size(21, 454);
            this.listBoxMsgs.Sorted = true;
            this.listBoxMsgs.TabIndex = 10;
            this.listBoxMsgs.Visible = false;
            this.listBoxMsgs.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listBoxMsgs_MouseDoubleClick);
            // 
            // tab_VTCM_Terminal
            // 
            this.tab_VTCM_Terminal.BackColor = System.Drawing.Color.Black;
            this.tab_VTCM_Terminal.Controls.Add(this.tbData);
            this.tab_VTCM_Terminal.Location = new System.Drawing.Point(4, 22);
            this.tab_VTCM_Terminal.Name = "tab_VTCM_Terminal";
            this.tab_VTCM_Terminal.Padding = new System.Windows.Forms.Padding(3);
            this.tab_VTCM_Terminal.Size = new System.Drawing.Size(820, 620);
            this.tab_VTCM_Terminal.TabIndex = 2;
            this.tab_VTCM_Terminal.Text = "Sniffer Terminal";
            // 
            // tbData
            // 
            this.tbData.BackColor = System.Drawing.Color.Black;
            this.tbData.Font = new System.Drawing.Font("Courier New", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbData.ForeColor = System.Drawing.Color.Lime;
            this.tbData.Location = new System.Drawing.Point(2, 5);
            this.tbData.Multiline = true;
            this.tbData.Name = "tbData";
            this.tbData.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tbData.Size = new System.Drawing.Size(812, 607);
            this.tbData.TabIndex = 13;
            this.tbData.TabStop = false;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tab_VTCM_Terminal);
            this.tabControl1.Controls.Add(this.tab_VTCM_Sniffer);
            this.tabControl1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabControl1.Location = new System.Drawing.Point(12, 39);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(828, 646);
            this.tabControl1.TabIndex = 31;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // menuStrip1
            // 
            this.menuStrip1.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuSerialPortRoot,
            this.menuTerminalRoot,
            this.menuModesRoot,
            this.menuLogs,
            this.menuSendTextBox1});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(959, 33);
            this.menuStrip1.TabIndex = 34;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // menuSerialPortRoot
            // 
            this.menuSerialPortRoot.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuSerialPortConnect,
            this.menuSerialPortDisconnect,
            this.menuSerialPortAutoConnect,
            this.menuAppSize});
            this.menuSerialPortRoot.Name = "menuSerialPortRoot";
            this.menuSerialPortRoot.Size = new System.Drawing.Size(133, 29);
            this.menuSerialPortRoot.Text = "Connection";
            this.menuSerialPortRoot.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.menuSerialPortRoot_DropDownItemClicked);
            this.menuSerialPortRoot.Click += new System.EventHandler(this.menuSerialPortRoot_Click);
            // 
            // menuSerialPortConnect
            // 
            this.menuSerialPortConnect.Checked = true;
            this.menuSerialPortConnect.CheckState = System.Windows.Forms.CheckState.Checked;
            this.menuSerialPortConnect.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.menuSerialPortConnect.ForeColor = System.Drawing.Color.Black;
            this.menuSerialPortConnect.Name = "menuSerialPortConnect";
            this.menuSerialPortConnect.Size = new System.Drawing.Size(214, 30);
            this.menuSerialPortConnect.Tag = "Connect";
            this.menuSerialPortConnect.Text = "Connect";
            this.menuSerialPortConnect.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.menuSerialPortConnect_DropDownItemClicked);
            this.menuSerialPortConnect.MouseEnter += new System.EventHandler(this.menuSerialPortConnect_MouseEnter);
            // 
            // menuSerialPortDisconnect
            // 
            this.menuSerialPortDisconnect.Name = "menuSerialPortDisconnect";
            this.menuSerialPortDisconnect.Size = new System.Drawing.Size(214, 30);
            this.menuSerialPortDisconnect.Tag = "Disconnect";
            this.menuSerialPortDisconnect.Text = "Disconnect";
            // 
            // menuSerialPortAutoConnect
            // 
            this.menuSerialPortAutoConnect.Checked = true;
            this.menuSerialPortAutoConnect.CheckState = System.Windows.Forms.CheckState.Checked;
            this.menuSerialPortAutoConnect.Name = "menuSerialPortAutoConnect";
            this.menuSerialPortAutoConnect.Size = new System.Drawing.Size(214, 30);
            this.menuSerialPortAutoConnect.Tag = "AutoConnect";
            this.menuSerialPortAutoConnect.Text = "Auto Connect";
            // 
            // menuAppSize
            // 
            this.menuAppSize.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuAppSize50,
            this.menuAppSize60,
            this.menuAppSize70,
            this.menuAppSize80,
            this.menuAppSize85,
            this.menuAppSize90,
            this.menuAppSize95,
            this.menuAppSize100,
            this.menuAppSize105,
            this.menuAppSize110});
            this.menuAppSize.Name = "menuAppSize";
            this.menuAppSize.Size = new System.Drawing.Size(214, 30);
            this.menuAppSize.Text = "App Size";
            this.menuAppSize.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.menuAppSize_DropDownItemClicked);
            // 
            // menuAppSize50
            // 
            this.menuAppSize50.Name = "menuAppSize50";
            this.menuAppSize50.Size = new System.Drawing.Size(139, 30);
            this.menuAppSize50.Tag = ".5";
            this.menuAppSize50.Text = "50%";
            // 
            // menuAppSize60
            // 
            this.menuAppSize60.Name = "menuAppSize60";
            this.menuAppSize60.Size = new System.Drawing.Size(139, 30);
            this.menuAppSize60.Tag = ".6";
            this.menuAppSize60.Text = "60%";
            // 
            // menuAppSize70
            // 
            this.menuAppSize70.Name = "menuAppSize70";
            this.menuAppSize70.Size = new System.Drawing.Size(139, 30);
            this.menuAppSize70.Tag = ".7";
            this.menuAppSize70.Text = "70%";
            // 
            // menuAppSize80
            // 
            this.menuAppSize80.Name = "menuAppSize80";
            this.menuAppSize80.Size = new System.Drawing.Size(139, 30);
            this.menuAppSize80.Tag = ".8";
            this.menuAppSize80.Text = "80%";
            // 
            // menuAppSize85
            // 
            this.menuAppSize85.Name = "menuAppSize85";
            this.menuAppSize85.Size = new System.Drawing.Size(139, 30);
            this.menuAppSize85.Tag = ".85";
            this.menuAppSize85.Text = "85%";
            // 
            // menuAppSize90
            // 
            this.menuAppSize90.Name = "menuAppSize90";
            this.menuAppSize90.Size = new System.Drawing.Size(139, 30);
            this.menuAppSize90.Tag = ".9";
            this.menuAppSize90.Text = "90%";
            // 
            // menuAppSize95
            // 
            this.menuAppSize95.Name = "menuAppSize95";
            this.menuAppSize95.Size = new System.Drawing.Size(139, 30);
            this.menuAppSize95.Tag = ".95";
            this.menuAppSize95.Text = "95%";
            // 
            // menuAppSize100
            // 
            this.menuAppSize100.Name = "menuAppSize100";
            this.menuAppSize100.Size = new System.Drawing.Size(139, 30);
            this.menuAppSize100.Tag = "1";
            this.menuAppSize100.Text = "100%";
            // 
            // menuAppSize105
            // 
            this.menuAppSize105.Name = "menuAppSize105";
            this.menuAppSize105.Size = new System.Drawing.Size(139, 30);
            this.menuAppSize105.Tag = "1.05";
            this.menuAppSize105.Text = "105%";
            // 
            // menuAppSize110
            // 
            this.menuAppSize110.Name = "menuAppSize110";
            this.menuAppSize110.Size = new System.Drawing.Size(139, 30);
            this.menuAppSize110.Tag = "1.1";
            this.menuAppSize110.Text = "110%";
            // 
            // menuTerminalRoot
            // 
            this.menuTerminalRoot.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuSendRoot,
            this.menuTerminalClear,
            this.rebootResetToolStripMenuItem});
            this.menuTerminalRoot.Name = "menuTerminalRoot";
            this.menuTerminalRoot.Size = new System.Drawing.Size(107, 29);
            this.menuTerminalRoot.Text = "Terminal";
            this.menuTerminalRoot.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.menuTerminalRoot_DropDownItemClicked);
            this.menuTerminalRoot.Click += new System.EventHandler(this.menuTerminalRoot_Click);
            this.menuTerminalRoot.MouseEnter += new System.EventHandler(this.menuTerminalRoot_MouseEnter);
            this.menuTerminalRoot.MouseLeave += new System.EventHandler(this.menuTerminalRoot_MouseLeave);
            this.menuTerminalRoot.MouseMove += new System.Windows.Forms.MouseEventHandler(this.menuTerminalRoot_MouseMove);
            // 
            // menuSendRoot
            // 
            this.menuSendRoot.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuSendTextBox});
            this.menuSendRoot.Name = "menuSendRoot";
            this.menuSendRoot.Size = new System.Drawing.Size(227, 30);
            this.menuSendRoot.Text = "Send";
            // 
            // menuSendTextBox
            // 
            this.menuSendTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.menuSendTextBox.Name = "menuSendTextBox";
            this.menuSendTextBox.Size = new System.Drawing.Size(100, 26);
            this.menuSendTextBox.Text = "V?";
            this.menuSendTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.menuSendTextBox_KeyPress);
            // 
            // menuTerminalClear
            // 
            this.menuTerminalClear.Name = "menuTerminalClear";
            this.menuTerminalClear.Size = new System.Drawing.Size(227, 30);
            this.menuTerminalClear.Text = "Clear Screen";
            // 
            // rebootResetToolStripMenuItem
            // 
            this.rebootResetToolStripMenuItem.Name = "rebootResetToolStripMenuItem";
            this.rebootResetToolStripMenuItem.Size = new System.Drawing.Size(227, 30);
            this.rebootResetToolStripMenuItem.Tag = "RESET";
            this.rebootResetToolStripMenuItem.Text = "Reboot / Reset";
            // 
            // menuModesRoot
            // 
            this.menuModesRoot.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuMode0,
            this.menuMode1,
            this.menuMode2});
            this.menuModesRoot.Name = "menuModesRoot";
            this.menuModesRoot.Size = new System.Drawing.Size(89, 29);
            this.menuModesRoot.Text = "Modes";
            this.menuModesRoot.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.menuModeRoot_DropDownItemClicked);
            this.menuModesRoot.Click += new System.EventHandler(this.menuModesRoot_Click);
            // 
            // menuMode0
            // 
            this.menuMode0.Name = "menuMode0";
            this.menuMode0.Size = new System.Drawing.Size(140, 30);
            this.menuMode0.Tag = "C0";
            this.menuMode0.Text = "OFF";
            // 
            // menuMode1
            // 
            this.menuMode1.Name = "menuMode1";
            this.menuMode1.Size = new System.Drawing.Size(140, 30);
            this.menuMode1.Tag = "C1";
            this.menuMode1.Text = "CAN1";
            // 
            // menuMode2
            // 
            this.menuMode2.Name = "menuMode2";
            this.menuMode2.Size = new System.Drawing.Size(140, 30);
            this.menuMode2.Tag = "C2";
            this.menuMode2.Text = "CAN2";
            // 
            // menuLogs
            // 
            this.menuLogs.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuLogsWriteOut,
            this.menuLogsReadIn});
            this.menuLogs.Name = "menuLogs";
            this.menuLogs.Size = new System.Drawing.Size(101, 29);
            this.menuLogs.Text = "Logging";
            this.menuLogs.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.menuLogs_DropDownItemClicked);
            // 
            // menuLogsWriteOut
            // 
            this.menuLogsWriteOut.Name = "menuLogsWriteOut";
            this.menuLogsWriteOut.Size = new System.Drawing.Size(254, 30);
            this.menuLogsWriteOut.Tag = "LOG_OUT";
            this.menuLogsWriteOut.Text = "Log Write ( Start )";
            // 
            // menuLogsReadIn
            // 
            this.menuLogsReadIn.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuLogsReadIn_Again});
            this.menuLogsReadIn.Name = "menuLogsReadIn";
            this.menuLogsReadIn.Size = new System.Drawing.Size(254, 30);
            this.menuLogsReadIn.Tag = "LOG_IN";
            this.menuLogsReadIn.Text = "Log Read ( Start )";
            // 
            // menuLogsReadIn_Again
            // 
            this.menuLogsReadIn_Again.Name = "menuLogsReadIn_Again";
            this.menuLogsReadIn_Again.Size = new System.Drawing.Size(220, 30);
            this.menuLogsReadIn_Again.Text = "Read Again....";
            this.menuLogsReadIn_Again.Click += new System.EventHandler(this.menuLogsReadIn_Again_Click);
            // 
            // menuSendTextBox1
            // 
            this.menuSendTextBox1.Name = "menuSendTextBox1";
            this.menuSendTextBox1.Size = new System.Drawing.Size(100, 29);
            this.menuSendTextBox1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.menuSendTextBox1_KeyPress);
            // 
            // timerTicker
            // 
            this.timerTicker.Enabled = true;
            this.timerTicker.Interval = 1000;
            this.timerTicker.Tick += new System.EventHandler(this.timerTicker_Tick);
            // 
            // panel_MsgFltr
            // 
            this.panel_MsgFltr.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.panel_MsgFltr.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel_MsgFltr.Controls.Add(this.listBoxMsgFltr);
            this.panel_MsgFltr.Controls.Add(this.cmd_ClearCanFilters);
            this.panel_MsgFltr.Controls.Add(this.cmd_SetCanFilters);
            this.panel_MsgFltr.Location = new System.Drawing.Point(837, 59);
            this.panel_MsgFltr.Name = "panel_MsgFltr";
            this.panel_MsgFltr.Size = new System.Drawing.Size(118, 626);
            this.panel_MsgFltr.TabIndex = 35;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(959, 719);
            this.Controls.Add(this.menuStrip1);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.panel_MsgFltr);
            this.Controls.Add(this.listBoxMsgs);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "VTCM CAN Sniffer";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.tab_VTCM_Sniffer.ResumeLayout(false);
            this.tab_VTCM_Sniffer.PerformLayout();
            this.tab_VTCM_Terminal.ResumeLayout(false);
            this.tab_VTCM_Terminal.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.panel_MsgFltr.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #region Logging

        /// <summary>
        /// Creates the replay thread unstarted so IsAlive can be queried before any replay; a
        /// numeric LOG_READ_SPEED overrides the 25 ms default.
        /// </summary>
        private void Log_Initialization()
        {
            ReadFileThr = new Thread(ReadFileIn);
            string sVal = vtcmIni.IniReadValue("GENERAL", "LOG_READ_SPEED");
            if (strIsNumber(sVal))
            {
                nLogReadSpeed = Convert.ToInt32(sVal);
            }
        }
        /// <summary>
        /// Start sends "flush", picks a timestamped desktop file and marks writing; text is written
        /// when the terminal passes RowCountXport lines or when writing stops. Stop appends the
        /// current terminal text, then clears the file name so later Add2Log calls write nothing.
        /// </summary>
        protected void LogWriteClick()
        {
            if (sLogWriteCommand == "Log Write ( Start )")
            {
                // Sent before the caption changes, so it goes out whether or not the port is open.
                sendMessage("flush");
                sLogWriteCommand = "Log Write ( Stop )";
                LogRunFileName = GetDeskTopPath("CanSniffLog", ".txt", true);
                logTicker = 0;
                timerLogTicker.Enabled = true;
            }
            else
            {
                sLogWriteCommand = "Log Write ( Start )";
                // Written before LogRunFileName is cleared; after that Add2Log would ignore the
                // text.
                Add2Log(tbData.Text);
                Thread.Sleep(10);
                LogRunFileName = "";
                logTicker = 0;
                timerLogTicker.Enabled = false;
            }
        }
        /// <summary>
        /// Only while writing, dumps the whole terminal text; the main loop calls it just before
        /// clearing the terminal, so each chunk is written once.
        /// </summary>
        protected void ProcessLogOut()
        {
            if (sLogWriteCommand == "Log Write ( Stop )")
            {
                Add2Log(tbData.Text);
            }
        }
        /// <summary>
        /// Opens, appends and closes the file on every call; nothing happens while LogRunFileName
        /// is empty.
        /// </summary>
        private void Add2Log(string sText)
        {
            if (LogRunFileName.Length > 0)
            {

                StreamWriter streamWriter;
                if (!File.Exists(LogRunFileName))
                {
                    streamWriter = new StreamWriter(LogRunFileName);
                }
                else
                {
                    streamWriter = File.AppendText(LogRunFileName);
                }
                // WriteLine plus the explicit CRLF leaves a blank line after each chunk.
                streamWriter.WriteLine(sText + "\r\n");
                streamWriter.Close();
            }
        }
        /// <summary>
        /// Same caption test as LogReading.
        /// </summary>
        public bool IsLogReading()
        {
            return (sLogReadCommand == "Log Read ( Stop )");
        }
        /// <summary>
        /// Same caption test as LogWriting.
        /// </summary>
        public bool IsLogWriting()
        {
            return (sLogWriteCommand == "Log Write ( Stop )");
        }
        /// <summary>
        /// Resets counters and the batch size and clears the terminal; lines still held in
        /// sTbDataAppend are appended with the next batch.
        /// </summary>
        private void ClearList()
        {
            RowCount = RowsPerSecCounter = RowsPerSec = 0;
            RowAppendLimit = 1;
            tbData.Clear();
        }
        private void cmd_Clear_Click(object sender, EventArgs e)
        {
            ClearList();
        }
        #endregion // Logging

        /// <summary>
        /// Plain red, green and blue integer triple used by the static rgbm, rgbs and rgbc fields.
        /// </summary>
        public struct RGB
        {
            public int R;
            public int G;
            public int B;
        }
        private void MainForm_Load(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Writes 0 to 9 to the console one second apart, blocking its calling thread for about ten
        /// seconds.
        /// </summary>
        public static void trmain()
        {
            for (int i = 0; i < 10; i++)
            {
                Thread.Sleep(1000);
                Console.WriteLine(i);
            }
        }
        

        #region Logging & Read Streaming

        /// <summary>
        /// Same caption test as IsLogWriting.
        /// </summary>
        public bool LogWriting()
        {
            return (sLogWriteCommand == "Log Write ( Stop )");
        }
        /// <summary>
        /// Same caption test as IsLogReading; the replay loop checks this every line.
        /// </summary>
        public bool LogReading()
        {
            return (sLogReadCommand == "Log Read ( Stop )");
        }

        /// <summary>
        /// Start asks for a .txt file from the desktop only when no name is set, checks it exists,
        /// then marks reading and starts a new replay thread. Stop resets the caption, which ends
        /// the replay loop at its next check, and aborts the thread if it is still alive.
        /// </summary>
        private void LogReadClick()
        {
            if (sLogReadCommand == "Log Read ( Start )")
            {
                // A cancelled dialog leaves every state unchanged.
                if (StreamInFileName.Length == 0)
                {
                    openFD.Title = "Select Run File...";
                    openFD.InitialDirectory = System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                    openFD.FileName = "";
                    openFD.Filter = "TXT|*.txt";
                    if (openFD.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
                    {
                        return;
                    }
                    StreamInFileName = openFD.FileName;
                }
                if (!File.Exists(StreamInFileName))
                {
                    MessageBox.Show("The File To Read In Does Not Exist!  Please Verify File...\n\n" + StreamInFileName);
                }
                else
                {
                    // The caption is set before the thread starts because ReadFileIn loops only
                    // while LogReading() is true.
                    sLogReadCommand = "Log Read ( Stop )";
                    ReadFileThr = new Thread(ReadFileIn);
                    ReadFileThr.Start();
                    logTicker = 0;
                    logTicker2 = 0;
                    timerLogTicker.Enabled = true;
                }
            }
            else
            {
                sLogReadCommand = "Log Read ( Start )";
                // The thread also resets the caption itself in its finally block when it ends.
                if (ReadFileThr.IsAlive)
                {
                    ReadFileThr.Abort();
                }
                logTicker = 0;
                logTicker2 = 0;
                timerLogTicker.Enabled = false;
            }
        }

        /// <summary>
        /// Background thread body: reads the file line by line, sleeping nLogReadSpeed ms before
        /// each line and running ProcessMessage on the UI thread through Invoke, which waits for it
        /// to finish. The finally block resets the read state and saves LOG_READ_SPEED even when
        /// the loop ends early or throws.
        /// </summary>
        protected void ReadFileIn()
        {
            string txt = StreamInFileName;
            if (!File.Exists(txt))
            {
                MessageBox.Show("The File To Read In Does Not Exist!  Please Verify File...\n\n" + txt);
            }
            else
            {
                // Set before reading, so Read Again works even if this replay is stopped part way.
                StreamInFileNameLast = StreamInFileName;
                StreamReader _textStreamReader = null;
                try
                {
                    _textStreamReader = new StreamReader(txt);
                    // The caption test stops the loop within one line after LogReadClick switches
                    // it back to Start.
                    while ((txt = _textStreamReader.ReadLine()) != null && LogReading())
                    {
                        Thread.Sleep(nLogReadSpeed);
                        txt += '\r';
                        // The added '\r' is removed again by Trim when ProcessMessage parses the
                        // line.
                        this.Invoke(new ProcessMessageDelegate(ProcessMessage), new object[] { txt });
                    }
                }
                finally
                {
                    // Resetting here lets the menus show the replay as finished once the end of
                    // the file is reached.
                    sLogReadCommand = "Log Read ( Start )";
                    if (_textStreamReader != null)
                        _textStreamReader.Close();
                    logTicker = 0;
                    logTicker2 = 0;
                    timerLogTicker.Enabled = false;
                    vtcmIni.IniWriteValue("GENERAL", "LOG_READ_SPEED", nLogReadSpeed.ToString());
                }
            }
        }


        #endregion // Logging (Write & Read)

        delegate void updateTextBoxTextDelegate(string newText);
        /// <summary>
        /// Appends on the UI thread, marshalling through Invoke when needed; null or empty text is
        /// ignored.
        /// </summary>
        private void tbData_AppendText(string newText)
        {
            
            if (tbData.InvokeRequired)
            {
                updateTextBoxTextDelegate d = new updateTextBoxTextDelegate(tbData_AppendText);
                if(!string.IsNullOrEmpty(newText))
                tbData.Invoke(d, new object[] { newText });
            }
            else if (!string.IsNullOrEmpty(newText))
            {
                tbData.AppendText(newText);

            }

        }

        #region Graphs
        /// <summary>
        /// Turns on form double buffering and fills CanData1 with fixed byte-valued chars.
        /// </summary>
        private void Graph_Initialization()
        {
            EnableDoubleBuffering();
            CanData1[0] = Convert.ToChar(20);
            CanData1[1] = Convert.ToChar(15);
            CanData1[2] = Convert.ToChar(45);
            CanData1[3] = Convert.ToChar(6);
            CanData1[4] = Convert.ToChar(14);
            CanData1[5] = Convert.ToChar(78);
            CanData1[6] = Convert.ToChar(3);
            CanData1[7] = Convert.ToChar(150);
        }
        /// <summary>
        /// Reads the selected tab page's name through Str.FixNullStr, so a tab must be selected.
        /// </summary>
        public void SetMonitorBars()
        {
            string sName = Str.FixNullStr(tabControl1.TabPages[tabControl1.SelectedIndex].Name);
        }
        /// <summary>
        /// Draws up to eight bars from a slot's hex payload, each hex pair being a byte drawn at
        /// byte/255 of the drawable height with its hex text below; missing bytes show "*" with
        /// zero height, and the first non-hex pair stops drawing, ID caption included. For a
        /// 251×167 panel: height 147, gap 27, bar width 24; byte "80" (128) gives 50 %, 73 pixels,
        /// top 74, first bar at x = 17.
        /// </summary>
        private void CanMsgGraph(Graphics g, int nPH, int nPW, CanData msg)
        {
            // 20 pixels are kept clear at the bottom for the byte labels.
            nPH -= 20;
            // Nine gaps for eight bars leave a margin; bars sit at x = j·gap − 10 for j = 1 to 8,
            // each 90 % of a gap wide.
            int xGap = nPW / 9;
            int barWidth = (int)(xGap * .9);
            float x = 0;
            float y = 0;
            float pct = 1.0f;
            float val, top;
            string dat = msg.data;
            if (dat == null)
                return;
            // j counts bars while i advances two hex characters per byte; bars past the payload
            // get "*" and zero height.
            for (int i = 0, j = 1; j < 9; j++)
            {
                string sVal = "*";
                pct = 0;
                if (i + 1 < dat.Length)
                {
                    sVal = dat.Substring(i, 2);
                    if (!IsHexStr(sVal))
                    {
                        return;
                    }
                    pct = int.Parse(sVal, System.Globalization.NumberStyles.HexNumber);

                    i++;
                    i++;
                }
                // Byte to percent to pixels: 255 fills the drawable height, 0 draws nothing.
                val = GetPctValue(0, nPH, GetPct(0, 0xFF, (int)pct));
                x = j * xGap - 10;
                top = nPH - val;
                y = nPH - 15;
                float y2 = 5;
                // The red cap is 5 pixels tall, shrinking to half the byte value below 5, so a
                // zero byte gets no cap.
                if (pct < 5)
                {
                    y2 = pct * .5f;
                }
                // y is zero only when the drawable height is 15 pixels; the label then goes at the
                // bar top instead.
                if (y == 0)
                {
                    y = top;
                }
                g.FillRectangle(Brushes.LightBlue, x, top, barWidth, val);
                g.FillRectangle(Brushes.Red, x, top, barWidth, y2);
                g.DrawRectangle(Pens.Black, x, top, barWidth, val);
                // Labels are drawn at the drawable height, just below the bars' common baseline.
                g.DrawString(sVal, CanMsgFont, Brushes.Yellow, x, y + 15);
                y = top;
                
            }
            // The ID label goes at the top left after all bars are drawn.
            g.DrawString(msg.MsgID, CanMsgFont, Brushes.Yellow, 20, 2);
        }
        #endregion //Graphs

        #region Ini Routies
        /// <summary>
        /// Finds the Application Directory and then Adds the Ini Filename provided.
        /// </summary>
        private void INI_Initialization()
        {
            // Settings live in CAN_Sniffer.txt beside the executable.
            vtcmIni = new IniFile(LocalFilePath("CAN_Sniffer.txt"));
        }
        /// <summary>
        /// Returns the Application Directory.
        /// </summary>
        public string AppPath()
        {
            // Returns the executable's folder with a trailing backslash, ready for a file name to
            // be appended.
            string sflname = Path.GetDirectoryName(Application.ExecutablePath);
            sflname = sflname + '\\';
            return sflname;
        }
        /// <summary>
        /// Joins the executable's folder and a file name with a backslash; the result is never
        /// empty.
        /// </summary>
        public string LocalFilePath(string sFileName)
        {
            string sflname = Path.GetDirectoryName(Application.ExecutablePath);
            sflname = sflname + '\\' + sFileName;
            return sflname;
        }
        /// <summary>
        /// Thin wrapper over File.Exists.
        /// </summary>
        public bool FileExists(string FilePath)
        {
            return File.Exists(FilePath);
        }
        #endregion // Ini Routies

        #region Controls Methods
        /// <summary>
        /// For each index 0 to ControlCount − 1, passes the key "&lt;i&gt;[" and terminator "]" to
        /// Str.GetAssignVal and, when the result is numeric, sets the Value of control sCtlPrefix +
        /// i inside the container; empty input does nothing.
        /// </summary>
        private void SetControlArrayValues(string sValues, string sTag, string sCtlPrefix, Control ControlContainer, int ControlCount)
        {
            if (sValues.Length == 0)
                return;
            for (int i = 0; i < ControlCount; i++)
            {
                string sVal = Str.GetAssignVal(sValues, i.ToString() + "[", false, "]");
                if (strIsNumber(sVal))
                {
                    SetControlValue(sTag, sCtlPrefix + i.ToString(), Convert.ToInt32(sVal), ControlContainer);
                }
            }
            
        }
        /// <summary>
        /// Scans direct children whose Tag, prefixed with '_', contains sTagGroup and whose name
        /// equals sControlName, then sets a public Value property by reflection when the type has
        /// one; a Value property that cannot take an int makes SetValue throw.
        /// </summary>
        public void SetControlValue(string sTagGroup, string sControlName, int iVal, Control ctl)
        {
            string sContName = "";
            foreach (Control C in ctl.Controls)
            {
                if (C.Tag != null)
                {
                    // The '_' prefix lets a group name starting with '_' match a tag at position
                    // 0.
                    sContName = "_" + C.Tag.ToString();
                    if (sContName.IndexOf(sTagGroup)!=-1)
                    {
                        if (C.Name == sControlName)
                        {
                            Type type = C.GetType();
                            System.Reflection.PropertyInfo valueProperty = type.GetProperty("Value");
                            if (valueProperty != null)
                            {
                                valueProperty.SetValue(C, iVal, null);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Collects "&lt;i&gt;[&lt;Value&gt;]" for each index that has a numeric entry in sValues,
        /// in index order.
        /// </summary>
        private string GetControlArrayValues(string sValues, string sTag, string sCtlPrefix, Control ControlContainer, int ControlCount)
        {
            string sRes = "";
            
            for (int i = 0; i < ControlCount; i++)
            {
                string sVal = Str.GetAssignVal(sValues, i.ToString() + "[", false, "]");
                if (strIsNumber(sVal))
                {
                    sRes += GetControlValue(sTag, sCtlPrefix + i.ToString(), i, ControlContainer);
                }
            }
            return sRes;
        }
        /// <summary>
        /// Matches tags without the '_' prefix that SetControlValue adds, and returns
        /// "&lt;index&gt;[&lt;value&gt;]" for each match, or an empty string when nothing matches.
        /// </summary>
        private string GetControlValue(string sTagGroup, string sControlName, int iIndex, Control ctl)
        {
            string sVal = "";
            string sContName = "";
            foreach (Control C in ctl.Controls)
            {
                if (C.Tag != null)
                {
                    sContName = C.Tag.ToString();
                    if (sContName.IndexOf(sTagGroup) != -1)
                    {
                        if (C.Name == sControlName)
                        {
                            Type type = C.GetType();
                            System.Reflection.PropertyInfo valueProperty = type.GetProperty("Value");
                            if (valueProperty != null)
                            {
                                sVal += iIndex.ToString() + "[" + valueProperty.GetValue(C, null) + "]";
                            }
                        }
                    }
                }
            }
            return sVal;
        }

        /// <summary>
        /// Clamps iVal into Min..Max, Min checked first; (120, 100, 0) gives 100 and (−5, 100, 0)
        /// gives 0.
        /// </summary>
        private int GetMaxMinVal_Int(int iVal, int Max, int Min)
        {
            int iRes = iVal;
            if (iRes < Min)
            {
                iRes = Min;
            }
            if (iRes > Max)
            {
                iRes = Max;
            }
            return iRes;
        }
        /// <summary>
        /// Parses the ini value as an integer, falls back to sDfault and then to Min, and clamps
        /// the result; "250;" with Max 200 gives 200, and an unparseable value with no default
        /// gives Min.
        /// </summary>
        private int GetIniVal_Int(IniFile Ini, string Section, string Key, int Max, int Min, string sDfault = null)
        {
            int nRes = Min;
            string sVal = "";
            // Semicolons are stripped so values stored with a trailing ';' still parse.
            sVal = Str.FixNullStr(Ini.IniReadValue(Section, Key).Replace(";", ""));
            if (isNumeric(sVal, System.Globalization.NumberStyles.Integer))
            {
                nRes = Convert.ToInt32(sVal);
            }
            else
            {
                if (isNumeric(sDfault, System.Globalization.NumberStyles.Integer))
                {
                    nRes = Convert.ToInt32(sDfault);
                }
            }
            if (nRes < Min) { nRes = Min; }
            if (nRes > Max) { nRes = Max; }
            return nRes;
        }
        /// <summary>
        /// Decimal version of GetIniVal_Int with the same fallback and clamping, parsing with Float
        /// styles in the current culture.
        /// </summary>
        private decimal GetIniVal_Dec(IniFile Ini, string Section, string Key, decimal Max, decimal Min, string sDfault = null)
        {
            decimal nRes = Min;
            string sVal = "";
            sVal = Str.FixNullStr(Ini.IniReadValue(Section, Key).Replace(";", ""));
            if (isNumeric(sVal, System.Globalization.NumberStyles.Float))
            {
                nRes = Convert.ToDecimal(sVal);
            }
            else
            {
                if (isNumeric(sDfault, System.Globalization.NumberStyles.Float))
                {
                    nRes = Convert.ToDecimal(sDfault);
                }
            }
            if (nRes < Min) { nRes = Min; }
            if (nRes > Max) { nRes = Max; }
            return nRes;
        }
        /// <summary>
        /// True only when the stored integer is exactly 1; "TRUE" and "FALSE" defaults, in any
        /// case, become 1 and 0. sDfault must be non-null because ToUpper is called on it.
        /// </summary>
        private bool GetIniVal_Bool(IniFile Ini, string Section, string Key, string sDfault = null)
        {
            string sVal = "";
            int nRes = 0;
            // Text defaults are turned into digits so the integer parse below can use them.
            if (sDfault.ToUpper() == "FALSE") { sDfault = "0"; }
            if (sDfault.ToUpper() == "TRUE") { sDfault = "1"; }
            sVal = Str.FixNullStr(Ini.IniReadValue(Section, Key).Replace(";", ""));
            if (isNumeric(sVal, System.Globalization.NumberStyles.Integer))
            {
                nRes = Convert.ToInt32(sVal);
            }
            else
            {
                if (isNumeric(sDfault, System.Globalization.NumberStyles.Integer))
                {
                    nRes = Convert.ToInt32(sDfault);
                }
            }
            return (nRes == 1);
        }

        #endregion // Controls Methods

        /// <summary>
        /// Static so any code can send without a form reference: appends ";\r\n" to the command,
        /// writes it to sp when open and swallows write errors, including 500 ms write timeouts,
        /// otherwise prints a notice in tb. "MODE=C1" goes out as "MODE=C1;\r\n".
        /// </summary>
        static public void sendMessage(string sMessage)
        {
            if (!bAllowSendMsg)
                return;
            if (sp == null)
                return;
            // Every command gets the same terminator, so callers pass bare text without ';'.
            sMessage += ";\r\n";
            if (sp.IsOpen)
            {
                try
                {
                    sp.Write(sMessage);
                }
                catch (Exception)
                {
                }
            }
            else
            {
                // Goes through tb, which points at the terminal only after UserInitialization has
                // run.
                tb.AppendText("COMPORT Is Not Open...\r\n");
            }
        }
    }
}
