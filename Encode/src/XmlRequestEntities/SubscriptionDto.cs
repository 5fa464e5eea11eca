/*
 * Top-level Suscripcion document: its empresa and suscriptor elements are produced from the
 * CompanyDto and SubscriberDto it holds, both marked Required.
 */
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;

namespace Encode.XmlRequestEntities
{
    [MetadataType(typeof(SubscriptionDto))]
    [XmlRoot(ElementName = "Suscripcion")]
    public class SubscriptionDto
    {
        [Required]
        [XmlElement(ElementName = "empresa")]
        public CompanyDto Company { get; set; }

        [Required]
        [XmlElement(ElementName = "suscriptor")]
        public SubscriberDto Subscriber { get; set; }
    }
}
