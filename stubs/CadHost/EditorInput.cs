// Stand-in for the CAD host: the command line, read from standard input and written to standard
// output, and the selection of entities.
using System;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace ZwSoft.ZwCAD.EditorInput
{
    public enum PromptStatus
    {
        OK,
        Cancel,
        Error
    }

    public class PromptResult
    {
        internal PromptResult(PromptStatus status, string stringResult)
        {
            Status = status;
            StringResult = stringResult;
        }

        public PromptStatus Status { get; }

        public string StringResult { get; }
    }

    public class SelectionSet
    {
        private readonly ObjectId[] m_ids;

        internal SelectionSet(ObjectId[] ids)
        {
            m_ids = ids;
        }

        public int Count => m_ids.Length;

        public ObjectId[] GetObjectIds()
        {
            return (ObjectId[])m_ids.Clone();
        }
    }

    public class Editor
    {
        /// <summary>
        /// Writes the prompt and reads the answer as a line of standard input; Cancel where input
        /// has ended.
        /// </summary>
        public PromptResult GetString(string prompt)
        {
            Console.Write("\n" + prompt + ": ");
            string line = Console.ReadLine();
            return new PromptResult(line == null ? PromptStatus.Cancel : PromptStatus.OK, line);
        }

        public void WriteMessage(string message)
        {
            Console.Write(message);
        }

        /// <summary>
        /// The view shows the drawing at a scale of one, so a view point is the drawing's point.
        /// </summary>
        public Point3d PointToWorld(System.Drawing.Point pt)
        {
            return new Point3d(pt.X, pt.Y, 0);
        }
    }
}
