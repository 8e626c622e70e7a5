/*
 * Reports a plain text message as a SyncProgressUpdate, doing nothing when no progress sink is
 * given.
 */
using SelveVia.Forms;
using System;

namespace System
{
    public static class IProgressExtensionMethods
    {
        public static void Report(this IProgress<SyncProgressUpdate> progress, string message)
        {
            progress?.Report(new SyncProgressUpdate() { Message = message });
        }
    }
}
