/*
 * Project record nested in a project-exists result: identity, primary association, processing
 * year, view paths, container and sharing details, and audit fields, all under camelCase JSON
 * keys.
 */
namespace MelvaBex.OnvioClientInterface.Dtos
{
    using MelvaBex.OnvioClientInterface.Dtos;
    using Newtonsoft.Json;

    public class ProjectExistsProjectV1Dto
    {
        [JsonProperty("productType")]
        public string ProductType { get; set; }

        [JsonProperty("primaryAssociationId")]
        public string PrimaryAssociationId { get; set; }

        [JsonProperty("primaryAssociationType")]
        public string PrimaryAssociationType { get; set; }

        [JsonProperty("primaryAssociationName")]
        public string PrimaryAssociationName { get; set; }

        /// <summary>
        /// ProcessingYear and ReadUserCount are plain ints, so an absent key leaves 0, which cannot
        /// be told apart from a zero that was actually sent.
        /// </summary>
        [JsonProperty("processingYear")]
        public int ProcessingYear { get; set; }

        [JsonProperty("staffCenterViewPath")]
        public string StaffCenterViewPath { get; set; }

        [JsonProperty("clientCenterViewPath")]
        public string ClientCenterViewPath { get; set; }

        [JsonProperty("containerType")]
        public string ContainerType { get; set; }

        [JsonProperty("readUserCount")]
        public int ReadUserCount { get; set; }

        [JsonProperty("isShared")]
        public bool IsShared { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Id, CreatedBy and ModifiedBy are the fields this type has beyond the set in
        /// ProjectV1Dto.
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// Dates stay as raw strings; nothing parses them, so their format is whatever the payload
        /// carries.
        /// </summary>
        [JsonProperty("createdDate")]
        public string CreatedDate { get; set; }

        /// <summary>
        /// CreatedBy and ModifiedBy nest UserInfoV1Dto objects and are null when their keys are
        /// missing.
        /// </summary>
        [JsonProperty("createdBy")]
        public UserInfoV1Dto CreatedBy { get; set; }

        [JsonProperty("modifiedDate")]
        public string ModifiedDate { get; set; }

        [JsonProperty("modifiedBy")]
        public UserInfoV1Dto ModifiedBy { get; set; }

        [JsonProperty("itemType")]
        public string ItemType { get; set; }
    }
}
