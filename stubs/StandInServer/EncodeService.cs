// Stand-in server: the Encode certificate-authority SOAP service at /wsEncode (SOAP 1.1, document/literal,
// wrapped; SOAPAction = namespace + operation). A stand-in written here, not the real service: subscription
// requests are kept in memory, request certificates are signed with a key made at first use, and the
// lookup lists come from the "encode" section of seed.json.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities.Encoders;
using Org.BouncyCastle.X509;

namespace StandInServer
{
    public class EncodeService : IService
    {
        private const string Ns = "urn:encode:wsEncode/";
        private const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";
        private const string Pending = "PENDIENTE", Issued = "EMITIDA", Renewed = "RENOVADA";

        /// <summary>A subscription request: what was sent, its subject and, once uploaded and signed, its certificate.</summary>
        private class Solicitud
        {
            public long Id, RenewalOf;
            public XElement Xml;
            public string Cuil, Cuit, Aplicacion, Clase, Estado = Pending, Pago;
            public bool Pagada;
            public List<KeyValuePair<string, string>> Dn;
            public X509Certificate Certificate;
        }

        private class Store
        {
            public readonly List<Solicitud> Solicitudes = new List<Solicitud>();
            public long NextId = 1000, NextPago = 500000;
            public AsymmetricCipherKeyPair CaKey;
        }

        private static readonly X509Name CaName = new X509Name("C=AR, O=Stand-in Encode, CN=Stand-in Encode CA");

        private State state;

        private Store Data => state.Bag<Store>("encode");

        private JObject Seed => State.Get(state.Seed, "encode") as JObject ?? new JObject();

        public void Register(Server server)
        {
            state = server.State;
            server.Map("POST", "/wsEncode", Handle, auth: false);
        }

        private Response Handle(Request request)
        {
            XElement call;
            try
            {
                call = XDocument.Parse(request.Body).Root.Element(XName.Get("Body", SoapNs)).Elements().First();
            }
            catch (Exception)
            {
                return Fault("soap:Client", "The request is not a SOAP envelope.");
            }
            var action = (request.Header("SOAPAction") ?? "").Trim('"', ' ');
            var operation = action.StartsWith(Ns) ? action.Substring(Ns.Length) : call.Name.LocalName;
            var args = call.Elements().GroupBy(e => e.Name.LocalName)
                .ToDictionary(g => g.Key, g => g.First().Attributes().Any(a => a.Name.LocalName == "nil" && a.Value == "true") ? null : g.First().Value);
            string A(string name) => args.TryGetValue(name, out var value) ? value : null;

            object result;
            try
            {
                lock (Data)
                    result = Call(operation, A);
            }
            catch (Exception e)
            {
                return Fault("soap:Client", e.Message);
            }
            return Answer(operation, result);
        }

        private object Call(string operation, Func<string, string> a)
        {
            switch (operation)
            {
                case "enviarSolicitud": return EnviarSolicitud(a("xmlData"));
                case "obtenerDN": return DnTable(Find(a("requestId"), a("cuil"), a("cuit"), null) ?? throw new ArgumentException("Unknown request " + a("requestId")));
                case "subirRequerimiento":
                    return Issue(Data.Solicitudes.LastOrDefault(s => s.Cuil == a("cuil") && s.Cuit == a("cuit") && s.Aplicacion == a("idSindicato") && s.Estado == Pending),
                        a("request"), a("profileType"));
                case "DescargarCertificadoMovil":
                    var issued = Find(a("idSolicitud"), a("cuil"), a("cuit"), a("idSindicato"))?.Certificate;
                    return issued == null ? "-7" : Pem(issued);
                case "renovarCertificado": return Renew(a("fingerPrint"), a("cuit"), a("cuil"));
                case "subirRequerimientoRenovacion":
                    var renewal = Find(a("idSolicitudNueva"), a("cuil"), a("cuit"), a("idSindicato"));
                    var table = Issue(renewal?.RenewalOf > 0 && renewal.Estado == Pending ? renewal : null, a("requerimiento"), a("clasePerfil"));
                    if ((string)table.Rows[0]["codigo"] == "0")
                        Data.Solicitudes.First(s => s.Id == renewal.RenewalOf).Estado = Renewed;
                    return table;
                case "cuitVigente": return Data.Solicitudes.Any(s => s.Cuit == a("cuit") && s.Aplicacion == a("organizacionId") && s.Estado == Issued && Current(s)) ? "1" : "0";
                case "razonVigente": return Data.Solicitudes.Any(s => string.Equals(Company(s, "razon"), a("razon")?.Trim(), StringComparison.OrdinalIgnoreCase) && s.Estado == Issued && Current(s)) ? "1" : "0";
                case "generarPago":
                    var toPay = Find(a("data"), null, null, null);
                    if (toPay == null)
                        return "-7";
                    return toPay.Pago ?? (toPay.Pago = (Data.NextPago++).ToString());
                case "pagarOnline":
                    var paying = Find(a("solicitudId"), null, null, null);
                    if (paying == null)
                        return "-7";
                    if (paying.Pago == null)
                        return "-2";
                    paying.Pagada = true;
                    return "1";
                case "GetListAutorizationForUser":
                    return !SignedIn(a) ? "-1" : Tabla(Data.Solicitudes.Where(s => s.Cuit == a("cuit") && s.Estado == Issued).Select(s => Fila(s.Id, DnText(s))));
                case "obtenerListaIdsSolicitudes":
                    return !SignedIn(a) ? "-1" : Tabla(Data.Solicitudes.Where(s => s.Cuit == a("cuit")).Select(s => Fila(s.Id, s.Estado)));
                case "obtenerSolicitudPorId":
                    if (!SignedIn(a))
                        return "-1";
                    var found = Find(a("idSolicitud"), null, null, null);
                    return found == null ? "-7" : new XElement("solicitud", new XAttribute("id", found.Id), new XAttribute("estado", found.Estado),
                        new XAttribute("pagada", found.Pagada), found.Xml).ToString(SaveOptions.DisableFormatting);
                case "obtenerClienteEmpresa": return ClienteEmpresa(a("sqlQuery"));
                case "obtenerActividadesAfip": return Lista("actividades");
                case "obtenerARS": return Lista("ars");
                case "obtenerCargos": return Lista("cargos");
                case "obtenerCondicionesIVA": return Lista("condicionesIva");
                case "obtenerPaises": return Lista("paises");
                case "obtenerProveedoresCriptograficos": return Lista("proveedores");
                case "obtenerSexos": return Lista("sexos");
                case "obtenerTiposDocumento": return Lista("tiposDocumento");
                case "obtenerTiposEmpresa": return Lista("tiposEmpresa");
                case "obtenerProvincias": return Lista("provincias", a("paisId"));
                case "obtenerLocalidades": return Lista("localidades", a("provinciaId"));
                default: throw new ArgumentException("Unknown operation " + operation);
            }
        }

        /// <summary>
        /// Stores a valid subscription under a new id; otherwise the code its data calls for: -7 not a subscription,
        /// -5 company, -6 subscriber, -19 certificate attributes (class, cryptographic provider).
        /// </summary>
        private string EnviarSolicitud(string xmlData)
        {
            XElement root;
            try
            {
                root = XElement.Parse(xmlData ?? "");
            }
            catch (XmlException)
            {
                return Respuesta(null, null, "-7");
            }
            XElement empresa = root.Element("empresa"), suscriptor = root.Element("suscriptor");
            if (root.Name.LocalName != "Suscripcion" || empresa == null || suscriptor == null)
                return Respuesta(root, null, "-7");
            string E(string name) => ((string)empresa.Element(name) ?? "").Trim();
            string S(string name) => ((string)suscriptor.Element(name) ?? "").Trim();

            var companyOk = Regex.IsMatch(E("cuit"), @"^\d{11}$") && E("razon") != "" && E("mail").Contains("@")
                && Values("aplicaciones").Contains(E("idorganizacion"))
                && InList("paises", E("idpais")) && InList("provincias", E("idprovincia"), E("idpais"))
                && InList("localidades", E("idlocalidad"), E("idprovincia"))
                && InList("condicionesIva", E("idcondicioniva")) && InList("tiposEmpresa", E("idtipoempresa"));
            if (!companyOk)
                return Respuesta(root, null, "-5");
            var cuil = S("cuil");
            var subscriberOk = Regex.IsMatch(cuil, @"^\d{11}$") && S("apellido") != "" && S("nombre") != "" && S("mail").Contains("@")
                && Described("tiposDocumento", S("tipodocumento")) && Described("sexos", S("sexo"))
                && (S("tipodocumento") != "DNI" || long.TryParse(S("numerodocumento"), out var dni) && dni == long.Parse(cuil.Substring(2, 8)))
                && InList("cargos", S("cargo")) && InList("ars", S("ar"));
            if (!subscriberOk)
                return Respuesta(root, null, "-6");
            if (!Values("clasesCertificado").Contains(S("claseCertificadoFD")) || !Described("proveedores", S("proveedor")))
                return Respuesta(root, null, "-19");

            var country = List("paises").First(r => (string)r[0] == E("idpais"));
            var solicitud = new Solicitud
            {
                Id = Data.NextId++, Xml = root, Cuil = cuil, Cuit = E("cuit"), Aplicacion = E("idorganizacion"), Clase = S("claseCertificadoFD"),
                Dn = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("C", (string)country[2]),
                    new KeyValuePair<string, string>("O", E("razon")),
                    new KeyValuePair<string, string>("CN", (S("apellido") + " " + S("nombre")).ToUpperInvariant()),
                    new KeyValuePair<string, string>("SERIALNUMBER", "CUIL " + cuil),
                },
            };
            Data.Solicitudes.Add(solicitud);
            return Respuesta(root, solicitud, solicitud.Id.ToString());
        }

        private static string Respuesta(XElement root, Solicitud solicitud, string code)
        {
            string Value(string section, string name) => (string)root?.Element(section)?.Element(name);
            return new XElement("Respuesta",
                new XElement("cuil", Value("suscriptor", "cuil")), new XElement("cuit", Value("empresa", "cuit")),
                new XElement("idaplicacion", Value("empresa", "idorganizacion")), new XElement("ClaseCert", solicitud?.Clase ?? Value("suscriptor", "claseCertificadoFD")),
                new XElement("respuesta", code)).ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>The request's distinguished name, one row per attribute in encoding order (country first).</summary>
        private static DataTable DnTable(Solicitud solicitud)
        {
            var table = new DataTable("DN");
            table.Columns.Add("atributo");
            table.Columns.Add("valor");
            foreach (var part in solicitud.Dn)
                table.Rows.Add(part.Key, part.Value);
            return table;
        }

        private static X509Name DnName(Solicitud solicitud) =>
            new X509Name(solicitud.Dn.Select(p => (DerObjectIdentifier)X509Name.DefaultLookup[p.Key.ToLowerInvariant()]).ToList(), solicitud.Dn.Select(p => p.Value).ToList());

        private static string DnText(Solicitud solicitud) => DnName(solicitud).ToString();

        /// <summary>
        /// Signs the uploaded PKCS#10 request of a pending request into its certificate. The result row's codigo:
        /// 0 issued, -7 no such pending request, -19 the request is unreadable, badly signed, for another subject or class.
        /// </summary>
        private DataTable Issue(Solicitud solicitud, string pem, string profileType)
        {
            var table = new DataTable("Resultado");
            table.Columns.Add("idsolicitud");
            table.Columns.Add("codigo");
            table.Columns.Add("descripcion");
            if (solicitud == null)
            {
                table.Rows.Add("", "-7", "No pending request");
                return table;
            }
            Pkcs10CertificationRequest csr = null;
            try
            {
                csr = new PemReader(new StringReader(pem ?? "")).ReadObject() as Pkcs10CertificationRequest;
            }
            catch (Exception)
            {
            }
            if (csr == null || !csr.Verify() || !csr.GetCertificationRequestInfo().Subject.Equivalent(DnName(solicitud), true) || profileType != solicitud.Clase)
            {
                table.Rows.Add(solicitud.Id.ToString(), "-19", "The certificate request does not match the request's subject, class or key");
                return table;
            }

            if (Data.CaKey == null)
            {
                var keys = new RsaKeyPairGenerator();
                keys.Init(new KeyGenerationParameters(new SecureRandom(), 2048));
                Data.CaKey = keys.GenerateKeyPair();
            }
            var generator = new X509V3CertificateGenerator();
            generator.SetSerialNumber(BigInteger.ValueOf(solicitud.Id).ShiftLeft(32).Add(BigInteger.ValueOf(DateTime.UtcNow.Ticks & 0x7fffffff)));
            generator.SetIssuerDN(CaName);
            generator.SetSubjectDN(csr.GetCertificationRequestInfo().Subject);
            generator.SetPublicKey(csr.GetPublicKey());
            generator.SetNotBefore(DateTime.UtcNow.AddMinutes(-5));
            generator.SetNotAfter(DateTime.UtcNow.AddYears(2));
            generator.AddExtension(X509Extensions.BasicConstraints, true, new BasicConstraints(false));
            generator.AddExtension(X509Extensions.KeyUsage, true, new KeyUsage(KeyUsage.DigitalSignature | KeyUsage.NonRepudiation | KeyUsage.KeyEncipherment));
            solicitud.Certificate = generator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", Data.CaKey.Private));
            solicitud.Estado = Issued;
            table.Rows.Add(solicitud.Id.ToString(), "0", "Certificate issued");
            return table;
        }

        /// <summary>A new pending request for the subject of the issued certificate with that SHA-1 thumbprint; -7 when none.</summary>
        private string Renew(string fingerPrint, string cuit, string cuil)
        {
            var thumbprint = Regex.Replace(fingerPrint ?? "", "[^0-9A-Fa-f]", "").ToUpperInvariant();
            var old = Data.Solicitudes.FirstOrDefault(s => s.Cuit == cuit && s.Cuil == cuil && s.Estado == Issued
                && Hex.ToHexString(DigestUtilities.CalculateDigest("SHA1", s.Certificate.GetEncoded())).ToUpperInvariant() == thumbprint);
            if (old == null)
                return "-7";
            var renewal = new Solicitud { Id = Data.NextId++, RenewalOf = old.Id, Xml = old.Xml, Cuil = old.Cuil, Cuit = old.Cuit, Aplicacion = old.Aplicacion, Clase = old.Clase, Dn = old.Dn };
            Data.Solicitudes.Add(renewal);
            return renewal.Id.ToString();
        }

        private Solicitud Find(string id, string cuil, string cuit, string aplicacion) =>
            Data.Solicitudes.FirstOrDefault(s => s.Id.ToString() == id?.Trim() && (cuil == null || s.Cuil == cuil) && (cuit == null || s.Cuit == cuit)
                && (aplicacion == null || s.Aplicacion == aplicacion));

        private static bool Current(Solicitud solicitud) => solicitud.Certificate.NotAfter > DateTime.UtcNow;

        private static string Company(Solicitud solicitud, string name) => ((string)solicitud.Xml.Element("empresa")?.Element(name))?.Trim();

        /// <summary>A seeded user with that password whose live session token is given.</summary>
        private bool SignedIn(Func<string, string> a)
        {
            var user = state.FindUser(a("logInName"));
            return user != null && State.Str(user, "password") == a("clave") && state.FindSession("UDSLongToken " + a("token"))?.User == user;
        }

        /// <summary>
        /// SELECT columns|* FROM ClienteEmpresa [WHERE column = 'value' [AND ...]] over the companies of the stored
        /// requests (columns: the empresa elements); -2 for anything else.
        /// </summary>
        private string ClienteEmpresa(string sql)
        {
            var query = Regex.Match(sql ?? "", @"^\s*select\s+(?<columns>.+?)\s+from\s+clienteempresa(\s+where\s+(?<where>.+?))?\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (!query.Success)
                return "-2";
            var conditions = new List<Match>();
            if (query.Groups["where"].Success)
                foreach (var condition in Regex.Split(query.Groups["where"].Value, @"\s+and\s+", RegexOptions.IgnoreCase))
                {
                    var match = Regex.Match(condition, @"^\s*(?<column>\w+)\s*=\s*('(?<value>[^']*)'|(?<value>-?\d+))\s*$");
                    if (!match.Success)
                        return "-2";
                    conditions.Add(match);
                }
            var columns = query.Groups["columns"].Value.Trim() == "*" ? null : query.Groups["columns"].Value.Split(',').Select(c => c.Trim().ToLowerInvariant()).ToList();
            var companies = Data.Solicitudes.Select(s => s.Xml.Element("empresa")).Reverse().GroupBy(e => ((string)e.Element("cuit"))?.Trim()).Select(g => g.First());
            var rows = companies
                .Where(e => conditions.All(c => string.Equals(((string)e.Element(c.Groups["column"].Value.ToLowerInvariant()))?.Trim(), c.Groups["value"].Value, StringComparison.OrdinalIgnoreCase)))
                .Select(e => new XElement("fila", e.Elements().Where(x => columns == null || columns.Contains(x.Name.LocalName)).Select(x => new XAttribute(x.Name.LocalName, x.Value))));
            return new XElement("tabla", rows).ToString(SaveOptions.DisableFormatting);
        }

        private IEnumerable<JArray> List(string name) => (Seed[name] as JArray ?? new JArray()).OfType<JArray>();

        private IEnumerable<string> Values(string name) => (Seed[name] as JArray ?? new JArray()).Select(v => (string)v);

        private bool InList(string name, string id, string parent = null) => List(name).Any(r => (string)r[0] == id && (parent == null || (string)r[2] == parent));

        private bool Described(string name, string text) => List(name).Any(r => string.Equals((string)r[1], text, StringComparison.OrdinalIgnoreCase));

        /// <summary>A lookup list as &lt;tabla&gt;&lt;fila id_registro="…" descripcion="…"/&gt;…&lt;/tabla&gt;, optionally of one parent's rows.</summary>
        private string Lista(string name, string parent = null) =>
            Tabla(List(name).Where(r => parent == null || (string)r[2] == parent?.Trim()).Select(r => Fila((long)r[0], (string)r[1])));

        private static XElement Fila(long id, string description) =>
            new XElement("fila", new XAttribute("id_registro", id), new XAttribute("descripcion", description));

        private static string Tabla(IEnumerable<XElement> rows) => new XElement("tabla", rows).ToString(SaveOptions.DisableFormatting);

        private static string Pem(object value)
        {
            using (var text = new StringWriter())
            {
                new PemWriter(text).WriteObject(value);
                return text.ToString();
            }
        }

        /// <summary>The operation's wrapped response; a DataTable travels as XmlSerializer writes it (schema and diffgram).</summary>
        private static Response Answer(string operation, object result)
        {
            var stream = new MemoryStream();
            using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
            {
                writer.WriteStartElement("soap", "Envelope", SoapNs);
                writer.WriteStartElement("soap", "Body", SoapNs);
                writer.WriteStartElement(operation + "Response", Ns);
                if (result is DataTable table)
                    new XmlSerializer(typeof(DataTable), new XmlRootAttribute(operation + "Result") { Namespace = Ns }).Serialize(writer, table);
                else
                    writer.WriteElementString(operation + "Result", Ns, (string)result);
                writer.WriteEndDocument();
            }
            return Response.Bytes(stream.ToArray(), "text/xml; charset=utf-8");
        }

        private static Response Fault(string code, string message)
        {
            var body = new XElement(XName.Get("Envelope", SoapNs), new XAttribute(XNamespace.Xmlns + "soap", SoapNs),
                new XElement(XName.Get("Body", SoapNs), new XElement(XName.Get("Fault", SoapNs),
                    new XElement("faultcode", code), new XElement("faultstring", message))));
            var response = Response.Text(new XDeclaration("1.0", "utf-8", null) + body.ToString(SaveOptions.DisableFormatting), "text/xml; charset=utf-8", 500);
            return response;
        }
    }
}
