using System.Windows.Forms;

namespace SYDARIX
{
    // placeholder: written in full by the start issue
    public class Update : Form
    {
        public bool updatepro = false;
        public Update(string ver, string log, string url) { }
    }
}
