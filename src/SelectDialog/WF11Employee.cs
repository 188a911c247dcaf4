/*
 * Carries one employee record as five plain read/write properties, two integers and three strings,
 * with no validation, so any value, null or negative numbers included, is stored as given.
 */
namespace Workflow11.Designer.SelectDialog
{
    public class WF11Employee
    {
        /// <summary>
        /// Both integer fields start at zero and the three string fields start at null until
        /// assigned.
        /// </summary>
        private int _rec_no;
        public int rec_no
        {
            get {return _rec_no;}
            set { _rec_no = value; }
        }
        private string _id;
        public string id
        {
            get { return _id; }
            set { _id = value; }
        }
        private string _name;
        public string name
        {
            get { return _name; }
            set { _name = value; }
        }
        private string _login_name;
        public string login_name
        {
            get { return _login_name; }
            set { _login_name = value; }
        }
        private int _dept_no;
        public int dept_no
        {
            get { return _dept_no; }
            set { _dept_no = value; }
        }
    }
}
