namespace EvroTra.XRechnung.WPF.Model
{
    /// <summary>
    /// Asks whether the document of a contact entry is shown in the viewer.
    /// </summary>
    internal class ViewModelChooseViewer : WPFViewModel
    {
        public string Text
        {
            get => _text;
            set
            {
                _text = value;
                OnPropertyChanged("Text");
            }
        }
        private string _text;

        public void SetData(string displayContactEntry)
        {
            Text = "Möchten Sie das Dokument des Kontakteintrags \"" + displayContactEntry + "\" im Viewer öffnen?";
        }
    }
}
