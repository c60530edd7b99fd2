using System;
using System.IO;
using Xunit;
using ZwSoft.ZwCAD.ApplicationServices;

namespace ScreenMenuNet.Tests
{
    public class CommandTests
    {
        [Fact]
        public void ShowingAMenuNeverLoadedSaysItIsInvalid()
        {
            string output = Host.Run(MenuExtensionApp.ZrxShowMenuEx, "never_loaded\n");
            Assert.EndsWith("\n无效的屏幕菜单！", output);
        }

        [Fact]
        public void LoadingAFileThatNeitherTheFolderNorTheSupportPathHoldsFails()
        {
            string support = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(support);
            try
            {
                Environment.SetEnvironmentVariable("SUPPORTPATH", support);
                string output = Host.Run(MenuExtensionApp.ZrxLoadMenuEx, "no_such_menu\n");
                Assert.EndsWith("\n无法找到屏幕菜单文件，文件加载失败!", output);

                // Where input has ended the command stops without a message.
                Assert.DoesNotContain("失败", Host.Run(MenuExtensionApp.ZrxLoadMenuEx));
            }
            finally
            {
                Environment.SetEnvironmentVariable("SUPPORTPATH", null);
                Directory.Delete(support);
            }
        }

        [Fact]
        public void TooltipShowsInTheStatusPaneAndABlankOneHides()
        {
            using (var group = new MenuGroup())
            {
                Assert.Contains(group.StatusPane, Application.StatusBar.Panes);
                Assert.False(group.StatusPane.Visible);

                group.ShowTooltip(true, "Draws a line");
                Assert.Equal("Draws a line", group.StatusPane.Text);
                Assert.True(group.StatusPane.Visible);

                group.ShowTooltip(true, "  ");
                Assert.False(group.StatusPane.Visible);

                group.ShowTooltip(true, "Draws a line");
                group.ShowTooltip(false);
                Assert.False(group.StatusPane.Visible);
            }
        }
    }
}
