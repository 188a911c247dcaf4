/*
 * Draws the start node as an ellipse with four hotspot markers and keeps a focus, unfocus or
 * selected state. Each state setter acts only when the state actually changes, so calling it again
 * does nothing. Focus and Selected restyle the hotspots and show them, while UnFocus collapses
 * them. Fill recolors the ellipse itself, and GetTitle reads the title text block.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Workflow11.Designer.Elements;
using Workflow11.Designer.Utils;

namespace Workflow11.Designer.ElementShape
{
    /// <summary>
    /// 图形开始节点
    /// </summary>
    public partial class ShapeStart : UserControl, IWF11Shape
    {
        /// <summary>
        /// 节点状态
        /// </summary>
        private WF11ElementState _wf11State = WF11ElementState.Focus;

        #region 构造函数

        /// <summary>
        /// 图形开始节点
        /// </summary>
        public ShapeStart()
        {
            InitializeComponent();
        }

        #endregion

        #region 节点形状的方法

        public WF11ElementState WF11State
        {
            get { return _wf11State; }
        }

        /// <summary>
        /// 设置为焦点
        /// </summary>
        public void SetFocus()
        {
            // The field starts as Focus, so SetFocus on a new instance changes nothing. The
            // hotspots keep whatever style and visibility the markup gives them until another
            // state has been set first.
            if (_wf11State != WF11ElementState.Focus)
            {
                SetHotspotStyle(Colors.Blue, 1);

                HotspotLeft.Visibility = Visibility.Visible;
                HotspotTop.Visibility = Visibility.Visible;
                HotspotRight.Visibility = Visibility.Visible;
                HotspotBottom.Visibility = Visibility.Visible;

                _wf11State = WF11ElementState.Focus;
            }
        }

        /// <summary>
        /// 取消焦点
        /// </summary>
        public void SetUnFocus()
        {
            // Only visibility changes here. The hotspots keep their last fill and opacity, which
            // SetFocus or SetSelected overwrite the next time they show them.
            if (_wf11State != WF11ElementState.UnFocus)
            {
                HotspotLeft.Visibility = Visibility.Collapsed;
                HotspotTop.Visibility = Visibility.Collapsed;
                HotspotRight.Visibility = Visibility.Collapsed;
                HotspotBottom.Visibility = Visibility.Collapsed;

                _wf11State = WF11ElementState.UnFocus;
            }
        }

        /// <summary>
        /// 设置为选中状态
        /// </summary>
        public void SetSelected()
        {
            if (_wf11State != WF11ElementState.Selected)
            {
                // Red at half opacity sets selection apart from the opaque blue used for focus.
                SetHotspotStyle(Colors.Red, 0.5);

                HotspotLeft.Visibility = Visibility.Visible;
                HotspotTop.Visibility = Visibility.Visible;
                HotspotRight.Visibility = Visibility.Visible;
                HotspotBottom.Visibility = Visibility.Visible;



                _wf11State = WF11ElementState.Selected;
            }
        }

        /// <summary>
        /// Gives the same color and opacity to all four hotspots, creating a separate brush for
        /// each one.
        /// </summary>
        private void SetHotspotStyle(Color color, double opacity)
        {
            HotspotLeft.Fill = new SolidColorBrush(color);
            HotspotLeft.Opacity = opacity;
            HotspotTop.Fill = new SolidColorBrush(color);
            HotspotTop.Opacity = opacity;
            HotspotRight.Fill = new SolidColorBrush(color);
            HotspotRight.Opacity = opacity;
            HotspotBottom.Fill = new SolidColorBrush(color);
            HotspotBottom.Opacity = opacity;
        }

        /// <summary>
        /// The argument is ignored, so GetTitle keeps returning whatever text the text block
        /// already holds.
        /// </summary>
        public void SetTitle(string title)
        {
        }

        public string GetTitle()
        {
            return txtbStarTitle.Text;
        }

        #endregion

        #region IWF11Shape 成员

        /// <summary>
        /// 图形填充颜色
        /// </summary>
        /// <param name="color">颜色</param>
        /// <param name="opacity">透明</param>
        public void Fill(Color color, double opacity)
        {
            // Opacity is set on the ellipse element, so it fades the whole shape and not only its
            // brush.
            ellipseStart.Fill = new SolidColorBrush(color);
            ellipseStart.Opacity = opacity;
        }

        #endregion
    }
}
