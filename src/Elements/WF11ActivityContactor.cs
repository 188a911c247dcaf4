/*
 * Holds a contactor string, an activity string and a multi flag as plain read/write properties
 * with no validation or other behavior.
 */
namespace Workflow11.Designer.Elements
{
    public class WF11ActivityContactor
    {
        public WF11ActivityContactor() { }

        private string _Contactor;
        public string Contactor
        {
            get { return _Contactor; }
            set { _Contactor = value; }
        }
        private string _Activity;
        public string Activity
        {
            get { return _Activity; }
            set { _Activity = value; }
        }
        /// <summary>
        /// Stays false until set, while both string fields stay null until assigned.
        /// </summary>
        private bool _Multi;
        public bool Multi
        {
            get { return _Multi; }
            set { _Multi = value; }
        }
    }
}
