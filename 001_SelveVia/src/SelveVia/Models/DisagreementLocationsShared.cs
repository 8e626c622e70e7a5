/*
 * Defines the string keys that name where a disagreement applies, groups them into lists, and maps
 * them to localized display names and to valve and seal pairs. The keys are plain strings compared
 * exactly, so a key must match a constant's value character for character. HasDisagreementLocation
 * and GetDisagreementLocation cover the same valve and seal pairs. A caller can test a pair with
 * the first, then fetch its key with the second without meeting the exception the second throws
 * for other pairs. Every key GetDisagreementLocation returns is in SealDisagreementLocations, and
 * GetFriendlyDisagreementName has a case for every constant.
 */
using System;

namespace SelveVia.Models
{
    public class DisagreementLocationsShared
    {
        /// <summary>
        /// Keys not tied to a valve seal.
        /// </summary>
        public const string RtmLoadRequestTank = "RtmLoadRequestTank";
        public const string ObsBsw = "ObsBsw";
        public const string OpeningTankHeight = "OpeningTankHeight";

        /// <summary>
        /// Seal keys for existing and closing seals, plus the sales opening seal; with the group
        /// further down they make up the 15 keys in SealDisagreementLocations.
        /// </summary>
        public const string SalesValveOpenSeal = "SalesValveOpenSeal";
        public const string ProductionValveExistingSeal = "ProductionValveExistingSeal";
        public const string ProductionValveCloseSeal = "ProductionValveCloseSeal";
        /// <summary>
        /// The Left keys' values omit the word Left, e.g. EqualizingOverflowLeftValveExistingSeal
        /// is "EqualizingOverflowValveExistingSeal", while the Right keys include Right. The value,
        /// not the constant name, is what gets matched and returned, so changing a value changes
        /// every key produced and matched.
        /// </summary>
        public const string EqualizingOverflowLeftValveExistingSeal = "EqualizingOverflowValveExistingSeal";
        public const string EqualizingOverflowLeftValveClosingSeal = "EqualizingOverflowValveClosingSeal";
        public const string EqualizingOverflowRightValveExistingSeal = "EqualizingOverflowRightValveExistingSeal";
        public const string EqualizingOverflowRightValveClosingSeal = "EqualizingOverflowRightValveClosingSeal";
        public const string RecycleValveExistingSeal = "RecycleValveExistingSeal";
        public const string RecycleValveClosingSeal = "RecycleValveClosingSeal";
        public const string DrainValveExistingSeal = "DrainValveExistingSeal";

        /// <summary>
        /// Remaining seal keys: the sales closing seal and the opening seals of the other valves.
        /// </summary>
        public const string SalesValveCloseSeal = "SalesValveCloseSeal";
        public const string ProductionValveOpenSeal = "ProductionValveOpenSeal";
        public const string EqualizingOverflowLeftValveOpeningSeal = "EqualizingOverflowValveOpeningSeal";
        public const string EqualizingOverflowRightValveOpeningSeal = "EqualizingOverflowRightValveOpeningSeal";
        public const string RecycleValveOpeningSeal = "RecycleValveOpeningSeal";
        /// <summary>
        /// Keys not tied to a valve seal; General is the one key whose display name is empty.
        /// </summary>
        public const string DeliveryLocation = "DeliveryLocation";
        public const string General = "General";
        public const string WaterLoadRequestTank = "WaterLoadRequestTank";
        public const string WaterTicketConfiguration = "WaterTicketConfiguration";

        /// <summary>
        /// Lists all 22 constants once each, in declaration order.
        /// </summary>
        public static string[] DisagreementLocations = new string[]
        {
            RtmLoadRequestTank, 
            ObsBsw,
            OpeningTankHeight,

            SalesValveOpenSeal,
            ProductionValveExistingSeal,
            ProductionValveCloseSeal,
            EqualizingOverflowLeftValveExistingSeal,
            EqualizingOverflowLeftValveClosingSeal,
            EqualizingOverflowRightValveExistingSeal,
            EqualizingOverflowRightValveClosingSeal,
            RecycleValveExistingSeal,
            RecycleValveClosingSeal,
            DrainValveExistingSeal,

            SalesValveCloseSeal,
            ProductionValveOpenSeal,
            EqualizingOverflowLeftValveOpeningSeal,
            EqualizingOverflowRightValveOpeningSeal,
            RecycleValveOpeningSeal,

            DeliveryLocation,
            General,
            WaterLoadRequestTank,
            WaterTicketConfiguration
        };

        /// <summary>
        /// The 15 seal keys, exactly the set GetDisagreementLocation can return.
        /// </summary>
        public static string[] SealDisagreementLocations = new string[]
        {
            SalesValveOpenSeal,
            ProductionValveExistingSeal,
            ProductionValveCloseSeal,
            EqualizingOverflowLeftValveExistingSeal,
            EqualizingOverflowLeftValveClosingSeal,
            EqualizingOverflowRightValveExistingSeal,
            EqualizingOverflowRightValveClosingSeal,
            RecycleValveExistingSeal,
            RecycleValveClosingSeal,
            DrainValveExistingSeal,

            SalesValveCloseSeal,
            ProductionValveOpenSeal,
            EqualizingOverflowLeftValveOpeningSeal,
            EqualizingOverflowRightValveOpeningSeal,
            RecycleValveOpeningSeal,
        };

        /// <summary>
        /// Turns a key into display text by looking up a resource key in Managers.Strings, passing
        /// forcedLanguage through unchanged. Blank input, as judged by IsNullOrWhiteSpace, throws
        /// ArgumentException. Example: "SalesValveCloseSeal" looks up
        /// T_TruckerCloseSalesValveSealName.
        /// </summary>
        public static string GetFriendlyDisagreementName(string disagreementName, int? forcedLanguage = null)
        {
            if (disagreementName.IsNullOrWhiteSpace())
                throw new ArgumentException(nameof(disagreementName));

            // Matching is exact and case-sensitive, so "obsbsw" falls to the default case.
            switch (disagreementName)
            {
                case ObsBsw:
                    return Managers.Strings.Get("T_ObsBsw_DisagreementNames", forcedLanguage);
                case OpeningTankHeight:
                    return Managers.Strings.Get("T_OpeningTankMeasurement_DisagreementNames", forcedLanguage);
                case SalesValveOpenSeal:
                    return Managers.Strings.Get("T_TruckerOpenSalesValveSealName", forcedLanguage);
                case ProductionValveExistingSeal:
                    return Managers.Strings.Get("T_TruckerExistingProductionValveSealName", forcedLanguage);
                case ProductionValveCloseSeal:
                    return Managers.Strings.Get("T_TruckerClosingProductionValveSealName", forcedLanguage);
                case EqualizingOverflowLeftValveExistingSeal:
                    return Managers.Strings.Get("T_TruckerExistingLeftEqualizingOverflowRecyclingValveSealName", forcedLanguage);
                case EqualizingOverflowLeftValveClosingSeal:
                    return Managers.Strings.Get("T_TruckerClosingLeftEqualizingOverflowRecyclingValveSealName", forcedLanguage);
                case EqualizingOverflowRightValveExistingSeal:
                    return Managers.Strings.Get("T_TruckerExistingRightEqualizingOverflowRecyclingValveSealName", forcedLanguage);
                case EqualizingOverflowRightValveClosingSeal:
                    return Managers.Strings.Get("T_TruckerClosingRightEqualizingOverflowRecyclingValveSealName", forcedLanguage);
                case SalesValveCloseSeal:
                    return Managers.Strings.Get("T_TruckerCloseSalesValveSealName", forcedLanguage);
                case ProductionValveOpenSeal:
                    return Managers.Strings.Get("T_TruckerOpenProductionValveSealName", forcedLanguage);
                case EqualizingOverflowLeftValveOpeningSeal:
                    return Managers.Strings.Get("T_TruckerOpenLeftEqualizingOverflowRecyclingValveSealName", forcedLanguage);
                case EqualizingOverflowRightValveOpeningSeal:
                    return Managers.Strings.Get("T_TruckerOpenRightEqualizingOverflowRecyclingValveSealName", forcedLanguage);
                case RecycleValveExistingSeal:
                    return Managers.Strings.Get("T_TruckerExistingRecycleValveSealName", forcedLanguage);
                case RecycleValveClosingSeal:
                    return Managers.Strings.Get("T_TruckerClosingRecycleValveSealName", forcedLanguage);
                case RecycleValveOpeningSeal:
                    return Managers.Strings.Get("T_TruckerOpenRecycleValveSealName", forcedLanguage);
                case DeliveryLocation:
                    return Managers.Strings.Get("T_DeliveryLocation_DestinationUi", forcedLanguage);
                // Both load request tank keys share one display string.
                case RtmLoadRequestTank:
                case WaterLoadRequestTank:
                    return Managers.Strings.Get("T_LoadRequestTank_DisagreementNames", forcedLanguage);
                case DrainValveExistingSeal:
                    return Managers.Strings.Get("T_TruckerExistingDrainValveName", forcedLanguage);
                case WaterTicketConfiguration:
                    return Managers.Strings.Get("T_WaterTicketConfiguration_DisagreementLocation", forcedLanguage);
                // General gets an empty name without a lookup, the same result as any unrecognized
                // key below.
                case General:
                    return "";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Reports whether GetDisagreementLocation has a key for the pair, so the true cases here
        /// must stay in step with the cases that assign a key there. Example: (Drain, Existing) is
        /// true, while (Drain, Open) and (Sales, Existing) are false.
        /// </summary>
        public static bool HasDisagreementLocation(Dto.ValveTypes valveType, Dto.SealTypes sealType)
        {
            switch (valveType)
            {
                case Dto.ValveTypes.Sales:
                    switch (sealType)
                    {
                        case Dto.SealTypes.Open:
                        case Dto.SealTypes.Close:
                            return true;
                    }
                    // Each break leads to the final false for any seal type not listed under that
                    // valve.
                    break;
                case Dto.ValveTypes.Production:
                    switch (sealType)
                    {
                        case Dto.SealTypes.Open:
                        case Dto.SealTypes.Close:
                        case Dto.SealTypes.Existing:
                            return true;
                    }
                    break;
                case Dto.ValveTypes.EqualizationOverflowLeft:
                case Dto.ValveTypes.EqualizationOverflowRight:
                    switch (sealType)
                    {
                        case Dto.SealTypes.Open:
                        case Dto.SealTypes.Close:
                        case Dto.SealTypes.Existing:
                            return true;
                    }
                    break;
                case Dto.ValveTypes.Recycle:
                    switch (sealType)
                    {
                        case Dto.SealTypes.Open:
                        case Dto.SealTypes.Close:
                        case Dto.SealTypes.Existing:
                            return true;
                    }
                    break;
                // Drain valves carry only an existing seal, so open and close pairs are false.
                case Dto.ValveTypes.Drain:
                    switch (sealType)
                    {
                        case Dto.SealTypes.Existing:
                            return true;
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Maps a valve and seal pair to its key. A listed valve type with an unlisted seal type
        /// throws NotImplementedException, while a valve type matching no case returns null.
        /// Example: (EqualizationOverflowLeft, Close) returns "EqualizingOverflowValveClosingSeal".
        /// </summary>
        public static string GetDisagreementLocation(Dto.ValveTypes valveType, Dto.SealTypes sealType)
        {
            // Stays null only when valveType matches none of the cases below.
            string disagreementLocation = null;
            switch (valveType)
            {
                case Dto.ValveTypes.Sales:
                    switch (sealType)
                    {
                        case Dto.SealTypes.Open:
                            disagreementLocation = SalesValveOpenSeal;
                            break;
                        case Dto.SealTypes.Close:
                            disagreementLocation = SalesValveCloseSeal;
                            break;
                        // Sales valves have no existing seal key, so (Sales, Existing) throws here
                        // while HasDisagreementLocation returns false for it.
                        default:
                            throw new NotImplementedException($"Valve type: {valveType} with seal type: {sealType} not supported");
                    }
                    break;
                case Dto.ValveTypes.Production:
                    switch (sealType)
                    {
                        case Dto.SealTypes.Open:
                            disagreementLocation = ProductionValveOpenSeal;
                            break;
                        case Dto.SealTypes.Close:
                            disagreementLocation = ProductionValveCloseSeal;
                            break;
                        case Dto.SealTypes.Existing:
                            disagreementLocation = ProductionValveExistingSeal;
                            break;
                        default:
                            throw new NotImplementedException($"Valve type: {valveType} with seal type: {sealType} not supported");
                    }
                    break;
                // Left and right overflow valves get separate keys here, though
                // HasDisagreementLocation handles them in one shared case.
                case Dto.ValveTypes.EqualizationOverflowLeft:
                    switch (sealType)
                    {
                        case Dto.SealTypes.Open:
                            disagreementLocation = EqualizingOverflowLeftValveOpeningSeal;
                            break;
                        case Dto.SealTypes.Close:
                            disagreementLocation = EqualizingOverflowLeftValveClosingSeal;
                            break;
                        case Dto.SealTypes.Existing:
                            disagreementLocation = EqualizingOverflowLeftValveExistingSeal;
                            break;
                        default:
                            throw new NotImplementedException($"Valve type: {valveType} with seal type: {sealType} not supported");
                    }
                    break;
                case Dto.ValveTypes.EqualizationOverflowRight:
                    switch (sealType)
                    {
                        case Dto.SealTypes.Open:
                            disagreementLocation = EqualizingOverflowRightValveOpeningSeal;
                            break;
                        case Dto.SealTypes.Close:
                            disagreementLocation = EqualizingOverflowRightValveClosingSeal;
                            break;
                        case Dto.SealTypes.Existing:
                            disagreementLocation = EqualizingOverflowRightValveExistingSeal;
                            break;
                        default:
                            throw new NotImplementedException($"Valve type: {valveType} with seal type: {sealType} not supported");
                    }
                    break;
                case Dto.ValveTypes.Recycle:
                    switch (sealType)
                    {
                        case Dto.SealTypes.Open:
                            disagreementLocation = RecycleValveOpeningSeal;
                            break;
                        case Dto.SealTypes.Close:
                            disagreementLocation = RecycleValveClosingSeal;
                            break;
                        case Dto.SealTypes.Existing:
                            disagreementLocation = RecycleValveExistingSeal;
                            break;
                        default:
                            throw new NotImplementedException($"Valve type: {valveType} with seal type: {sealType} not supported");
                    }
                    break;
                // Drain accepts only the existing seal; open and close throw.
                case Dto.ValveTypes.Drain:
                    switch(sealType)
                    {
                        case Dto.SealTypes.Existing:
                            disagreementLocation = DrainValveExistingSeal;
                            break;
                        default:
                            throw new NotImplementedException($"Valve type: {valveType} with seal type: {sealType} not supported");
                    }
                    break;
            }
            return disagreementLocation;
        }
    }
}
