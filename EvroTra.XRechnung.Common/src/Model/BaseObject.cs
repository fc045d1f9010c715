/*
 * Holds a named string value, a list of patterns and a child collection, and raises
 * PropertyChanged so bound views see when the child collection is replaced and whether it has
 * children.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace EvroTra.XRechnung.Common.Model
{
    public class BaseObject : INotifyPropertyChanged
    {
        public string Value { get; set; } = "";
        public string Name { get; set; }
        public List<string> pattern { get; set; } = new List<string>();
        private System.Collections.ObjectModel.ObservableCollection<ProjectObject> _tasks = new System.Collections.ObjectModel.ObservableCollection<ProjectObject>();
        public event PropertyChangedEventHandler PropertyChanged;

        public System.Collections.ObjectModel.ObservableCollection<ProjectObject> Tasks
        {
            get
            {
                return _tasks;
            }
            set
            {
                _tasks = value;
                OnPropertyChanged("Tasks");
                // HasChildNodes changes only when a collection is assigned; adding items to the
                // current collection does not change it, and assigning an empty one leaves it as
                // it was.
                if (Tasks.Count > 0)
                {
                    hasChildNodes = true;
                    OnPropertyChanged("HasChildNodes");
                }
            }
        }

        private bool hasChildNodes = false;
        public bool HasChildNodes
        {
            get { return hasChildNodes; }
            private set
            {
                hasChildNodes = value;
                OnPropertyChanged("HasChildNodes");
            }
        }

        /// <summary>
        /// With no argument, CallerMemberName supplies the calling member's name; nothing is raised
        /// when no handler is attached.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string name = null)
         => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
    

}
