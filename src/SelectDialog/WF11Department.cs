/*
 * Models one department in a tree. String properties describe the department, and SubDepartments
 * holds its children. ShouldInstall is a three-state flag that notifies listeners through
 * PropertyChanged.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Markup;

namespace Workflow11.Designer.SelectDialog
{
    /// <summary>
    /// Elements nested inside a department in XAML are added to SubDepartments.
    /// </summary>
    [ContentProperty("SubDepartments")]
    public class WF11Department : INotifyPropertyChanged
    {
        private bool? _shouldInstall;

        public WF11Department()
        {
            // Creating the collection here lets XAML add children to it and keeps
            // HasSubDepartments from seeing null.
            this.SubDepartments = new Collection<WF11Department>();
            // _shouldInstall starts as null, so this raises PropertyChanged, but no handler can be
            // attached yet.
            this.ShouldInstall = true;
        }

        public string Rec_No
        {
            get;
            set;
        }

        public string Code
        {
            get;
            set;
        }

        public string Father_No
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public string Desc
        {
            get;
            set;
        }

        public string Icon
        {
            get;
            set;
        }

        public Collection<WF11Department> SubDepartments
        {
            get;
            // Children are changed through the collection, never by swapping it.
            private set;
        }

        /// <summary>
        /// Computed on each read and never announced through PropertyChanged.
        /// </summary>
        public bool HasSubDepartments
        {
            get
            {
                return this.SubDepartments.Count > 0;
            }
        }

        public bool? ShouldInstall
        {
            get
            {
                return this._shouldInstall;
            }
            set
            {
                // Null and false are told apart, so going from null to false still raises the event.
                if (value == this._shouldInstall)
                    return;
                this._shouldInstall = value;
                this.OnPropertyChanged("ShouldInstall");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // Copying the handler keeps it from turning null between the check and the call.
            PropertyChangedEventHandler changed = this.PropertyChanged;
            if (null == changed)
                return;
            changed(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    
}
