namespace RecibosLink.HelperClasses
{
    /// <summary>The company's sign settings, with the signed-in employee's identity copied on.</summary>
    public class EmployerSettingsDto
    {
        public string Code { get; set; }
        public string CompanyId { get; set; }
        public string Name { get; set; }
        public string Lang { get; set; }
        public PrimaryContactDto PrimaryContactExpanded { get; set; }
        public string CompanySignerNationalId { get; set; }
        public string CompanySignerName { get; set; }
        public string CompanySignerReason { get; set; }
    }
}
