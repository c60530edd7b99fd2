/*
 * Holds one RESOURCE line: an id, a bitmap name and tooltip text.
 */
using System;

namespace ScreenMenuNet
{
    [Serializable]
    public class ResourceData
    {
        public string Id { get; set; }
        public string Bmp { get; set; }
        public string Desc { get; set; }
    }
}
