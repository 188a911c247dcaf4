/*
 * Copies objects to and from a flat XML form by reflection. ModelToXML writes one child element
 * per public property under an element named after the type, and XMLToModel reads such text back
 * into an existing object. A null property is written as the text [Null], which XMLToModel turns
 * back into null.
 */
using System;
using System.Reflection;
using System.Xml.Linq;
using System.IO;
using System.Windows;
using System.Text;
using System.Windows.Ink;

namespace Workflow11.Designer.Utils
{
    public static class XmlUtils
    {
        /// <summary>
        /// For a ProcedureParem with only ParamName set to a, the result is a ProcedureParem
        /// element holding &lt;ParamName&gt;a&lt;/ParamName&gt; and [Null] in the other two
        /// elements. A null model gives an empty string.
        /// </summary>
        public static string ModelToXML(object model)
        {
            string modelXmlString=string.Empty;
            if (model != null)
            {
                XElement modelNode = new XElement(model.GetType().Name);

                PropertyInfo[] plist = model.GetType().GetProperties();

                foreach (PropertyInfo pi in plist)
                {
                    XElement node = null;
                    if( pi.GetValue(model, null) != null)
                        node = new XElement(pi.Name, pi.GetValue(model, null).ToString());
                    else
                        node = new XElement(pi.Name,"[Null]");

                    modelNode.Add(node);
                    
                }
                modelXmlString = modelNode.ToString();
            }
            
            return modelXmlString;
        }

        /// <summary>
        /// Returns without changes for a null model or empty text. Properties with no matching
        /// element keep their values.
        /// </summary>
        public static void XMLToModel(string xmlString,object model)
        {
            if(string.IsNullOrEmpty(xmlString) || model==null)
                return;
            
            if (string.IsNullOrEmpty(xmlString))
                return;

            byte[] bytes = Encoding.UTF8.GetBytes(xmlString);

            XElement modelNode = XElement.Load(System.Xml.XmlReader.Create(new MemoryStream(bytes)));

            // Element names are matched to property names ignoring case. Elements with no matching
            // property, or whose property has no public setter, are ignored.
            foreach (var node in modelNode.Descendants())
            {
                // Descendants covers elements at every depth, so a nested element whose name
                // matches a property also sets that property.
                PropertyInfo[] plist = model.GetType().GetProperties();

                foreach (PropertyInfo pi in plist)
                {
                    if (node.Name.ToString().ToUpper() == pi.Name.ToUpper() && pi.GetSetMethod() != null)
                    {
                        if (node.Value != "[Null]")
                        {
                            // Guid values are built directly from their text, since
                            // Convert.ChangeType only converts to types that implement
                            // IConvertible.
                            if (pi.PropertyType == typeof(Guid))
                            {
                                pi.SetValue(model, new Guid(node.Value), null);
                            }
                            else
                            {

                                // A nullable property takes its underlying type, and an enum is
                                // parsed from the name that ModelToXML writes.
                                Type type = Nullable.GetUnderlyingType(pi.PropertyType) ?? pi.PropertyType;
                                // Enum names must match in case. Convert.ChangeType uses the
                                // current culture because no format provider is passed. Text that
                                // does not parse throws.
                                pi.SetValue(model, type.IsEnum ? Enum.Parse(type, node.Value, false) : Convert.ChangeType(node.Value, type, null), null);
                            }
                        }
                        else
                            pi.SetValue(model, null, null);
                    }
                }
            }
        }
    }
}
