namespace CymeDex.HelperClasses
{
    /// <summary>
    /// Names of the certificate schemas: 1 a key file (.pfx), 2 a token, 3 the web service; 0 none.
    /// </summary>
    public static class CertificateSchemaUtil
    {
        public static string GetCertificateSchemaDescription(int schemaId)
        {
            switch (schemaId)
            {
                case 1:
                    return "File";
                case 2:
                    return "Token";
                case 3:
                    return "WebService";
                default:
                    return "None";
            }
        }
    }
}
