/*
 * Runs an action on the control's UI thread, blocking the caller through Invoke when it is called
 * from another thread.
 */
namespace NorraRen.SMM.Connector.Apps.SetupApp;

public static class MethodInvokeHelper
{
    public static void Run(this Control control, Action action)
    {
        if (control.InvokeRequired)
        {
            control.Invoke(new MethodInvoker(() =>
            {
                action.Invoke();
            }));

            return;
        }
        
        action.Invoke();
    }
}
