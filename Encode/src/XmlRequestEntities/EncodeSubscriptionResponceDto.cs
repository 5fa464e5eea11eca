/*
 * Holds the fields of a Respuesta root element; ClaseCert has no XmlElement attribute, so the
 * serializer maps it to an element named ClaseCert, case included.
 */
using System.Xml.Serialization;

namespace Encode.XmlRequestEntities
{
    [XmlRoot(ElementName = "Respuesta")]
    public class EncodeSubscriptionResponceDto
    {
        [XmlElement("cuil")]
        public string Cuil { get; set; }
        
        [XmlElement("cuit")]
        public string Cuit { get; set; }
        
        [XmlElement("idaplicacion")]
        public string IdAplicacion { get; set; }
        
        public string ClaseCert { get; set; }
        
        [XmlElement("respuesta")]
        public string Respuesta { get; set; }
    }
}
