/*
 * Checks the input for creating an individual client. Every check appends a detail to one list
 * instead of stopping at the first problem, and the method throws a single ValidationException
 * carrying all of them only at the end. The checks cover the client code, the email, the first and
 * last names, the identity number according to its Kind, exactly one primary address, and at most
 * one primary phone. For CUIT and CUIL identities, Execute calls ValidateArCuit, which strips the
 * number down to its first ten digits and compares the final digit with the weighted modulo-11
 * result of CalculateVerificationDigit. The state argument is neither read nor written here.
 */
namespace MelvaBex.OnvioClientInterface.Domain.Workflows.CreateIndividualClient
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using System.Text.RegularExpressions;
    using MelvaBex.OnvioClientInterface.Domain.Models.CreateIndividualClient;
    using MelvaBex.OnvioClientInterface.Domain.Workflows.CreateIndividualClient.Interfaces;
    using MelvaBex.OnvioClientInterface.Exceptions;
    using MelvaBex.OnvioClientInterface.Exceptions.ValidationExceptionDetails;
    using Components;

    /// <inheritdoc />
    public class ValidateInputDataV1 : BaseActivity<CreateIndividualClientModelV2,
                                                    CreateIndividualClientStateV2>
    /* TEMPLATE GENERATOR DECORATOR */
                                     , IValidateInputDataV1
    {
        #region Constructor

        /// <inheritdoc />
        public ValidateInputDataV1(WorkflowEnvironment workflowEnvironment)
            : base(workflowEnvironment) {}

        #endregion /* Constructor */

        /// <inheritdoc />
        [SuppressMessage("Microsoft.Globalization", "CA1308:NormalizeStringsToUppercase")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "it is ")]
        public override void Execute(CreateIndividualClientModelV2 inputData,
                                     CreateIndividualClientStateV2 state)
        {
            // Collects every problem found so the caller gets all of them in one exception.
            // Nothing in this method throws before the final count check.
            List<ValidationExceptionDetail> validationException = new List<ValidationExceptionDetail>();

            // Check Client Code
            if (string.IsNullOrWhiteSpace(inputData.ClientCode))
            {
                // IsNullOrWhiteSpace treats null, empty and whitespace-only codes alike, so "   "
                // is reported as empty rather than as too long.
                validationException.Add(new EmptyValueDetail("inputData.ClientCode"));
            }
            else if (!Regex.Match(inputData.ClientCode,
                                  @"^[^ ]{1,20}$").Success)
            {
                // The pattern needs 1 to 20 characters with no space character. A code such as "AB
                // 12" fails here too and is reported with the same maximum-length detail (20) as a
                // 21-character code.
                validationException.Add(new MaxValueReachedDetail("inputData.ClientCode",
                                                                  20));
            }

            // Check Email
            if (string.IsNullOrWhiteSpace(inputData.ContactEmailAddress))
            {
                validationException.Add(new EmptyValueDetail("inputData.ContactEmailAddress"));
            }
            else if (!Regex.Match(inputData.ContactEmailAddress.ToLower(CultureInfo.InvariantCulture),
                                  /* see https://en.wikipedia.org/wiki/Email_address#Examples */
                                  @"^[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?$").Success) /* Source: http://www.regular-expressions.info/email.html */
            {
                validationException.Add(new InvalidValueDetail("inputData.ContactEmailAddress",
                                                               inputData.ContactEmailAddress));
            }

            // Check First Name
            if (string.IsNullOrWhiteSpace(inputData.ContactFirstName))
            {
                validationException.Add(new EmptyValueDetail("inputData.ContactFirstName"));
            }
            else if (!Regex.Match(inputData.ContactFirstName,
                                  @"^.{1,100}$").Success)
            {
                // The pattern allows 1 to 100 characters. Because '.' does not match a line break,
                // a name with an embedded newline also ends up in this maximum-length branch.
                validationException.Add(new MaxValueReachedDetail("inputData.ContactFirstName",
                                                                  100));
            }

            // Check Last Name
            if (string.IsNullOrWhiteSpace(inputData.ContactLastName))
            {
                validationException.Add(new EmptyValueDetail("inputData.ContactLastName"));
            }
            else if (!Regex.Match(inputData.ContactLastName,
                                  @"^.{1,100}$").Success)
            {
                validationException.Add(new MaxValueReachedDetail("inputData.ContactLastName",
                                                                  100));
            }

            // Records that Identity is blank so the Kind-specific format checks below are skipped.
            // Those checks pass Identity straight to Regex.Match, which throws
            // ArgumentNullException for a null input.
            bool hasEmptyValues = false;

            // Check Identity
            if (string.IsNullOrWhiteSpace(inputData.Identity))
            {
                validationException.Add(new EmptyValueDetail("inputData.Identity"));

                hasEmptyValues = true;
            }

            // Check Kind
            if (string.IsNullOrWhiteSpace(inputData.Kind))
            {
                validationException.Add(new EmptyValueDetail("inputData.Kind"));
            }
            else if (!new List<string> { "AR-NS",
                                         "AR-CUIT",
                                         "AR-DNI",
                                         "AR-CUIL",
                                         "AR-P",
                                         "AR-E" }.Contains(inputData.Kind))
            {
                // Kind must equal one of the six listed codes exactly. List<string>.Contains
                // compares case-sensitively, so "ar-dni" is rejected as invalid.
                validationException.Add(new InvalidValueDetail("inputData.Kind",
                                                               inputData.Kind));
            }
            else if (!hasEmptyValues)
            {
                // Reached only when Kind is one of the accepted codes and Identity is not blank.
                // Each Kind applies its own rule to the identity number.
                switch (inputData.Kind)
                {
                    case "AR-NS":
                    case "AR-P":
                    case "AR-E":
                        // These kinds have no fixed format and are only limited to 100 characters.
                        if (!Regex.Match(inputData.Identity,
                                         @"^.{0,100}$").Success)
                        {
                            validationException.Add(new MaxValueReachedDetail("inputData.Identity",
                                                                              100));
                        }

                        break;
                    case "AR-DNI":
                        // A DNI must be two digits, a dot, three digits, a dot and three digits,
                        // for example 12.345.678. Any other shape is reported as invalid with the
                        // value given.
                        if (!Regex.Match(inputData.Identity,
                                         /* if validation fails the server returns
                                         "Dni Number is wrong. You should use this pattern for
                                         Dni numbers: 00.000.000. The only accepted values in
                                         the Type field are DNI, PASS and NONE.' */
                                         @"^\d{2}\.\d{3}\.\d{3}$").Success)
                        {
                            validationException.Add(new InvalidValueDetail("inputData.Identity",
                                                                           inputData.Identity));
                        }

                        break;
                    case "AR-CUIT":
                    case "AR-CUIL":
                        // The format check runs first, for example on 20-12345678-6. Only a match
                        // reaches ValidateArCuit, which guarantees it receives eleven digits, so
                        // its Substring, indexing and int.Parse calls cannot fail.
                        if (!Regex.Match(inputData.Identity,
                                         @"^\d{2}\-\d{8}\-\d{1}$").Success)
                        {
                            validationException.Add(new InvalidValueDetail("inputData.Identity",
                                                                           inputData.Identity));
                        }
                        else if (!ValidateArCuit(inputData.Identity))
                        {
                            // A well-formed number whose last digit disagrees with the computed
                            // check digit gets the same InvalidValueDetail as a badly formatted
                            // one.
                            validationException.Add(new InvalidValueDetail("inputData.Identity",
                                                                           inputData.Identity));
                        }

                        break;
                }
            }

            #region Addresses

            // Check if there is one and only one main address
            if (inputData.ContactAddresses == null ||
                inputData.ContactAddresses.Count == 0)
            {
                // An address is required: a null list and an empty list are both reported as an
                // empty value.
                validationException.Add(new EmptyValueDetail("inputData.ContactAddresses"));
            }
            else if (inputData.ContactAddresses.Count > 1)
            {
                // More than one address is reported with a maximum of 1. The per-field checks
                // below run only when there is exactly one address, so First() there always refers
                // to that single entry.
                validationException.Add(new MaxValueReachedDetail("inputData.ContactAddresses",
                                                                  1));
            }
            else
            {
                #region Check ContactAddresses.AddressLine1
                if (string.IsNullOrWhiteSpace(inputData.ContactAddresses.First().AddressLine1))
                {
                    validationException.Add(new EmptyValueDetail("inputData.ContactAddresses.First().AddressLine1"));
                }
                else if (!Regex.Match(inputData.ContactAddresses.First().AddressLine1,
                                      @"^.{0,250}$").Success)
                {
                    validationException.Add(new MaxValueReachedDetail("inputData.ContactAddresses.First().AddressLine1",
                                                                      250));
                }
                #endregion

                #region Check ContactAddresses.AddressLine2
                if (string.IsNullOrWhiteSpace(inputData.ContactAddresses.First().AddressLine2))
                {
                    validationException.Add(new EmptyValueDetail("inputData.ContactAddresses.First().AddressLine2"));
                }
                else if (!Regex.Match(inputData.ContactAddresses.First().AddressLine2,
                                      @"^.{0,250}$").Success)
                {
                    validationException.Add(new MaxValueReachedDetail("inputData.ContactAddresses.First().AddressLine2",
                                                                      250));
                }
                #endregion

                #region Check ContactAddresses.AddressLine3
                // AddressLine3 is optional. A null value is replaced by the empty string so
                // Regex.Match gets a string, and the empty string satisfies the 0-to-250 pattern.
                if (!Regex.Match(inputData.ContactAddresses.First().AddressLine3 ?? string.Empty,
                                 @"^.{0,250}$").Success)
                {
                    validationException.Add(new MaxValueReachedDetail("inputData.ContactAddresses.First().AddressLine3",
                                                                      250));
                }
                #endregion

                #region Check ContactAddresses.AddressLine4
                if (!Regex.Match(inputData.ContactAddresses.First().AddressLine4 ?? string.Empty,
                                 @"^.{0,250}$").Success)
                {
                    validationException.Add(new MaxValueReachedDetail("inputData.ContactAddresses.First().AddressLine4",
                                                                      250));
                }
                #endregion

                #region Check ContactAddresses.Type
                // The address type must be present and must be contained in AcceptedAddressTypes
                // from the settings provider. That list, not this code, defines which values pass.
                if (string.IsNullOrWhiteSpace(inputData.ContactAddresses.First().AddressType))
                {
                    validationException.Add(new EmptyValueDetail("inputData.ContactAddresses.First().AddressType"));
                }
                else if (!WorkflowEnvironment.SettingsProvider.AcceptedAddressTypes.Contains(inputData.ContactAddresses.First().AddressType))
                {
                    validationException.Add(new InvalidValueDetail("inputData.ContactAddresses.First().AddressType",
                                                                   inputData.ContactAddresses.First().AddressType));
                }
                #endregion

                #region Check ContactAddresses.City
                if (!Regex.Match(inputData.ContactAddresses.First().City ?? string.Empty,
                                 @"^.{0,100}$").Success)
                {
                    validationException.Add(new MaxValueReachedDetail("inputData.ContactAddresses.First().City",
                                                                      100));
                }
                #endregion

                #region Check ContactAddresses.Country
                // The country is checked the same way against AcceptedCountries from the settings
                // provider.
                if (string.IsNullOrWhiteSpace(inputData.ContactAddresses.First().Country))
                {
                    validationException.Add(new EmptyValueDetail("inputData.ContactAddresses.First().Country"));
                }
                else if (!WorkflowEnvironment.SettingsProvider.AcceptedCountries.Contains(inputData.ContactAddresses.First().Country))
                {
                    validationException.Add(new InvalidValueDetail("inputData.ContactAddresses.First().Country",
                                                                   inputData.ContactAddresses.First().Country));
                }
                #endregion

                #region Check ContactAddresses.IsPrimary
                // The single address must be flagged as primary. A false flag is reported as
                // invalid, with false as the offending value.
                if (!inputData.ContactAddresses.First().IsPrimary)
                {
                    validationException.Add(new InvalidValueDetail("inputData.ContactAddresses.First().IsPrimary",
                                                                   inputData.ContactAddresses.First().IsPrimary));
                }
                #endregion

                #region Check ContactAddresses.PostalCode
                // PostalCode is required and limited to 50 characters.
                if (string.IsNullOrWhiteSpace(inputData.ContactAddresses.First().PostalCode))
                {
                    validationException.Add(new EmptyValueDetail("inputData.ContactAddresses.First().PostalCode"));
                }
                else if (!Regex.Match(inputData.ContactAddresses.First().PostalCode,
                                      @"^.{0,50}$").Success)
                {
                    validationException.Add(new MaxValueReachedDetail("inputData.ContactAddresses.First().PostalCode",
                                                                      50));
                }
                #endregion

                #region Check ContactAddresses.StateProvince
                // StateProvince is required and limited to 250 characters.
                if (string.IsNullOrWhiteSpace(inputData.ContactAddresses.First().StateProvince))
                {
                    validationException.Add(new EmptyValueDetail("inputData.ContactAddresses.First().StateProvince"));
                }
                else if (!Regex.Match(inputData.ContactAddresses.First().StateProvince,
                                      @"^.{0,250}$").Success)
                {
                    validationException.Add(new MaxValueReachedDetail("inputData.ContactAddresses.First().StateProvince",
                                                                      250));
                }
                #endregion
            }
            #endregion

            #region Phones

            // Phones are optional: a null or empty list skips every phone check. A list with
            // entries must hold exactly one phone, and that phone must be primary.
            if (inputData.ContactPhones != null &&
                inputData.ContactPhones.Count > 0)
            {
                // Check if there is one and only one main phone
                if (inputData.ContactPhones.Count > 1)
                {
                    validationException.Add(new MaxValueReachedDetail("inputData.ContactPhones",
                                                                      1));
                }
                else
                {
                    #region Check ContactPhones.PhoneNumber
                    // When a phone is supplied, its number must be non-blank and at most 50
                    // characters long.
                    if (string.IsNullOrWhiteSpace(inputData.ContactPhones.First().PhoneNumber))
                    {
                        validationException.Add(new EmptyValueDetail("inputData.ContactPhones.First().PhoneNumber"));
                    }
                    else if (!Regex.Match(inputData.ContactPhones.First().PhoneNumber,
                                      @"^.{0,50}$").Success)
                    {
                        validationException.Add(new MaxValueReachedDetail("inputData.ContactPhones.First().PhoneNumber",
                                                                      50));
                    }
                    #endregion

                    #region Check ContactPhones.Extension
                    // Extension is optional. Null is replaced by the empty string, which passes
                    // the 0-to-50 pattern.
                    if (!Regex.Match(inputData.ContactPhones.First().Extension ?? string.Empty,
                                       @"^.{0,50}$").Success)
                    {
                        validationException.Add(new MaxValueReachedDetail("inputData.ContactPhones.First().Extension",
                                                                      50));
                    }
                    #endregion

                    #region Check ContactPhones.IsPrimary
                    if (!inputData.ContactPhones.First().IsPrimary)
                    {
                        validationException.Add(new InvalidValueDetail("inputData.ContactPhones.First().IsPrimary",
                                                                   inputData.ContactPhones.First().IsPrimary));
                    }
                    #endregion

                    #region Check ContactPhones.Type
                    // The phone type must be non-blank and contained in AcceptedPhoneTypes from
                    // the settings provider.
                    if (string.IsNullOrWhiteSpace(inputData.ContactPhones.First().PhoneType))
                    {
                        validationException.Add(new EmptyValueDetail("inputData.ContactPhones.First().PhoneType"));
                    }
                    else if (!WorkflowEnvironment.SettingsProvider.AcceptedPhoneTypes.Contains(inputData.ContactPhones.First().PhoneType))
                    {
                        validationException.Add(new InvalidValueDetail("inputData.ContactPhones.First().PhoneType",
                                                                   inputData.ContactPhones.First().PhoneType));
                    }
                    #endregion
                }
            }

            #endregion

            // Throws only if at least one detail was collected. Otherwise Execute returns normally
            // and the input is considered valid.
            if (validationException.Count() > 0)
            {
                throw new ValidationException(validationException);
            }
        }

        /// <summary>
        /// Validates the cuit argentinean identification
        /// </summary>
        /// <param name="cuit"></param>
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly",
                         MessageId = "Cuit",
                         Justification = "it is a valid argentinean name")]
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly",
                         MessageId = "cuit",
                         Justification = "it is a valid argentinean name")]
        public bool ValidateArCuit(string cuit)
        {
            // Expects the dashed eleven-digit form that Execute has already matched; shorter input
            // would make Substring or the indexing below throw. Trace for "20-12345678-6":
            // removing dashes gives "20123456786", and dropping the last character leaves
            // "2012345678" for the weighted sum.
            string cuitWithOutDashes = cuit.Replace("-", string.Empty);
            cuitWithOutDashes = cuitWithOutDashes.Substring(0,
                                                            cuitWithOutDashes.Length - 1);

            // The expected digit is the last character of the original string, 6 in the example.
            // The digit is parsed with the invariant culture.
            int validationDigit = int.Parse(cuit[cuit.Length - 1].ToString(CultureInfo.InvariantCulture),
                                            CultureInfo.InvariantCulture);

            // The result is true only when the computed digit equals the given one. In the example
            // the computed digit is 6, so the number is accepted.
            int result = CalculateVerificationDigit(cuitWithOutDashes);

            return validationDigit == result;
        }

        /// <summary>
        /// Calculates the validation digit of a cuit
        /// </summary>
        /// <param name="cuit"></param>
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly",
                         MessageId = "cuit",
                         Justification = "it is a valid argentinean name")]
        public int CalculateVerificationDigit(string cuit)
        {
            // One weight per digit position, applied in order to the ten digits before the check
            // digit.
            int[] factors = new int[] { 5,
                                        4,
                                        3,
                                        2,
                                        7,
                                        6,
                                        5,
                                        4,
                                        3,
                                        2 };

            var ch = cuit.ToCharArray();

            int resultCum = 0;
            // Loops over the ten weights, so the input needs at least ten characters, each a
            // digit. Characters after the tenth are ignored, and a shorter string throws
            // IndexOutOfRangeException. For "2012345678" the products are 10, 0, 3, 4, 21, 24, 25,
            // 24, 21 and 16, which sum to 148.
            for (int i = 0; i < factors.Length;
                 i++)
            {
                resultCum = resultCum + (int.Parse(ch[i].ToString(CultureInfo.InvariantCulture),
                                                   CultureInfo.InvariantCulture) * factors[i]);
            }

            // 148 % 11 is 5 in the example.
            int resultMod = resultCum % 11;

            // A remainder of 0 gives 0 and a remainder of 1 gives 9. Any other remainder r gives
            // 11 - r, so 5 becomes 6. Every result is therefore a single digit from 0 to 9, which
            // can be compared with the one parsed character.
            switch (resultMod)
            {
                case 1:
                    return 9;
                case 0:
                    return 0;
                default:
                    return 11 - resultMod;
            }
        }
    }
}
