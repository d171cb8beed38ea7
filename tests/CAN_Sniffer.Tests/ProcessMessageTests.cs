/*
 * Feeds single lines to MainForm's private ProcessMessage, and values to its percent helpers, by
 * reflection. The first two tests use a started form with fresh settings. The percent test uses a
 * form that was never built, and GetPct and GetPctValue are expected to work on it.
 */
using System.Linq;
using System.Windows.Forms;
using VTCM_Manager;
using Xunit;

namespace CAN_Sniffer.Tests
{
    /// <summary>
    /// The rules of ProcessMessage, which every line from the device or a log goes through,
    /// and the percent helpers the graphs are drawn with.
    /// </summary>
    public class ProcessMessageTests
    {
        [Fact]
        public void Mode_Port_Clears_AndLinesWithoutAssignment()
        {
            Sniffer.Fresh();
            MainForm form = Sniffer.Start();
            try
            {
                // The reply names the form's current port, and the form is expected to save it as
                // PORT.
                Sniffer.Set(form, "sPort", "COM7");
                Sniffer.Call(form, "ProcessMessage", "<PORT=COM7;");
                Assert.Equal("COM7", new IniFile(Sniffer.LocalFile("CAN_Sniffer.txt")).IniReadValue("GENERAL", "PORT"));

                // Only MODE=C2 is expected to stick: C12 and an empty mode are ignored. None of
                // these lines is a frame, so listBoxMsgs stays empty.
                Sniffer.Call(form, "ProcessMessage", "MODE=C2;");
                Sniffer.Call(form, "ProcessMessage", "MODE=C12;");
                Sniffer.Call(form, "ProcessMessage", "MODE=;");
                Sniffer.Call(form, "ProcessMessage", "HELLO;");
                Sniffer.Call(form, "ProcessMessage", "");
                Assert.Equal("C2", Sniffer.Get<string>(form, "sMode"));
                Assert.Empty(Sniffer.Get<ListBox>(form, "listBoxMsgs").Items);

                TextBox tb = Sniffer.Get<TextBox>(form, "tbData");
                // Both REFRESH; and START; are expected to clear the terminal.
                foreach (string sClear in new[] { "REFRESH;", "START;" })
                {
                    Sniffer.Call(form, "ProcessMessage", "OLD LINE");
                    Sniffer.Call(form, "ProcessMessage", sClear);
                    Assert.DoesNotContain("OLD LINE", tb.Text);
                }
            }
            finally
            {
                form.Close();
            }
        }

        [Fact]
        public void Frames_IdIsChannelAndFirstThreeChars_GraphedOnlyWithAValidLength()
        {
            Sniffer.Fresh("C1:008", "C1:123");
            MainForm form = Sniffer.Start();
            try
            {
                Sniffer.SetFilters(form, "C1:008", "C1:123");
                // C1=0088001122 gives id C1:008 and length 8, but only 3 data bytes follow, so
                // panel 1 stays empty. C1=123X00 has X where the length digit goes. C1=1232F00F
                // gives C1:123, 2 bytes, and F00F on panel 2.
                Sniffer.Call(form, "ProcessMessage", "C1=0088001122;");
                Assert.Null(Sniffer.Graph(form, 1));
                Sniffer.Call(form, "ProcessMessage", "C1=123X00;");
                Assert.Null(Sniffer.Graph(form, 2));
                Sniffer.Call(form, "ProcessMessage", "C1=1232F00F;");
                Assert.Equal("F00F", Sniffer.Graph(form, 2));

                // A line in another layout still gets its id from the channel and the first three
                // chars, which here makes C2:7FF.
                Sniffer.Call(form, "ProcessMessage", "C2=7FF 2 01,02;");
                Assert.Contains("C2:7FF", Sniffer.Get<ListBox>(form, "listBoxMsgs").Items.Cast<string>());
            }
            finally
            {
                form.Close();
            }
        }

        [Fact]
        public void PercentHelpers_ClampAndScale()
        {
            MainForm form = Sniffer.Bare();
            // GetPct(min 0, max 0xFF, value 0x80) is 128 of 255, which is 50. A value of 0x1FF is
            // above the maximum and clamps to 100.
            Assert.Equal(50, Sniffer.Call(form, "GetPct", 0, 0xFF, 0x80));
            Assert.Equal(0, Sniffer.Call(form, "GetPct", 0, 0xFF, 0));
            Assert.Equal(100, Sniffer.Call(form, "GetPct", 0, 0xFF, 0x1FF));
            // GetPctValue takes a percent of the range: 50 percent of 200 is 100, 100 percent of
            // 163 is 163, and 0 percent is 0.
            Assert.Equal(100, Sniffer.Call(form, "GetPctValue", 0, 200, 50));
            Assert.Equal(163, Sniffer.Call(form, "GetPctValue", 0, 163, 100));
            Assert.Equal(0, Sniffer.Call(form, "GetPctValue", 0, 163, 0));
        }
    }
}
