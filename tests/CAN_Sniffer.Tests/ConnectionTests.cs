using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;
using VTCM_Manager;
using Xunit;

namespace CAN_Sniffer.Tests
{
    public class ConnectionTests
    {
        /// <summary>
        /// Listed as a port, but not a serial device: it cannot be opened.
        /// </summary>
        const string DeadPort = "/dev/ttyUSB98";

        static bool IsOpen(MainForm form)
        {
            // Reads the form's private port by reflection, so renaming _serialPort in MainForm
            // breaks every check here.
            return Sniffer.Get<SerialPort>(form, "_serialPort").IsOpen;
        }

        [Fact]
        public void SavedPort_AutoConnects_Reconnects_AndMenuConnectSavesPort()
        {
            // Fresh and AutoConnect run before Start because the form is expected to pick up PORT
            // and AUTO_CONNECT while it is being built.
            Sniffer.Fresh();
            Device.AutoConnect();
            IniFile ini = new IniFile(Sniffer.LocalFile("CAN_Sniffer.txt"));
            // The device runs before Start so the saved port can open at start. Its frames carry
            // the ids C1:008, C2:100 and C1:0F0.
            using (Device device = new Device("C1=00880011223344556677;", "C2=1008FFEEDDCCBBAA9988;", "C1=0F040A0B0C0D;"))
            {
                MainForm form = Sniffer.Start();
                try
                {
                    Assert.True(IsOpen(form));
                    ListBox filters = Sniffer.Get<ListBox>(form, "listBoxMsgFltr");
                    // Waits for the two C1 ids and for the MODE=C1 the form sends. The C2 frame
                    // belongs to another channel, so its id is not expected in this list.
                    Assert.True(Sniffer.PumpUntil(() => filters.Items.Count >= 2 && device.Received.Contains("MODE=C1")));
                    // Pumping a little longer lets late frames arrive, so the exact list check
                    // below also proves no extra id was added.
                    Sniffer.Pump(200);
                    Assert.Equal(new[] { "C1:008", "C1:0F0" }, filters.Items.Cast<string>());

                    // Disconnect; with AUTO_CONNECT saved, timerTicker_Tick opens the port again
                    Sniffer.Click(form, "menuSerialPortRoot_DropDownItemClicked", "menuSerialPortDisconnect");
                    // Disconnect closes the port at once. The reopen comes later from the timer,
                    // so up to 3000 ms of pumping is allowed for it.
                    Assert.False(IsOpen(form));
                    Assert.True(Sniffer.PumpUntil(() => IsOpen(form), 3000));

                    // Auto Connect off is saved, and the port then stays closed
                    Sniffer.Click(form, "menuSerialPortRoot_DropDownItemClicked", "menuSerialPortAutoConnect");
                    // The menu toggles the setting and saves it as the string "False".
                    Assert.Equal("False", ini.IniReadValue("GENERAL", "AUTO_CONNECT"));
                    Sniffer.Click(form, "menuSerialPortRoot_DropDownItemClicked", "menuSerialPortDisconnect");
                    // Gives the timer 1500 ms to reopen the port. The port staying closed shows
                    // the timer no longer reconnects.
                    Sniffer.Pump(1500);
                    Assert.False(IsOpen(form));

                    // Connection > Connect > the listed port: PORT= sent, the device's <PORT= saves it
                    ini.IniWriteValue("GENERAL", "PORT", "");
                    ToolStripMenuItem connect = Sniffer.Get<ToolStripMenuItem>(form, "menuSerialPortConnect");
                    // Single fails if the device's port is listed zero times or more than once.
                    ToolStripItem item = connect.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == Device.Port);
                    Sniffer.Call(form, "menuSerialPortConnect_DropDownItemClicked", null, new ToolStripItemClickedEventArgs(item));
                    Assert.True(IsOpen(form));
                    // PORT was cleared first, so reading it back as Device.Port shows the value
                    // was saved by this connect, after the device's reply.
                    Assert.True(Sniffer.PumpUntil(() => ini.IniReadValue("GENERAL", "PORT") == Device.Port));
                    Assert.Contains("PORT=" + Device.Port, device.Received);
                }
                finally
                {
                    form.Close();
                }
            }
        }

        [Fact]
        public void PortThatCannotOpen_AtStartAndFromTheMenu_StaysClosed()
        {
            // An empty regular file at this path is enough for the port to be listed, yet the port
            // cannot be opened on it.
            File.WriteAllText(DeadPort, "");
            try
            {
                Sniffer.Fresh();
                // Saves the dead port with auto connect on, so the open at start is tried and
                // fails.
                Device.AutoConnect(DeadPort);
                MainForm form = Sniffer.Start();
                try
                {
                    Sniffer.Pump(1500);
                    Assert.False(IsOpen(form));

                    ToolStripMenuItem connect = Sniffer.Get<ToolStripMenuItem>(form, "menuSerialPortConnect");
                    ToolStripItem item = connect.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == DeadPort);
                    // ShowsMessage closes the message box raised by the failed open. A result of
                    // false would mean no message was shown.
                    Assert.True(Sniffer.ShowsMessage(form, () => Sniffer.Call(form, "menuSerialPortConnect_DropDownItemClicked", null, new ToolStripItemClickedEventArgs(item))));
                    Assert.False(IsOpen(form));
                }
                finally
                {
                    form.Close();
                }
            }
            finally
            {
                // Deleted in the outer finally so a failing assert does not leave a fake port
                // behind for later runs.
                File.Delete(DeadPort);
            }
        }
    }
}
