namespace Encode.PayslipsAPI
{
    /// <summary>
    /// The company's ids in the certificate authority's lists, as numeric texts.
    /// </summary>
    public class EncodeCompanyInformationV1Dto
    {
        public string OrganizationId { get; set; }
        public string VatConditionId { get; set; }
        public string CityId { get; set; }
        public string ProvinceId { get; set; }
        public string CompanyTypeId { get; set; }
        public string MainActivity { get; set; }
    }
}
