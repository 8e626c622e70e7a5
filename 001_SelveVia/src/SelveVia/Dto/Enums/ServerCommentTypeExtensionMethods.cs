/*
 * Turns a server comment type into the label shown for it, taking the text from Strings by key.
 * Each listed case returns its own key's text, except Location, noted below. Values with no case
 * fall through to a fixed English "Unknown" rather than throwing.
 */
using SelveVia.Dto.Enums;
using SelveVia.Managers;
using System;

namespace SelveVia.Dto.Enums
{
    public static class ServerCommentTypeExtensionMethods
    {
        /// <summary>
        /// Unlike the seal and freight charge helpers, this one takes no language override.
        /// </summary>
        public static string GetFriendlyName(this ServerCommentType serverCommentType)
        {
            switch (serverCommentType)
            {
                case ServerCommentType.Lease:
                    return Strings.Get("T_Lease_CommentType");
                case ServerCommentType.Producer:
                    return Strings.Get("T_Producer_CommentType");
                case ServerCommentType.Marketer:
                    return Strings.Get("T_Marketer_CommentType");
                case ServerCommentType.TruckingCompany:
                    return Strings.Get("T_TruckingCompany_CommentType");
                case ServerCommentType.Delivery:
                    return Strings.Get("T_Delivery_CommentType");
                case ServerCommentType.Rejected:
                    return Strings.Get("T_Rejected_CommentType");
                case ServerCommentType.Pumper:
                    return Strings.Get("T_Pumper_CommentType");
                case ServerCommentType.Witness:
                    return Strings.Get("T_Witness_CommentType");
                case ServerCommentType.Correction:
                    return Strings.Get("T_Correction_CommentType");
                // Location uses the same key as Lease, so the two types show identical labels and
                // cannot be told apart by their text.
                case ServerCommentType.Location:
                    return Strings.Get("T_Lease_CommentType");
                case ServerCommentType.DeliveryTicket:
                    return Strings.Get("T_DeliveryTicket_CommentType");
                case ServerCommentType.LoadRequest:
                    return Strings.Get("T_LoadRequest_CommentType");
                case ServerCommentType.Void:
                    return Strings.Get("T_Void_CommentType");
                case ServerCommentType.ManualEntry:
                    return Strings.Get("T_ManualEntry_CommentType");
                case ServerCommentType.Disagreement:
                    return Strings.Get("T_Disagreement_CommentType");
                case ServerCommentType.TankDisagreement:
                    return Strings.Get("T_TankDisagreement_CommentType");
                case ServerCommentType.Water:
                    return Strings.Get("T_Water_CommentType");
                // This text is untranslated; any enum value added without a case here shows as
                // "Unknown".
                default:
                    return "Unknown";
            }
        }
    }
}
