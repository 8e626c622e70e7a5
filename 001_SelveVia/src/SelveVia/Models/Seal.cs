using System;
using System.Linq;
using System.Xml.Serialization;
using Newtonsoft.Json;
using SelveVia.Dto;

namespace SelveVia.Models
{
    /// <summary>
    /// Stores seal and valve types as raw ints so they serialize, and exposes them through enum
    /// wrappers that are excluded from XML and JSON.
    /// </summary>
    public class Seal
    {
        /// <summary>
        /// Database id (primary key) for a seal
        /// </summary>
        public int SealId { get; set; }

        /// <summary>
        /// Actual value of the seal, e.g. "CPX45"
        /// </summary>
        public string SealValue { get; set; }
        
        /// <summary>
        /// Id of what type of seal it is; this is different from IsSealStarting
        /// And is instead saying is it an Open, Close, Existing seal
        /// </summary>
        public int SealTypeId { get; set; }
        
        /// <summary>
        /// Type of valve this seal is for
        /// </summary>
        public int ValveTypeId { get; set; }

        /// <summary>
        /// When true, means that the seal was handwritten and IsManual = True
        /// </summary>
        public bool IsHandWritten { get; set; }
        
        /// <summary>
        /// Time of the record/when the user recorded it
        /// In UTC values means +- 15 Minutes
        /// </summary>
        public DateTime? RecordedDateTimeUtc { get; set; }
        
        /// <inheritdoc cref="SelveVia.Dto.ValveTypes"/>
        /// <summary>
        /// Access for <see cref="ValveTypeId"/> that casts the var in and out of an enum
        /// </summary>
        [XmlIgnore, JsonIgnore]
        public ValveTypes ValveType
        {
            // Plain casts, so an id with no matching enum member passes through unchanged rather
            // than failing.
            get => (ValveTypes)ValveTypeId;
            set => ValveTypeId = (int)value;
        }

        /// <inheritdoc cref="SelveVia.Dto.SealTypes"/>
        /// <summary>
        /// Access for <see cref="SealTypeId"/> that casts the var in and out of an enum
        /// </summary>
        [XmlIgnore, JsonIgnore]
        public SealTypes SealType
        {
            // Unknown ids come through as unnamed enum values, and they then match no case in the
            // seal-type lookups.
            get => (SealTypes)SealTypeId;
            set => SealTypeId = (int)value;
        }

        /// <summary>
        /// Set's the SealTypeId and ValveType keys by looking up the values
        /// in the mapper to see what seal type setting is needed
        /// Will throw an error if the SealType is not found with the onOffOpen and valveType settings
        /// </summary>
        /// <param name="onOffOpen">Main arguments to look up what seal type is needed</param>
        /// <param name="valveType">Main arguments to look up what seal type is needed</param>
        /// <param name="userRole">Main arguments to look up what seal type is needed</param>
        /// <exception cref="InvalidOperationException">If there is no seal type for the combination of arguments</exception>
        public void SetType(OnOffOpen onOffOpen, ValveTypes valveType, UserRole userRole)
        {
            // The valve type is assigned before the lookup, so it stays changed even when the
            // lookup fails and the method throws.
            ValveType = valveType;
            var sealType = GetSealType(onOffOpen, valveType, userRole);

            // A null lookup means the combination has no seal type, for example Reopen on a valve
            // outside the producer category.
            if (sealType == null)
                throw new InvalidOperationException("There is no seal type for the arguments");

            SealType = sealType.Value;
        }

        /// <summary>
        /// Maps an on/off/reopen action to a seal type. Reopen gives Open for producer-category
        /// valves and null for all others; On always gives Close.
        /// </summary>
        public static SealTypes? GetSealType(OnOffOpen onOffOpen, ValveTypes valveType, UserRole userRole)
        {
            // Stays null for any action value other than Reopen, Off or On.
            SealTypes? value = null;

            // Check for valves that have a sales seal setting
            var producerValve = valveType.GetValveCategory(userRole) == ValveCategory.ProducerValves;

            // Now get the seal type based on the valve categories
            if (onOffOpen == OnOffOpen.Reopen)
            {
                // Non-producer valves get no seal type on Reopen, so SetType throws for them.
                if (producerValve)
                    value = SealTypes.Open;
            }
            else if (onOffOpen == OnOffOpen.Off)
            {
                // Off on a producer-category valve records the seal that is already on it.
                if (producerValve)
                    value = SealTypes.Existing;
                else
                {
                    // Only RtmTrucker and NotSpecified users treat drain valves differently; every
                    // other role gets Open for all non-producer valves.
                    if (userRole == UserRole.RtmTrucker || userRole == UserRole.NotSpecified)
                    {
                        if (valveType == ValveTypes.Drain || valveType == ValveTypes.Drain2)
                            value = SealTypes.Existing;
                        else
                            value = SealTypes.Open;
                    }
                    else
                        value = SealTypes.Open;
                }
            }
            else if (onOffOpen == OnOffOpen.On)
            {
                // Both branches give Close, so the valve category has no effect for On.
                if (producerValve)
                    value = SealTypes.Close;
                else
                    value = SealTypes.Close;
            }

            return value;
        }

        public OnOffOpen GetOnOffOpenType(UserRole userRole)
        {
            var onOff = OnOffOpen.On;

            // Works backwards from the stored SealType by trying On, then Off, then Reopen, and
            // the first match wins. Close always maps back to On. For a producer valve, Open maps
            // back to Reopen.
            if (GetSealType(OnOffOpen.On, ValveType, userRole) == SealType)
                onOff = OnOffOpen.On;
            else if (GetSealType(OnOffOpen.Off, ValveType, userRole) == SealType)
                onOff = OnOffOpen.Off;
            else if (GetSealType(OnOffOpen.Reopen, ValveType, userRole) == SealType)
                onOff = OnOffOpen.Reopen;

            // Falls back to On when no action reproduces the stored SealType, for example Existing
            // on a non-drain valve for a Pumper.
            return onOff;
        }

        public override string ToString() => $"{SealType} {ValveType} {SealValue}";

        /// <summary>
        /// Shared display text for a missing value.
        /// </summary>
        public const string NaText = "N/A";
    }
}
