/*
 * Chooses how much a background send covers; All is zero, the default.
 */
namespace SelveVia.Background
{
    public enum WhatToSend
    {
        All = 0,
        First = 1,
        TicketAndAssignmentEvent = 2
    }
}
