using System.Windows.Forms;

namespace SYDARIX
{
    // placeholder: written in full by the start issue
    public class Login : Form
    {
    }
}
