/*
 * Builds one process-wide Unity container that maps each repository, utility, facade, component
 * and workflow-step interface to its implementation. The container is created lazily on the first
 * call to GetConfiguredContainer, when RegisterTypes fills it; later calls return that same
 * instance. Since every mapping uses RegisterType without a lifetime manager, Unity creates a new
 * object on each resolve. RegisterTypes is public, so the same mappings can also be applied to a
 * container the caller owns.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using MelvaBex.OnvioClientInterface.Repositories;
using MelvaBex.OnvioClientInterface.Repositories.Interfaces;
using MelvaBex.OnvioClientInterface.Unity;
using MelvaBex.OnvioClientInterface.Utilities;
using Unity;

namespace MelvaBex.OnvioClientInterface.Unity
{
    /// <summary>
    /// Suppresses only the code-analysis warning about class coupling for the whole class; it has
    /// no effect at run time.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "its ok")]
    public static class UnityConfig
    {
        /// <summary>
        /// The first call triggers creation of the container; concurrent first calls share a single
        /// creation because Lazy&lt;T&gt; built from a factory defaults to thread-safe execution
        /// and publication.
        /// </summary>
        public static IUnityContainer GetConfiguredContainer()
        {
            // If registration threw during that first creation, the Lazy keeps the exception and
            // every later call rethrows it instead of building the container again.
            return container.Value;
        }

        /// <summary>
        /// Same suppression at method level, where the many types named in this method make up the
        /// coupling count.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "it's ok")]
        public static void RegisterTypes(IUnityContainer container)
        {
            // Each line maps an interface to a concrete type; on resolve Unity picks a constructor
            // and resolves its parameters from this same container, so interface-typed parameters
            // need a mapping, while concrete classes can be built without one.
            container.RegisterType<ICoreClientV3Repository, CoreClientV3Repository>();
            container.RegisterType<ICoreContactRelationshipV3Repository, CoreContactRelationshipV3Repository>();
            container.RegisterType<ICoreContactRepository, CoreContactRepository>();
            container.RegisterType<ICoreNationalIdentityRepository, CoreNationalIdentityRepository>();
            container.RegisterType<ICoreResourceCheckRepository, CoreResourceCheckRepository>();
            container.RegisterType<IProfilesRegistrationV1Repository, ProfilesRegistrationV1Repository>();
            // Registering the same interface again without a name would replace this mapping,
            // because an unnamed registration overwrites the earlier default one.
            container.RegisterType<ISecuritySessionBindingV1Repository, SecuritySessionBindingV1Repository>();
            container.RegisterType<IStorageDocumentV1Repository, StorageDocumentV1Repository>();
            container.RegisterType<IStorageProjectsPermissionsV1Repository, StorageProjectsPermissionsV1Repository>();
            // Without a lifetime manager each resolve yields a new repository instance, so two
            // resolved repositories share no object through this container.
            container.RegisterType<IStorageProjectV1Repository, StorageProjectV1Repository>();

            // Utilities
            container.RegisterType<IHttpHelper, HttpHelper>();

            // FACADES
            container.RegisterType<MelvaBex.OnvioClientInterface.Domain.Facades.IOnvioDms, MelvaBex.OnvioClientInterface.Domain.Facades.OnvioDms>();

            // COMPONENTS
            container.RegisterType<MelvaBex.OnvioClientInterface.Domain.Components.Interfaces.IDefaultDtoValues, MelvaBex.OnvioClientInterface.Domain.Components.DefaultDtoValues>();

            // WORKFLOWS
            // Create individual client.
            container.RegisterType<MelvaBex.OnvioClientInterface.Domain.Workflows.CreateIndividualClient.Interfaces.ICreateClientV1, MelvaBex.OnvioClientInterface.Domain.Workflows.CreateIndividualClient.CreateClientV1>();
            // These interfaces share short names with the organization workflow below, such as
            // ICreateClientV1 and IInitializeV1, but live in another namespace, so they are
            // distinct types and neither registration replaces the other.
            container.RegisterType<MelvaBex.OnvioClientInterface.Domain.Workflows.CreateIndividualClient.Interfaces.ICreateIndividualClientV1, MelvaBex.OnvioClientInterface.Domain.Workflows.CreateIndividualClient.CreateIndividualClientV1>();
            container.RegisterType<MelvaBex.OnvioClientInterface.Domain.Workflows.CreateIndividualClient.Interfaces.ICreateMainContactV1, MelvaBex.OnvioClientInterface.Domain.Workflows.CreateIndividualClient.CreateMainContactV1>();
            container.RegisterType<MelvaBex.OnvioClientInterface.Domain.Workflows.CreateIndividualClient.Interfaces.ICreateNewObjectsIfNeededV1, MelvaBex.OnvioClientInterface.Domain.Workflows.CreateIndividualClient.CreateNewObjectsIfNeededV1>();
            container.RegisterType<MelvaBex.OnvioClientInterface.Domain.Workflows.CreateIndividualClient.Interfaces.IInitializeV1, MelvaBex.OnvioClientInterface.Domain.Workflows.CreateIndividualClient.InitializeV1>();
            // Each workflow step has its own interface, so one step can be remapped by registering
            // a different implementation for that interface on the returned container.
            container.RegisterType<MelvaBex.OnvioClientInterface.Domain.Workflows.CreateIndividualClient.Interfaces.IPrepareToRecoverInconsistentDataV1, MelvaBex.OnvioClientInterface.Domain.Workflows.CreateIndividualClient.PrepareToRecoverInconsistentDataV1>();
            container.RegisterType<MelvaBex.OnvioClientInterface.Domain.Workflows.CreateIndividualClient.Interfaces.IRegisterClientV1, MelvaBex.OnvioClientInterface.Domain.Workflows.CreateIndividualClient.RegisterClientV1>();
            container.RegisterType<MelvaBex.OnvioClientInterface.Domain.Workflows.CreateIndividualClient.Interfaces.IValidateInputDataV1, MelvaBex.OnvioClientInterface.Domain.Workflows.CreateIndividualClient.ValidateInputDataV1>();
            container.RegisterType<MelvaBex.OnvioClientInterface.Domain.Workflows.CreateIndividualClient.Interfaces.ISearchClientV1, MelvaBex.OnvioClientInterface.Domain.Workflows.CreateIndividualClient.SearchClientV1>();
            container.RegisterType<MelvaBex.OnvioClientInterface.Domain.Workflows.CreateIndividualClient.Interfaces.IGetMainContactV1, MelvaBex.OnvioClientInterface.Domain.Workflows.CreateIndividualClient.GetMainContactV1>();
            container.RegisterType<MelvaBex.OnvioClientInterface.Domain.Workflows.CreateIndividualClient.Interfaces.IGetNationalIdentityV1, MelvaBex.OnvioClientInterface.Domain.Workflows.CreateIndividualClient.GetNationalIdentityV1>();
            // Full namespace qualification is used throughout this section because the same short
            // type names occur in several workflow namespaces, and a using directive would make
            // them ambiguous.
            container.RegisterType<MelvaBex.OnvioClientInterface.Domain.Workflows.CreateIndividualClient.Interfaces.ICreateNationalIdentityV1, MelvaBex.OnvioClientInterface.Domain.Workflows.CreateIndividualClient.CreateNationalIdentityV1>();

            // Create organization client.
            container.RegisterType<MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient.Interfaces.ICreateClientV1, MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient.CreateClientV1>();
            container.RegisterType<MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient.Interfaces.ICreateOrganizationClientV1, MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient.CreateOrganizationClientV1>();
            container.RegisterType<MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient.Interfaces.ICreateMainContactV1, MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient.CreateMainContactV1>();
            container.RegisterType<MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient.Interfaces.ICreateNewObjectsIfNeededV1, MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient.CreateNewObjectsIfNeededV1>();
            container.RegisterType<MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient.Interfaces.IInitializeV1, MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient.InitializeV1>();
            container.RegisterType<MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient.Interfaces.IPrepareToRecoverInconsistentDataV1, MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient.PrepareToRecoverInconsistentDataV1>();
            container.RegisterType<MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient.Interfaces.IRegisterClientV1, MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient.RegisterClientV1>();
            container.RegisterType<MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient.Interfaces.IValidateInputDataV1, MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient.ValidateInputDataV1>();
            container.RegisterType<MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient.Interfaces.ISearchClientV1, MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient.SearchClientV1>();
            container.RegisterType<MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient.Interfaces.IGetMainContactV1, MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient.GetMainContactV1>();
            container.RegisterType<MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient.Interfaces.IGetNationalIdentityV1, MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient.GetNationalIdentityV1>();
            container.RegisterType<MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient.Interfaces.ICreateNationalIdentityV1, MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient.CreateNationalIdentityV1>();
            // Of the two client workflows, only the organization workflow registers relationship
            // and related-contact steps in this method.
            container.RegisterType<MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient.Interfaces.ICreateContactRelationshipV3, MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient.CreateContactRelationshipV3>();
            container.RegisterType<MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient.Interfaces.ICreateRelatedContactV1, MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient.CreateRelatedContactV1>();
            container.RegisterType<MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient.Interfaces.IGetContactRelationshipV1, MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient.GetContactRelationshipV1>();
            container.RegisterType<MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient.Interfaces.IGetRelatedContactV1, MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient.GetRelatedContactV1>();

            // Upload document.
            container.RegisterType<MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument.Interfaces.ICreateProjectPermissionsV1, MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument.CreateProjectPermissionsV1>();
            // Registration order within this method has no effect on resolution; only the last
            // mapping per interface counts.
            container.RegisterType<MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument.Interfaces.ICreateProjectV1, MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument.CreateProjectV1>();
            container.RegisterType<MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument.Interfaces.IDeleteDocumentV0, MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument.DeleteDocumentV0>();
            container.RegisterType<MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument.Interfaces.IGetRelatedContactV1, MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument.GetRelatedContactV1>();
            container.RegisterType<MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument.Interfaces.IInitializeV1, MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument.InitializeV1>();
            container.RegisterType<MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument.Interfaces.ISearchClientV1, MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument.SearchClientV1>();
            container.RegisterType<MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument.Interfaces.ISearchDocumentV1, MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument.SearchDocumentV1>();
            container.RegisterType<MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument.Interfaces.ISearchProjectV1, MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument.SearchProjectV1>();
            container.RegisterType<MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument.Interfaces.IUploadDocumentV1, MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument.UploadDocumentV1>();
            container.RegisterType<MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument.Interfaces.IUploadFileV1, MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument.UploadFileV1>();
            container.RegisterType<MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument.Interfaces.IValidateInputDataV1, MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument.ValidateInputDataV1>();

            // The V1 and V2 interfaces for upload and related-contact lookup are separate types,
            // so both versions stay resolvable side by side and a caller picks one by the
            // interface it asks for.
            container.RegisterType<MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument.Interfaces.IGetMainContactV1, MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument.GetMainContactV1>();
            container.RegisterType<MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument.Interfaces.IUploadDocumentV2, MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument.UploadDocumentV2>();
            container.RegisterType<MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument.Interfaces.IGetRelatedContactV2, MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument.GetRelatedContactV2>();

            // Try credentials.
            container.RegisterType<MelvaBex.OnvioClientInterface.Domain.Workflows.TryCredentials.Interfaces.ITryCredentialsV1, MelvaBex.OnvioClientInterface.Domain.Workflows.TryCredentials.TryCredentialsV1>();
        }

        /// <summary>
        /// The lambda's local variable shadows this field; the local is the new container that gets
        /// filled, disposed on failure, or returned.
        /// </summary>
        private static Lazy<IUnityContainer> container = new Lazy<IUnityContainer>(() =>
        {
            var container = new UnityContainer();
            try
            {
                // Registration runs inside the Lazy factory, so for this container it happens at
                // most once per process.
                RegisterTypes(container);
            }
            catch
            {
                // A container that failed partway is disposed before the exception is rethrown, so
                // no half-filled container is handed out or kept.
                container.Dispose();
                throw;
            }

            // Once returned, the Lazy stores this instance and every caller of
            // GetConfiguredContainer receives it.
            return container;
        });
    }
}
