/*
 * Callback signature for reporting progress on an id, with a callback that receives a bool result.
 */
namespace GooglePlayGames
{
    using System;

    internal delegate void ReportProgress(string id, double progress, Action<bool> callback);
}
