/*
 * Tests that a SwitchData steps through its states and that its position follows an environment
 * variable. One test raises CurrentStatusIndex inside Host.Run and checks the returned command
 * text. The other sets the variable named by CmdGet and reads the index back.
 */
using System;
using Xunit;

namespace ScreenMenuNet.Tests
{
    public class SwitchDataTests
    {
        private static SwitchData Ortho()
        {
            var sw = new SwitchData() { Id = "ORTHO", CmdSet = "ORTHOMODE" };
            sw.Add(0, "ORTHO_OFF", "Ortho off");
            sw.Add(1, "ORTHO_ON", "Ortho on");
            return sw;
        }

        [Fact]
        public void CyclingPostsSetWithTheNewNumberAndWrapsToTheFirstState()
        {
            SwitchData sw = Ortho();

            // From index 0, adding one is expected to post CmdSet followed by state number 1.
            Assert.Equal("ORTHOMODE 1\n", Host.Run(() => sw.CurrentStatusIndex += 1));
            Assert.Equal("Ortho on", sw.CurrentStatus.Desc);

            // With two states, index 1 plus one wraps back to index 0.
            Assert.Equal("ORTHOMODE 0\n", Host.Run(() => sw.CurrentStatusIndex += 1));
            Assert.Equal("ORTHO_OFF", sw.CurrentStatus.Id);
        }

        [Fact]
        public void GetFollowsTheSystemVariableByStateNumber()
        {
            var sw = new SwitchData() { Id = "SNAP", CmdGet = "SMN_TEST_SNAPMODE" };
            // State numbers 5 and 7 differ from positions, so "7" maps to index 1.
            sw.Add(5, "SNAP_OFF", "Snap off");
            sw.Add(7, "SNAP_ON", "Snap on");
            try
            {
                Environment.SetEnvironmentVariable("SMN_TEST_SNAPMODE", "7");
                Assert.Equal(1, sw.CurrentStatusIndex);
                Assert.Equal("Snap on", sw.CurrentStatus.Desc);

                // A value that is no state's number leaves the position where it was.
                Environment.SetEnvironmentVariable("SMN_TEST_SNAPMODE", "6");
                Assert.Equal(1, sw.CurrentStatusIndex);
            }
            finally
            {
                // Clears the variable even when an assertion fails.
                Environment.SetEnvironmentVariable("SMN_TEST_SNAPMODE", null);
            }
        }
    }
}
