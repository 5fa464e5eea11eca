/*
 * Lists the REST endpoints the client can call, each tied to its path by a ServiceUri attribute.
 * Paths are relative and mostly run under /api/<service>/v<n>/. Brace segments such as {CompanyId}
 * or {ProjectId} are placeholders that must be replaced with real ids before a request is sent.
 * The member name, not the path, carries the verb and the API version, because several members
 * share one path.
 */
using MelvaBex.OnvioClientInterface.Attributes;

namespace MelvaBex.OnvioClientInterface.Enumerations {
    public enum OnvioServiceUrl {
        [ServiceUri("/api/security/v1/session-bindings")]
        SessionBindingV1Get,
        [ServiceUri("/api/security/v1/companies/{CompanyId}/contacts/{ContactId}/client/access")]
        ClientAccessPut,
        /// <summary>
        /// Placeholder spelling is not uniform: this entry uses {companyId} while most entries use
        /// {CompanyId}, and whatever substitutes values sees these exact strings.
        /// </summary>
        [ServiceUri("/api/core/v3/companies/{companyId}/clients/search")]
        ClientV3PostSearch,
        [ServiceUri("/api/core/v3/companies/{CompanyId}/clients")]
        ClientV3Post,
        [ServiceUri("/api/core/v3/companies/{CompanyId}/clients/{ClientId}")]
        ClientV3Put,
        /// <summary>
        /// ContactV3Get and ContactV3Put share this path, so only the enum member tells the read
        /// from the update; the v4 and v7 contact entries repeat this pattern.
        /// </summary>
        [ServiceUri("/api/core/v3/companies/{CompanyId}/contacts/{ContactId}")]
        ContactV3Get,
        [ServiceUri("/api/core/v3/companies/{CompanyId}/contacts")]
        ContactV3Post,
        [ServiceUri("/api/core/v3/companies/{CompanyId}/contacts/{ContactId}")]
        ContactV3Put,
        [ServiceUri("/api/core/v4/companies/{CompanyId}/contacts/{ContactId}")]
        ContactV4Get,
        [ServiceUri("/api/core/v4/companies/{CompanyId}/contacts")]
        ContactV4Post,
        [ServiceUri("/api/core/v4/companies/{CompanyId}/contacts/{ContactId}")]
        ContactV4Put,
        [ServiceUri("/api/core/v7/companies/{CompanyId}/contacts/search")]
        ContactV7PostSearch,
        [ServiceUri("/api/core/v7/companies/{CompanyId}/contacts")]
        ContactV7Post,
        [ServiceUri("/api/core/v7/companies/{CompanyId}/contacts/{ContactId}")]
        ContactV7Put,
        [ServiceUri("/api/core/v4/companies/{CompanyId}/contacts/{ContactId}/relationships/search")]
        ContactRelationshipV4Search,
        [ServiceUri("/api/core/v6/companies/{CompanyId}/contacts/{ContactId}")]
        ContactV6Put,
        [ServiceUri("/api/core/v4/companies/{CompanyId}/contacts/{ContactId}/relationships")]
        ContactRelationshipV4Post,
        [ServiceUri("/api/core/v4/companies/{CompanyId}/contacts/{ContactId}/relationships/{ContactRelationshipId}")]
        ContactRelationshipV4Put,
        [ServiceUri("/api/core/v4/companies/{CompanyId}/contact-relationships")]
        ContactRelationshipV4GetContactRelationships,
        [ServiceUri("/api/profiles/v1/registration")]
        RegistrationV1Post,
        [ServiceUri("/api/storage/v1/projects/exists")]
        ProjectExistV1Post,
        [ServiceUri("/api/storage/v1/projects")]
        ProjectV1Get,
        [ServiceUri("/api/storage/v1/projects")]
        ProjectV1Post,
        [ServiceUri("/api/storage/v1/projects/{ProjectId}/documents/exists")]
        DocumentExistV1Post,
        [ServiceUri("/api/storage/v1/projects/{ProjectId}/documents")]
        DocumentV1Post,
        [ServiceUri("/api/storage/v1/projects/{ProjectId}/documents/{DocumentId}")]
        DocumentV1Delete,
        [ServiceUri("/api/storage/v1/resourcecheck")]
        StorageResourceCheckV1Get,
        [ServiceUri("/api/core/v1/resourcecheck")]
        CoreResourceCheckV1Get,
        [ServiceUri("/api/storage/v1/projects/{ProjectId}/permissions")]
        StorageProjectsPermissionsV1Put,
        [ServiceUri("/api/core/v1/companies/{companyId}/contacts/{contactId}/national-identities")]
        NationalIdentityV1Get,
        /// <summary>
        /// {kind} selects one national identity; NationalIdentityV1GetKind and
        /// NationalIdentityV1Put share this path, while NationalIdentityV1Get lists them all
        /// without it.
        /// </summary>
        [ServiceUri("/api/core/v1/companies/{companyId}/contacts/{contactId}/national-identities/{kind}")]
        NationalIdentityV1GetKind,
        [ServiceUri("/api/core/v1/companies/{companyId}/contacts/{contactId}/national-identities/{kind}")]
        NationalIdentityV1Put,
        /// <summary>
        /// The query string is part of the stored path, with search left empty and searchBy fixed
        /// to name, so any further parameter must be joined with &amp; rather than start a new
        /// query.
        /// </summary>
        [ServiceUri("/api/core/v2/companies/{companyId}/contacts/{contactId}/relationship-types?search=&searchBy=name")]
        ContactRelationshipSideV2Get,
        /// <summary>
        /// This is the only path without the /api prefix.
        /// </summary>
        [ServiceUri("/v1/accounts")]
        AccountsV1,
        [ServiceUri("/api/security/v1/sessions")]
        SessionsV1,
        [ServiceUri("/api/security/v2/sessions")]
        SessionsV2,
        /// <summary>
        /// {linkedAccountId} here and in the v2 variant is the same text that
        /// UrlParamTypes.LinkedAccountId carries.
        /// </summary>
        [ServiceUri("/api/security/v1/sessions/accounts/{linkedAccountId}")]
        SessionsAccountV1,
        [ServiceUri("/api/security/v2/sessions/accounts/{linkedAccountId}")]
        SessionsAccountV2
    }
}
