/*
 * Callback signatures for the install manager's progress, success and end-of-run events.
 */
namespace NorraRen.SMM.Connector.Apps.SetupApp;

public delegate void OnUpdateProgressEventHandler(string message);
public delegate void OnUpdateCompletedEventHandler();
public delegate void OnUpdateFinishedEventHandler();
