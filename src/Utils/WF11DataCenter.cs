/*
 * Loads the department, employee and role XML documents from fixed relative resource paths. Each
 * call loads the file again, and nothing is cached between calls.
 */
using System.Xml.Linq;
using System.Windows;

namespace Workflow11.Designer.Utils
{
    /// <summary>
    /// 从资源XML文件获取数据的类
    /// </summary>
    public static class WF11DataCenter
    {
        #region 静态成员

        /// <summary>
        /// These relative paths are passed unchanged to XDocument.Load.
        /// </summary>
        private static readonly string UriDepartment = "Resources/WF11Department.xml";
        private static readonly string UriEmployee = "Resources/WF11Employee.xml";
        private static readonly string UriRole = "Resources/WF11Role.xml";

        #endregion

        #region 成员方法

        /// <summary>
        /// 获取部门的数据
        /// </summary>
        /// <returns>XML数据</returns>
        public static XDocument GetDepartment()
        {
            return XDocument.Load(UriDepartment);
        }

        /// <summary>
        /// 获取员工的数据
        /// </summary>
        /// <returns>XML数据</returns>
        public static XDocument GetEmployee()
        {
            return XDocument.Load(UriEmployee);
        }

        /// <summary>
        /// 获取角色的数据
        /// </summary>
        /// <returns>XML数据</returns>
        public static XDocument GetRole()
        {
            return XDocument.Load(UriRole);
        }

        #endregion
    }
}
