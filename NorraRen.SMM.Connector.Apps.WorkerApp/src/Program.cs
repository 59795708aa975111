/*
 * Calls ConfigurationHelper.GetConnectorParameters, then builds the worker host and blocks,
 * running it until shutdown.
 */
using NorraRen.SMM.Connector.Apps.WorkerApp;
using NorraRen.SMM.Connector.Core.Helpers;
using Microsoft.Extensions.Hosting;

ConfigurationHelper.GetConnectorParameters();
WorkerHost.Create(args).Run();
