// Stand-in for the WPF.MDI library, which no package registry serves: a child window of
// MdiContainer with only the members that AtasciiView calls.
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace WPF.MDI {
    /// <summary>
    /// A small window: a title bar with the Title and a close button, and the Content below. A
    /// click on it, or Focus(), brings it to front.
    /// </summary>
    public class MdiChild : ContentControl {

        public string Title { get; set; }

        // Only stored.
        public bool locked;

        public event CancelEventHandler Closing;
        public event EventHandler Closed;

        internal MdiContainer container;

        public MdiChild() {
            Width = 680;
            Height = 440;

            FrameworkElementFactory close = new FrameworkElementFactory(typeof(Button));
            close.SetValue(DockPanel.DockProperty, Dock.Right);
            close.SetValue(ContentProperty, " X ");
            close.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler((o, e) => Close()));

            FrameworkElementFactory title = new FrameworkElementFactory(typeof(TextBlock));
            title.SetValue(TextBlock.ForegroundProperty, SystemColors.ActiveCaptionTextBrush);
            title.SetValue(TextBlock.MarginProperty, new Thickness(4, 2, 4, 2));
            title.SetBinding(TextBlock.TextProperty, new Binding("Title") { Source = this });

            FrameworkElementFactory bar = new FrameworkElementFactory(typeof(DockPanel));
            bar.SetValue(DockPanel.DockProperty, Dock.Top);
            bar.SetValue(Panel.BackgroundProperty, SystemColors.ActiveCaptionBrush);
            bar.AppendChild(close);
            bar.AppendChild(title);

            FrameworkElementFactory frame = new FrameworkElementFactory(typeof(DockPanel));
            frame.SetValue(Panel.BackgroundProperty, SystemColors.WindowBrush);
            frame.AppendChild(bar);
            frame.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));

            FrameworkElementFactory border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BorderBrushProperty, SystemColors.ActiveBorderBrush);
            border.SetValue(Border.BorderThicknessProperty, new Thickness(2));
            border.AppendChild(frame);

            Template = new ControlTemplate(typeof(MdiChild)) { VisualTree = border };

            // A new child takes the focus once shown, and any click on a child brings it to front.
            Loaded += (o, e) => Focus();
            PreviewMouseDown += (o, e) => Focus();
        }

        public new bool Focus() {
            if (container != null) container.BringToFront(this);
            return base.Focus();
        }

        /// <summary>
        /// Closing may cancel; the child is out of the container's Children before Closed.
        /// </summary>
        protected void Close() {
            CancelEventArgs args = new CancelEventArgs();
            if (Closing != null) Closing(this, args);
            if (args.Cancel) return;
            container.Children.Remove(this);
            if (Closed != null) Closed(this, EventArgs.Empty);
        }
    }
}
