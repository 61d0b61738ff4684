/*
 * A bare Windows Forms window, set as the application's main form, whose constructor only sets its
 * title.
 */
using System.Windows.Forms;
namespace WindowsApplication1;

internal class Form1 : Form
{
    public Form1()
    {
        Text = "Form1";
    }
}
