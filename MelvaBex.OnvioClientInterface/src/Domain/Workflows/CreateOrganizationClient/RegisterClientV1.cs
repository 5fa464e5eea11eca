/*
 * Registers the related contact as a user of the company, with the email address from the input.
 */
using System.Net.Http;
using MelvaBex.OnvioClientInterface.Domain.Components;
using MelvaBex.OnvioClientInterface.Exceptions;
using MelvaBex.OnvioClientInterface.Domain.Models.CreateOrganizationClient;
using MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient.Interfaces;
using MelvaBex.OnvioClientInterface.Dtos;
using MelvaBex.OnvioClientInterface.Resources;

namespace MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient
{
    public class RegisterClientV1 : BaseActivity<CreateOrganizationClientModelV2, CreateOrganizationClientModelStateV2>, IRegisterClientV1
    {
        public RegisterClientV1(WorkflowEnvironment workflowEnvironment) : base(workflowEnvironment)
        {
        }

        public override void Execute(CreateOrganizationClientModelV2 inputData, CreateOrganizationClientModelStateV2 state)
        {
            UserRegistrationDto userRegistration = new UserRegistrationDto();
            userRegistration.CompanyId = state.CompanyId;
            // RelatedContact.Id is the id that CreateRelatedContactV1 copied from the service
            // response, so this step must run after it. The email comes from the input, not from
            // the contact record.
            userRegistration.ContactId = state.RelatedContact.Id;
            userRegistration.Email = inputData.ContactEmailAddress;

            WorkflowEnvironment.ProfilesRegistrationV1Repository.Post(userRegistration);
        }
    }
}
