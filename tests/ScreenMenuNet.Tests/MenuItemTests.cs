using Xunit;

namespace ScreenMenuNet.Tests
{
    public class MenuItemTests
    {
        [Fact]
        public void CommandClickPostsItsCommandWithEscapesAndEndingNewline()
        {
            var item = new MenuDataItemCmd("ID_LINE", "Line", "^C^C_LINE", null);
            Assert.Equal("\u001B\u001B_LINE\n", Host.Run(() => item.OnClick(null, null)));

            // ^P is a newline, so a command that already ends in one gets no second.
            item.Command = "_CIRCLE^P";
            Assert.Equal("_CIRCLE\n", Host.Run(() => item.OnClick(null, null)));
        }

        [Fact]
        public void SubmenuContainsItsChildrenAndDeepOnesOnlyWhenAsked()
        {
            var top = new MenuDataItemEx("TOP", "Top", null);
            var sub = new MenuDataItemEx("SUB", "Sub", null);
            var leaf = new MenuDataItemCmd("LEAF", "Leaf", "_LINE", null);
            top.Childs.Add(sub);
            sub.Childs.Add(leaf);

            Assert.True(top.ContainsItem(sub));
            Assert.False(top.ContainsItem(leaf));
            Assert.True(top.ContainsItem(leaf, true));
            Assert.False(sub.ContainsItem(top, true));
        }
    }
}
