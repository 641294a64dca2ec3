// Stand-in for Cyotek's FontDialog (Cyotek.Windows.Forms.FontDialog), which no package registry
// serves: the Windows Forms FontDialog it derives from does all the work that the program calls.
namespace Cyotek.Windows.Forms {
    public class FontDialog : System.Windows.Forms.FontDialog {
    }
}
