/*
 * Deserializes a tabla root whose fila children fill the Elements array.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Encode.XmlRequestEntities
{
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false, ElementName = "tabla")]
    public class ElementsListDto
    {
        [XmlElement("fila")]
        public ElementDto[] Elements;

        /// <summary>
        /// Items builds a new list on each read, null if Elements is null; assigning null throws
        /// from ToArray.
        /// </summary>
        public List<ElementDto> Items {
            get {
                return this.Elements != null ? this.Elements.ToList() : null;    
            }
            set {
                this.Elements = value.ToArray(); 
            }
        }
    }
}
