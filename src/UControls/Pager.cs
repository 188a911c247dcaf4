using System;
using System.Windows;
using System.Windows.Controls;

namespace Workflow11.Designer.UControls
{
    /// <summary>
    /// 分页控件: 前一个, the page numbers up to sideCount either side of the current page, 后一个.
    /// </summary>
    public class Pager : UserControl
    {
        #region 定义变量

        public delegate void PagerButtonClick(object sender, RoutedEventArgs e);

        /// <summary>
        /// Raised with the clicked Button's own RoutedEventArgs, so handlers read
        /// e.OriginalSource as Button and its Content: 前一个, 后一个 or the page number.
        /// </summary>
        public event PagerButtonClick Click;

        StackPanel spnlPager = new StackPanel();

        int _pageCount;

        //当前页两边各显示的页码按钮数
        int _sideCount;

        int _pageIndex = 1;

        #endregion

        #region 构造函数

        public Pager(int pageCount, int sideCount)
        {
            _pageCount = pageCount;
            _sideCount = sideCount;
            spnlPager.Orientation = Orientation.Horizontal;
            this.Content = spnlPager;
            CreatePagerButtons();
        }

        #endregion

        #region 公共属性

        /// <summary>
        /// 当前页, 1-based. It is kept within 1..pageCount; with no pages it stays 1.
        /// </summary>
        public int PageIndex
        {
            get { return _pageIndex; }
            set
            {
                _pageIndex = value;
                if (_pageIndex > _pageCount) _pageIndex = _pageCount;
                if (_pageIndex < 1) _pageIndex = 1;
                CreatePagerButtons();
            }
        }

        #endregion

        #region 按钮操作

        private void CreatePagerButtons()
        {
            spnlPager.Children.Clear();
            spnlPager.Children.Add(CreatePagerButton("btnPrevious", "前一个"));
            for (int i = Math.Max(1, _pageIndex - _sideCount); i <= Math.Min(_pageCount, _pageIndex + _sideCount); i++)
            {
                spnlPager.Children.Add(CreatePagerButton(string.Format("btnPage{0}", i), i.ToString()));
            }
            spnlPager.Children.Add(CreatePagerButton("btnNext", "后一个"));
        }

        private Button CreatePagerButton(string name, string content)
        {
            Button btnPager = new Button();
            btnPager.Name = name;
            btnPager.Height = 23;
            btnPager.FontSize = 12;
            btnPager.Content = content;
            btnPager.Margin = new Thickness(2);
            btnPager.Click += new RoutedEventHandler(btnPager_Click);
            return btnPager;
        }

        private void btnPager_Click(object sender, RoutedEventArgs e)
        {
            string content = ((Button)sender).Content.ToString();
            // The callers move their own page by the same button; PageIndex keeps this one in
            // range and rebuilds the buttons around it.
            if (content == "前一个")
                this.PageIndex = _pageIndex - 1;
            else if (content == "后一个")
                this.PageIndex = _pageIndex + 1;
            else
                this.PageIndex = int.Parse(content);

            if (Click != null)
                Click(this, e);
        }

        #endregion
    }
}
