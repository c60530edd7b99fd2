// Stand-in for the CAD host: the drawing's database, with a model space and a paper space record
// and the entities that stand in them.
using System;
using System.Collections.Generic;
using ZwSoft.ZwCAD.Geometry;

namespace ZwSoft.ZwCAD.DatabaseServices
{
    /// <summary>
    /// The id of an object of the drawing; Null is no object.
    /// </summary>
    public struct ObjectId
    {
        private readonly long m_handle;

        internal ObjectId(long handle)
        {
            m_handle = handle;
        }

        public static ObjectId Null => default(ObjectId);

        public bool IsNull => m_handle == 0;
    }

    public enum OpenMode
    {
        ForRead,
        ForWrite
    }

    /// <summary>
    /// An object of the drawing.
    /// </summary>
    public class DBObject
    {
    }

    /// <summary>
    /// A space of the drawing, such as "*MODEL_SPACE", and the entities in it.
    /// </summary>
    public class BlockTableRecord : DBObject
    {
        internal BlockTableRecord(string name)
        {
            Name = name;
        }

        public string Name { get; }

        internal List<ObjectId> Entities { get; } = new List<ObjectId>();
    }

    /// <summary>
    /// An entity: its group-code values and its position.
    /// </summary>
    public class Entity : DBObject
    {
        internal Entity(Point3d position, TypedValue[] values)
        {
            Position = position;
            Values = values;
        }

        public Point3d Position { get; }

        internal TypedValue[] Values { get; }
    }

    /// <summary>
    /// The drawing: a model space and a paper space record, the current one among them, and the
    /// entities of each.
    /// </summary>
    public class Database
    {
        private readonly Dictionary<ObjectId, DBObject> m_objects = new Dictionary<ObjectId, DBObject>();

        public Database()
        {
            ModelSpaceId = Add(new BlockTableRecord("*MODEL_SPACE"));
            PaperSpaceId = Add(new BlockTableRecord("*PAPER_SPACE"));
            CurrentSpaceId = ModelSpaceId;
        }

        public ObjectId ModelSpaceId { get; }

        public ObjectId PaperSpaceId { get; }

        public ObjectId CurrentSpaceId { get; set; }

        /// <summary>
        /// Adds an entity with its group-code values at a position to the current space.
        /// </summary>
        public ObjectId AddEntity(Point3d position, params TypedValue[] values)
        {
            ObjectId id = Add(new Entity(position, values));
            CurrentSpace.Entities.Add(id);
            return id;
        }

        internal BlockTableRecord CurrentSpace => (BlockTableRecord)GetObject(CurrentSpaceId);

        internal DBObject GetObject(ObjectId id)
        {
            DBObject obj;
            return m_objects.TryGetValue(id, out obj) ? obj : null;
        }

        private ObjectId Add(DBObject obj)
        {
            ObjectId id = new ObjectId(m_objects.Count + 1);
            m_objects[id] = obj;
            return id;
        }
    }

    public class Transaction : IDisposable
    {
        private readonly Database m_database;

        internal Transaction(Database database)
        {
            m_database = database;
        }

        public DBObject GetObject(ObjectId id, OpenMode mode)
        {
            return m_database.GetObject(id);
        }

        public void Dispose()
        {
        }
    }

    public class TransactionManager
    {
        private readonly Database m_database;

        internal TransactionManager(Database database)
        {
            m_database = database;
        }

        public Transaction StartTransaction()
        {
            return new Transaction(m_database);
        }
    }

    /// <summary>
    /// A group code and its value.
    /// </summary>
    public struct TypedValue
    {
        public TypedValue(short typeCode, object value)
        {
            TypeCode = typeCode;
            Value = value;
        }

        public short TypeCode { get; }

        public object Value { get; }
    }

    public class ResultBuffer
    {
        private readonly TypedValue[] m_values;

        internal ResultBuffer(TypedValue[] values)
        {
            m_values = values;
        }

        public TypedValue[] AsArray()
        {
            return (TypedValue[])m_values.Clone();
        }
    }
}
