/*
 * Stores a condition's UniqueID, Name and the two values for its true and false outcomes as four
 * string properties, each null until set. The values are kept without checks, and nothing here
 * ties ActivityForTrue or ActivityForFalse to other objects.
 */
using System.Windows.Controls;
using Workflow11.Designer.ElementProperty;

namespace Workflow11.Designer.Elements
{
    #region WF11ConditionProperty
    public class WF11ConditionProperty
    {
        private string _uniqueid;

        public string UniqueID
        {
            get { return _uniqueid; }
            set { _uniqueid = value; }
        }

        private string _name;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        private string _activityfortrue;

        public string ActivityForTrue
        {
            get { return _activityfortrue; }
            set { _activityfortrue = value; }
        }

        private string _activityforfalse;

        public string ActivityForFalse
        {
            get { return _activityforfalse; }
            set { _activityforfalse = value; }
        }
    }
    #endregion
}
