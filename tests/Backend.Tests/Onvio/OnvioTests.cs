/*
 * Drives the client library's IOnvioDms against the server from ServerFixture, then checks what
 * ends up in that server's state. The areas covered are sign-in and the long token kept in Tokens,
 * individual and organisation clients with their contacts, identities and registrations, folders
 * with permissions, uploaded documents, validation refusals, and signing in again after a session
 * ends. Settings points the library at the server address from app settings, with fixed
 * Argentinian values. Each test makes a fresh client code with NewCode so that it finds only its
 * own records in the shared state. It reads them back through Record, Client, Contact and
 * Document.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;
using MelvaBex.OnvioClientInterface;
using MelvaBex.OnvioClientInterface.Attributes;
using MelvaBex.OnvioClientInterface.Domain.Facades;
using MelvaBex.OnvioClientInterface.Domain.Models.CreateIndividualClient;
using MelvaBex.OnvioClientInterface.Domain.Models.CreateOrganizationClient;
using MelvaBex.OnvioClientInterface.Domain.Models.UploadDocument;
using MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument.Interfaces;
using MelvaBex.OnvioClientInterface.Exceptions;
using MelvaBex.OnvioClientInterface.Interfaces;
using MelvaBex.OnvioClientInterface.Repositories;
using MelvaBex.OnvioClientInterface.Utilities;
using Newtonsoft.Json.Linq;
using StandInServer;
using Unity;
using Xunit;

namespace Backend.Tests.Onvio
{
    /// <summary>
    /// Most values are fixed. The settable ones are set per test, such as the ecosystem ids in the
    /// credentials theory.
    /// </summary>
    public class Settings : ISettingsProvider
    {
        /// <summary>
        /// Read from the SambaServer app setting; MonoConfiguration keeps AppSettings reading the
        /// test config after System.Web has been used.
        /// </summary>
        public string OnvioRootUrl => ConfigurationManager.AppSettings["SambaServer"];
        public string EcosystemIntegrationServiceUrl => OnvioRootUrl;
        public string LanguageHttpHeader => "es-AR,es;q=0.8";
        public string Language => "es-AR";
        public string DefaultDocumentProjectName => "Payslips";
        public string CountryId => "AR";
        public string CountryName => "Argentina";
        public string OrganizationContactDisplayAsFormat => "FULLNAME";
        public string OrganizationContactEntityType => "ARCORPORATION";
        public string IndividualContactDisplayAsFormat => "FAMILYGIVEN";
        public string IndividualContactEntityType => "ARINDIVIDUAL";
        public string ClientNameFormat => "FULLNAME";
        public string IndividualContactAddressType => "HOME";
        public IList<string> AcceptedCountries => new List<string> { "AR" };
        public IList<string> AcceptedPhoneTypes => new List<string> { "HOME", "BUSINESS" };
        public IList<string> AcceptedAddressTypes => new List<string> { "HOME", "BUSINESS" };
        public bool UseProxy { get; set; }
        public Uri ProxyUri { get; set; }
        public string ProxyUserName { get; set; }
        public string ProxyUserPassword { get; set; }
        public bool ReplaceSpecialCharacters => false;
        public string ToReplaceSpecialCharacters => "";
        public string ToReplaceSpecialCharactersReplacement => "";
        public bool UseCharacterExcludePattern => false;
        public string CharacterExcludePattern => "";
        public bool IsEcosystem { get; set; }
        public string EcosystemSubscriberId { get; set; }
        public string EcosystemUserId { get; set; }
    }

    /// <summary>
    /// Holds the long token the library stores at sign-in. Tests read it, or set it to a stale
    /// value to make the next call sign in again.
    /// </summary>
    public class Tokens : ITokenStorage
    {
        public string LongToken { get; set; }
    }

    [Collection("server")]
    public class OnvioTests
    {
        private const string User = "employer@example.com", Password = "Employer-1", Company = "c0a80001-0000-4000-8000-000000000001";
        private readonly State state;
        private readonly Tokens tokens = new Tokens();
        private readonly IOnvioDms dms;

        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own Tokens and a client
        /// bound to User, whose password comes from a callback.
        /// </summary>
        public OnvioTests(ServerFixture fixture)
        {
            state = fixture.Server.State;
            dms = OnvioDms.CreateInstance(User, () => Password, new Settings(), tokens);
        }

        /// <summary>
        /// T followed by the first 12 hex digits of a new GUID.
        /// </summary>
        private static string NewCode() => "T" + Guid.NewGuid().ToString("N").Substring(0, 12);

        /// <summary>
        /// SingleOrDefault gives null when no record matches and throws when several do, so lookups
        /// also check uniqueness.
        /// </summary>
        private JObject Record(string items, string key, string value) =>
            Records.Where(state.Items(items), r => State.Str(r, key) == value).SingleOrDefault();

        private JObject Client(string code) => Record("clients", "code", code);

        private JObject Contact(string id) => Record("contacts", "id", id);

        /// <summary>
        /// The defaults form valid input. Each validation case and update test changes only the
        /// arguments it concerns, and the default identity differs between the two client types.
        /// </summary>
        private void Create(bool organisation, string code, string kind = "AR-CUIT", string identity = null, int addresses = 1, bool primary = true, bool update = false, string lastName = "Lopez")
        {
            if (organisation)
                dms.CreateOrganizationClient(new CreateOrganizationClientModelV2
                {
                    ClientName = "Lopez Hnos SA", ClientCode = code, ContactFirstName = "Ana", ContactLastName = lastName, ContactEmailAddress = "ana@example.com",
                    UpdateClientIfExists = update, Kind = kind, Identity = identity ?? "30-71234567-1",
                    ContactAddresses = Enumerable.Range(0, addresses).Select(_ => new CreateOrganizationClientContactAddressModelV1
                    { AddressType = "BUSINESS", AddressLine1 = "Calle 1", AddressLine2 = "Piso 2", City = "Rosario", StateProvince = "Santa Fe", PostalCode = "2000", Country = "AR", IsPrimary = primary }).ToList(),
                    ContactPhones = new List<CreateOrganizationClientContactPhoneModelV1> { new CreateOrganizationClientContactPhoneModelV1 { PhoneNumber = "341 555 0101", PhoneType = "BUSINESS", IsPrimary = true } },
                });
            else
                dms.CreateIndividualClient(new CreateIndividualClientModelV2
                {
                    ClientCode = code, ContactFirstName = "Ana", ContactLastName = lastName, ContactEmailAddress = "ana@example.com",
                    UpdateClientIfExists = update, Kind = kind, Identity = identity ?? "20-12345678-6",
                    ContactAddresses = Enumerable.Range(0, addresses).Select(_ => new CreateIndividualClientContactAddressModelV1
                    { AddressType = "HOME", AddressLine1 = "Calle 1", AddressLine2 = "Piso 2", City = "Rosario", StateProvince = "Santa Fe", PostalCode = "2000", Country = "AR", IsPrimary = primary }).ToList(),
                    ContactPhones = new List<CreateIndividualClientContactPhoneModelV1> { new CreateIndividualClientContactPhoneModelV1 { PhoneNumber = "341 555 0101", PhoneType = "HOME", IsPrimary = true } },
                });
        }

        private void Upload(string code, MemoryStream stream, string name, bool overrideIfExists = false, string contentType = "application/pdf") =>
            dms.UploadDocument(new UploadDocumentModelV1 { ClientCode = code, SourceStream = stream, SourceFileName = name, SourceContentType = contentType, OverrideIfExists = overrideIfExists });

        /// <summary>
        /// A document is found through its folder: first the project whose primaryAssociationId is
        /// the client's id, then the document of that name inside it.
        /// </summary>
        private JObject Document(string code, string name)
        {
            var project = Record("projects", "primaryAssociationId", State.Str(Client(code), "id"));
            return Records.Where(state.Items("documents"), d => State.Str(d, "projectId") == State.Str(project, "id") && State.Str(d, "name") == name).SingleOrDefault();
        }

        /// <summary>
        /// The exception carries a list of details, and the assert passes when any one of them has
        /// both the field and the code.
        /// </summary>
        private static void AssertDetail(Exception exception, string field, string code) =>
            Assert.Contains(((ValidationException)exception).Exceptions, d => d.Field == field && d.ExceptionCode == code);

        [Theory]
        [InlineData(Password, false, true)]
        [InlineData("wrong", false, false)]
        [InlineData(null, true, true)]
        public void TryCredentialsKeepsTheLongToken(string password, bool ecosystem, bool signsIn)
        {
            // In the ecosystem case neither user name nor password is given, so sign-in rests on
            // the subscriber and user ids.
            var settings = new Settings { IsEcosystem = ecosystem, EcosystemSubscriberId = Company, EcosystemUserId = "7d1f0a52-3c59-4a8e-9d0b-1a2b3c4d5e01" };
            var service = OnvioDms.CreateInstance(ecosystem ? null : User, ecosystem ? null : (Func<string>)(() => password), settings, tokens);
            if (!signsIn)
            {
                // A refused password throws and must leave no token stored.
                Assert.Throws<MelvaBexLogOnException>(() => service.TryCredentials());
                Assert.Null(tokens.LongToken);
                return;
            }
            service.TryCredentials();
            // The session is looked up by UDSLongToken followed by the stored token, and it must
            // belong to User, including in the ecosystem case.
            Assert.Equal(User, State.Str(state.FindSession("UDSLongToken " + tokens.LongToken).User, "username"));
        }

        [Fact]
        public void TryCredentialsByAccountIdTakesTheLinkedCompanysToken()
        {
            dms.TryCredentials();
            var first = tokens.LongToken;
            // Signing in by account id replaces the stored token with one whose session belongs to
            // the company linked to that account. An unknown account throws a sign-on error.
            dms.TryCredentialsByAccountId("1a1a1a1a-0000-4000-8000-000000000002");
            Assert.NotEqual(first, tokens.LongToken);
            Assert.Equal("c0a80001-0000-4000-8000-000000000002", state.FindSession("UDSLongToken " + tokens.LongToken).CompanyId);
            Assert.Throws<MelvaBexLogOnException>(() => dms.TryCredentialsByAccountId("no-such-account"));
        }

        [Fact]
        public void CreateIndividualClientMakesContactIdentityClientAndRegistration()
        {
            var code = NewCode();
            Create(false, code);
            var client = Client(code);
            var contactId = Records.RefId(client, "PrimaryContact");
            // For an individual, the name is built as last name, comma, first name, on both the
            // client and its main contact.
            Assert.Equal("Lopez, Ana", State.Str(client, "Name"));
            Assert.Equal("Lopez, Ana", State.Str(Contact(contactId), "DisplayAs"));
            // The contact gets client access, a national identity with the given number, and a
            // registration under its email.
            Assert.True((bool)Contact(contactId)["clientAccess"]);
            Assert.Equal("20-12345678-6", State.Str(Record("nationalIdentities", "contactId", contactId), "identity"));
            Assert.Equal("ana@example.com", State.Str(Record("registrations", "contactId", contactId), "email"));
        }

        [Fact]
        public void CreateOrganizationClientRelatesThePreferredContact()
        {
            var code = NewCode();
            Create(true, code);
            var mainId = Records.RefId(Client(code), "PrimaryContact");
            // An organisation's main contact carries the company name. The person is a second
            // contact, joined by a relationship that the main contact owns.
            Assert.Equal("Lopez Hnos SA", State.Str(Contact(mainId), "DisplayAs"));
            var relationship = Record("relationships", "ownerContactId", mainId);
            var relatedId = Records.RefId(relationship, "Contact");
            Assert.Equal("b0000000-0000-4000-8000-000000000001", Records.RefId(relationship, "RelationshipSide"));
            Assert.Equal("Lopez, Ana", State.Str(Contact(relatedId), "DisplayAs"));
            Assert.Equal("30-71234567-1", State.Str(Record("nationalIdentities", "contactId", mainId), "identity"));
            // The identity stays on the main contact, while the registration goes to the related
            // person.
            Assert.Equal("ana@example.com", State.Str(Record("registrations", "contactId", relatedId), "email"));
        }

        /// <summary>
        /// The content types include non-PDF and mixed-case values, and each must be stored exactly
        /// as given.
        /// </summary>
        [Theory]
        [InlineData(false, "application/pdf")]
        [InlineData(true, "application/pdf")]
        [InlineData(false, "application/octet-stream")]
        [InlineData(true, "application/vnd.ms-excel")]
        [InlineData(false, "image/svg+xml")]
        [InlineData(false, "Application/PDF")]
        public void UploadDocumentCreatesTheFolderWithPermissionAndUploads(bool organisation, string contentType)
        {
            var code = NewCode();
            Create(organisation, code);
            var bytes = Encoding.UTF8.GetBytes("%PDF-1.4 payslip " + code);
            var stream = new MemoryStream(bytes);
            Upload(code, stream, "recibo.pdf", contentType: contentType);
            var document = Document(code, "recibo.pdf");
            // The server keeps content as base64, and decoding must give back the bytes sent.
            Assert.Equal(bytes, Convert.FromBase64String(State.Str(document, "content")));
            Assert.Equal(contentType, State.Str(document, "contentType"));
            // The library must leave the caller's stream open.
            Assert.True(stream.CanRead);
            var mainId = Records.RefId(Client(code), "PrimaryContact");
            // The folder's single permission goes to the person with the Contributor role: the
            // related contact for an organisation, or the main contact for an individual.
            var member = organisation ? Records.RefId(Record("relationships", "ownerContactId", mainId), "Contact") : mainId;
            var permission = Record("projects", "primaryAssociationId", State.Str(Client(code), "id"))["permissions"].Single();
            Assert.Equal(member, State.Str(permission, "MemberId"));
            Assert.Equal("Contributor", State.Str(permission, "Role"));
        }

        [Fact]
        public void TheFirstUploadWorkflowKeepsTheMainContactWhenNoPreferredContactIsRelated()
        {
            var code = NewCode();
            Create(true, code);
            var mainId = Records.RefId(Client(code), "PrimaryContact");
            // Removing the relationship leaves the organisation with no preferred contact, so the
            // V1 workflow has to fall back to the main contact.
            Record("relationships", "ownerContactId", mainId).Remove();
            var settings = new Settings();
            // A child of the library's configured container, with this test's authentication and
            // settings registered, resolves the V1 upload workflow directly instead of going
            // through IOnvioDms.
            using (var container = MelvaBex.OnvioClientInterface.Unity.UnityConfig.GetConfiguredContainer().CreateChildContainer())
            {
                container.RegisterInstance<IAuthenticationProvider>(new AuthenticationProvider(settings, tokens, User, () => Password, new HttpWebRequestWrapper()));
                container.RegisterInstance<ISettingsProvider>(settings);
                container.Resolve<IUploadDocumentV1>().Execute(new UploadDocumentModelV1 { ClientCode = code, SourceStream = new MemoryStream(Encoding.UTF8.GetBytes("v1")), SourceFileName = "v1.pdf", SourceContentType = "application/pdf" }, new UploadDocumentModelStateV1());
            }
            Assert.Equal("v1", Encoding.UTF8.GetString(Convert.FromBase64String(State.Str(Document(code, "v1.pdf"), "content"))));
            Assert.Equal(mainId, State.Str(Record("projects", "primaryAssociationId", State.Str(Client(code), "id"))["permissions"].Single(), "MemberId"));
        }

        /// <summary>
        /// A local enum checks that TextAttribute reads the text from any enum that carries the
        /// attribute.
        /// </summary>
        private enum Header { [Text("application/json")] ApplicationJson, [Text("Header.Empty")] EmptyValue }

        [Fact]
        public void TextIsReadFromTheCodesOwnEnum()
        {
            Assert.Equal("application/json", TextAttribute.GetTextFromAttribute(Header.ApplicationJson));
            Assert.Equal("Header.Empty", TextAttribute.GetTextFromAttribute(Header.EmptyValue));
        }

        /// <summary>
        /// Each row breaks one rule: an unknown kind, an identity the kind refuses, a blank
        /// identity, two addresses or none, or a non-primary address. The expected field and code
        /// name that failure.
        /// </summary>
        [Theory]
        [InlineData(false, "AR-XX", "1", 1, true, "inputData.Kind", "Validation.InvalidValue")]
        [InlineData(true, "AR-XX", "1", 1, true, "inputData.Kind", "Validation.InvalidValue")]
        [InlineData(false, "AR-CUIT", "20-12345678-5", 1, true, "inputData.Identity", "Validation.InvalidValue")]
        [InlineData(true, "AR-CUIL", "30-71234567-2", 1, true, "inputData.Identity", "Validation.InvalidValue")]
        [InlineData(false, "AR-DNI", "12345678", 1, true, "inputData.Identity", "Validation.InvalidValue")]
        [InlineData(true, "AR-DNI", " ", 1, true, "inputData.Identity", "Validation.EmptyValue")]
        [InlineData(false, "AR-CUIT", null, 2, true, "inputData.ContactAddresses", "Validation.MaxValueReached")]
        [InlineData(true, "AR-CUIT", null, 0, true, "inputData.ContactAddresses", "Validation.EmptyValue")]
        [InlineData(false, "AR-CUIT", null, 1, false, "inputData.ContactAddresses.First().IsPrimary", "Validation.InvalidValue")]
        [InlineData(true, "AR-CUIT", null, 1, false, "inputData.ContactAddresses.First().IsPrimary", "Validation.InvalidValue")]
        public void InvalidInputIsRefusedBeforeAnythingIsCreated(bool organisation, string kind, string identity, int addresses, bool primary, string field, string code)
        {
            var clientCode = NewCode();
            AssertDetail(Assert.Throws<ValidationException>(() => Create(organisation, clientCode, kind, identity, addresses, primary)), field, code);
            // A refused request must leave no client behind.
            Assert.Null(Client(clientCode));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AnExistingClientIsUpdatedOnlyWhenAsked(bool organisation)
        {
            var code = NewCode();
            Create(organisation, code);
            var client = Client(code);
            // Reusing a code without UpdateClientIfExists is refused as a duplicate.
            AssertDetail(Assert.Throws<ValidationException>(() => Create(organisation, code, lastName: "Perez")), "inputData.ClientCode", "Validation.DuplicatedValue");

            // With update set, the same client record is kept, as Assert.Same checks, while the
            // contact's last name and identity change.
            Create(organisation, code, "AR-DNI", "12.345.678", update: true, lastName: "Perez");
            Assert.Same(client, Client(code));
            var mainId = Records.RefId(client, "PrimaryContact");
            var personId = organisation ? Records.RefId(Record("relationships", "ownerContactId", mainId), "Contact") : mainId;
            Assert.Equal("Perez, Ana", State.Str(Contact(personId), "DisplayAs"));
            var identities = Records.Where(state.Items("nationalIdentities"), i => State.Str(i, "contactId") == mainId);
            Assert.Equal("12.345.678", State.Str(identities.Single(i => Records.RefId(i, "kind") == "AR-DNI"), "identity"));
            // The main contact now has an AR-DNI identity with the new number, and its identity of
            // the earlier kind remains with its value emptied.
            Assert.Equal("", State.Str(identities.Single(i => Records.RefId(i, "kind") != "AR-DNI"), "identity"));
        }

        [Fact]
        public void AFileOfTheSameNameIsReplacedOnlyWithOverrideIfExists()
        {
            var code = NewCode();
            Create(false, code);
            Upload(code, new MemoryStream(Encoding.UTF8.GetBytes("first")), "recibo.pdf");
            // A second upload of the same name without the override flag is refused on
            // sourceFileName and leaves the first content in place.
            AssertDetail(Assert.Throws<ValidationException>(() => Upload(code, new MemoryStream(Encoding.UTF8.GetBytes("second")), "recibo.pdf")), "sourceFileName", "Validation.DuplicatedValue");
            Assert.Equal("first", Encoding.UTF8.GetString(Convert.FromBase64String(State.Str(Document(code, "recibo.pdf"), "content"))));

            // With the override flag, the upload replaces the content of the document of the same
            // name.
            Upload(code, new MemoryStream(Encoding.UTF8.GetBytes("second")), "recibo.pdf", true);
            Assert.Equal("second", Encoding.UTF8.GetString(Convert.FromBase64String(State.Str(Document(code, "recibo.pdf"), "content"))));
        }

        [Fact]
        public void AnEndedSessionIsSignedInAgainAndTheCallRetried()
        {
            var code = NewCode();
            // The stale token makes the first call fail authorisation. The library must sign in
            // again, retry the call, and store a token that has a live session.
            tokens.LongToken = "stale";
            Create(false, code);
            Assert.NotNull(Client(code));
            Assert.NotNull(state.FindSession("UDSLongToken " + tokens.LongToken));

            Upload(code, new MemoryStream(Encoding.UTF8.GetBytes("first")), "a.pdf");
            var projectId = State.Str(Document(code, "a.pdf"), "projectId");
            // Now the upload itself meets the 401: its retry must send the whole file again.
            state.EndSession(tokens.LongToken);
            var settings = new Settings();
            // Built with an AuthenticationProvider that shares tokens, so the token from the
            // retry's sign-in lands in the same Tokens instance.
            var repository = new StorageDocumentV1Repository(settings, new AuthenticationProvider(settings, tokens, User, () => Password, new HttpWebRequestWrapper()), new HttpHelper(settings));
            var stream = new MemoryStream(Encoding.UTF8.GetBytes("retried upload"));
            repository.Upload(projectId, stream, "b.pdf", "application/pdf");
            Assert.Equal("retried upload", Encoding.UTF8.GetString(Convert.FromBase64String(State.Str(Document(code, "b.pdf"), "content"))));
            // The stream read for both attempts must still be open after the retry.
            Assert.True(stream.CanRead);
        }
    }
}
