using System;
using System.Collections.Generic;
using Application = ZwSoft.ZwCAD.ApplicationServices.Application;

namespace ScreenMenuNet
{
    /// <summary>
    /// 开关：按文件中的顺序保存的各个状态
    /// </summary>
    [Serializable]
    public class SwitchData
    {
        private List<SwitchStatus> m_status = new List<SwitchStatus>();
        private int m_nIndex;

        public string Id { get; set; }
        public string CmdGet { get; set; }
        public string CmdSet { get; set; }

        public void Add(int index, string id, string desc)
        {
            m_status.Add(new SwitchStatus() { Index = index, Id = id, Desc = desc });
        }

        public SwitchStatus CurrentStatus { get { return m_status[CurrentStatusIndex]; } }

        /// <summary>
        /// The position of the current state. With GET it follows the system variable that GET
        /// names; setting it wraps past the last state to the first and, with SET, posts
        /// "SET number".
        /// </summary>
        public int CurrentStatusIndex
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(CmdGet))
                {
                    object value = Application.GetSystemVariable(CmdGet);
                    int nIndex = value == null ? -1 : m_status.FindIndex(s => s.Index == Convert.ToInt32(value));
                    if (nIndex >= 0)
                        m_nIndex = nIndex;
                }
                return m_nIndex;
            }
            set
            {
                m_nIndex = value < m_status.Count ? value : 0;
                if (!string.IsNullOrWhiteSpace(CmdSet) && m_nIndex < m_status.Count)
                    CWrapper.PostCommand(CmdSet + " " + m_status[m_nIndex].Index + "\n");
            }
        }
    }
}
