using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace AtasciiView.Controls {
    /// <summary>
    /// The 256 standard glyph images in 16 rows of 16, filling the control's size, each with its
    /// code in hex beside it.
    /// </summary>
    public class UserControl5 : UserControl {

        public UserControl5() {
            UniformGrid grid = new UniformGrid { Rows = 16, Columns = 16 };
            for (int c = 0; c < 256; c++) {
                DockPanel cell = new DockPanel { Margin = new Thickness(2) };
                cell.Children.Add(new TextBlock { Text = c.ToString("X2"), VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 4, 0) });
                Image glyph = new Image { Source = bitmaps.standard[c] };
                RenderOptions.SetBitmapScalingMode(glyph, BitmapScalingMode.NearestNeighbor);
                cell.Children.Add(glyph);
                grid.Children.Add(cell);
            }
            Content = grid;
        }
    }
}
