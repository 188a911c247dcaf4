/*
 * Draws an activity step as a rectangle with a title and four hotspots, and keeps one of three
 * states. Focus shows the hotspots in solid blue, Selected shows them in half-transparent red, and
 * UnFocus collapses them. Each state setter does nothing when the shape is already in that state,
 * so repeated calls are cheap. The hotspot colours are applied only when the shape enters Focus or
 * Selected. Fill changes only the rectangle, and the title is read and written straight on the
 * text block.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Workflow11.Designer.ElementShape
{
    public partial class ShapeActivity : UserControl, IWF11Shape
    {
        /// <summary>
        /// Starts as Focus, so a first SetFocus call changes nothing; the blue style is applied
        /// only after the shape has been UnFocus or Selected.
        /// </summary>
        private Elements.WF11ElementState _wf11State = Elements.WF11ElementState.Focus;
        public ShapeActivity()
        {
            InitializeComponent();
        }

        #region IWF11Shape 成员

        public Elements.WF11ElementState WF11State
        {
            get { return _wf11State; }
        }
        public void SetFocus()
        {
            if (this._wf11State != Elements.WF11ElementState.Focus)
            {
                this.SetHotspotStyle(Colors.Blue, 1);
                this.HotspotLeft.Visibility = Visibility.Visible;
                this.HotspotTop.Visibility = Visibility.Visible;
                this.HotspotRight.Visibility = Visibility.Visible;
                this.HotspotBottom.Visibility = Visibility.Visible;
                this._wf11State = Elements.WF11ElementState.Focus;
            }
        }
        /// <summary>
        /// Only hides the hotspots and leaves their brush and opacity as they are; the next
        /// SetFocus or SetSelected overwrites them.
        /// </summary>
        public void SetUnFocus()
        {
            if (this._wf11State != Elements.WF11ElementState.UnFocus)
            {
                this.HotspotLeft.Visibility = Visibility.Collapsed;
                this.HotspotTop.Visibility = Visibility.Collapsed;
                this.HotspotRight.Visibility = Visibility.Collapsed;
                this.HotspotBottom.Visibility = Visibility.Collapsed;
                this._wf11State = Elements.WF11ElementState.UnFocus;
            }
        }
        public void SetSelected()
        {
            if (this._wf11State != Elements.WF11ElementState.Selected)
            {
                this.SetHotspotStyle(Colors.Red, 0.5);
                this.HotspotLeft.Visibility = Visibility.Visible;
                this.HotspotTop.Visibility = Visibility.Visible;
                this.HotspotRight.Visibility = Visibility.Visible;
                this.HotspotBottom.Visibility = Visibility.Visible;
                this._wf11State = Elements.WF11ElementState.Selected;
            }
        }
        #endregion

        /// <summary>
        /// Gives each hotspot its own new brush of the given colour; Focus passes opacity 1 and
        /// Selected passes 0.5.
        /// </summary>
        private void SetHotspotStyle(Color color, double opacity)
        {
            this.HotspotLeft.Fill = new SolidColorBrush(color);
            this.HotspotLeft.Opacity = opacity;
            this.HotspotTop.Fill = new SolidColorBrush(color);
            this.HotspotTop.Opacity = opacity;
            this.HotspotRight.Fill = new SolidColorBrush(color);
            this.HotspotRight.Opacity = opacity;
            this.HotspotBottom.Fill = new SolidColorBrush(color);
            this.HotspotBottom.Opacity = opacity;
        }

        #region IWF11Shape 成员

        public void SetTitle(string title)
        {
            this.txtbActivityTitle.Text = title;
        }

        public string GetTitle()
        {
            return this.txtbActivityTitle.Text;
        }

        /// <summary>
        /// Opacity is set on the whole rectangle, so the outline fades together with the fill.
        /// </summary>
        public void Fill(Color color, double opacity)
        {
            this.rectActivity.Fill = new SolidColorBrush(color);
            this.rectActivity.Opacity = opacity;
        }
        #endregion
    }
}
