namespace EvroTra.XRechnung.WPF.Model
{
    /// <summary>
    /// The PDF shown in the viewer: path of the rendered file.
    /// </summary>
    internal class PdfViewModel : WPFViewModel
    {
        public string DocumentSource
        {
            get => _documentSource;
            set
            {
                _documentSource = value;
                OnPropertyChanged("DocumentSource");
            }
        }
        private string _documentSource;
    }
}
