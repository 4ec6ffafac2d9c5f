/*
 * Internal signature for reporting progress on an ID as a double, with the outcome passed to a
 * bool callback.
 */
using System;

namespace GooglePlayGames
{
    internal delegate void ReportProgress(string id, double progress, Action<bool> callback);
}
