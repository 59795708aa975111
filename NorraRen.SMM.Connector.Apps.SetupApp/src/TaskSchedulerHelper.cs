/*
 * Registers a Windows scheduled task that starts the connector executable at user logon with the
 * highest run level.
 */
using NorraRen.SMM.Connector.Core;
using System.Diagnostics;
using System.Security.Principal;
using Microsoft.Win32.TaskScheduler;

namespace NorraRen.SMM.Connector.Apps.SetupApp;

public static class TaskSchedulerHelper
{
    public static void RegisterApplicationOnStartup()
    {
        var taskName = "İşteÇözüm Connector Startup";
        using var ts = new TaskService();
        var task = ts.GetTask(taskName);
        // An existing task with this name is left untouched, so its path and settings are not
        // refreshed on a reinstall.
        if (task == null)
        {
            var td = ts.NewTask();

            td.RegistrationInfo.Description = "Oturum açıldığında İşteÇözüm Connector uygulamasını başlatır";
            var username = WindowsIdentity.GetCurrent().Name;
            td.Triggers.Add(new LogonTrigger { ExecutionTimeLimit = TimeSpan.FromDays(365), Enabled = true });
            // An interactive token means the task runs only in the logged-on user's session and
            // needs no stored password, which is why null is passed as the password when
            // registering.
            td.Principal.LogonType = TaskLogonType.InteractiveToken;
            td.Principal.RunLevel = TaskRunLevel.Highest;

            var appPath = ApplicationDirectories.GetConnectorPath();

            td.Actions.Add(new ExecAction(appPath, null, null));

            td.Settings.DisallowStartIfOnBatteries = false;
            td.Settings.StopIfGoingOnBatteries = false;
            td.Settings.StartWhenAvailable = true;
            // Zero removes the execution time limit, so the long-running connector is not stopped.
            // StartWhenAvailable runs a missed start later.
            td.Settings.ExecutionTimeLimit = TimeSpan.Zero;
            td.Settings.Priority = ProcessPriorityClass.AboveNormal;

            ts.RootFolder.RegisterTaskDefinition(
                taskName,
                td,
                TaskCreation.CreateOrUpdate,
                username,
                null,
                TaskLogonType.InteractiveToken,
                null);
        }
    }
}
