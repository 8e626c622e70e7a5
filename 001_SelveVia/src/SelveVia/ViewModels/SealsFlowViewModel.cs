/*
 * Keeps every seal of a ticket in one list and exposes each valve slot as a property keyed by seal
 * type and valve type: reading a slot finds the matching entry, and writing one replaces it.
 * PopulateGaugerData loads the list from ticket data, SetStartingSeals, AddSeal and RemoveSeal
 * edit it, and Validate checks it, running either the starting pass alone or the starting pass
 * followed by the finishing pass. Checks after a failure are skipped, except inside the duplicate
 * check, where a later failure replaces an earlier message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelveVia.Dto;
using SelveVia.ErrorHandling;
using SelveVia.Managers;
using SelveVia.Models;

namespace SelveVia.ViewModels
{
    public class SealsFlowViewModel : ViewModel
    {
        public SealsYesNoValues YesNoValues => yesNoValues;
        /// <summary>
        /// Evaluated once, when the class is first used. IsSealSet compares against it, so a slot
        /// still showing this placeholder counts as not set.
        /// </summary>
        public static string Filler_Text = Strings.Get("T_ClickRecordPlaceholder");

        public UserRole UserRole { get; set; }

        private SealsYesNoValues yesNoValues = new SealsYesNoValues();
        /// <summary>
        /// Holds starting and ending seals together; which group a seal falls in is decided by its
        /// own IsSealStarting and IsSealEnding.
        /// </summary>
        private List<Seal> allSeals = new List<Seal>();

        /// <summary>
        /// Returns the live list, so callers that add to it directly skip the one-per-slot
        /// replacement done by SetSeal and AddSeal.
        /// </summary>
        public List<Seal> AllSeals => allSeals;
        /// <summary>
        /// Both filters build a new list on each call, so changing the result leaves allSeals as it
        /// was.
        /// </summary>
        public List<Seal> OnlyStartingSeals => allSeals.Where(s => s.IsSealStarting()).ToList();
        public List<Seal> OnlyEndingSeals => allSeals.Where(s => s.IsSealEnding()).ToList();

        /// <summary>
        /// Returns null when no seal fills the slot; with several matches, only the first is
        /// returned.
        /// </summary>
        private Seal GetSeal(SealTypes sealType, ValveTypes valveType)
        {
            return AllSeals.FirstOrDefault(s => s.SealType == sealType && s.ValveType == valveType);
        }

        /// <summary>
        /// Removes every seal in the slot before adding, so this path leaves at most one seal per
        /// slot; assigning null just empties the slot.
        /// </summary>
        private void SetSeal(SealTypes sealType, ValveTypes valveType, Seal newSeal)
        {
            AllSeals.RemoveAll(s => s.SealType == sealType && s.ValveType == valveType);
            if (newSeal != null)
            {
                AllSeals.Add(newSeal);
            }
        }

        #region Starting Seals
        public Seal Starting_SalesOpen { get => GetSeal(SealTypes.Open, ValveTypes.Sales); set => SetSeal(SealTypes.Open, ValveTypes.Sales, value); }

        public Seal Starting_ProductionClose { get => GetSeal(SealTypes.Close, ValveTypes.Production); set => SetSeal(SealTypes.Close, ValveTypes.Production, value); }

        public Seal Starting_LeftEqualizingOverflowClose { get => GetSeal(SealTypes.Close, ValveTypes.EqualizationOverflowLeft); set => SetSeal(SealTypes.Close, ValveTypes.EqualizationOverflowLeft, value); }

        public Seal Starting_RightEqualizingOverflowClose { get => GetSeal(SealTypes.Close, ValveTypes.EqualizationOverflowRight); set => SetSeal(SealTypes.Close, ValveTypes.EqualizationOverflowRight, value); }

        /// <summary>
        /// The recycle slots have no setter here; they are filled through list methods such as
        /// AddSeal, SetStartingSeals or PopulateGaugerData.
        /// </summary>
        public Seal Starting_RecycleClose => GetSeal(SealTypes.Close, ValveTypes.Recycle);

        public Seal Starting_ProductionExisting { get => GetSeal(SealTypes.Existing, ValveTypes.Production); set => SetSeal(SealTypes.Existing, ValveTypes.Production, value); }

        public Seal Starting_LeftEqualizingOverflowExisting { get => GetSeal(SealTypes.Existing, ValveTypes.EqualizationOverflowLeft); set => SetSeal(SealTypes.Existing, ValveTypes.EqualizationOverflowLeft, value); }

        public Seal Starting_RightEqualizingOverflowExisting { get => GetSeal(SealTypes.Existing, ValveTypes.EqualizationOverflowRight); set => SetSeal(SealTypes.Existing, ValveTypes.EqualizationOverflowRight, value); }

        public Seal Starting_RecycleExisting => GetSeal(SealTypes.Existing, ValveTypes.Recycle);

        public Seal Starting_DrainExisting { get => GetSeal(SealTypes.Existing, ValveTypes.Drain); set => SetSeal(SealTypes.Existing, ValveTypes.Drain, value); }
        #endregion Starting Seals

        #region Ending Seals
        /// <summary>
        /// Ending slots use different type pairs from the starting slots, for example closed on
        /// sales versus open on sales, so both stages share one list without overwriting each
        /// other.
        /// </summary>
        public Seal Ending_SalesClosed { get => GetSeal(SealTypes.Close, ValveTypes.Sales); set => SetSeal(SealTypes.Close, ValveTypes.Sales, value); }

        public Seal Ending_ProductionOpen { get => GetSeal(SealTypes.Open, ValveTypes.Production); set => SetSeal(SealTypes.Open, ValveTypes.Production, value); }

        public Seal Ending_LeftEqualizingOverflowOpen { get => GetSeal(SealTypes.Open, ValveTypes.EqualizationOverflowLeft); set => SetSeal(SealTypes.Open, ValveTypes.EqualizationOverflowLeft, value); }

        public Seal Ending_RightEqualizingOverflowOpen { get => GetSeal(SealTypes.Open, ValveTypes.EqualizationOverflowRight); set => SetSeal(SealTypes.Open, ValveTypes.EqualizationOverflowRight, value); }

        public Seal Ending_RecycleOpen => GetSeal(SealTypes.Open, ValveTypes.Recycle);
        #endregion Ending Seals

        /// <summary>
        /// Rebuilds the list from ticket data. Entries without a seal value are dropped, and
        /// because AddSeal replaces by valve and seal type ids, a later entry for the same pair
        /// wins over an earlier one.
        /// </summary>
        public void PopulateGaugerData(GaugerTicketModelBase gaugerData)
        {
            allSeals.Clear();
            foreach (var item in gaugerData.Seals.Where(item => !string.IsNullOrEmpty(item.SealValue)))
            {
                AddSeal(item);
            }
        }

        /// <summary>
        /// Swaps the whole starting group. The new seals are appended without AddSeal's empty-value
        /// check or slot replacement, so two seals in one slot are left for the duplicate check in
        /// Validate to report.
        /// </summary>
        public void SetStartingSeals(IEnumerable<Seal> startingSeals)
        {
            allSeals.RemoveAll(x => x.IsSealStarting());
            allSeals.AddRange(startingSeals);
        }

        /// <summary>
        /// Throws ArgumentException for a null or empty value before touching the list. The
        /// existing match is found by ValveTypeId and SealTypeId, not by the enum properties that
        /// GetSeal and SetSeal compare.
        /// </summary>
        public void AddSeal(Seal newSeal)
        {
            if (string.IsNullOrEmpty(newSeal.SealValue))
                throw new ArgumentException("Seal's SealValue cannot be null or empty");

            AllSeals.RemoveAll(s => s.ValveTypeId == newSeal.ValveTypeId && s.SealTypeId == newSeal.SealTypeId);
            AllSeals.Add(newSeal);
        }

        /// <summary>
        /// The argument order is valve first, the reverse of SetSeal; removing an empty slot does
        /// nothing.
        /// </summary>
        public void RemoveSeal(ValveTypes valve, SealTypes seal)
        {
            AllSeals.RemoveAll(s => s.ValveType == valve && s.SealType == seal);
        }

        protected override void AddValidationRules()
        {
        }

        /// <summary>
        /// Passing true checks only the starting stage. Passing false runs the starting checks and
        /// then, only if they pass, the finishing checks.
        /// </summary>
        public GeneralResponse Validate(bool isStartingSeals)
        {
            return isStartingSeals ? ValidateStartingSeals() : ValidateAllSeals();
        }

        private GeneralResponse ValidateAllSeals()
        {
            var response = ValidateStartingSeals();
            if (response.Succeeded)
            {
                response = ValidateFinishingSeals();
            }

            return response;
        }

        private GeneralResponse ValidateStartingSeals()
        {
            // Only starting seals go through the duplicate check here, but the same-value scan
            // below walks allSeals, ending seals included.
            var response = ValidateForDuplicateSealObjects(OnlyStartingSeals);

            var startingSalesSealValue = GetSealValueSafe(Starting_SalesOpen);
            // A starting sales seal must exist and hold a real value; a missing slot reads as an
            // empty string, and the placeholder also counts as unset.
            if (response.Succeeded && !IsSealSet(startingSalesSealValue))
            {
                response.Message = Strings.Get("T_SalesValveMustBeSet_SealValidation");
                response.Succeeded = false;
            }

            if (response.Succeeded)
            {
                string responseMessage = null;
                // Compares each pair once, because j starts after i, and skips empty and literal
                // N/A values. The break leaves only the inner loop, so later i values can
                // overwrite the message: with values A, B, A, B at positions 0 to 3, i=0 finds 2
                // and i=1 finds 3, so the message names the seals at 1 and 3.
                for (var i = 0; i < allSeals.Count - 1; i++)
                {
                    var seal1 = allSeals[i];
                    if (string.IsNullOrEmpty(seal1.SealValue) || seal1.SealValue == "N/A")
                        continue;

                    for (var j = i + 1; j < allSeals.Count; j++)
                    {
                        var seal2 = allSeals[j];
                        if (string.IsNullOrEmpty(seal2.SealValue) || seal2.SealValue == "N/A")
                            continue;

                        if (seal1.SealValue == seal2.SealValue)
                        {
                            responseMessage = Strings.Format("T_SealsAreTheSame_SealValidation", seal1.GetFriendlyValeSealTypeName(), seal2.GetFriendlyValeSealTypeName());
                            break;
                        }
                    }
                }

                if (responseMessage != null)
                {
                    response.Message = responseMessage;
                    response.Succeeded = false;
                }
            }

            return response;
        }

        private GeneralResponse ValidateFinishingSeals()
        {
            // Here the duplicate check covers every seal, so a value reused between a starting and
            // an ending seal fails with the used-twice message.
            var response = ValidateForDuplicateSealObjects(allSeals);

            // Every slot value is read up front; a missing seal reads as an empty string, which
            // IsSealSet treats as unset.
            var startingSalesSealValue = GetSealValueSafe(Starting_SalesOpen                            );
            var startingProductionCloseSealValue = GetSealValueSafe(Starting_ProductionClose            );
            var startingLeftCloseSealValue = GetSealValueSafe(Starting_LeftEqualizingOverflowClose      );
            var startingLeftExistingSealValue = GetSealValueSafe(Starting_LeftEqualizingOverflowExisting);
            var startingRightCloseSealValue = GetSealValueSafe(Starting_RightEqualizingOverflowClose    );
            var startingRightExistingSealValue = GetSealValueSafe(Starting_RightEqualizingOverflowExisting);
            var startingRecycleCloseSealValue = GetSealValueSafe(Starting_RecycleClose                  );
            var startingProductionExistingSealValue = GetSealValueSafe(Starting_ProductionExisting      );
            var startingRecycleExistingSealValue = GetSealValueSafe(Starting_RecycleExisting            );

            var endingSalesCloseSealValue = GetSealValueSafe(Ending_SalesClosed                         );
            var endingProductionOpenSealValue = GetSealValueSafe(Ending_ProductionOpen                  );
            var endingLeftOpenSealValue = GetSealValueSafe(Ending_LeftEqualizingOverflowOpen            );
            var endingRightOpenSealValue = GetSealValueSafe(Ending_RightEqualizingOverflowOpen          );
            var endingRecycleOpenSealValue = GetSealValueSafe(Ending_RecycleOpen                        );


            // Every finishing pass requires an ending sales close seal.
            if (response.Succeeded && !IsSealSet(endingSalesCloseSealValue))
            {
                response.Succeeded = false;
                response.Message = Strings.Get("T_CloseValveIsNotSet_SealValidation");
            }

            // Pairs the two sales seals: a starting open without an ending close, or an ending
            // close without a starting open, fails with the message for the missing side.
            if (response.Succeeded)
            {
                if (IsSealSet(startingSalesSealValue) && !IsSealSet(endingSalesCloseSealValue))
                {
                    response.Succeeded = false;
                    response.Message = Strings.Get("T_CloseValveIsNotSet_SealValidation");
                }
                else if (IsSealSet(endingSalesCloseSealValue) && !IsSealSet(startingSalesSealValue))
                {
                    response.Succeeded = false;
                    response.Message = Strings.Get("T_OpenValveIsNotSet_SealValidation");
                }
            }

            if (response.Succeeded)
            {
                // The valves are checked in order: production, then left, then right, then
                // recycle. A later valve is examined while no earlier valve has failed, so each
                // run reports at most one reopen problem.
                if (!IsSealSet(endingProductionOpenSealValue))
                {
                    // A starting production close demands an ending production open for every
                    // role; a starting existing seal demands it only when the user is not a
                    // Driver.
                    if (IsSealSet(startingProductionCloseSealValue))
                    {
                        response.Message = Strings.Get("T_ProductionRequiresReopen_SealValidation");
                        response.Succeeded = false;
                    }
                    else if (IsSealSet(startingProductionExistingSealValue) && UserRole != UserRole.Driver)
                    {
                        response.Message = Strings.Get("T_ProductionRequiresReopen_SealValidation");
                        response.Succeeded = false;
                    }
                }

                if (response.Succeeded && !IsSealSet(endingLeftOpenSealValue))
                {
                    // Left, right and recycle follow the same shape with no role exception, and
                    // the message tells close from existing: a starting left close of 123 with an
                    // empty ending left open gives LeftCloseRequiresReopen.
                    if (IsSealSet(startingLeftCloseSealValue))
                    {
                        response.Message = Strings.Get("T_LeftCloseRequiresReopen_SealValidation");
                        response.Succeeded = false;
                    }
                    else if (IsSealSet(startingLeftExistingSealValue))
                    {
                        response.Message = Strings.Get("T_LeftOpenRequiresReopen_SealValidation");
                        response.Succeeded = false;
                    }
                }

                if (response.Succeeded && !IsSealSet(endingRightOpenSealValue))
                {
                    if (IsSealSet(startingRightCloseSealValue))
                    {
                        response.Message = Strings.Get("T_RightCloseRequiresReopen_SealValidation");
                        response.Succeeded = false;
                    }
                    else if (IsSealSet(startingRightExistingSealValue))
                    {
                        response.Message = Strings.Get("T_RightOpenRequiresReopen_SealValidation");
                        response.Succeeded = false;
                    }
                }

                if (response.Succeeded && !IsSealSet(endingRecycleOpenSealValue))
                {
                    if (IsSealSet(startingRecycleCloseSealValue))
                    {
                        response.Message = Strings.Get("T_RecycleCloseRequiresReopen_SealValidation");
                        response.Succeeded = false;
                    }
                    else if (IsSealSet(startingRecycleExistingSealValue))
                    {
                        response.Message = Strings.Get("T_RecycleOpenRequiresReopen_SealValidation");
                        response.Succeeded = false;
                    }
                }
            }

            return response;
        }
        /// <summary>
        /// Runs three checks over the given list without stopping at the first failure, so when
        /// several fail, the message from the last one found is returned.
        /// </summary>
        private static GeneralResponse ValidateForDuplicateSealObjects(List<Seal> sealsToCheck)
        {
            var response = new GeneralResponse { Succeeded = true };

            // verify that each Seal object is a unique instance of a Seal object. 
            // (theoretically, they should never be the same object instance, so if they are, that would mean 
            // we have a bug and need to take that infomration and create a new Seal record instance instead of updating the existing one)
            if (sealsToCheck.Distinct().Count() != sealsToCheck.Count())
            {
                // Copies the list and removes one occurrence of each distinct seal, which leaves
                // only the extra copies.
                var nonDistinctItems = new List<Seal>(sealsToCheck);
                foreach (var item in sealsToCheck.Distinct())
                {
                    nonDistinctItems.Remove(item);
                }
                // just in case we need to dig in and debug...
                var bad = nonDistinctItems.FirstOrDefault();
                response.Message = "There's a problem with the ticket.  Please restart the app and try again.";
                response.Succeeded = false;
            }

            foreach (var item in sealsToCheck)
            {
                // Flags two different entries that fill the same slot, matched by ValveTypeId and
                // SealTypeId.
                if (sealsToCheck.Any(other => other != item && other.ValveTypeId == item.ValveTypeId && other.SealTypeId == item.SealTypeId))
                {
                    response.Message = "There's a problem with the ticket.  Please restart the app and try again.";
                    response.Succeeded = false;
                }
            }

            foreach (var item in sealsToCheck)
            {
                // Flags one seal value used by two entries. Values equal to BarcodeViewModel.N_A
                // are exempt, and the message carries the offending value.
                if (sealsToCheck.Any(other => other != item && item.SealValue != BarcodeViewModel.N_A && other.SealValue == item.SealValue))
                {
                    response.Message = Strings.Format("T_SealUsedTwice_SealValidation", item.SealValue);
                    response.Succeeded = false;
                }
            }

            return response;
        }


        /// <summary>
        /// A value counts as set only when it has non-whitespace text and is not the Filler_Text
        /// placeholder.
        /// </summary>
        private static bool IsSealSet(string sealValue)
        {
            return !string.IsNullOrWhiteSpace(sealValue) && sealValue != Filler_Text && sealValue != "";
        }

        private static string GetSealValueSafe(Seal seal)
        {
            // Turns a missing seal or a missing value into an empty string, so the validators can
            // call IsSealSet without null checks.
            return seal?.SealValue ?? string.Empty;
        }
    }
}
