using System;
using System.Windows;
using System.Windows.Controls;

namespace MyControl
{
    public class WrapPanel : Panel
    {
        /// <summary>
        /// Every child is measured against the full available size, so DesiredSize is set before
        /// ArrangeOverride reads it.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            Point nextLocation = new Point(0, 0);
            double rowHeight = 0, width = 0;
            int i = 0;

            // Measure child elements
            foreach (UIElement child in Children)
            {
                // Measure child element with available size
                child.Measure(availableSize);

                // Wrap where ArrangeOverride wraps: when this child would pass availableSize.Width
                if (i++ > 0 && nextLocation.X + child.DesiredSize.Width > availableSize.Width)
                {
                    nextLocation = new Point(0, nextLocation.Y + rowHeight);
                    rowHeight = 0;
                }
                nextLocation.X += child.DesiredSize.Width;
                rowHeight = Math.Max(rowHeight, child.DesiredSize.Height);
                width = Math.Max(width, nextLocation.X);
            }

            // Return the desired size: the extent of the wrapped rows
            return new Size(width, nextLocation.Y + rowHeight);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            Point nextLocation = new Point(0, 0);
            double rowHeight = 0;
            int i = 0;

            // Arrange child elements
            foreach (UIElement child in Children)
            {
                // Arrange child element at next location
                child.Arrange(new Rect(nextLocation, new Point(nextLocation.X + child.DesiredSize.Width, nextLocation.Y + child.DesiredSize.Height)));

                // Update next location
                nextLocation.X += child.DesiredSize.Width;
                rowHeight = Math.Max(rowHeight, child.DesiredSize.Height);
                // Wrapping is decided ahead of time: if the next child would extend past
                // finalSize.Width, the row ends now. The last child never triggers a wrap.
                if (i + 1 < Children.Count && nextLocation.X + Children[i + 1].DesiredSize.Width > finalSize.Width)
                {
                    // Wrap to next line, below the tallest child of the row
                    nextLocation = new Point(0, nextLocation.Y + rowHeight);
                    rowHeight = 0;
                }
                // i follows the foreach order, so Children[i + 1] is always the child arranged
                // next.
                i++;
            }

            // Return final size
            return base.ArrangeOverride(finalSize);
        }
    }
}
