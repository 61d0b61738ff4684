/*
 * A bare Windows Forms window whose constructor only sets its title to Form3.
 */
using System.Windows.Forms;
namespace WindowsApplication1;

internal class Form3 : Form
{
    public Form3()
    {
        Text = "Form3";
    }
}
