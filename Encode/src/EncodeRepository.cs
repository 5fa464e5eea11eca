/*
 * Exposes calls on a wsEncode instance behind IEncodeRepository. Each public method runs guard
 * checks on its arguments and then forwards them unchanged to one wsEncode method. It returns that
 * method's string or DataTable as is, with no caching or conversion. Both constructors install a
 * certificate validation callback on the static ServicePointManager, which is process-wide, so the
 * most recently constructed repository decides certificate acceptance for every HTTPS request the
 * process makes through ServicePointManager. Url reads and writes the address held by the wrapped
 * instance.
 */
using Utilities = MelvaBex.Bcl.Core.Utilities;
using Encode.mitalio;
using System.Data;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Encode
{
    public class EncodeRepository : IEncodeRepository
    {
        /// <summary>
        /// Set once in a constructor and never replaced; every forwarding method calls through it,
        /// and because it is public, callers can also reach the wrapped instance directly.
        /// </summary>
        public readonly wsEncode encodeReference;
        /// <summary>
        /// Pass-through to the wrapped instance's Url, so an assignment here redirects every later
        /// call; it yields null and drops the assignment when no reference is held.
        /// </summary>
        public string Url
        {
            get => this.encodeReference != null ? this.encodeReference.Url : null;
            set
            {
                if (this.encodeReference != null)
                {
                    this.encodeReference.Url = value;
                }
            }
        }
        private readonly string url = "ca.example";

        /// <summary>
        /// Creates a new wsEncode with its parameterless constructor; set Url afterwards to direct
        /// calls elsewhere.
        /// </summary>
        public EncodeRepository()
        {
            this.encodeReference = new wsEncode();
            // Replaces, rather than adds to, any callback already on ServicePointManager. The
            // delegate accepts a server certificate only when the platform reported no policy
            // errors, so a name mismatch, a chain error or a missing certificate rejects the
            // connection. The other constructor installs the same callback.
            System.Net.ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(
                    delegate (object sender, X509Certificate certificate, X509Chain chain,
                                SslPolicyErrors sslPolicyErrors)
                    {
                        return sslPolicyErrors == SslPolicyErrors.None;
                    });
        }

        /// <summary>
        /// Takes a caller-supplied instance; the not-null guard runs before the instance is stored,
        /// so the reference comes from the caller instead of a new wsEncode.
        /// </summary>
        public EncodeRepository(wsEncode encodeWebService)
        {
            Utilities.Guard.ArgumentNotNull(encodeWebService, "Encode Reference");
            this.encodeReference = encodeWebService;
            System.Net.ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(
                    delegate (object sender, X509Certificate certificate, X509Chain chain,
                                SslPolicyErrors sslPolicyErrors)
                    {
                        return sslPolicyErrors == SslPolicyErrors.None;
                    });
        }

        /// <summary>
        /// Forwards raw XML text; the string returned is whatever enviarSolicitud returns, with no
        /// parsing here.
        /// </summary>
        public string SendRequest(string xmlData)
        {
            Utilities.Guard.ArgumentNotNullOrWhiteSpace(xmlData, "XmlData");
            return this.encodeReference.enviarSolicitud(xmlData);
        }

        /// <summary>
        /// All three identifiers are guarded in parameter order before obtenerDN is called; the
        /// DataTable comes straight from the service.
        /// </summary>
        public DataTable GetDistinguishedName(string cuil, string cuit, string requestId)
        {
            Utilities.Guard.ArgumentNotNullOrWhiteSpace(cuil, nameof(cuil));
            Utilities.Guard.ArgumentNotNullOrWhiteSpace(cuit, nameof(cuit));
            Utilities.Guard.ArgumentNotNullOrWhiteSpace(requestId, nameof(requestId));
            return this.encodeReference.obtenerDN(cuil, cuit, requestId);
        }

        public DataTable UploadRequest(string cuil, string cuit, string idSindicato, string request, string profileType)
        {
            Utilities.Guard.ArgumentNotNullOrWhiteSpace(cuil, nameof(cuil));
            Utilities.Guard.ArgumentNotNullOrWhiteSpace(cuit, nameof(cuit));
            Utilities.Guard.ArgumentNotNullOrWhiteSpace(idSindicato, nameof(idSindicato));
            Utilities.Guard.ArgumentNotNullOrWhiteSpace(request, nameof(request));
            Utilities.Guard.ArgumentNotNullOrWhiteSpace(profileType, nameof(profileType));
            return this.encodeReference.subirRequerimiento(cuil, cuit, idSindicato, request, profileType);
        }

        public string GetMovilCertificate(string cuil, string cuit, string idSindicato, string idSolicitud)
        {
            Utilities.Guard.ArgumentNotNullOrWhiteSpace(cuil, nameof(cuil));
            Utilities.Guard.ArgumentNotNullOrWhiteSpace(cuit, nameof(cuit));
            Utilities.Guard.ArgumentNotNullOrWhiteSpace(idSindicato, nameof(idSindicato));
            Utilities.Guard.ArgumentNotNullOrWhiteSpace(idSolicitud, nameof(idSolicitud));
            return this.encodeReference.DescargarCertificadoMovil(cuil, cuit, idSindicato, idSolicitud);
        }

        /// <summary>
        /// Guards fingerPrint, then cuil, then cuit, which differs from the parameter order, but
        /// forwards in the declared order fingerPrint, cuit, cuil.
        /// </summary>
        public string RenewCertificate(string fingerPrint, string cuit, string cuil)
        {
            Utilities.Guard.ArgumentNotNullOrWhiteSpace(fingerPrint, nameof(fingerPrint));
            Utilities.Guard.ArgumentNotNullOrWhiteSpace(cuil, nameof(cuil));
            Utilities.Guard.ArgumentNotNullOrWhiteSpace(cuit, nameof(cuit));
            return this.encodeReference.renovarCertificado(fingerPrint, cuit, cuil);
        }

        /// <summary>
        /// Only cuil, cuit and idSindicato are guarded; requerimiento, clasePerfil and
        /// idSolicitudNueva are forwarded with no check, so null or blank values reach
        /// subirRequerimientoRenovacion as given.
        /// </summary>
        public DataTable UploadRequerimentsForRenew(string cuil, string cuit, string idSindicato, string requerimiento,
                                                    string clasePerfil, string idSolicitudNueva)
        {
            Utilities.Guard.ArgumentNotNullOrWhiteSpace(cuil, nameof(cuil));
            Utilities.Guard.ArgumentNotNullOrWhiteSpace(cuit, nameof(cuit));
            Utilities.Guard.ArgumentNotNullOrWhiteSpace(idSindicato, nameof(idSindicato));
            return this.encodeReference.subirRequerimientoRenovacion(cuil, cuit, idSindicato,
                                                                     requerimiento, clasePerfil, idSolicitudNueva);
        }

        public string CuitVigente(string cuit, string organizacionId)
        {
            Utilities.Guard.ArgumentNotNullOrWhiteSpace(cuit, nameof(cuit));
            Utilities.Guard.ArgumentNotNullOrWhiteSpace(organizacionId, nameof(organizacionId));
            return this.encodeReference.cuitVigente(cuit, organizacionId);
        }

        public string GenerarPago(string data)
        {
            Utilities.Guard.ArgumentNotNullOrWhiteSpace(data, nameof(data));
            return this.encodeReference.generarPago(data);
        }

        /// <summary>
        /// All four credentials, including the clave value, are guarded and forwarded in order; the
        /// result string is returned without interpretation.
        /// </summary>
        public string GetListAutorizationForUser(string logInName, string clave, string token,
                                                 string cuit)
        {
            Utilities.Guard.ArgumentNotNullOrWhiteSpace(logInName, nameof(logInName));
            Utilities.Guard.ArgumentNotNullOrWhiteSpace(clave, nameof(clave));
            Utilities.Guard.ArgumentNotNullOrWhiteSpace(token, nameof(token));
            Utilities.Guard.ArgumentNotNullOrWhiteSpace(cuit, nameof(cuit));
            return this.encodeReference.GetListAutorizationForUser(logInName, clave, token, cuit);
        }

        /// <summary>
        /// This and the other parameterless lookups below, such as ObtenerARS, ObtenerCargos and
        /// GetCountries, forward directly with nothing to validate.
        /// </summary>
        public string ObtenerActividadesAfip()
            => this.encodeReference.obtenerActividadesAfip();

        public string ObtenerARS() => this.encodeReference.obtenerARS();

        public string ObtenerCargos() => this.encodeReference.obtenerCargos();

        /// <summary>
        /// The query text is only checked for content; it is passed verbatim to
        /// obtenerClienteEmpresa with no escaping or rewriting in this class.
        /// </summary>
        public string ObtenerClienteEmpresa(string sqlQuery)
        {
            Utilities.Guard.ArgumentNotNullOrWhiteSpace(sqlQuery, nameof(sqlQuery));
            return this.encodeReference.obtenerClienteEmpresa(sqlQuery);
        }

        public string ObtenerCondicionesIVA() => this.encodeReference.obtenerCondicionesIVA();

        public string ObtenerListaIdsSolicitudes(string logInName, string clave, string token, string cuit)
        {
            Utilities.Guard.ArgumentNotNullOrWhiteSpace(logInName, nameof(logInName));
            Utilities.Guard.ArgumentNotNullOrWhiteSpace(clave, nameof(clave));
            Utilities.Guard.ArgumentNotNullOrWhiteSpace(token, nameof(token));
            Utilities.Guard.ArgumentNotNullOrWhiteSpace(cuit, nameof(cuit));
            return this.encodeReference.obtenerListaIdsSolicitudes(logInName, clave, token, cuit);
        }

        public string ObtenerLocalidades(string provinciaId)
        {
            Utilities.Guard.ArgumentNotNullOrWhiteSpace(provinciaId, nameof(provinciaId));
            return this.encodeReference.obtenerLocalidades(provinciaId);
        }

        /// <summary>
        /// Maps to obtenerPaises; the English name differs from the service call it wraps.
        /// </summary>
        public string GetCountries() => this.encodeReference.obtenerPaises();

        public string ObtenerProveedoresCriptograficos() => this.encodeReference.obtenerProveedoresCriptograficos();
        public string ObtenerProvincias(string paisId)
        {
            Utilities.Guard.ArgumentNotNullOrWhiteSpace(paisId, nameof(paisId));
            return this.encodeReference.obtenerProvincias(paisId);
        }

        public string ObtenerSexos() => this.encodeReference.obtenerSexos();

        /// <summary>
        /// idSolicitud arrives as a long and is passed through as a long; the three credential
        /// strings are guarded first.
        /// </summary>
        public string ObtenerSolicitudPorId(string logInName, string clave, string token, long idSolicitud)
        {
            Utilities.Guard.ArgumentNotNullOrWhiteSpace(logInName, nameof(logInName));
            Utilities.Guard.ArgumentNotNullOrWhiteSpace(clave, nameof(clave));
            Utilities.Guard.ArgumentNotNullOrWhiteSpace(token, nameof(token));
            Utilities.Guard.ArgumentNotNull(idSolicitud, nameof(idSolicitud));
            return this.encodeReference.obtenerSolicitudPorId(logInName, clave, token, idSolicitud);
        }

        public string ObtenerTiposDocumento() => this.encodeReference.obtenerTiposDocumento();

        public string ObtenerTiposEmpresa() => this.encodeReference.obtenerTiposEmpresa();

        /// <summary>
        /// Uses the not-null guard instead of the not-null-or-whitespace one used elsewhere, and
        /// reports the argument under the name idSolicitud rather than solicitudId.
        /// </summary>
        public string PagarOnline(string solicitudId)
        {
            Utilities.Guard.ArgumentNotNull(solicitudId, "idSolicitud");
            return this.encodeReference.pagarOnline(solicitudId);
        }

        public string RazonVigente(string razon)
        {
            Utilities.Guard.ArgumentNotNullOrWhiteSpace(razon, nameof(razon));
            return this.encodeReference.razonVigente(razon);
        }
    }
}
