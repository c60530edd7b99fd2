// Stand-in for the CAD host: the application with its one open document and its status bar.
using System;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Windows;

namespace ZwSoft.ZwCAD.ApplicationServices
{
    public static class Application
    {
        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();

        public static StatusBar StatusBar { get; } = new StatusBar();

        public static event EventHandler QuitWillStart;

        /// <summary>
        /// The host's system variables are read from the environment variables of the same name.
        /// </summary>
        public static object GetSystemVariable(string name)
        {
            return Environment.GetEnvironmentVariable(name);
        }
    }

    public class Document
    {
        internal Document()
        {
            TransactionManager = new TransactionManager(Database);
        }

        public Database Database { get; } = new Database();

        public Editor Editor { get; } = new Editor();

        public TransactionManager TransactionManager { get; }
    }

    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);

    public class DocumentCollectionEventArgs : EventArgs
    {
        public DocumentCollectionEventArgs(Document document)
        {
            Document = document;
        }

        public Document Document { get; }
    }

    /// <summary>
    /// The open documents: here always the one active document.
    /// </summary>
    public class DocumentCollection
    {
        internal DocumentCollection()
        {
        }

        public Document MdiActiveDocument { get; } = new Document();

        public int Count => 1;

        public event DocumentCollectionEventHandler DocumentActivated;
        public event DocumentCollectionEventHandler DocumentCreated;
        public event DocumentCollectionEventHandler DocumentToBeDestroyed;
    }
}
