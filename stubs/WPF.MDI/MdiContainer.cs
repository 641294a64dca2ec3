// Stand-in for the WPF.MDI library, which no package registry serves: a small working container
// of child windows with only the members that AtasciiView calls.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace WPF.MDI {
    public enum ThemeType { Luna, Aero }

    public enum MdiLayout { Cascade, TileHorizontal, TileVertical }

    /// <summary>
    /// The menu docked at the top, and below it the area where the children stand. Adding a child
    /// to Children shows it and makes it the top child; removing it takes its window away.
    /// </summary>
    public class MdiContainer : UserControl {

        public ObservableCollection<MdiChild> Children { get; } = new ObservableCollection<MdiChild>();

        // Only stored.
        public ThemeType Theme { get; set; }

        protected DockPanel panel = new DockPanel();
        protected Canvas area = new Canvas { Background = SystemColors.AppWorkspaceBrush, ClipToBounds = true };
        // The open children from back to front.
        protected List<MdiChild> order = new List<MdiChild>();
        protected Menu menu;
        protected MdiLayout layout;

        public MdiContainer() {
            panel.Children.Add(area);
            Content = panel;

            // Clear() reports no removed items, so the windows are matched to Children each time.
            Children.CollectionChanged += (o, e) => {
                foreach (MdiChild child in order.ToArray()) {
                    if (!Children.Contains(child)) {
                        order.Remove(child);
                        area.Children.Remove(child);
                    }
                }
                foreach (MdiChild child in Children) {
                    if (!order.Contains(child)) {
                        // a little below and right of the last, back at the corner when it would
                        // leave the area
                        MdiChild top = GetTopChild();
                        double x = top == null ? 0 : Canvas.GetLeft(top) + 24;
                        double y = top == null ? 0 : Canvas.GetTop(top) + 24;
                        if (x + child.Width > area.ActualWidth || y + child.Height > area.ActualHeight) x = y = 0;
                        Canvas.SetLeft(child, x);
                        Canvas.SetTop(child, y);
                        child.container = this;
                        area.Children.Add(child);
                        order.Add(child);
                        BringToFront(child);
                    }
                }
            };
        }

        public Menu Menu {
            get { return menu; }
            set {
                menu = value;
                DockPanel.SetDock(menu, Dock.Top);
                panel.Children.Insert(0, menu);
            }
        }

        /// <summary>
        /// Arranges the open children over the area, from the back child to the front one.
        /// </summary>
        public MdiLayout MdiLayout {
            get { return layout; }
            set {
                layout = value;
                double w = area.ActualWidth, h = area.ActualHeight;
                int n = order.Count;
                for (int i = 0; i < n; i++) {
                    MdiChild child = order[i];
                    if (value == MdiLayout.Cascade) place(child, i * 24, i * 24, w * 2 / 3, h * 2 / 3);
                    if (value == MdiLayout.TileHorizontal) place(child, 0, i * h / n, w, h / n);
                    if (value == MdiLayout.TileVertical) place(child, i * w / n, 0, w / n, h);
                }
            }
        }

        /// <summary>
        /// The front child, or null when none is open.
        /// </summary>
        public MdiChild GetTopChild() {
            if (order.Count == 0) return null;
            return order[order.Count - 1];
        }

        // A child that is no longer open stays out.
        internal void BringToFront(MdiChild child) {
            if (!order.Remove(child)) return;
            order.Add(child);
            for (int i = 0; i < order.Count; i++) Panel.SetZIndex(order[i], i);
        }

        protected void place(MdiChild child, double x, double y, double width, double height) {
            Canvas.SetLeft(child, x);
            Canvas.SetTop(child, y);
            child.Width = width;
            child.Height = height;
        }
    }
}
