using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Workflow11.Designer.ElementShape
{
    /// <summary>
    /// 连线箭头: a filled triangle whose tip is at the control's own origin (0,0), so callers put
    /// the control's Canvas position on the line's end.
    /// </summary>
    public partial class TriangleArrow : UserControl
    {
        #region 构造函数
        public TriangleArrow()
        {
            InitializeComponent();
        }
        #endregion

        #region 属性
        /// <summary>
        /// 箭头填充颜色
        /// </summary>
        public Brush Fill
        {
            get { return plArrow.Fill; }
            set { plArrow.Fill = value; }
        }
        #endregion

        #region 方法
        /// <summary>
        /// Turns the arrow along the segment from -> to; the triangle points right at angle 0 and
        /// turns around its tip. Example: from (0,0) to (0,10) gives 90, pointing down.
        /// </summary>
        public void SetAngleByPoint(Point from, Point to)
        {
            rtArrow.Angle = Math.Atan2(to.Y - from.Y, to.X - from.X) * 180 / Math.PI;
        }
        #endregion
    }
}
