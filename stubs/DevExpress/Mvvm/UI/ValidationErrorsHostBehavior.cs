// Stand-in for DevExpress.Mvvm.UI's ValidationErrorsHostBehavior, BooleanNegationConverter and OpenFileDialogService (DevExpress WPF); not the real library: finds validation errors, negates a bool, opens the WinForms file dialog.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using DevExpress.Mvvm.UI.Interactivity;

namespace DevExpress.Mvvm.UI
{
    /// <summary>HasErrors is true while a binding of the element or of one of its children has a validation error.</summary>
    public class ValidationErrorsHostBehavior : Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty HasErrorsProperty = DependencyProperty.Register(nameof(HasErrors), typeof(bool), typeof(ValidationErrorsHostBehavior));

        public bool HasErrors
        {
            get => (bool)GetValue(HasErrorsProperty);
            set => SetValue(HasErrorsProperty, value);
        }

        protected override void OnAttached()
        {
            if (AssociatedObject != null)
                AssociatedObject.LayoutUpdated += OnLayoutUpdated;
        }

        protected override void OnDetaching()
        {
            if (AssociatedObject != null)
                AssociatedObject.LayoutUpdated -= OnLayoutUpdated;
        }

        /// <summary>An error shows as an adorner, so every change of errors passes a layout update.</summary>
        private void OnLayoutUpdated(object sender, EventArgs e)
        {
            HasErrors = HasError(AssociatedObject);
        }

        private static bool HasError(DependencyObject element)
        {
            if (Validation.GetHasError(element))
                return true;
            foreach (object child in LogicalTreeHelper.GetChildren(element))
            {
                if (child is DependencyObject dependencyObject && HasError(dependencyObject))
                    return true;
            }
            return false;
        }
    }

    public class BooleanNegationConverter : MarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);

        public override object ProvideValue(IServiceProvider serviceProvider) => this;
    }

    /// <summary>Asks for a file with the WinForms open dialog; FileOk is raised by that dialog.</summary>
    public class OpenFileDialogService
    {
        public string Filter { get; set; }

        public event CancelEventHandler FileOk;

        public bool ShowDialog()
        {
            using (var dialog = new System.Windows.Forms.OpenFileDialog { Filter = Filter })
            {
                dialog.FileOk += (s, e) => FileOk?.Invoke(s, e);
                return dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK;
            }
        }
    }
}
