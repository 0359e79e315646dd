/*
 * Draws a small black triangle near the right edge of the adorned element, pointing up for
 * ascending and down for descending sort.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace WPFQBSendForms
{
    public class SendFormSortAdorner : Adorner
    {
        private static readonly Geometry ascGeometry =
            Geometry.Parse("M 0,5 L 6,5 L 3,0 L 0,5 Z");

        private static readonly Geometry descGeometry =
            Geometry.Parse("M 0,0 L 6,0 L 3,5 L 0,0 Z");

        public ListSortDirection Direction { get; private set; }

        public SendFormSortAdorner(UIElement element, ListSortDirection dir)
            : base(element)
        {
            this.Direction = dir;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // Elements under 20 units wide get no arrow.
            if (AdornedElement.RenderSize.Width < 20)
                return;

            // Example: a 100 by 25 header moves the origin to (85, 10), so the 6 by 5 triangle
            // spans x 85 to 91 and sits centered vertically.
            drawingContext.PushTransform(
              new TranslateTransform(
                  AdornedElement.RenderSize.Width - 15,
                  (AdornedElement.RenderSize.Height - 5) / 2));

            drawingContext.DrawGeometry(Brushes.Black, null,
              this.Direction == ListSortDirection.Ascending ? ascGeometry : descGeometry);

            // Pops the translation so later drawing is not offset.
            drawingContext.Pop();
        }
    }
}
