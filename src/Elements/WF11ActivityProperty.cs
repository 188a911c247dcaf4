/*
 * Holds one activity node's settings as plain properties over private fields, with no checks or
 * links between them: whatever a caller writes to order, name or approve_type is kept as written,
 * and the flags can be set in any combination, so can_return_any can be true while can_return is
 * false.
 */
namespace Workflow11.Designer.Elements
{
    /// <summary>
    /// Settings of an activity node edited in the activity panel; approve_type is a key of
    /// WF11Activity.ActivityType.
    /// </summary>
    public class WF11ActivityProperty
    {
        #region 实体属性
        /// <summary>
        /// Starts at 0 for a new activity, and nothing here keeps the value unique among
        /// activities.
        /// </summary>
        private int _order = 0;
        public int order
        {
            get { return _order; }
            set { _order = value; }
        }

        /// <summary>
        /// Starts null, not empty, so a reader must allow for a name that was never set.
        /// </summary>
        private string _name = null;
        public string name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Starts at 1 (串签), so a new activity allows one approver.
        /// </summary>
        private int _approve_type = 1;
        public int approve_type
        {
            get { return _approve_type; }
            set { _approve_type = value; }
        }

        /// <summary>
        /// Every flag from here down starts false, so a new activity grants none of these actions
        /// until they are set.
        /// </summary>
        private bool _allow_repeat = false;
        public bool allow_repeat
        {
            get { return _allow_repeat; }
            set { _allow_repeat = value; }
        }

        private bool _allow_mail = false;
        public bool allow_mail
        {
            get { return _allow_mail; }
            set { _allow_mail = value; }
        }

        private bool _allow_note = false;
        public bool allow_note
        {
            get { return _allow_note; }
            set { _allow_note = value; }
        }

        private bool _can_processing = false;
        public bool can_processing
        {
            get { return _can_processing; }
            set { _can_processing = value; }
        }

        private bool _can_return = false;
        public bool can_return
        {
            get { return _can_return; }
            set { _can_return = value; }
        }

        private bool _can_return_any = false;
        public bool can_return_any
        {
            get { return _can_return_any; }
            set { _can_return_any = value; }
        }

        private bool _can_change = false;
        public bool can_change
        {
            get { return _can_change; }
            set { _can_change = value; }
        }

        private bool _can_collect = false;
        public bool can_collect
        {
            get { return _can_collect; }
            set { _can_collect = value; }
        }

        private bool _can_stop = false;
        public bool can_stop
        {
            get { return _can_stop; }
            set { _can_stop = value; }
        }
        #endregion
    }
}
