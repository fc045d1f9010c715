/*
 * Holds one copy rule string for binding; SetViewModel assigns it through the property so bound
 * controls are notified.
 */
namespace EvroTra.XRechnung.WPF.Model.Additional
{
    internal class ViewModelCopyRule : WPFViewModel
    {
        public string CopyRule
        {
            get
            {
                return _CopyRule;
            }
            set
            {
                _CopyRule = value;
                OnPropertyChanged("CopyRule");
            }
        }

        public void SetViewModel(string copyrule)
        {
            this.CopyRule = copyrule;
        }

        /// <summary>
        /// Until SetViewModel or the setter runs, the rule reads as "Replace".
        /// </summary>
        private string _CopyRule = "Replace";
    }
}
