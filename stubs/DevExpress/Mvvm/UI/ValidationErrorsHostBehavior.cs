// Stand-in for DevExpress.Mvvm.UI's ValidationErrorsHostBehavior, BooleanNegationConverter and OpenFileDialogService (DevExpress WPF); not the real library: counts validation errors, negates a bool, opens the WinForms file dialog.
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
    /// <summary>HasErrors is true while a binding inside the element reports a validation error.</summary>
    public class ValidationErrorsHostBehavior : Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty HasErrorsProperty = DependencyProperty.Register(nameof(HasErrors), typeof(bool), typeof(ValidationErrorsHostBehavior));

        private int errorCount;

        public bool HasErrors
        {
            get => (bool)GetValue(HasErrorsProperty);
            set => SetValue(HasErrorsProperty, value);
        }

        protected override void OnAttached()
        {
            (AssociatedObject as UIElement)?.AddHandler(Validation.ErrorEvent, new EventHandler<ValidationErrorEventArgs>(OnValidationError), true);
        }

        protected override void OnDetaching()
        {
            (AssociatedObject as UIElement)?.RemoveHandler(Validation.ErrorEvent, new EventHandler<ValidationErrorEventArgs>(OnValidationError));
        }

        private void OnValidationError(object sender, ValidationErrorEventArgs e)
        {
            errorCount += e.Action == ValidationErrorEventAction.Added ? 1 : -1;
            HasErrors = errorCount > 0;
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
