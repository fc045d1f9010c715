// Stand-in for the DevExpress.Xpf.Editors editors (DevExpress WPF); not the real library: WPF controls with the value, list and button properties the add-on binds.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Data.Filtering;

namespace DevExpress.Xpf.Editors
{
    public delegate void EditValueChangedEventHandler(object sender, EditValueChangedEventArgs e);

    public class EditValueChangedEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// Carries only the new value in this stub; the DevExpress arguments also carry OldValue.
        /// </summary>
        public EditValueChangedEventArgs(object newValue)
        {
            NewValue = newValue;
        }

        public object NewValue { get; }
    }

    /// <summary>Base of all editors: one edit value, bound two-way.</summary>
    public class BaseEdit : Control
    {
        public static readonly DependencyProperty EditValueProperty = DependencyProperty.Register(nameof(EditValue), typeof(object), typeof(BaseEdit),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((BaseEdit)d).OnEditValueChanged(e.OldValue, e.NewValue)));

        public object EditValue
        {
            get => GetValue(EditValueProperty);
            set => SetValue(EditValueProperty, value);
        }

        public event EditValueChangedEventHandler EditValueChanged;

        protected virtual void OnEditValueChanged(object oldValue, object newValue)
        {
            EditValueChanged?.Invoke(this, new EditValueChangedEventArgs(newValue));
        }
    }

    /// <summary>A text editor; Text and EditValue are kept the same.</summary>
    public class TextEdit : BaseEdit
    {
        public static readonly DependencyProperty NullTextProperty = DependencyProperty.Register(nameof(NullText), typeof(string), typeof(TextEdit));
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string), typeof(TextEdit),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnTextChanged));
        public static readonly DependencyProperty AcceptsReturnProperty = DependencyProperty.Register(nameof(AcceptsReturn), typeof(bool), typeof(TextEdit));
        public static readonly DependencyProperty TextWrappingProperty = DependencyProperty.Register(nameof(TextWrapping), typeof(TextWrapping), typeof(TextEdit));

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>Caret position within Text.</summary>
        public int SelectionStart { get; set; }

        public int SelectionLength { get; set; }

        public bool AcceptsReturn
        {
            get => (bool)GetValue(AcceptsReturnProperty);
            set => SetValue(AcceptsReturnProperty, value);
        }

        public TextWrapping TextWrapping
        {
            get => (TextWrapping)GetValue(TextWrappingProperty);
            set => SetValue(TextWrappingProperty, value);
        }

        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var edit = (TextEdit)d;
            if (edit.EditValue?.ToString() != (string)e.NewValue)
                edit.EditValue = e.NewValue;
        }

        protected override void OnEditValueChanged(object oldValue, object newValue)
        {
            if (Text != newValue?.ToString())
                Text = newValue?.ToString();
            base.OnEditValueChanged(oldValue, newValue);
        }

        /// <summary>Grey hint shown while the editor is empty.</summary>
        public string NullText
        {
            get => (string)GetValue(NullTextProperty);
            set => SetValue(NullTextProperty, value);
        }
    }

    /// <summary>The picture a button shows.</summary>
    public enum GlyphKind
    {
        DropDown,
        Cancel
    }

    /// <summary>One button of a ButtonEdit.</summary>
    public class ButtonInfo : FrameworkContentElement
    {
        public static readonly DependencyProperty VisibilityProperty = DependencyProperty.Register(nameof(Visibility), typeof(Visibility), typeof(ButtonInfo), new PropertyMetadata(Visibility.Visible));

        public Visibility Visibility
        {
            get => (Visibility)GetValue(VisibilityProperty);
            set => SetValue(VisibilityProperty, value);
        }

        public GlyphKind GlyphKind { get; set; }

        /// <summary>True: the button does what the editor's own button does (a list editor opens its list).</summary>
        public bool IsDefaultButton { get; set; }

        /// <summary>
        /// Nothing in this stub raises Click, as no button is drawn; in DevExpress it is raised
        /// when the user clicks the button.
        /// </summary>
        public event RoutedEventHandler Click;
    }

    public class ButtonEdit : TextEdit
    {
        public static readonly DependencyProperty AllowDefaultButtonProperty = DependencyProperty.Register(nameof(AllowDefaultButton), typeof(bool), typeof(ButtonEdit), new PropertyMetadata(true));

        /// <summary>The editor's buttons (index 0 is the first declared one).</summary>
        public ObservableCollection<ButtonInfo> Buttons { get; } = new ObservableCollection<ButtonInfo>();

        public bool AllowDefaultButton
        {
            get => (bool)GetValue(AllowDefaultButtonProperty);
            set => SetValue(AllowDefaultButtonProperty, value);
        }

        /// <summary>
        /// Never raised in this stub; in DevExpress it fires when the default button is clicked.
        /// </summary>
        public event RoutedEventHandler DefaultButtonClick;
    }

    public delegate void OpenPopupEventHandler(object sender, OpenPopupEventArgs e);

    public class OpenPopupEventArgs : RoutedEventArgs
    {
    }

    public class PopupBaseEdit : ButtonEdit
    {
        /// <summary>
        /// Never raised in this stub, which has no popup; in DevExpress it fires before the popup
        /// opens.
        /// </summary>
        public event OpenPopupEventHandler PopupOpening;
    }

    /// <summary>An editor that picks its value from a list of items.</summary>
    public class LookUpEditBase : PopupBaseEdit
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource), typeof(object), typeof(LookUpEditBase),
            new PropertyMetadata(null, (d, e) => ((LookUpEditBase)d).ItemsSourceChanged?.Invoke(d, new EditValueChangedEventArgs(e.NewValue))));
        public static readonly DependencyProperty DisplayMemberProperty = DependencyProperty.Register(nameof(DisplayMember), typeof(string), typeof(LookUpEditBase));
        public static readonly DependencyProperty ValueMemberProperty = DependencyProperty.Register(nameof(ValueMember), typeof(string), typeof(LookUpEditBase));

        public object ItemsSource
        {
            get => GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public string DisplayMember
        {
            get => (string)GetValue(DisplayMemberProperty);
            set => SetValue(DisplayMemberProperty, value);
        }

        public string ValueMember
        {
            get => (string)GetValue(ValueMemberProperty);
            set => SetValue(ValueMemberProperty, value);
        }

        /// <summary>Raised when a new item list is set; the arguments carry the new list.</summary>
        public event EditValueChangedEventHandler ItemsSourceChanged;
    }

    public class ComboBoxEdit : LookUpEditBase
    {
        public static readonly DependencyProperty IsTextEditableProperty = DependencyProperty.Register(nameof(IsTextEditable), typeof(bool?), typeof(ComboBoxEdit), new PropertyMetadata(true));
        /// <summary>
        /// Only stored in this stub: no list is shown, so nothing is filtered, whereas DevExpress
        /// offers only the items that match.
        /// </summary>
        public static readonly DependencyProperty FilterCriteriaProperty = DependencyProperty.Register(nameof(FilterCriteria), typeof(CriteriaOperator), typeof(ComboBoxEdit));

        /// <summary>False: only values from the list can be chosen.</summary>
        public bool? IsTextEditable
        {
            get => (bool?)GetValue(IsTextEditableProperty);
            set => SetValue(IsTextEditableProperty, value);
        }

        /// <summary>Only the items that fit these criteria are offered (null: all).</summary>
        public CriteriaOperator FilterCriteria
        {
            get => (CriteriaOperator)GetValue(FilterCriteriaProperty);
            set => SetValue(FilterCriteriaProperty, value);
        }
    }

    public class CheckEdit : BaseEdit
    {
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register(nameof(IsChecked), typeof(bool?), typeof(CheckEdit),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((CheckEdit)d).EditValue = e.NewValue));
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register(nameof(Content), typeof(object), typeof(CheckEdit));

        public bool? IsChecked
        {
            get => (bool?)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        protected override void OnEditValueChanged(object oldValue, object newValue)
        {
            if (newValue is bool value && IsChecked != value)
                IsChecked = value;
            base.OnEditValueChanged(oldValue, newValue);
        }

        /// <summary>Text beside the box.</summary>
        public object Content
        {
            get => GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }
    }

    /// <summary>A list to pick items from; EditValue is the ValueMember of the picked item (the item itself without one).</summary>
    public class ListBoxEdit : BaseEdit
    {
        /// <summary>
        /// This stub shows no items and nothing picks one, so EditValue changes only when it is set
        /// directly; DevExpress updates it from the user's selection.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource), typeof(object), typeof(ListBoxEdit));
        public static readonly DependencyProperty DisplayMemberProperty = DependencyProperty.Register(nameof(DisplayMember), typeof(string), typeof(ListBoxEdit));
        public static readonly DependencyProperty ValueMemberProperty = DependencyProperty.Register(nameof(ValueMember), typeof(string), typeof(ListBoxEdit));
        public static readonly DependencyProperty SelectionModeProperty = DependencyProperty.Register(nameof(SelectionMode), typeof(SelectionMode), typeof(ListBoxEdit));

        public object ItemsSource
        {
            get => GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public string DisplayMember
        {
            get => (string)GetValue(DisplayMemberProperty);
            set => SetValue(DisplayMemberProperty, value);
        }

        public string ValueMember
        {
            get => (string)GetValue(ValueMemberProperty);
            set => SetValue(ValueMemberProperty, value);
        }

        /// <summary>Multiple: EditValue is the list of the picked items' values.</summary>
        public SelectionMode SelectionMode
        {
            get => (SelectionMode)GetValue(SelectionModeProperty);
            set => SetValue(SelectionModeProperty, value);
        }
    }

    /// <summary>A date editor; EditValue is a DateTime.</summary>
    public class DateEdit : PopupBaseEdit
    {
    }

    /// <summary>
    /// Holds only two values in this stub; the DevExpress enum has more, such as None and RegEx.
    /// </summary>
    public enum MaskType
    {
        Numeric,
        DateTime
    }
}
