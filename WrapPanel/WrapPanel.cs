/*
 * Lays out children in rows that wrap when the next child would pass the panel's width, or in
 * columns that wrap at its height when Orientation is vertical. MeasureOverride measures each
 * child and totals the lines to report the panel's size. ArrangeOverride applies the same wrap
 * rule to place each child at its DesiredSize, so it relies on the measure pass having run first.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace WrapPanel
{
    public class WrapPanel : Panel
    {
        public WrapPanel()
        {
            // The registration below passes no metadata, so this local value is what sets rows as
            // the starting layout.
            Orientation = Orientation.Horizontal;
        }
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(
           "Orientation", typeof(Orientation), typeof(WrapPanel), null);

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }


        protected override Size MeasureOverride(Size availableSize)
        {
            // The desired size is the extent that ArrangeOverride lays out: a line wraps when the
            // next child would pass the edge, and the next line starts past its largest child.
            bool horizontal = Orientation == Orientation.Horizontal;
            double limit = horizontal ? availableSize.Width : availableSize.Height;
            // along is the offset within the current line, across the total of finished lines,
            // lineSize the thickest child on this line, and maxAlong the longest line so far.
            double along = 0, across = 0, lineSize = 0, maxAlong = 0;
            int i = 0;
            foreach (UIElement child in Children)
            {
                // Each child is offered the whole available size, not just the space left on its
                // line.
                child.Measure(availableSize);
                double childAlong = horizontal ? child.DesiredSize.Width : child.DesiredSize.Height;
                // The first child never wraps, even if it alone passes the limit. Example: widths
                // 40, 50, 30 with a limit of 100 reach 90, then 90 + 30 > 100 starts a second
                // line. An infinite limit never wraps.
                if (i++ > 0 && along + childAlong > limit)
                {
                    across += lineSize;
                    along = 0;
                    lineSize = 0;
                }
                along += childAlong;
                lineSize = Math.Max(lineSize, horizontal ? child.DesiredSize.Height : child.DesiredSize.Width);
                maxAlong = Math.Max(maxAlong, along);
            }
            // With no children this is a zero size.
            return horizontal ? new Size(maxAlong, across + lineSize) : new Size(across + lineSize, maxAlong);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var position = new Point(0, 0);
            int i = 0;

            if (Orientation == Orientation.Horizontal)
            {
                double maxy = 0;
                foreach (UIElement element in Children)
                {

                    element.Arrange(
                        new Rect(
                            position,
                            new Point(position.X + element.DesiredSize.Width, position.Y + element.DesiredSize.Height)
                            ));
                    if (element.DesiredSize.Height > maxy)
                        maxy = element.DesiredSize.Height;
                    position.X += element.DesiredSize.Width;
                    // Wrapping looks ahead at the next child, but it is checked against finalSize,
                    // so lines can break at different children than in measuring if the sizes
                    // differ.
                    if (i + 1 < Children.Count)
                        if (position.X + Children[i + 1].DesiredSize.Width > finalSize.Width)
                        {
                            position.X = 0;
                            position.Y += maxy;
                            maxy = 0;
                        }
                    i++;
                }
            }
            else
            {
                // Same steps with the axes swapped, so children stack downward and each new column
                // starts past the widest child.
                double maxx = 0;
                foreach (UIElement element in Children)
                {

                    element.Arrange(
                       new Rect(
                           position,
                           new Point(position.X + element.DesiredSize.Width, position.Y + element.DesiredSize.Height)
                           ));
                    if (element.DesiredSize.Width > maxx)
                        maxx = element.DesiredSize.Width;
                    position.Y += element.DesiredSize.Height;
                    if (i + 1 < Children.Count)
                        if (position.Y + Children[i + 1].DesiredSize.Height > finalSize.Height)
                        {
                            position.Y = 0;
                            position.X += maxx;
                            maxx = 0;
                        }
                    i++;
                }
            }
            return base.ArrangeOverride(finalSize);
        }

    }
}
