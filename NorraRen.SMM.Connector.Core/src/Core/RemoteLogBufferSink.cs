/*
 * Serilog sink that keeps warnings and errors in one static bounded queue shared by the whole
 * process, and records the latest error's time and text. Emit renders each event, appends any
 * exception message, trims the text and enqueues it. Drain removes up to a given count from the
 * front. Requeue puts items back at the tail.
 */
using NorraRen.SMM.Connector.Model;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace NorraRen.SMM.Connector.Core.Core;

public class RemoteLogBufferSink : ILogEventSink
{
    private static readonly ConcurrentQueue<ConnectorLogItemModel> Queue = new();
    private const int Capacity = 1000;

    public static DateTime? LastErrorDate { get; private set; }
    public static string LastErrorMessage { get; private set; }

    public void Emit(LogEvent logEvent)
    {
        if (logEvent.Level < LogEventLevel.Warning)
            return;

        var message = logEvent.RenderMessage();
        if (logEvent.Exception != null)
            message += " | " + logEvent.Exception.Message;

        if (logEvent.Level >= LogEventLevel.Error)
        {
            LastErrorDate = DateTime.Now;
            // The last-error text is capped at 500 characters, while queued messages keep up to
            // 1500.
            LastErrorMessage = message.Length > 500 ? message.Substring(0, 500) : message;
        }

        Queue.Enqueue(new ConnectorLogItemModel
        {
            Date = logEvent.Timestamp.LocalDateTime,
            Level = logEvent.Level.ToString(),
            Message = message.Length > 1500 ? message.Substring(0, 1500) : message
        });

        // The oldest entries are dropped first until at most 1000 remain, so the 1001st warning
        // evicts the earliest one.
        while (Queue.Count > Capacity && Queue.TryDequeue(out _)) { }
    }

    public static List<ConnectorLogItemModel> Drain(int maxCount)
    {
        var items = new List<ConnectorLogItemModel>();
        while (items.Count < maxCount && Queue.TryDequeue(out var item))
        {
            items.Add(item);
        }
        return items;
    }

    public static void Requeue(List<ConnectorLogItemModel> items)
    {
        foreach (var item in items)
        {
            Queue.Enqueue(item);
        }

        // Requeued items land behind the entries already queued, so overflow trimming removes
        // those entries before any requeued item.
        while (Queue.Count > Capacity && Queue.TryDequeue(out _)) { }
    }
}
