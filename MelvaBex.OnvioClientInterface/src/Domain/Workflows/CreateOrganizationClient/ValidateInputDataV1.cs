/*
 * Checks a client-creation request before the workflow goes further. Every field is checked, and
 * each problem adds a detail to one list, so that a single ValidationException reports all the
 * problems together instead of stopping at the first. Text limits are checked with anchored
 * regular expressions, and fixed option lists are checked with Contains. Address types, countries
 * and phone types come from WorkflowEnvironment.SettingsProvider. CUIT and CUIL identities are
 * checked twice: first for their shape, then by recomputing their check digit with ValidateArCuit
 * and CalculateVerificationDigit.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

using MelvaBex.OnvioClientInterface.Domain.Components;
using MelvaBex.OnvioClientInterface.Domain.Models.CreateOrganizationClient;
using MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient.Interfaces;
using MelvaBex.OnvioClientInterface.Exceptions;
using MelvaBex.OnvioClientInterface.Exceptions.ValidationExceptionDetails;

namespace MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient
{
    /// <summary>
    /// Runs as a workflow activity; Execute either returns normally or throws, and the state
    /// argument is not read here.
    /// </summary>
    public class ValidateInputDataV1 : BaseActivity<CreateOrganizationClientModelV2, CreateOrganizationClientModelStateV2>, IValidateInputDataV1
    {
        #region Constructors

        /// <summary>
        /// Hands the environment to the base class; Execute reaches the accepted-value lists
        /// through it.
        /// </summary>
        public ValidateInputDataV1(WorkflowEnvironment workflowEnvironment) : base(workflowEnvironment)
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The CA1308 suppression covers the ToLower call on the email address.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1308:NormalizeStringsToUppercase")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "it is ")]
        public override void Execute(CreateOrganizationClientModelV2 inputData, CreateOrganizationClientModelStateV2 state)
        {
            // Every check appends to this list, and nothing is thrown until the end.
            var validationExceptionDetails = new List<ValidationExceptionDetail>();

            // Whitespace-only values count as empty, so the pattern checks below never see null.
            if (string.IsNullOrWhiteSpace(inputData.ClientCode))
            {
                validationExceptionDetails.Add(new EmptyValueDetail("inputData.ClientCode"));
            }
            else if (!Regex.Match(inputData.ClientCode, "^[^ ]{0,20}$").Success)
            {
                validationExceptionDetails.Add(new MaxValueReachedDetail("inputData.ClientCode", 20));
            }

            if (string.IsNullOrWhiteSpace(inputData.ContactEmailAddress))
            {
                validationExceptionDetails.Add(new EmptyValueDetail("inputData.ContactEmailAddress"));
            }
            else if (!Regex.Match(inputData.ContactEmailAddress.ToLower(CultureInfo.InvariantCulture), @"^[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?$").Success)
            {
                validationExceptionDetails.Add(new InvalidValueDetail("inputData.ContactEmailAddress", inputData.ContactEmailAddress));
            }

            if (string.IsNullOrWhiteSpace(inputData.ContactFirstName))
            {
                validationExceptionDetails.Add(new EmptyValueDetail("inputData.ContactFirstName"));
            }
            else if (!Regex.Match(inputData.ContactFirstName, "^.{0,100}$").Success)
            {
                validationExceptionDetails.Add(new MaxValueReachedDetail("inputData.ContactFirstName", 100));
            }

            if (string.IsNullOrWhiteSpace(inputData.ContactLastName))
            {
                validationExceptionDetails.Add(new EmptyValueDetail("inputData.ContactLastName"));
            }
            else if (!Regex.Match(inputData.ContactLastName, "^.{0,100}$").Success)
            {
                validationExceptionDetails.Add(new MaxValueReachedDetail("inputData.ContactLastName", 100));
            }

            // Records a blank identity so the Kind-specific format checks below never run
            // Regex.Match on a null value.
            var emptyIdentity = false;

            if (String.IsNullOrWhiteSpace(inputData.Identity))
            {
                validationExceptionDetails.Add(new EmptyValueDetail("inputData.Identity"));
                emptyIdentity = true;
            }

            if (string.IsNullOrWhiteSpace(inputData.Kind))
            {
                validationExceptionDetails.Add(new EmptyValueDetail("inputData.Kind"));
            }
            else if (!new List<string> {"AR-NS", "AR-CUIT", "AR-DNI", "AR-CUIL", "AR-P", "AR-E"}.Contains(inputData.Kind))
            {
                validationExceptionDetails.Add(new InvalidValueDetail("inputData.Kind", inputData.Kind));
            }
            else
            {
                // Identity format is checked only when Kind is one of the six accepted values and
                // Identity is not blank.
                if (!emptyIdentity)
                {
                    switch (inputData.Kind)
                    {
                        case "AR-NS":
                        case "AR-P":
                        case "AR-E":
                            // These kinds only have a length limit of 100 characters.
                            if (!Regex.Match(inputData.Identity, "^.{0,100}$").Success)
                            {
                                validationExceptionDetails.Add(new MaxValueReachedDetail("inputData.Identity", 100));
                            }
                            break;
                        case "AR-DNI":
                            // Requires the dotted form, for example "12.345.678"; plain "12345678"
                            // fails.
                            if (!Regex.Match(inputData.Identity, @"^\d{2}\.\d{3}\.\d{3}$").Success)
                            {
                                validationExceptionDetails.Add(new InvalidValueDetail("inputData.Identity", inputData.Identity));
                            }
                            break;
                        case "AR-CUIT":
                        case "AR-CUIL":
                            // Requires the form NN-NNNNNNNN-N. The checksum runs only after this
                            // matches, because ValidateArCuit expects exactly 10 leading digits
                            // plus one check digit.
                            if (!Regex.Match(inputData.Identity, @"^\d{2}\-\d{8}\-\d{1}$").Success)
                            {
                                validationExceptionDetails.Add(new InvalidValueDetail("inputData.Identity", inputData.Identity));
                            }
                            else if (!ValidateArCuit(inputData.Identity))
                            {
                                validationExceptionDetails.Add(new InvalidValueDetail("inputData.Identity", inputData.Identity));
                            }
                            break;
                    }
                }
            }

            // Exactly one address is required; a null collection and an empty collection are both
            // reported as empty.
            if (inputData.ContactAddresses == null || inputData.ContactAddresses.Count == 0)
            {
                validationExceptionDetails.Add(new EmptyValueDetail("inputData.ContactAddresses"));
            }
            else if (inputData.ContactAddresses.Count > 1)
            {
                validationExceptionDetails.Add(new MaxValueReachedDetail("inputData.ContactAddresses", 1));
            }
            else
            {
                // From here on there is exactly one address, so First() always returns that single
                // entry.
                if (string.IsNullOrWhiteSpace(inputData.ContactAddresses.First().AddressLine1))
                {
                    validationExceptionDetails.Add(new EmptyValueDetail("inputData.ContactAddresses.First().AddressLine1"));
                }
                else if (!Regex.Match(inputData.ContactAddresses.First().AddressLine1, "^.{0,250}$").Success)
                {
                    validationExceptionDetails.Add(new MaxValueReachedDetail("inputData.ContactAddresses.First().AddressLine1", 250));
                }

                if (string.IsNullOrWhiteSpace(inputData.ContactAddresses.First().AddressLine2))
                {
                    validationExceptionDetails.Add(new EmptyValueDetail("inputData.ContactAddresses.First().AddressLine2"));
                }
                else if (!Regex.Match(inputData.ContactAddresses.First().AddressLine2, "^.{0,250}$").Success)
                {
                    validationExceptionDetails.Add(new MaxValueReachedDetail("inputData.ContactAddresses.First().AddressLine2", 250));
                }

                if (!Regex.Match(inputData.ContactAddresses.First().AddressLine3 ?? string.Empty, "^.{0,250}$").Success)
                {
                    validationExceptionDetails.Add(new MaxValueReachedDetail("inputData.ContactAddresses.First().AddressLine3", 250));
                }

                if (!Regex.Match(inputData.ContactAddresses.First().AddressLine4 ?? string.Empty, "^.{0,250}$").Success)
                {
                    validationExceptionDetails.Add(new MaxValueReachedDetail("inputData.ContactAddresses.First().AddressLine4", 250));
                }

                if (string.IsNullOrWhiteSpace(inputData.ContactAddresses.First().AddressType))
                {
                    validationExceptionDetails.Add(new EmptyValueDetail("inputData.ContactAddresses.First().AddressType"));
                }
                else if (!WorkflowEnvironment.SettingsProvider.AcceptedAddressTypes.Contains(inputData.ContactAddresses.First().AddressType))
                {
                    validationExceptionDetails.Add(new InvalidValueDetail("inputData.ContactAddresses.First().AddressType", inputData.ContactAddresses.First().AddressType));
                }

                // City is optional and only limited to 100 characters.
                if (!Regex.Match(inputData.ContactAddresses.First().City ?? string.Empty, "^.{0,100}$").Success)
                {
                    validationExceptionDetails.Add(new MaxValueReachedDetail("inputData.ContactAddresses.First().City", 100));
                }

                if (string.IsNullOrWhiteSpace(inputData.ContactAddresses.First().Country))
                {
                    validationExceptionDetails.Add(new EmptyValueDetail("inputData.ContactAddresses.First().Country"));
                }
                else if (!WorkflowEnvironment.SettingsProvider.AcceptedCountries.Contains(inputData.ContactAddresses.First().Country))
                {
                    validationExceptionDetails.Add(new InvalidValueDetail("inputData.ContactAddresses.First().Country", inputData.ContactAddresses.First().Country));
                }

                // The only address must be marked primary; false is reported as an invalid value.
                if (!inputData.ContactAddresses.First().IsPrimary)
                {
                    validationExceptionDetails.Add(new InvalidValueDetail("inputData.ContactAddresses.First().IsPrimary", inputData.ContactAddresses.First().IsPrimary));
                }

                if (string.IsNullOrWhiteSpace(inputData.ContactAddresses.First().PostalCode))
                {
                    validationExceptionDetails.Add(new EmptyValueDetail("inputData.ContactAddresses.First().PostalCode"));
                }
                else if (!Regex.Match(inputData.ContactAddresses.First().PostalCode, "^.{0,50}$").Success)
                {
                    validationExceptionDetails.Add(new MaxValueReachedDetail("inputData.ContactAddresses.First().PostalCode", 50));
                }

                if (string.IsNullOrWhiteSpace(inputData.ContactAddresses.First().StateProvince))
                {
                    validationExceptionDetails.Add(new EmptyValueDetail("inputData.ContactAddresses.First().StateProvince"));
                }
                else if (!Regex.Match(inputData.ContactAddresses.First().StateProvince, "^.{0,250}$").Success)
                {
                    validationExceptionDetails.Add(new MaxValueReachedDetail("inputData.ContactAddresses.First().StateProvince", 250));
                }
            }

            // Phones are optional: a null or empty collection adds no detail, but if phones are
            // given there must be exactly one.
            if (inputData.ContactPhones != null && inputData.ContactPhones.Count > 0)
            {
                if (inputData.ContactPhones.Count > 1)
                {
                    validationExceptionDetails.Add(new MaxValueReachedDetail("inputData.ContactPhones", 1));
                }
                else
                {
                    if (string.IsNullOrWhiteSpace(inputData.ContactPhones.First().PhoneNumber))
                    {
                        validationExceptionDetails.Add(new EmptyValueDetail("inputData.ContactPhones.First().PhoneNumber"));
                    }
                    else if (!Regex.Match(inputData.ContactPhones.First().PhoneNumber, "^.{0,50}$").Success)
                    {
                        validationExceptionDetails.Add(new MaxValueReachedDetail("inputData.ContactPhones.First().PhoneNumber", 50));
                    }

                    // Extension is optional; null is treated as empty.
                    if (!Regex.Match(inputData.ContactPhones.First().Extension ?? string.Empty, "^.{0,50}$").Success)
                    {
                        validationExceptionDetails.Add(new MaxValueReachedDetail("inputData.ContactPhones.First().Extension", 50));
                    }

                    // As with the address, the single phone must be marked primary.
                    if (!inputData.ContactPhones.First().IsPrimary)
                    {
                        validationExceptionDetails.Add(new InvalidValueDetail("inputData.ContactPhones.First().IsPrimary", inputData.ContactPhones.First().IsPrimary));
                    }

                    if (string.IsNullOrWhiteSpace(inputData.ContactPhones.First().PhoneType))
                    {
                        validationExceptionDetails.Add(new EmptyValueDetail("inputData.ContactPhones.First().PhoneType"));
                    }
                    else if (!WorkflowEnvironment.SettingsProvider.AcceptedPhoneTypes.Contains(inputData.ContactPhones.First().PhoneType))
                    {
                        validationExceptionDetails.Add(new InvalidValueDetail("inputData.ContactPhones.First().PhoneType", inputData.ContactPhones.First().PhoneType));
                    }
                }
            }

            // Only non-null details are counted, so the exception is thrown only when at least one
            // real problem was found.
            if (validationExceptionDetails.Count(detail => detail != null) > 0)
                throw new ValidationException(validationExceptionDetails);

        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Cuit", Justification = "it is a valid argentinean name")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "cuit", Justification = "it is a valid argentinean name")]
        public bool ValidateArCuit(string cuit)
        {
            // Only hyphens are removed, so the input must already match the NN-NNNNNNNN-N pattern;
            // any other character makes int.Parse throw.
            var numbers = cuit.Replace("-", string.Empty);
            numbers = numbers.Substring(0, numbers.Length - 1);

            // The control digit is the final character of the original string, which is the same
            // digit that was dropped from the numbers.
            int controlDigit = int.Parse(cuit[cuit.Length - 1].ToString(), CultureInfo.InvariantCulture);
            int totalVerificationDigit = CalculateVerificationDigit(numbers);

            return (controlDigit == totalVerificationDigit);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "cuit", Justification = "it is a valid argentinean name")]
        private int CalculateVerificationDigit(string cuit)
        {
            // There is one weight per digit position, applied in order from left to right.
            var factors = new[] { 5, 4, 3, 2, 7, 6, 5, 4, 3, 2 };
            var characters = cuit.ToCharArray();
            int total = 0;
            int restDivision;

            for (int i = 0; i < factors.Length; i++)
            {
                // For "2012345678", the products are 10, 0, 3, 4, 21, 24, 25, 24, 21 and 16, which
                // sum to 148.
                total += (int.Parse(characters[i].ToString(), CultureInfo.InvariantCulture) * factors[i]);
            }

            // 148 % 11 is 5.
            restDivision = total % 11;

            // A remainder of 0 gives 0 and a remainder of 1 gives 9. Any other remainder gives 11
            // minus the remainder, so 5 gives 6, and the result is always a single digit from 0 to
            // 9.
            switch (restDivision)
            {
                case 1:
                    return 9;
                case 0:
                    return 0;
                default:
                    return 11 - restDivision;
            }
        }
        #endregion   
    }
}
