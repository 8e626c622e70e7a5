/*
 * Holds a single nullable UTC timestamp, which is null until assigned.
 */
using System;

namespace SelveVia.Models
{
    public class SyncRecordForDocumentsCorrections
    {
        public DateTime? LastDocumentUpdateSyncDateTimeUtc { get; set; }
    }
}
