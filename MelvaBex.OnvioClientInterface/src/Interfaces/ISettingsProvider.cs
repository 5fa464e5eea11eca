/*
 * Gathers the configuration the client reads: the root and ecosystem URLs, the language header,
 * country, display and name formats for contacts and clients, and lists of accepted countries,
 * phone types and address types. It also holds the special-character replacement settings, the
 * exclude pattern and the ecosystem ids. Only the four proxy members have setters, so proxy use,
 * address and credentials can change at run time while the rest is read-only to consumers.
 */
using System;
using System.Collections.Generic;

namespace MelvaBex.OnvioClientInterface.Interfaces {
    public interface ISettingsProvider {
        string OnvioRootUrl { get; }
        string EcosystemIntegrationServiceUrl { get; }
        string LanguageHttpHeader { get; }
        string Language { get; }
        string DefaultDocumentProjectName { get; }
        string CountryId { get; }
        string CountryName { get; }
        string OrganizationContactDisplayAsFormat { get; }
        string OrganizationContactEntityType { get; }
        string IndividualContactDisplayAsFormat { get; }
        string IndividualContactEntityType { get; }
        string ClientNameFormat { get; }
        string IndividualContactAddressType { get; }
        IList<string> AcceptedCountries { get; }
        IList<string> AcceptedPhoneTypes { get; }
        IList<string> AcceptedAddressTypes { get; }
        bool UseProxy { get; set; }
        Uri ProxyUri { get; set; }
        string ProxyUserName { get; set; }
        string ProxyUserPassword { get; set; }
        /// <summary>
        /// Each switch here is paired with its data: the replace flag with the characters to
        /// replace and their replacement, and the exclude flag with its pattern string.
        /// </summary>
        bool ReplaceSpecialCharacters { get; }
        string ToReplaceSpecialCharacters { get; }
        string ToReplaceSpecialCharactersReplacement { get; }
        bool UseCharacterExcludePattern { get; }
        string CharacterExcludePattern { get; }
        bool IsEcosystem { get; }
        string EcosystemSubscriberId { get; }
        string EcosystemUserId { get; }
    }
}
