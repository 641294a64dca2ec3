using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace AtasciiView {
    /// <summary>
    /// A view's defaults, kept under a name: "" names the global defaults, anything else is a
    /// document's path. Each name has its own small text file in the AtasciiView folder under the
    /// user's application data folder.
    /// </summary>
    public class settings {

        public int width = 40;
        public int font = 0;
        public int size = 2;
        public bool tab = true;
        public bool line = true;
        public int theme = 1;
        public string custompath = null;
        public int customtype = 0;
        public string customfont = null;
        public bool customfont_bold = false;
        public bool customfont_italic = false;
        public bool loaded = false;

        protected string filename;

        public settings(string filename) {
            this.filename = filename;
        }

        /// <summary>
        /// The file is named by the MD5 of the name, so the same name finds the same file on every
        /// run.
        /// </summary>
        protected string storefile() {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "AtasciiView");
            using (MD5 md5 = MD5.Create()) {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(filename));
                return Path.Combine(folder, BitConverter.ToString(hash).Replace("-", "") + ".txt");
            }
        }

        /// <summary>
        /// One value a line; a null path or font name is stored as an empty line.
        /// </summary>
        public void save() {
            string file = storefile();
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllLines(file, new string[] {
                width.ToString(), font.ToString(), size.ToString(), tab.ToString(), line.ToString(),
                theme.ToString(), custompath ?? "", customtype.ToString(), customfont ?? "",
                customfont_bold.ToString(), customfont_italic.ToString()
            });
        }

        /// <summary>
        /// Every value is read before any is set, so a missing or unreadable file leaves the
        /// starting values and loaded false.
        /// </summary>
        public void load() {
            try {
                string[] v = File.ReadAllLines(storefile());
                int w = int.Parse(v[0]), f = int.Parse(v[1]), s = int.Parse(v[2]);
                bool t = bool.Parse(v[3]), l = bool.Parse(v[4]);
                int th = int.Parse(v[5]), ct = int.Parse(v[7]);
                bool b = bool.Parse(v[9]), i = bool.Parse(v[10]);

                width = w; font = f; size = s; tab = t; line = l; theme = th;
                custompath = v[6] == "" ? null : v[6];
                customtype = ct;
                customfont = v[8] == "" ? null : v[8];
                customfont_bold = b;
                customfont_italic = i;
                loaded = true;
            }
            catch {
            }
        }
    }
}
