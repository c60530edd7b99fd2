// Stand-in for the CAD host: its native side that the plug-in calls into, the view's mouse
// reactors, the command queue, file search, selection and settings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;

namespace ScreenMenuNet
{
    public delegate bool DwgMouseEventHandle(System.Drawing.Point pt);

    /// <summary>
    /// A reactor to the drawing view's mouse buttons; true means the press is handled.
    /// </summary>
    public class CEventBase
    {
        public virtual bool OnLButtonDown(System.Drawing.Point pt)
        {
            return false;
        }

        public virtual bool OnRButtonDown(System.Drawing.Point pt)
        {
            return false;
        }
    }

    public static class CWrapper
    {
        private static readonly List<CEventBase> s_reactors = new List<CEventBase>();

        public static void RegistryEvent(CEventBase reactor)
        {
            s_reactors.Add(reactor);
        }

        public static void RemoveEvent(CEventBase reactor)
        {
            s_reactors.Remove(reactor);
        }

        /// <summary>
        /// The host runs the posted text as typed on its command line; here it is written to
        /// standard output.
        /// </summary>
        public static void PostCommand(string command)
        {
            Console.Write(command);
        }

        /// <summary>
        /// The view calls the reactors on a button press, until one handles it.
        /// </summary>
        public static bool LButtonDown(System.Drawing.Point pt)
        {
            return s_reactors.ToArray().Any(r => r.OnLButtonDown(pt));
        }

        public static bool RButtonDown(System.Drawing.Point pt)
        {
            return s_reactors.ToArray().Any(r => r.OnRButtonDown(pt));
        }
    }

    public static class AcEd
    {
        /// <summary>
        /// How near the point, in drawing units, an entity is picked.
        /// </summary>
        private const double PickBox = 3;

        /// <summary>
        /// Looks for the file in the folders of the support path, the setting SUPPORTPATH.
        /// </summary>
        public static bool FindFile(string fileName, ref string fullPath)
        {
            string support = Environment.GetEnvironmentVariable("SUPPORTPATH") ?? string.Empty;
            foreach (string folder in support.Split(new[] { Path.PathSeparator }, StringSplitOptions.RemoveEmptyEntries))
            {
                string file = Path.Combine(folder, fileName);
                if (File.Exists(file))
                {
                    fullPath = file;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Selects the entities of the current space near the point; Error where there are none.
        /// </summary>
        public static PromptStatus SSGet(string mode, Point3d pt, ResultBuffer filter, ref SelectionSet ss)
        {
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            ObjectId[] ids = db.CurrentSpace.Entities.Where(id => ((Entity)db.GetObject(id)).Position.DistanceTo(pt) <= PickBox).ToArray();
            if (ids.Length == 0)
            {
                return PromptStatus.Error;
            }
            ss = new SelectionSet(ids);
            return PromptStatus.OK;
        }
    }

    public static class ACDB_GLOBAL
    {
        /// <summary>
        /// The entity's group-code values; null for an id that is no entity.
        /// </summary>
        public static ResultBuffer EntGet(ObjectId id)
        {
            Entity entity = Application.DocumentManager.MdiActiveDocument.Database.GetObject(id) as Entity;
            return entity == null ? null : new ResultBuffer(entity.Values);
        }
    }
}

namespace ZwSoft.ZwApp
{
    public static class aced
    {
        /// <summary>
        /// The host's settings are read from the environment variables of the same name.
        /// </summary>
        public static string GetEnv(string name)
        {
            return Environment.GetEnvironmentVariable(name);
        }
    }
}
