using System.Collections.Generic;

/// Callback for results that arrive later (timers, timelines, server data).
public interface IMethodsCallbacks
{
    void onMethodCallback(bool status, string message, string code);
    void appInfoResponse(bool status, string code, bool enabled, string message, Dictionary<string, string> update);
}
