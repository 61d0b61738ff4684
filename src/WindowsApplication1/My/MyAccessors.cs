using System;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System.Windows.Forms;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic.ApplicationServices;

namespace WindowsApplication1.My;

[Microsoft.VisualBasic.CompilerServices.StandardModule()]
[Microsoft.VisualBasic.HideModuleName()]
[System.CodeDom.Compiler.GeneratedCode("MyTemplate", "8.0.0.0")]
internal sealed class MyAccessors
{
    [System.ComponentModel.Design.HelpKeyword("My.Application")]
    internal static WindowsApplication1.Form0 Application
    {
        [System.Diagnostics.DebuggerHidden()]
        get{ return applicationHolder.Value; }
    }

    [System.ComponentModel.Design.HelpKeyword("My.Computer")]
    internal static WindowsApplication1.My.MyComputer Computer
    {
        [System.Diagnostics.DebuggerHidden()]
        get{ return computerHolder.Value; }
    }

    [System.ComponentModel.Design.HelpKeyword("My.Forms")]
    internal static WindowsApplication1.My.MyAccessors.FormsCollection Forms
    {
        [System.Diagnostics.DebuggerHidden()]
        get{ return formsHolder.Value; }
    }

    [System.ComponentModel.Design.HelpKeyword("My.User")]
    internal static Microsoft.VisualBasic.ApplicationServices.User CurrentUser
    {
        [System.Diagnostics.DebuggerHidden()]
        get{ return userHolder.Value; }
    }

    [System.ComponentModel.Design.HelpKeyword("My.WebServices")]
    internal static WindowsApplication1.My.MyAccessors.WebServicesCollection WebServices
    {
        [System.Diagnostics.DebuggerHidden()]
        get{ return webServicesHolder.Value; }
    }

    private static readonly PerThreadHolder<MyComputer> computerHolder = new PerThreadHolder<MyComputer>();
    private static readonly PerThreadHolder<Form0> applicationHolder = new PerThreadHolder<Form0>();
    private static readonly PerThreadHolder<Microsoft.VisualBasic.ApplicationServices.User> userHolder = new PerThreadHolder<Microsoft.VisualBasic.ApplicationServices.User>();
    private static PerThreadHolder<MyAccessors.FormsCollection> formsHolder = new PerThreadHolder<MyAccessors.FormsCollection>();
    private static readonly PerThreadHolder<MyAccessors.WebServicesCollection> webServicesHolder = new PerThreadHolder<MyAccessors.WebServicesCollection>();
    
    [Microsoft.VisualBasic.MyGroupCollection("System.Windows.Forms.Form", "Create__Instance__", "Dispose__Instance__", "My.MyProject.Forms")]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    internal sealed class FormsCollection
    {
        public Form1 Form1
        {
            [System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                form1Instance = CreateFormInstance<WindowsApplication1.Form1>(form1Instance);
                return form1Instance;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            set
            {
                if (value == form1Instance)
                {
                    return;
                }
                if (value != null)
                {
                    throw new ArgumentException("Property can only be set to Nothing");
                }
                DisposeFormInstance<WindowsApplication1.Form1>(ref form1Instance);
            }
        }

        public Form1 form1Instance;
        public Form3 Form3
        {
            [System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                form3Instance = CreateFormInstance<WindowsApplication1.Form3>(form3Instance);
                return form3Instance;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            set
            {
                if (value == form3Instance)
                {
                    return;
                }
                if (value != null)
                {
                    throw new ArgumentException("Property can only be set to Nothing");
                }
                DisposeFormInstance<WindowsApplication1.Form3>(ref form3Instance);
            }
        }

        public Form3 form3Instance;
        [System.Diagnostics.DebuggerHidden()]
        private static T CreateFormInstance<T>(T instance) where T: Form, new()
        {
            if (instance != null && !instance.IsDisposed)
            {
                return instance;
            }
            if (formsBeingCreated == null)
            {
                formsBeingCreated = new Hashtable();
            }
            else if (formsBeingCreated.ContainsKey(typeof(T)))
            {
                string message = Utils.GetResourceString("WinForms_RecursiveFormCreate");
                throw new System.InvalidOperationException(message);
            }
            formsBeingCreated.Add(typeof(T), null);
            try
            {
                try
                {
                    return System.Activator.CreateInstance<T>();
                }
                catch (TargetInvocationException ex) when (SetProjectError(ex) && ex.InnerException != null)
                {
                    string message = Utils.GetResourceString("WinForms_SeeInnerException", ex.InnerException.Message);
                    throw new System.InvalidOperationException(message, ex.InnerException);
                }
            }
            finally
            {
                formsBeingCreated.Remove(typeof(T));
            }
        }

        private static bool SetProjectError(Exception exception)
        {
            ProjectData.SetProjectError(exception);
            return true;
        }

        [System.Diagnostics.DebuggerHidden()]
        private void DisposeFormInstance<T>(ref T instance) where T: Form
        {
            instance.Dispose();
            instance = default(T);
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerHidden()]
        public FormsCollection() {}

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override bool Equals(object obj) => ObjectEquals(RuntimeHelpers.GetObjectValue(obj));

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override int GetHashCode() => ObjectHashCode();

        [System.ThreadStatic()]
        private static Hashtable formsBeingCreated;

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        internal Type GetDeclaredType() => typeof(MyAccessors.FormsCollection);

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override string ToString() => ObjectToString();

        internal bool ObjectEquals(object obj) => base.Equals(obj);

        internal int ObjectHashCode() => base.GetHashCode();

        internal string ObjectToString() => base.ToString();
    }

    [Microsoft.VisualBasic.MyGroupCollection("System.Web.Services.Protocols.SoapHttpClientProtocol", "Create__Instance__", "Dispose__Instance__", "")]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    internal sealed class WebServicesCollection
    {
        [System.Diagnostics.DebuggerHidden()]
        private static T CreateInstance<T>(T instance) where T: new()
        {
            if (instance == null)
            {
                return System.Activator.CreateInstance<T>();
            }
            return instance;
        }
        [System.Diagnostics.DebuggerHidden()]
        private void DisposeInstance<T>(ref T instance)
        {
            instance = default(T);
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerHidden()]
        public WebServicesCollection() {}

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerHidden()]
        public override bool Equals(object obj) => ObjectEquals(RuntimeHelpers.GetObjectValue(obj));

        [System.Diagnostics.DebuggerHidden()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override int GetHashCode() => ObjectHashCode();

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerHidden()]
        internal Type GetDeclaredType() => typeof(MyAccessors.WebServicesCollection);
        [System.Diagnostics.DebuggerHidden()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override string ToString() => ObjectToString();

        internal bool ObjectEquals(object obj) => base.Equals(obj);

        internal int ObjectHashCode() => base.GetHashCode();

        internal string ObjectToString() => base.ToString();
    }
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    [System.Runtime.InteropServices.ComVisible(false)]
    internal sealed class PerThreadHolder<T>  where T: new()
    {
        [System.Diagnostics.DebuggerHidden()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public PerThreadHolder() {}
        
        internal T Value
        {
            [System.Diagnostics.DebuggerHidden()]
            get
            {
                if (instance == null)
                {
                    instance = System.Activator.CreateInstance<T>();
                }
                return instance;
            }
        }
        
        [System.ThreadStatic()]
        private static T instance;
        
    }
}
