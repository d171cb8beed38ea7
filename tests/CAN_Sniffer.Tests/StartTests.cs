/*
 * Starts the main form after Sniffer.Fresh gets three known IDs and two GENERAL settings are
 * written to CAN_Sniffer.txt. It then checks the form's layout, the settings it loaded, the ID
 * filter list and the startup message.
 */
using System.Linq;
using System.Windows.Forms;
using VTCM_Manager;
using Xunit;

namespace CAN_Sniffer.Tests
{
    public class StartTests
    {
        [Fact]
        public void Start_UsesSavedSettingsAndKnownIds_AndSendsModeC1()
        {
            Sniffer.Fresh("C1:008", "C2:100", "C1:0F0");
            IniFile ini = new IniFile(Sniffer.LocalFile("CAN_Sniffer.txt"));
            // The settings are written before Start so the form can read them while it loads.
            ini.IniWriteValue("GENERAL", "LOG_READ_SPEED", "7");
            ini.IniWriteValue("GENERAL", "APP_SIZE", "0.9");

            MainForm form = Sniffer.Start();
            try
            {
                Assert.Equal("VTCM CAN Sniffer", form.Text);
                MenuStrip menu = Sniffer.Get<MenuStrip>(form, "menuStrip1");
                Assert.Equal(new[] { "menuSerialPortRoot", "menuTerminalRoot", "menuModesRoot", "menuLogs", "menuSendTextBox1" },
                    menu.Items.Cast<ToolStripItem>().Select(i => i.Name));
                TabControl tabs = Sniffer.Get<TabControl>(form, "tabControl1");
                Assert.Equal(new[] { "Sniffer Terminal", "CAN Data Graphs" }, tabs.TabPages.Cast<TabPage>().Select(p => p.Text));
                Assert.True(Sniffer.Get<Panel>(form, "panel_MsgFltr").Visible);

                Assert.Equal(7, Sniffer.Get<int>(form, "nLogReadSpeed"));
                Assert.Equal(0.9, Sniffer.Get<double>(form, "dAppSize"));
                // The tab font is expected at the 8.25 base size scaled by APP_SIZE, so 8.25 × 0.9
                // = 7.425, compared to three decimals.
                Assert.Equal(8.25f * 0.9f, tabs.Font.Size, 3);
                // Starting the form must leave the saved APP_SIZE unchanged.
                Assert.Equal("0.9", ini.IniReadValue("GENERAL", "APP_SIZE"));

                // Only the two C1 IDs are listed and C2:100 is left out, which matches the Mode (
                // C1 ) caption checked below.
                Assert.Equal(new[] { "C1:008", "C1:0F0" }, Sniffer.Get<ListBox>(form, "listBoxMsgFltr").Items.Cast<string>());
                Assert.Contains("COMPORT Is Not Open...", Sniffer.Get<TextBox>(form, "tbData").Text);
                Assert.Equal("Mode ( C1 )", Sniffer.Get<ToolStripMenuItem>(form, "menuModesRoot").Text);
            }
            finally
            {
                // Closing in finally shuts the form even when an assertion fails.
                form.Close();
            }
        }
    }
}
