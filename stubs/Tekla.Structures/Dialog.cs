// Stand-in for the CAD program's Open API (Tekla.Structures.Dialog): a plug-in's dialog is a
// plain Windows Forms form.
using System.Windows.Forms;

namespace Tekla.Structures.Dialog
{
    public class PluginFormBase : Form
    {
    }
}
