/*
 * Describes a procedure as a name and a list of ProcedureParem entries. Both getters fill in
 * defaults, so a read never returns a null or empty name or a null list.
 */
using System.Xml.Serialization;
using System.Windows;
using System.Collections.Generic;

namespace Workflow11.Designer.Elements
{
    public class WF11ActivityProcedure 
    {
        /// <summary>
        /// Two shared value-type captions offered for a parameter.
        /// </summary>
        public static string[] ParamValueType = new string[] { "数字","字符"};

        private string _procName;

        public string ProcName
        {
            get
            {
                // An empty name becomes "Procdure" and is stored, so the first read also changes
                // the field.
                if (string.IsNullOrEmpty(_procName))
                    _procName = "Procdure";

                return _procName;
            }
            set
            {
                _procName = value;
            }
        }

        public List<ProcedureParem> ProcedureParams
        {
            get
            {
                // Setting null is allowed; the next read then creates a fresh empty list.
                if (_lstProcedureParams == null)
                    _lstProcedureParams = new List<ProcedureParem>();

                return _lstProcedureParams;
            }
            set
            {
                _lstProcedureParams = value;
            }
        }

        private List<ProcedureParem> _lstProcedureParams=null;
    }

}
