/*
 * Project description with name, product type, primary association, processing year, view paths,
 * container type, sharing state and timestamps, all under camelCase JSON keys; unlike
 * ProjectExistsProjectV1Dto, it has no id or author fields.
 */
namespace MelvaBex.OnvioClientInterface.Dtos
{
    using Newtonsoft.Json;

    public class ProjectV1Dto
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("productType")]
        public string ProductType { get; set; }

        [JsonProperty("primaryAssociationId")]
        public string PrimaryAssociationId { get; set; }

        [JsonProperty("primaryAssociationType")]
        public string PrimaryAssociationType { get; set; }

        /// <summary>
        /// An absent numeric key deserializes as 0 and an absent isShared as false, so these
        /// defaults look the same as values that were actually sent.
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

        /// <summary>
        /// Dates are kept as raw strings.
        /// </summary>
        [JsonProperty("createdDate")]
        public string CreatedDate { get; set; }

        [JsonProperty("modifiedDate")]
        public string ModifiedDate { get; set; }

        [JsonProperty("itemType")]
        public string ItemType { get; set; }
    }
}
