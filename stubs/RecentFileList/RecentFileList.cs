// Stand-in for the RecentFileList library, which no package registry serves: a recent-file list
// for a WPF menu with only the members that AtasciiView calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;

namespace RecentFileList {
    public class MenuClickEventArgs : EventArgs {
        public string Filepath { get; private set; }

        public MenuClickEventArgs(string filepath) {
            Filepath = filepath;
        }
    }

    /// <summary>
    /// A separator that shows the recent files, newest first, as menu items right after itself in
    /// its parent menu. The list is kept in a text file under the user's application data folder.
    /// </summary>
    public class RecentFileList : Separator {

        protected const int MaxFiles = 9;

        public event EventHandler<MenuClickEventArgs> MenuClick;

        protected string store = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "RecentFileList", "RecentFiles.txt");
        protected List<string> files = new List<string>();
        protected List<MenuItem> items = new List<MenuItem>();

        public RecentFileList() {
            if (File.Exists(store)) files = new List<string>(File.ReadAllLines(store));
            // The parent menu is only known once the window that holds it is built.
            Dispatcher.BeginInvoke(new Action(rebuild));
        }

        public void InsertFile(string path) {
            files.Remove(path);
            files.Insert(0, path);
            if (files.Count > MaxFiles) files.RemoveRange(MaxFiles, files.Count - MaxFiles);

            Directory.CreateDirectory(Path.GetDirectoryName(store));
            File.WriteAllLines(store, files);
            rebuild();
        }

        protected void rebuild() {
            ItemsControl menu = Parent as ItemsControl;
            if (menu == null) return;

            foreach (MenuItem item in items) menu.Items.Remove(item);
            items.Clear();

            int at = menu.Items.IndexOf(this);
            foreach (string file in files) {
                MenuItem item = new MenuItem { Header = "_" + (items.Count + 1) + " " + file.Replace("_", "__") };
                item.Click += (o, e) => {
                    if (MenuClick != null) MenuClick(this, new MenuClickEventArgs(file));
                };
                menu.Items.Insert(++at, item);
                items.Add(item);
            }
        }
    }
}
