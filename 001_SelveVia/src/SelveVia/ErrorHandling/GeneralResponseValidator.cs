/*
 * Checks a user-entered seal value and returns a GeneralResponse whose Succeeded flag and
 * localized Message say whether the value is present and made only of ASCII letters and digits. An
 * optional subject name switches each failure to a message that names it.
 */
using System.Text.RegularExpressions;
using SelveVia.Managers;
using Strings = SelveVia.Managers.Strings;

namespace SelveVia.ErrorHandling
{
    public class GeneralResponseValidator
    {
        public static GeneralResponse ValidateNonBlankAlphaNumericString(string enteredSealValue, string subjectForFailMessage = null)
        {
            var generalResponse = new GeneralResponse
            {
                Succeeded = true
            };
            // Allows only A-Z, a-z and 0-9 across the whole string. Spaces, punctuation and
            // accented letters fail, so "AB-12" is rejected.
            var pattern = new Regex("^[a-zA-Z0-9]*$");

            // Null, empty or whitespace-only input counts as blank. This check is needed because
            // the regex alone would accept an empty string, since the pattern uses *.
            if (enteredSealValue == null || enteredSealValue.Trim().Length < 1)
            {
                // An empty subject is treated like null and produces the generic message.
                if (string.IsNullOrEmpty(subjectForFailMessage))
                {
                    generalResponse.Message = Strings.Get("T_SealEntryRequired_HeightSealsFlow");
                }
                else
                {
                    generalResponse.Message = Strings.Format("T_SealWithTypeCantBeEmpty_HeightSealsFlow", subjectForFailMessage);
                }
                generalResponse.Succeeded = false;
            }
            else if (!pattern.IsMatch(enteredSealValue))
            {
                if (string.IsNullOrEmpty(subjectForFailMessage))
                {
                    generalResponse.Message = Strings.Get("T_OnlyAlphaNumericOnSeal_HeightSealsFlow");
                }
                else
                {
                    generalResponse.Message = Strings.Format("T_SealWithTypeOnlyAlpahNumeric_HeightSealsFlow", subjectForFailMessage);
                }
                generalResponse.Succeeded = false;
            }

            // When both checks pass, Succeeded stays true and Message stays null.
            return generalResponse;
        }

    }

}
