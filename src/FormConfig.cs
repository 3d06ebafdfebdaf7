/*
 * An empty form whose properties all come from its resource file.
 */
using System.Windows.Forms;

namespace Lorrevio
{
    public partial class FormConfig : Form
    {
        public FormConfig()
        {
            InitializeComponent();
        }
    }
}
