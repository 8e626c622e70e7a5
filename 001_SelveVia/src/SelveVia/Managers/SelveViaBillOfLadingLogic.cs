/*
 * Builds bill of lading numbers for tickets. A root ticket gets a user or device prefix, the
 * seconds since 1 January 2010 and a trailing 1, such as 1234-456789-1. A child ticket reuses its
 * parent's root and appends a sequence number derived from the parent's child count. The private
 * helper finds that root by stripping the parent's trailing segment.
 */
using System;
using System.Linq;
using SelveVia.Interfaces;
using SelveVia.Models;

namespace SelveVia.Managers
{
    public static class SelveViaBillOfLadingLogic
    {
        public static string GenerateSelveViaBillOfLadingNumberFor(TicketBase ticket, TicketBase parentTicket)
        {
            // A ticket keeps its number once assigned; asking again throws rather than overwriting
            // it.
            if (ticket.HasSelveViaBOLNumber)
            {
                throw new Exception("Attempting to create a bill of lading Id for a ticket that already has one." +
                                    $"Ticket Id: {ticket.MasterId} SelveViaBOLNumber {ticket.SelveViaBillOfLadingNumber}");
            }

            string bolNumber;

            if (parentTicket == null)
            {
                // The logged in user's server ID is the first part of the number.
                var userServerId = 0;

                // A PIN login supplies the server ID through its current user, and a null user
                // leaves it 0; otherwise the password login manager is asked.
                if (Container.Has<IPinLoginManager>())
                {
                    var user = Container.Get<IPinLoginManager>().User;
                    if (user != null) userServerId = user.UserServerId;
                }

                else
                {
                    userServerId = Container.Get<IPasswordLoginManager>().ServerId;
                }

                var userServerIdString = "";

                if (userServerId != 0)
                {
                    userServerIdString = Convert.ToString(userServerId);
                }

                else
                {
                    // With no server ID, the digits of the device identifier stand in, trimmed to
                    // the last seven, so digits 12345678901 give the prefix 5678901. An identifier
                    // with no digits leaves the prefix empty, giving -456789-1.
                    var deviceIdentifierChars = Container.Get<IDevice>().GetIdentifier().ToCharArray();
                    userServerIdString = new string(deviceIdentifierChars.Where(char.IsDigit).ToArray());

                    if (!string.IsNullOrEmpty(userServerIdString))
                    {
                        var startIndex = System.Math.Max(userServerIdString.Length - 7, 0);
                        userServerIdString = userServerIdString.Substring(startIndex);
                    }
                }

                // Uses local time and formats the seconds with no decimal part.
                var epochDateInSeconds =
                    (DateTime.Now - new DateTime(2010, 1, 1)).TotalSeconds.ToString("F0");
                bolNumber = $"{userServerIdString}-{epochDateInSeconds}-1";
            }
            else
            {
                string rootBolNumber = GetSelveViaBillOfLadingWithoutAppendedNumber(parentTicket);
                // Worked count: a parent with no children gives 1, then 2 after the increment, so
                // the first child is root-2; with three existing children it becomes root-5.
                int childTicketCount = 1;
                if (parentTicket.ChildTickets != null)
                {
                    childTicketCount += parentTicket.ChildTickets.Count();
                }

                childTicketCount++;
                bolNumber = $"{rootBolNumber}-{childTicketCount}";
            }

            return bolNumber;
        }

        private static string GetSelveViaBillOfLadingWithoutAppendedNumber(TicketBase parentTicket)
        {
            string rootBolNumber = null;

            if (parentTicket == null || !parentTicket.HasSelveViaBOLNumber)
            {
                throw new Exception($"Could not find Bill of Lading Id on {parentTicket?.MasterId}.");
            }

            // The parent format is judged by dashes. With one dash the number is used whole as the
            // root. With two dashes the last segment is removed, so 1234-456789-1 yields
            // 1234-456789. Any other count throws.
            var dashCount = parentTicket.SelveViaBillOfLadingNumber.ToCharArray().Count(x => x == '-');
            var thisIsTheFirstChildTicket = dashCount == 1;
            var thisIsAGrandChildTicket = dashCount == 2;
            if (thisIsTheFirstChildTicket)
            {
                rootBolNumber = parentTicket.SelveViaBillOfLadingNumber;
            }

            else if (thisIsAGrandChildTicket)
            {
                rootBolNumber = parentTicket.SelveViaBillOfLadingNumber
                    .Substring(0, parentTicket.SelveViaBillOfLadingNumber.LastIndexOf('-'));
            }

            else
            {
                throw new Exception(
                    $"Incorrect Bill of Lading Id format found on {parentTicket.MasterId}." +
                    $" SelveVia BOL Number: {parentTicket.SelveViaBillOfLadingNumber}");
            }

            return rootBolNumber;
        }
    }
}
