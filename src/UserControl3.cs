using System.Windows.Controls;
using System.Windows.Media;

namespace AtasciiView.Controls {
    /// <summary>
    /// One row of the character map: the character's code in hex, and the character drawn in the
    /// typeface.
    /// </summary>
    public class UserControl3 : UserControl {

        public UserControl3(char c, Typeface typeface) {
            StackPanel row = new StackPanel { Orientation = Orientation.Horizontal };
            row.Children.Add(new TextBlock { Text = ((int)c).ToString("X4"), Width = 60, FontSize = 16 });
            row.Children.Add(new TextBlock {
                Text = c.ToString(),
                FontFamily = typeface.FontFamily,
                FontStyle = typeface.Style,
                FontWeight = typeface.Weight,
                FontStretch = typeface.Stretch,
                FontSize = 32
            });
            Content = row;
        }
    }
}
