using System;
using System.Collections.Generic;
using System.Linq;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>The kinds of change an undo manager records.</summary>
    public enum UndoOperation
    {
        PropertyChanged,
        ActivityAdded,
        ActivityRemoved,
    }

    /// <summary>Records changes of type T in named transactions, to undo them later.</summary>
    public interface IUndo<T>
    {
        /// <summary>Opens a transaction (transactions nest: the outermost End closes it).</summary>
        void BeginTransaction();

        /// <summary>Records a change; outside a transaction it is a transaction of its own.</summary>
        void Add(T operation, IUndoData data);

        void EndTransaction(string description);

        /// <summary>Forgets every transaction (after a save or publish).</summary>
        void ResetState();
    }

    /// <summary>What it takes to undo one recorded change, and to redo it after.</summary>
    public interface IUndoData
    {
        void Undo();

        void Redo();
    }

    /// <summary>An activity that decides for some of its properties whether their changes are undone (null: as the others).</summary>
    public interface IFilterPropertyChangeUndoEvents
    {
        bool? ShouldAddPropertyChangeToUndo(string propertyName);
    }

    /// <summary>A property of an activity that had the old value.</summary>
    public class UndoDataForPropertyChanged : IUndoData
    {
        private readonly IActivityProxyEx activity;
        private readonly string propertyName;
        private object value;

        public UndoDataForPropertyChanged(IActivityProxyEx activity, string propertyName, object oldValue)
        {
            this.activity = activity;
            this.propertyName = propertyName;
            this.value = oldValue;
        }

        /// <summary>Puts the kept value back and keeps the one it replaces (so Redo is Undo again); a property the activity's SetProperty does not name is set through its setter.</summary>
        public void Undo()
        {
            object current = this.activity.GetProperty(this.propertyName);
            if (!this.activity.SetProperty(this.propertyName, this.value))
            {
                System.Reflection.PropertyInfo property = this.activity.GetType().GetProperty(this.propertyName);
                if (property != null && property.CanWrite && property.GetIndexParameters().Length == 0)
                    property.SetValue(this.activity, this.value, null);
            }
            this.value = current;
        }

        public void Redo()
        {
            this.Undo();
        }
    }

    /// <summary>An activity that came into its parent at the index: undone, it leaves again.</summary>
    public class UndoDataForActivityAdded : IUndoData
    {
        private readonly IActivityProxyEx activity;
        private readonly ICompositeActivityProxyEx parent;
        private readonly int index;

        public UndoDataForActivityAdded(IActivityProxyEx activity)
        {
            this.activity = activity;
            this.parent = activity.Parent;
            this.index = this.parent.Children.IndexOf(activity);
        }

        public void Undo()
        {
            this.parent.RemoveChild(this.activity);
        }

        public void Redo()
        {
            this.parent.InsertChild(this.index, this.activity);
        }
    }

    /// <summary>An activity that left its parent from the index: undone, it comes back there.</summary>
    public class UndoDataForActivityRemoved : IUndoData
    {
        private readonly IActivityProxyEx activity;
        private readonly ICompositeActivityProxyEx parent;
        private readonly int index;

        public UndoDataForActivityRemoved(IActivityProxyEx activity, ICompositeActivityProxyEx previousParent, int previousIndex)
        {
            this.activity = activity;
            this.parent = previousParent;
            this.index = previousIndex;
        }

        public void Undo()
        {
            this.parent.InsertChild(this.index, this.activity);
        }

        public void Redo()
        {
            this.parent.RemoveChild(this.activity);
        }
    }

    /// <summary>The undo and redo history of one workflow; the latest transaction first.</summary>
    public class WorkflowUndoManager : IUndo<UndoOperation>, IMultiUndo
    {
        private readonly Stack<KeyValuePair<string, List<IUndoData>>> undo = new Stack<KeyValuePair<string, List<IUndoData>>>();
        private readonly Stack<KeyValuePair<string, List<IUndoData>>> redo = new Stack<KeyValuePair<string, List<IUndoData>>>();
        private List<IUndoData> open;
        private int depth;
        private bool applying;

        public string[] UndoTransactions
        {
            get { return this.undo.Select(t => t.Key).ToArray(); }
        }

        public string[] RedoTransactions
        {
            get { return this.redo.Select(t => t.Key).ToArray(); }
        }

        public void BeginTransaction()
        {
            if (this.applying)
                return;
            if (this.depth++ == 0)
                this.open = new List<IUndoData>();
        }

        public void Add(UndoOperation operation, IUndoData data)
        {
            if (this.applying)
                return;
            this.BeginTransaction();
            this.open.Add(data);
            if (this.depth == 1)
                this.EndTransaction(string.Empty);
            else
                this.depth--;
        }

        public void EndTransaction(string description)
        {
            if (this.applying || this.depth == 0 || --this.depth > 0)
                return;
            if (this.open.Count > 0)
            {
                this.undo.Push(new KeyValuePair<string, List<IUndoData>>(description, this.open));
                this.redo.Clear();
            }
            this.open = null;
        }

        public void ResetState()
        {
            this.undo.Clear();
            this.redo.Clear();
            this.open = null;
            this.depth = 0;
        }

        /// <summary>Undoes the latest transactions (times of them), their changes last first.</summary>
        public void Undo(int times)
        {
            this.Move(this.undo, this.redo, times, true);
        }

        public void Redo(int times)
        {
            this.Move(this.redo, this.undo, times, false);
        }

        private void Move(Stack<KeyValuePair<string, List<IUndoData>>> from, Stack<KeyValuePair<string, List<IUndoData>>> to, int times, bool undoing)
        {
            this.applying = true;
            try
            {
                for (int i = 0; i < times && from.Count > 0; i++)
                {
                    KeyValuePair<string, List<IUndoData>> transaction = from.Pop();
                    if (undoing)
                        for (int j = transaction.Value.Count - 1; j >= 0; j--)
                            transaction.Value[j].Undo();
                    else
                        transaction.Value.ForEach(d => d.Redo());
                    to.Push(transaction);
                }
            }
            finally
            {
                this.applying = false;
            }
        }
    }
}
