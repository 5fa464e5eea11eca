/*
 * A published item: an id, a title and a map of named data values.
 */
using System.Collections.Generic;

namespace Encode.PayslipsAPI
{
    public class PublishItemV1Dto
    {
        public string id { get; set; }
        public string title { get; set; }
        public Dictionary<string, object> data { get; set; }
    }
}
