/*
 * Drives one OnvioDms session. The facade is built from the server setting and a token store, the
 * credentials are tried, and the client creations and the upload then run under that sign-in. The
 * client codes share a time suffix, so the upload finds the individual client created a moment
 * before.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Text;
using MelvaBex.OnvioClientInterface.Domain.Facades;
using MelvaBex.OnvioClientInterface.Domain.Models.CreateIndividualClient;
using MelvaBex.OnvioClientInterface.Domain.Models.CreateOrganizationClient;
using MelvaBex.OnvioClientInterface.Domain.Models.UploadDocument;
using MelvaBex.SambaClientInterface;

namespace Examples
{
    /// <summary>
    /// onvio [user] [password]: signs in (a seeded user by default) against the server named by
    /// SambaServer, creates an individual and an organisation client and uploads a file for the first.
    /// </summary>
    static class OnvioExample
    {
        public static void Run(string[] args)
        {
            var user = args.Length > 0 ? args[0] : "employer@example.com";
            var password = args.Length > 1 ? args[1] : "Employer-1";
            var tokens = new SambaTokenStorage();
            var settings = new SambaSettingsProvider(ConfigurationManager.AppSettings["SambaServer"]);
            var dms = OnvioDms.CreateInstance(user, () => password, settings, tokens);

            dms.TryCredentials();
            // The token store is read after TryCredentials and must hold a long token by then.
            // Substring throws if that token has fewer than 8 characters.
            Console.WriteLine("Signed in as " + user + ", long token " + tokens.LongToken.Substring(0, 8) + "...");

            // At 14:05:09 the suffix is 140509, giving the client codes IND140509 and ORG140509. A
            // run at the same second on another day reuses those codes.
            var suffix = DateTime.Now.ToString("HHmmss");
            dms.CreateIndividualClient(new CreateIndividualClientModelV2
            {
                ClientCode = "IND" + suffix, ContactFirstName = "Ana", ContactLastName = "Lopez", ContactEmailAddress = "ana.lopez@example.com",
                Kind = "AR-CUIL", Identity = "20-12345678-6", UpdateClientIfExists = true,
                ContactAddresses = new List<CreateIndividualClientContactAddressModelV1> { new CreateIndividualClientContactAddressModelV1
                    { AddressType = "HOME", AddressLine1 = "San Martin 100", AddressLine2 = "Piso 2", City = "Rosario", StateProvince = "Santa Fe", PostalCode = "2000", Country = "AR", IsPrimary = true } },
            });
            Console.WriteLine("Individual client IND" + suffix + " created");

            dms.CreateOrganizationClient(new CreateOrganizationClientModelV2
            {
                ClientName = "Lopez Hnos SA", ClientCode = "ORG" + suffix, ContactFirstName = "Juan", ContactLastName = "Lopez", ContactEmailAddress = "juan.lopez@example.com",
                Kind = "AR-CUIT", Identity = "30-71234567-1", UpdateClientIfExists = true,
                ContactAddresses = new List<CreateOrganizationClientContactAddressModelV1> { new CreateOrganizationClientContactAddressModelV1
                    { AddressType = "BUSINESS", AddressLine1 = "Cordoba 200", AddressLine2 = "Oficina 3", City = "Rosario", StateProvince = "Santa Fe", PostalCode = "2000", Country = "AR", IsPrimary = true } },
            });
            Console.WriteLine("Organisation client ORG" + suffix + " created with its preferred contact");

            using (var file = new MemoryStream(Encoding.UTF8.GetBytes("%PDF-1.4 example payslip")))
            {
                // The upload targets the individual client through the same ClientCode. The stream
                // is disposed when the using block ends, so UploadDocument must finish reading it
                // before it returns.
                dms.UploadDocument(new UploadDocumentModelV1
                {
                    ClientCode = "IND" + suffix, SourceStream = file, SourceFileName = "payslip-" + suffix + ".pdf", SourceContentType = "application/pdf", OverrideIfExists = true,
                });
            }
            Console.WriteLine("Uploaded payslip-" + suffix + ".pdf to the folder of IND" + suffix);
        }
    }
}
