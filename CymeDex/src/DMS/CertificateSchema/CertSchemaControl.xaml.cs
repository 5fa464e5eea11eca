using System.Windows.Controls;
using CymeDex.HelperClasses;

namespace CymeDex.DMS.CertificateSchema
{
    /// <summary>
    /// Lists the certificate schemas; Submit executes the view model's SubmitCommand with the
    /// chosen schema id as numeric text, Cancel its CancelCommand.
    /// </summary>
    public partial class CertSchemaControl : UserControl
    {
        public CertSchemaControl()
        {
            InitializeComponent();
            for (var schemaId = 1; schemaId <= 3; schemaId++)
                lst_Schemas.Items.Add(new ListBoxItem { Content = CertificateSchemaUtil.GetCertificateSchemaDescription(schemaId), Tag = schemaId.ToString() });
            lst_Schemas.SelectedIndex = 0;
            btn_Submit.Content = Properties.Resources.Submit;
            btn_Cancel.Content = Properties.Resources.Cancel;
        }
    }
}
