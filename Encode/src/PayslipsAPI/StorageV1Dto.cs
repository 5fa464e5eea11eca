namespace Encode.PayslipsAPI
{
    /// <summary>
    /// A stored document's metadata; ModifiedDate is kept as the text received.
    /// </summary>
    public class StorageV1Dto
    {
        public StorageDataV1Dto Data { get; set; }
    }

    public class StorageDataV1Dto
    {
        public string ModifiedDate { get; set; }
    }
}
