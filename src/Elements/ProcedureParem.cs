/*
 * Holds one procedure parameter as three strings: name, value type and value.
 */
using System.Xml.Serialization;
using System.Windows;


namespace Workflow11.Designer.Elements
{
    public class ProcedureParem
    {
        public string ParamName { get; set; }

        public string ParamValueType { get; set; }

        public string ParamValue { get; set; }
    }
}
