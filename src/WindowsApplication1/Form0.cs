using System;
using System.Windows.Forms;
namespace WindowsApplication1;

[System.CodeDom.Compiler.GeneratedCode("MyTemplate", "8.0.0.0")]
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
internal  class Form0 : Microsoft.VisualBasic.ApplicationServices.WindowsFormsApplicationBase
{
    [STAThread()]
    [System.Diagnostics.DebuggerHidden()]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static void Main(string[] args)
    {
        SetCompatibleTextRendering(UseCompatibleTextRendering);
        My.MyAccessors.Application.Run(args);
    }

    [System.Diagnostics.DebuggerStepThrough()]
    public Form0() : base(Microsoft.VisualBasic.ApplicationServices.AuthenticationMode.Windows)
    {
        IsSingleInstance = false;
        EnableVisualStyles = true;
        SaveMySettingsOnExit = true;
        ShutdownStyle = Microsoft.VisualBasic.ApplicationServices.ShutdownMode.AfterMainFormCloses;
    }

    [System.Diagnostics.DebuggerStepThrough()]
    protected override void OnCreateMainForm()
    {
        MainForm = My.MyAccessors.Forms.Form1;
    }

    internal static void SetCompatibleTextRendering(bool useCompatibleTextRendering)
    {
        Application.SetCompatibleTextRenderingDefault(useCompatibleTextRendering);
    }

    internal static void RunApplication(Microsoft.VisualBasic.ApplicationServices.WindowsFormsApplicationBase application, string[] commandLine)
    {
        application.Run(commandLine);
    }
}
