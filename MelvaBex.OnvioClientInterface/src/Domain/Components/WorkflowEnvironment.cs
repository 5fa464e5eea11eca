/*
 * Bundles the twelve dependencies a workflow activity works with into one object: service
 * repositories, the settings provider and the default-value filler. IBaseActivity exposes this
 * object through its WorkflowEnvironment property. The constructor checks all twelve arguments for
 * null before assigning any of them, so a newly built instance has no null member. The properties
 * have public setters, so an assignment made after construction is not checked at all.
 */
using System;
using MelvaBex.OnvioClientInterface.Domain.Components.Interfaces;
using MelvaBex.OnvioClientInterface.Interfaces;
using MelvaBex.OnvioClientInterface.Repositories.Interfaces;

namespace MelvaBex.OnvioClientInterface.Domain.Components
{
	public class WorkflowEnvironment
    {
		#region Constructors
		public WorkflowEnvironment(
            ISecuritySessionBindingV1Repository securitySessionBindingV1Repository,
            ICoreClientV3Repository coreClientV3Repository,
            ICoreContactRepository coreContactRepository,
            ICoreContactRelationshipV3Repository coreContactRelationshipV3Repository,
            IProfilesRegistrationV1Repository profilesRegistrationV1Repository,
            ICoreResourceCheckRepository coreResourceCheckRepository,
            ICoreNationalIdentityRepository coreNationalIdentityRepository,
            ISettingsProvider settingsProvider,
            IDefaultDtoValues defaultDtoValues,
            IStorageProjectV1Repository storageProjectV1Repository,
            IStorageProjectsPermissionsV1Repository storageProjectsPermissionsV1Repository,
            IStorageDocumentV1Repository storageDocumentV1Repository
            )
        {
            // The checks run in parameter order and each one names its parameter, so when several
            // arguments are null only the first one in this order is reported.
            if(securitySessionBindingV1Repository == null)
                throw new ArgumentNullException("securitySessionBindingV1Repository");

            if (coreClientV3Repository == null)
				throw new ArgumentNullException("coreClientV3Repository");

			if (coreContactRepository == null)
				throw new ArgumentNullException("coreContactRepository");

            if(coreContactRelationshipV3Repository == null)
                throw new ArgumentNullException("coreContactRelationshipV3Repository");

            if (profilesRegistrationV1Repository == null)
                throw new ArgumentNullException("profilesRegistrationV1Repository");

            if (coreResourceCheckRepository == null)
                throw new ArgumentNullException("coreResourceCheckRepository");

            if (coreNationalIdentityRepository == null)
                throw new ArgumentNullException("coreNationalIdentityRepository");

            if (settingsProvider == null)
				throw new ArgumentNullException("settingsProvider");

            if(defaultDtoValues == null)
                throw new ArgumentNullException("defaultDtoValues");

            if(storageProjectV1Repository == null)
                throw new ArgumentNullException("storageProjectV1Repository");

            if(storageProjectsPermissionsV1Repository == null)
                throw new ArgumentNullException("storageProjectsPermissionsV1Repository");

            if(storageDocumentV1Repository == null)
                throw new ArgumentNullException("storageDocumentV1Repository");

            // No property is set until every argument has passed its check.
            SecuritySessionBindingV1Repository = securitySessionBindingV1Repository;
            CoreClientV3Repository = coreClientV3Repository;
            CoreContactRepository = coreContactRepository;
            CoreContactRelationshipV3Repository = coreContactRelationshipV3Repository;
            ProfilesRegistrationV1Repository = profilesRegistrationV1Repository;
            CoreResourceCheckRepository = coreResourceCheckRepository;
            CoreNationalIdentityRepository = coreNationalIdentityRepository;
            SettingsProvider = settingsProvider;
            DefaultDtoValues = defaultDtoValues;
            StorageProjectV1Repository = storageProjectV1Repository;
            StorageProjectsPermissionsV1Repository = storageProjectsPermissionsV1Repository;
            StorageDocumentV1Repository = storageDocumentV1Repository;
        }
		#endregion

		#region Instance Properties
        /// <summary>
        /// These are plain auto-properties, so any code holding this instance sees a replacement
        /// made through a setter.
        /// </summary>
        public ICoreNationalIdentityRepository CoreNationalIdentityRepository { get; set; }
        public ISecuritySessionBindingV1Repository SecuritySessionBindingV1Repository { get; set; }
        public ICoreClientV3Repository CoreClientV3Repository { get; set; }
		public ICoreContactRepository CoreContactRepository { get; set; }
        public ICoreContactRelationshipV3Repository CoreContactRelationshipV3Repository { get; set; }
        public IProfilesRegistrationV1Repository ProfilesRegistrationV1Repository { get; set; }
        public ICoreResourceCheckRepository CoreResourceCheckRepository { get; set; }
		public ISettingsProvider SettingsProvider { get; set; }
		/// <summary>
		/// Its methods overwrite DTO fields in place, so values taken from input data must be
		/// applied after its calls, not before.
		/// </summary>
		public IDefaultDtoValues DefaultDtoValues { get; set; }
        /// <summary>
        /// The three storage repositories are required like the others, and none of the twelve
        /// dependencies is optional.
        /// </summary>
        public IStorageProjectV1Repository StorageProjectV1Repository { get; set; }
        public IStorageProjectsPermissionsV1Repository StorageProjectsPermissionsV1Repository { get; set; }
        public IStorageDocumentV1Repository StorageDocumentV1Repository { get; set; }
		#endregion
	}
}
