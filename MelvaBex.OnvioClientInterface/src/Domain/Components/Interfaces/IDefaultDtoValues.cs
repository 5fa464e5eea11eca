/*
 * Declares seven methods, one per DTO type, that overwrite a DTO's fields in place with default
 * values. DefaultDtoValues implements them, and WorkflowEnvironment carries an instance to the
 * activities.
 */
using MelvaBex.CoreServices.Web.Models;

namespace MelvaBex.OnvioClientInterface.Domain.Components.Interfaces
{
	public interface IDefaultDtoValues
	{
        void SetDefaultContactValues(ContactV7Dto contactV7Dto);
        void SetDefaultContactPhoneValues(ContactPhoneV1Dto contactPhoneV1Dto);
        void SetDefaultContactAddressValues(ContactAddressV3Dto contactAddressV3Dto);
        void SetDefaultContactEmailValues(ContactEmailV2Dto contactEmailV2Dto);
        void SetDefaultContactNationalIdentityValues(NationalIdentityV1Dto nationalIdentityV1Dto);
        void SetDefaultClientValues(ClientV3Dto clientV3Dto);
        void SetDefaultContactRelationshipValues(ContactRelationshipV4Dto contactRelationshipV4Dto);
    }
}
