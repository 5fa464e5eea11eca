/*
 * Calls the certificate authority's SOAP operations through SoapHttpClientProtocol.Invoke. Each
 * method packs its arguments into an object array, calls Invoke with the operation name, and casts
 * element 0 of the returned array to the declared type, either string or DataTable. The
 * constructor does nothing but set Url from configuration, so every call goes to whatever endpoint
 * that setting names. This part of the class holds no state beyond the two constants and the
 * protocol's own properties.
 */
using System.Configuration;
using System.Data;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

namespace Encode.mitalio
{
    /// <summary>
    /// SOAP client of the Encode certificate-authority web service (document/literal, wrapped).
    /// SOAPAction = <see cref="Namespace"/> + operation name; elements are named after the parameters.
    /// </summary>
    [WebServiceBinding(Name = "wsEncodeSoap", Namespace = Namespace)]
    public partial class wsEncode : SoapHttpClientProtocol
    {
        /// <summary>
        /// This value is the XML namespace of request and response elements and also the prefix of
        /// every SOAPAction. For example, Namespace + "obtenerDN" gives
        /// "urn:encode:wsEncode/obtenerDN", so changing this value changes every action the service
        /// receives.
        /// </summary>
        public const string Namespace = "urn:encode:wsEncode/";

        /// <summary>
        /// The appSettings key the constructor looks up, first through
        /// ConfigurationManager.AppSettings and then in the executable's own configuration file.
        /// </summary>
        private const string UrlSetting = "EncodeServiceUrl";

        /// <summary>The endpoint is the host's appSettings "EncodeServiceUrl"; without it, Url stays unset.</summary>
        public wsEncode()
        {
            // Under Mono, building a web-service client installs System.Web's configuration system, after
            // which ConfigurationManager.AppSettings no longer reads the host's file; the file is read directly then.
            var url = ConfigurationManager.AppSettings[UrlSetting]
                      ?? ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings[UrlSetting]?.Value;
            // Null and empty are both skipped, so with no setting a caller must assign Url itself
            // before any operation is invoked.
            if (!string.IsNullOrEmpty(url))
                this.Url = url;
        }

        /// <summary>
        /// xmlData is sent as a single text argument, so a request entity has to be turned into XML
        /// first, for example with Serializer.ObjectToStringXML.
        /// </summary>
        [SoapDocumentMethod(Namespace + "enviarSolicitud", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string enviarSolicitud(string xmlData) =>
            (string)this.Invoke("enviarSolicitud", new object[] { xmlData })[0];

        /// <summary>
        /// The reply is a DataTable; HelperMethods.DistiguishedNameDataTableToString reads such a
        /// table with column 0 as the attribute name and column 1 as its value.
        /// </summary>
        [SoapDocumentMethod(Namespace + "obtenerDN", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public DataTable obtenerDN(string cuil, string cuit, string requestId) =>
            (DataTable)this.Invoke("obtenerDN", new object[] { cuil, cuit, requestId })[0];

        /// <summary>
        /// Invoke maps the array by position onto the operation's elements (cuil, cuit,
        /// idSindicato, request, profileType), so reordering the array changes which element each
        /// value fills.
        /// </summary>
        [SoapDocumentMethod(Namespace + "subirRequerimiento", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public DataTable subirRequerimiento(string cuil, string cuit, string idSindicato, string request, string profileType) =>
            (DataTable)this.Invoke("subirRequerimiento", new object[] { cuil, cuit, idSindicato, request, profileType })[0];

        /// <summary>
        /// The capital D belongs to both the operation name and its SOAPAction; both must match the
        /// service's spelling exactly.
        /// </summary>
        [SoapDocumentMethod(Namespace + "DescargarCertificadoMovil", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string DescargarCertificadoMovil(string cuil, string cuit, string idSindicato, string idSolicitud) =>
            (string)this.Invoke("DescargarCertificadoMovil", new object[] { cuil, cuit, idSindicato, idSolicitud })[0];

        /// <summary>
        /// The argument order here is fingerPrint, cuit, cuil, with cuil last, unlike the
        /// cuil-first calls above; Invoke sends the values in exactly this order.
        /// </summary>
        [SoapDocumentMethod(Namespace + "renovarCertificado", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string renovarCertificado(string fingerPrint, string cuit, string cuil) =>
            (string)this.Invoke("renovarCertificado", new object[] { fingerPrint, cuit, cuil })[0];

        /// <summary>
        /// Takes the same first three arguments as subirRequerimiento, then the requirement, the
        /// profile class and the new request id, in that order.
        /// </summary>
        [SoapDocumentMethod(Namespace + "subirRequerimientoRenovacion", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public DataTable subirRequerimientoRenovacion(string cuil, string cuit, string idSindicato, string requerimiento, string clasePerfil, string idSolicitudNueva) =>
            (DataTable)this.Invoke("subirRequerimientoRenovacion", new object[] { cuil, cuit, idSindicato, requerimiento, clasePerfil, idSolicitudNueva })[0];

        /// <summary>
        /// Both checks return the service's reply as a plain string; nothing here parses or
        /// interprets it.
        /// </summary>
        [SoapDocumentMethod(Namespace + "cuitVigente", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string cuitVigente(string cuit, string organizacionId) =>
            (string)this.Invoke("cuitVigente", new object[] { cuit, organizacionId })[0];

        [SoapDocumentMethod(Namespace + "razonVigente", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string razonVigente(string razon) =>
            (string)this.Invoke("razonVigente", new object[] { razon })[0];

        /// <summary>
        /// generarPago passes its data text through unchanged and returns the reply string as is.
        /// </summary>
        [SoapDocumentMethod(Namespace + "generarPago", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string generarPago(string data) =>
            (string)this.Invoke("generarPago", new object[] { data })[0];

        [SoapDocumentMethod(Namespace + "pagarOnline", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string pagarOnline(string solicitudId) =>
            (string)this.Invoke("pagarOnline", new object[] { solicitudId })[0];

        /// <summary>
        /// The login name, clave and token travel as ordinary parameters inside the SOAP body.
        /// </summary>
        [SoapDocumentMethod(Namespace + "GetListAutorizationForUser", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string GetListAutorizationForUser(string logInName, string clave, string token, string cuit) =>
            (string)this.Invoke("GetListAutorizationForUser", new object[] { logInName, clave, token, cuit })[0];

        [SoapDocumentMethod(Namespace + "obtenerListaIdsSolicitudes", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string obtenerListaIdsSolicitudes(string logInName, string clave, string token, string cuit) =>
            (string)this.Invoke("obtenerListaIdsSolicitudes", new object[] { logInName, clave, token, cuit })[0];

        /// <summary>
        /// idSolicitud is a long, so XmlSerializer writes it as an integer element rather than as
        /// text.
        /// </summary>
        [SoapDocumentMethod(Namespace + "obtenerSolicitudPorId", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string obtenerSolicitudPorId(string logInName, string clave, string token, long idSolicitud) =>
            (string)this.Invoke("obtenerSolicitudPorId", new object[] { logInName, clave, token, idSolicitud })[0];

        /// <summary>
        /// Its single argument is sent as text, unchanged, and the reply comes back as a string.
        /// </summary>
        [SoapDocumentMethod(Namespace + "obtenerClienteEmpresa", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string obtenerClienteEmpresa(string sqlQuery) =>
            (string)this.Invoke("obtenerClienteEmpresa", new object[] { sqlQuery })[0];

        /// <summary>
        /// Lists are fetched by parent id: localities by province id here, and provinces by country
        /// id below.
        /// </summary>
        [SoapDocumentMethod(Namespace + "obtenerLocalidades", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string obtenerLocalidades(string provinciaId) =>
            (string)this.Invoke("obtenerLocalidades", new object[] { provinciaId })[0];

        [SoapDocumentMethod(Namespace + "obtenerProvincias", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string obtenerProvincias(string paisId) =>
            (string)this.Invoke("obtenerProvincias", new object[] { paisId })[0];

        /// <summary>
        /// Parameterless operations pass an empty argument array, so the wrapped request element
        /// has no children.
        /// </summary>
        [SoapDocumentMethod(Namespace + "obtenerActividadesAfip", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string obtenerActividadesAfip() => (string)this.Invoke("obtenerActividadesAfip", new object[0])[0];

        [SoapDocumentMethod(Namespace + "obtenerARS", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string obtenerARS() => (string)this.Invoke("obtenerARS", new object[0])[0];

        [SoapDocumentMethod(Namespace + "obtenerCargos", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string obtenerCargos() => (string)this.Invoke("obtenerCargos", new object[0])[0];

        [SoapDocumentMethod(Namespace + "obtenerCondicionesIVA", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string obtenerCondicionesIVA() => (string)this.Invoke("obtenerCondicionesIVA", new object[0])[0];

        [SoapDocumentMethod(Namespace + "obtenerPaises", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string obtenerPaises() => (string)this.Invoke("obtenerPaises", new object[0])[0];

        [SoapDocumentMethod(Namespace + "obtenerProveedoresCriptograficos", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string obtenerProveedoresCriptograficos() => (string)this.Invoke("obtenerProveedoresCriptograficos", new object[0])[0];

        [SoapDocumentMethod(Namespace + "obtenerSexos", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string obtenerSexos() => (string)this.Invoke("obtenerSexos", new object[0])[0];

        [SoapDocumentMethod(Namespace + "obtenerTiposDocumento", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string obtenerTiposDocumento() => (string)this.Invoke("obtenerTiposDocumento", new object[0])[0];

        [SoapDocumentMethod(Namespace + "obtenerTiposEmpresa", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string obtenerTiposEmpresa() => (string)this.Invoke("obtenerTiposEmpresa", new object[0])[0];
    }
}
