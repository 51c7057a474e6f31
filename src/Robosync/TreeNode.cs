using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace Robosync
{
    /// <summary>
    /// Tri-state checkable folder node. Checking cascades down to loaded children, the result rolls
    /// up through every ancestor, and "Laden..." placeholders are skipped both ways.
    /// </summary>
    public class FolderNode : INotifyPropertyChanged
    {
        public ObservableCollection<FolderNode> Children { get; } = new ObservableCollection<FolderNode>();

        public string Name { get; set; }
        public string FullPath { get; set; }   // usefull for recovery
        public FolderNode Parent { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        // Pruefzustand des Nodes
        // true = ausgewaehlt, false = nicht ausgewaehlt, null = teilweise ausgewaehlt
        private bool? _isChecked = false;
        private bool _isUpdatingFromChild = false; // verhindert rekursives UpdateParent

        // Dummy-Node erkennen: LoadSubFolders fügt immer einen Node mit Name "Laden..." ein
        public bool IsDummy => Name == "Laden...";

        // Hat dieser Node einen Dummy als einzigen Kind-Node? (= Kinder noch nicht geladen)
        public bool HasDummyChild => Children.Count == 1 && Children[0].IsDummy;

        // Pruefzustand lesen oder setzen
        public bool? IsChecked
        {
            get { return _isChecked; }
            set
            {
                // The early return stops repeated cascades and notifications when a binding writes
                // back the same value.
                if (_isChecked == value) return;

                // null nur erlauben wenn es von UpdateFromChild kommt
                if (value == null && !_isUpdatingFromChild)
                {
                    // A click that would leave the box partial selects the whole subtree instead.
                    // Only the roll-up in UpdateFromChild produces null.
                    value = true;
                }

                _isChecked = value;
                OnPropertyChanged(nameof(IsChecked));

                // Kind-Node auswaehlen oder abwaehlen
                // Wert an alle Kinder weitergeben (null wird nicht an Kinder weitergegeben)
                if (value != null)
                {
                    foreach (var child in Children)
                    {
                        if (!child.IsDummy)
                        {
                            // The child uses SetIsChecked, so it does not call UpdateFromChild on
                            // this node once per child. The single roll-up below is enough.
                            child.SetIsChecked(value);
                        }
                    }
                }

                // Zustand an den Parent-Node weitergeben
                if (Parent != null)
                {
                    Parent.UpdateFromChild();
                }
            }
        }

        // Interner Setter: setzt den Zustand ohne weitere Kaskade
        private void SetIsChecked(bool? value)
        {
            // Downward only. Callers handle the roll-up to the parent.
            if (_isChecked == value) return;

            _isChecked = value;
            OnPropertyChanged(nameof(IsChecked));

            // Abwaertskaskade an alle Kinder
            if (value != null)
            {
                foreach (var child in Children)
                {
                    if (!child.IsDummy)
                    {
                        child.SetIsChecked(value);
                    }
                }
            }
        }

        // Wird von einem Kind-Node aufgerufen, wenn sich der Zustand des Kindes aendert
        // Prueft den aktuellen Zustand aller Kinder und setzt den eigenen Zustand entsprechend
        private void UpdateFromChild()
        {
            var realChildren = Children.Where(c => !c.IsDummy).ToList();
            // A node with only a placeholder child keeps its own state.
            if (realChildren.Count == 0) return;

            // true = alle Kinder ausgewaehlt, false = keines ausgewaehlt, null = gemischt
            bool allChecked = realChildren.All(c => c.IsChecked == true);
            bool noneChecked = realChildren.All(c => c.IsChecked == false);
            // For example, children true, true, false give null. All true give true, and all false
            // give false.
            bool? newState = allChecked ? true : (noneChecked ? false : (bool?)null);

            // Propagation stops at the first ancestor whose state does not change.
            if (_isChecked != newState)
            {
                _isUpdatingFromChild = true;
                // SetIsChecked ohne Weitergabe nach unten, da die Kinder den Zustand bereits haben
                _isChecked = newState;
                OnPropertyChanged(nameof(IsChecked));
                _isUpdatingFromChild = false;

                // Zustandsänderung weiter an den Parent-Node weiterleiten
                if (Parent != null)
                {
                    Parent.UpdateFromChild();
                }
            }
        }

        // Neuen Kind-Node zu diesem Elternknoten hinzufuegen
        public void AddChild(FolderNode child)
        {
            child.Parent = this;
            // Wenn der Elternknoten ausgewaehlt ist, soll der neue Kind-Node auch ausgewaehlt sein
            if (_isChecked == true)
            {
                // This writes the field directly, so there is no notification and no cascade into
                // the child's own children. This node's state is not recalculated.
                child._isChecked = true;
            }
            Children.Add(child);
        }

        // Alle ausgewaehlten Pfade als flache Liste liefern
        public List<string> GetSelectedPaths()
        {
            // Returns the topmost fully checked paths. A checked node's descendants are never
            // listed separately.
            var result = new List<string>();
            CollectSelected(result);
            return result;
        }

        // Rekursive Hilfsmethode
        private void CollectSelected(List<string> result)
        {
            // A checked node without FullPath adds nothing, and its children are not visited.
            if (IsChecked == true && FullPath != null)
            {
                // Komplett ausgewaehlt: Pfad aufnehmen
                result.Add(FullPath);
            }
            else if (IsChecked == null)
            {
                // Teilweise ausgewaehlt: Kinder pruefen
                foreach (var child in Children)
                {
                    if (!child.IsDummy)
                    {
                        child.CollectSelected(result);
                    }
                }
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Checkable node that reports each state change through NodeChanged, with its backslash path
    /// from the root.
    /// </summary>
    public class TreeNode : INotifyPropertyChanged
    {
        public string Name { get; set; }
        public ObservableCollection<TreeNode> Children { get; } = new ObservableCollection<TreeNode>();
        public TreeNode Parent { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<NodeChangedEventArgs> NodeChanged; // your custom event

        public bool? IsChecked
        {
            get => _isChecked;
            set
            {
                if (_isChecked == value) return;

                // null nur erlauben wenn es von UpdateParent kommt
                if (value == null && _isUpdatingFromChild == false)
                {
                    // Null set from outside becomes false here.
                    value = false;
                }

                _isChecked = value;

                OnPropertyChanged(nameof(IsChecked));

                // Kind-Node auswählen oder abwählen
                foreach (var child in Children)
                {
                    child.SetIsChecked(value);
                }

                // Beispiel: Event auslösen
                if (Parent != null)// no root node 
                {
                    Parent.UpdateParent();
                }
                // Ancestors raise their events from UpdateParent before this node raises its own.
                OnNodeChanged(_isChecked, GetFullPath());
            }
        }

        private bool? _isChecked = false;
        private bool _isUpdatingFromChild = false; // verhindert rekursives UpdateParent

        // Interner Setter ohne Weitergabe an den Parent-Node, um Endlosschleifen zu vermeiden
        private void SetIsChecked(bool? value)
        {
            // No roll-up here, so a cascade does not call UpdateParent once per descendant.
            if (_isChecked == value) return;
            _isChecked = value;
            OnPropertyChanged(nameof(IsChecked));

            // nur weiter kaskadieren wenn value nicht null ist
            if (value != null)
            {
                foreach (var child in Children)
                {
                    child.SetIsChecked(value);
                }
            }
            // Raised once for every descendant that actually changed.
            OnNodeChanged(_isChecked, GetFullPath());
        }

        public void UpdateParent()
        {
            // A leaf returns before raising any event.
            if (Children.Count == 0) return;

            var allChecked = Children.All(c => c.IsChecked == true);
            var noneChecked = Children.All(c => c.IsChecked == false);
            bool? newState = allChecked ? true : noneChecked ? false : (bool?)null;


            if (_isChecked != newState)
            {
                _isUpdatingFromChild = true;
                // _isChecked direkt setzen ohne IsChecked-Setter zu triggern
                // damit die Kaskade nach unten nicht erneut ausgelöst wird
                _isChecked = newState;
                OnPropertyChanged(nameof(IsChecked));
                _isUpdatingFromChild = false;

                // Zustandsänderung an den Parent-Node weitergeben
                if (Parent != null)
                {
                    Parent.UpdateParent();
                }
            }

            // Raised even when the state did not change, so handlers must tolerate repeated
            // events.
            OnNodeChanged(_isChecked, GetFullPath());
        }

        protected virtual void OnNodeChanged(bool? isSelected, string FullPath)
        {
            NodeChanged?.Invoke(this, new NodeChangedEventArgs(isSelected, FullPath));
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private string GetFullPath()
        {
            // For example, root "Backup", then "C:", then "Data" give "Backup\C:\Data".
            if (Parent == null) return Name;
            return Parent.GetFullPath() + "\\" + Name;
        }

    }
    public class NodeChangedEventArgs : EventArgs
    {
        public bool? isSelected { get; }
        public string FullPath { get; }

        // Konstruktor
        public NodeChangedEventArgs(bool? isSelected, string FullPath)
        {
            this.isSelected = isSelected;
            this.FullPath = FullPath;
        }
    }

}
