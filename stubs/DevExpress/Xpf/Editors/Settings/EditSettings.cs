// Stand-in for DevExpress.Xpf.Editors.Settings (DevExpress WPF); not the real library: the editor settings a filter operator carries.
namespace DevExpress.Xpf.Editors.Settings
{
    public abstract class BaseEditSettings
    {
    }

    public class TextEditSettings : BaseEditSettings
    {
        public MaskType MaskType { get; set; }

        /// <summary>.NET format of the mask, e.g. "D" for whole numbers.</summary>
        public string Mask { get; set; }

        public bool MaskUseAsDisplayFormat { get; set; }

        public string NullText { get; set; }
    }

    public class DateEditSettings : TextEditSettings
    {
    }

    public class CheckEditSettings : BaseEditSettings
    {
        public bool AllowNullInput { get; set; } = true;
    }
}
