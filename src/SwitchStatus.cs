/*
 * Holds one switch status: its index, the resource id for its image and tooltip, and its label.
 */
using System;
using System.Windows;
using ZwSoft.ZwCAD.DatabaseServices;

namespace ScreenMenuNet
{
    [Serializable]
    public struct SwitchStatus
    {
        public int Index { get; set; }
        public string Id { get; set; }
        public string Desc { get; set; }
    }
}
