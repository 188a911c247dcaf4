/*
 * Finish-node shape with four hotspot elements around it that show a three-state focus. Focus
 * shows the hotspots in blue at opacity 1, Selected shows them in red at opacity 0.5, and UnFocus
 * collapses them. Each Set method acts only when the recorded state differs, then records the new
 * state, so repeating a call does nothing. Fill paints the body rectangle and ellipse, and
 * GetTitle reads the text block.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Workflow11.Designer.ElementEvent;
using Workflow11.Designer.Elements;

namespace Workflow11.Designer.ElementShape
{
    public partial class ShapeFinish : UserControl, IWF11Shape
    {
        #region 定义字段

        /// <summary>
        /// Starts as Focus, so a first SetFocus call changes nothing and the hotspots keep their
        /// XAML appearance.
        /// </summary>
        private WF11ElementState _wf11State = WF11ElementState.Focus;

        #endregion

        #region 构造函数
        
        /// <summary>
        /// 构造函数
        /// </summary>
        public ShapeFinish()
        {
            InitializeComponent();
        }

        #endregion

        #region 属性

        public WF11ElementState WF11State
        {
            get { return _wf11State; }
        }

        #endregion

        #region 方法

        #region Public

        public void SetFocus()
        {
            // Coming from Selected, this repaints the hotspots from red at 0.5 to blue at 1.
            if (WF11State != WF11ElementState.Focus)
            { 
                //显示超链接
                SetHotspotStyle(Colors.Blue, 1);
                HotspotLeft.Visibility = Visibility.Visible;
                HotspotTop.Visibility = Visibility.Visible;
                HotspotRight.Visibility = Visibility.Visible;
                HotspotBottom.Visibility = Visibility.Visible;

                _wf11State = WF11ElementState.Focus;
            }
        }

        public void SetUnFocus()
        {
            if (WF11State != WF11ElementState.UnFocus)
            { 
                //隐藏超链接
                HotspotLeft.Visibility = Visibility.Collapsed;
                HotspotTop.Visibility = Visibility.Collapsed;
                HotspotRight.Visibility = Visibility.Collapsed;
                HotspotBottom.Visibility = Visibility.Collapsed;

                _wf11State = WF11ElementState.UnFocus;
            }
        }

        public void SetSelected()
        {
            if (WF11State != WF11ElementState.Selected)
            { 
                //设置背景、显示超链接
                SetHotspotStyle(Colors.Red, .5);
                HotspotLeft.Visibility = Visibility.Visible;
                HotspotTop.Visibility = Visibility.Visible;
                HotspotRight.Visibility = Visibility.Visible;
                HotspotBottom.Visibility = Visibility.Visible;

                _wf11State = WF11ElementState.Selected;
            }
        }

        /// <summary>
        /// Gives each of the four hotspots its own new brush with the same color and opacity.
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

        public void SetTitle(string title)
        { 
        }

        public string GetTitle()
        {
            // Returns the finish text block's current text.
            return txtbFinishTitle.Text;
        }

        public void Fill(Color color, double opacity)
        {
            // The rectangle and the ellipse each get their own brush but share one color and
            // opacity.
            rectFinish.Fill = new SolidColorBrush(color);
            rectFinish.Opacity = opacity;

            ellipseFinish.Fill = new SolidColorBrush(color);
            ellipseFinish.Opacity = opacity;
        }

        #endregion

        #region Private

        #endregion

        #endregion
    }
}
