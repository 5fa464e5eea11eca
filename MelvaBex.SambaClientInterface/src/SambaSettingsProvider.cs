/*
 * Supplies per-country client settings through ISettingsProvider. The constructor takes the root
 * URL, sets Country to AR and turns the proxy off. Most getters look Country up in a two-entry
 * table built afresh on each read, so Country must be US or AR before they are read. The
 * special-character and exclude-pattern values are fixed, and both of their enabling flags return
 * false.
 */
using System;
using System.Collections.Generic;
using MelvaBex.OnvioClientInterface.Interfaces;

namespace MelvaBex.SambaClientInterface
{
    public class SambaSettingsProvider : ISettingsProvider
    {
        /// <summary>
        /// Only the root URL comes from the caller, so settings read right after construction give
        /// the Argentine values; for example, Language returns es-AR.
        /// </summary>
        public SambaSettingsProvider(string xRootURL)
        {
            OnvioRootUrl = xRootURL;
            Country = "AR";
            UseProxy = false;
            ProxyUri = null;
        }
        /// <summary>
        /// The constructor leaves the ecosystem properties unset, so they stay null and IsEcosystem
        /// stays false until a caller sets them.
        /// </summary>
        public string EcosystemIntegrationServiceUrl { get; set; }

        public string EcosystemUserId { get; set; }

        public string EcosystemSubscriberId { get; set; }

        public bool IsEcosystem { get; set; }

        public string OnvioRootUrl { get; set; }

        /// <summary>
        /// Key for each table lookup below: a value other than US or AR makes those getters throw
        /// KeyNotFoundException, and null makes them throw ArgumentNullException.
        /// </summary>
        public string Country { get; set; }

        public string LanguageHttpHeader
        {
            get
            {
                // Both countries map to the same Spanish-first header value, so even US gives
                // es-AR the top weight, with the others ranked at 0.8, 0.5 and 0.3.
                return new Dictionary<string, string>() {
                    { "US","es-AR,es;q=0.8,en-US;q=0.5,en;q=0.3" },
                    { "AR","es-AR,es;q=0.8,en-US;q=0.5,en;q=0.3"}
                }[Country];
            }
        }

        public string Language
        {
            get
            {
                return new Dictionary<string, string>() {
                    { "US","en-US" },
                    { "AR","es-AR"}
                }[Country];
            }
        }

        public string DefaultDocumentProjectName
        {
            get
            {
                return new Dictionary<string, string>() {
                    { "US","Payslips" },
                    { "AR","Payslips"}
                }[Country];
            }
        }

        public string CountryId
        {
            get
            {
                return new Dictionary<string, string>() {
                    { "US","US" },
                    { "AR","AR"}
                }[Country];
            }
        }

        public string CountryName
        {
            get
            {
                return new Dictionary<string, string>() {
                    { "US","United States" },
                    { "AR","Argentina"}
                }[Country];
            }
        }

        public string MainContactDisplayAsFormat
        {
            get
            {
                return new Dictionary<string, string>() {
                    { "US","FULLNAME" },
                    { "AR","FULLNAME"}
                }[Country];
            }
        }

        public string MainContactEntityType
        {
            get
            {
                // The main contact and organisation contact share this per-country entity type,
                // with US mapping to USORGANIZATION and AR to ARCORPORATION.
                return new Dictionary<string, string>() {
                    { "US","USORGANIZATION" },
                    { "AR","ARCORPORATION"}
                }[Country];
            }
        }

        public string OrganizationContactDisplayAsFormat
        {
            get
            {
                return new Dictionary<string, string>() {
                    { "US","FULLNAME" },
                    { "AR","FULLNAME"}
                }[Country];
            }
        }

        public string OrganizationContactEntityType
        {
            get
            {
                return new Dictionary<string, string>() {
                    { "US","USORGANIZATION" },
                    { "AR","ARCORPORATION"}
                }[Country];
            }
        }

        public string IndividualContactDisplayAsFormat
        {
            get
            {
                return new Dictionary<string, string>() {
                    { "US","FAMILYGIVEN" },
                    { "AR","FAMILYGIVEN"}
                }[Country];
            }
        }

        public string IndividualContactEntityType
        {
            get
            {
                // Individual contacts get their own entity type, USINDIVIDUAL or ARINDIVIDUAL, and
                // use the FAMILYGIVEN display format instead of FULLNAME.
                return new Dictionary<string, string>() {
                    { "US","USINDIVIDUAL" },
                    { "AR","ARINDIVIDUAL"}
                }[Country];
            }
        }

        public string ClientNameFormat
        {
            get
            {
                return new Dictionary<string, string>() {
                    { "US","FULLNAME" },
                    { "AR","FULLNAME"}
                }[Country];
            }
        }

        public string IndividualContactAddressType
        {
            get
            {
                return new Dictionary<string, string>() {
                    { "US","HOME" },
                    { "AR","HOME"}
                }[Country];
            }
        }

        public IList<string> AcceptedCountries
        {
            get
            {
                // A new dictionary and list are built on every read, so later reads do not see
                // changes a caller makes to a returned list.
                return new Dictionary<string, List<string>>() {
                    { "US", new List<string>() { "US" } },
                    { "AR",new List<string>() { "AR" } }
                }[Country];
            }
        }

        public IList<string> AcceptedPhoneTypes
        {
            get
            {
                return new Dictionary<string, List<string>>() {
                    { "US", new List<string>() { "HOME", "BUSINESS"} },
                    { "AR",new List<string>() { "HOME", "BUSINESS"} }
                }[Country];
            }
        }

        public IList<string> AcceptedAddressTypes
        {
            get
            {
                return new Dictionary<string, List<string>>() {
                    { "US", new List<string>() { "HOME", "BUSINESS" } },
                    { "AR",new List<string>() { "HOME", "BUSINESS" } }
                }[Country];
            }
        }

        public bool ReplaceSpecialCharacters
        {
            get
            {
                // Returns false whatever Country holds; the two replacement strings below are
                // still returned when read.
                return false;
            }
        }

        public string ToReplaceSpecialCharacters
        {
            get
            {
                // Pairs with ToReplaceSpecialCharactersReplacement by position: both hold 12
                // characters, so á lines up with a, ñ with n and Ñ with N.
                return "áéíóúñÁÉÍÓÚÑ";
            }
        }

        public string ToReplaceSpecialCharactersReplacement
        {
            get
            {
                return "aeiounAEIOUN";
            }
        }

        public bool UseCharacterExcludePattern
        {
            get
            {
                return false;
            }
        }

        public string CharacterExcludePattern
        {
            get
            {
                // Negated class that matches any character outside ASCII letters, digits,
                // parentheses, hyphen, underscore, whitespace and dot; the pipes sit inside the
                // class, so a pipe is not matched either.
                return @"[^a-z|A-Z|0-9|\(|\)|\-|_|\s|\.]";
            }
        }

        /// <summary>
        /// The constructor sets UseProxy to false and ProxyUri to null, and the proxy user name and
        /// password get no default.
        /// </summary>
        public bool UseProxy { get; set; }

        public Uri ProxyUri { get; set; }

        public string ProxyUserName { get; set; }

        public string ProxyUserPassword { get; set; }
    }
}
