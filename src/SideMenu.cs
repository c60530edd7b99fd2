/*
 * Declares an empty SideMenu class with no members.
 */
using System.Windows;
using System.Windows.Controls;

namespace ScreenMenuNet
{
    class SideMenu
    {
    }
}
