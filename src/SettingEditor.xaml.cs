/*
 * A WPF user control that shows one parameter and edits it with a checkbox, a drop-down or a byte
 * editor, chosen by the parameter's type. Assigning Setting drives everything: it sets
 * SettingType, which switches visibility and height, then sets Length, the label and the read-only
 * state, fills the visible editor from the raw content bytes and rewires the handlers. Each
 * handler packs the edited value back into bytes and raises SettingChanged with the parameter
 * name. Setting must be assigned before any handler fires, because the handlers read the stored
 * descriptor.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

public partial class SettingEditor : UserControl
{
    /// <summary>
    /// Carries the editor, the parameter name and the complete new content bytes.
    /// </summary>
    public delegate void SettingChangedHandler(SettingEditor sender, string name, byte[] content);


    private ParameterDescriptor setting;
    private ParamType settingType;

    public ParameterDescriptor Setting
    {
        get { return setting; }
        set
        {
            // A null value is ignored, and the previous setting stays in place.
            if (value == null)
                return;

            setting = value;
            // With a nonzero ErrorType the descriptor is stored, but type, length, label and
            // editors keep their earlier state.
            if (value.ErrorType != 0)
                return;

            SettingType = (ParamType)value.ParamDesc.Type;

            // The guard avoids a division by zero. For example, ContentLength 16 and ItemSize 4 give 4 items.
            if (value.ParamDesc.ItemSize != 0)
                Length = (int)(value.ParamDesc.ContentLength / value.ParamDesc.ItemSize);

            nameLabel.Content = setting.ParamName.Replace(Module.er<string>(-919780250), Module.en<string>(-1499812574));

            // This relies on SettingType being set first, since that is what decides which editor
            // is visible. The byte editor turns read-only; the checkbox and drop-down have no such
            // mode, so the whole control is disabled instead, and enabled again for the byte editor.
            if (viewModel.Visibility == Visibility.Visible)
            {
                viewModel.Editor.IsReadOnly = Convert.ToBoolean(value.ParamDesc.ReadOnly);
                IsEnabled = true;
            }
            else
                IsEnabled = !Convert.ToBoolean(value.ParamDesc.ReadOnly);

            // The handlers are removed before the switch so that assigning Setting again never
            // attaches a second copy, and an editor left from an earlier type stops reporting.
            viewModel.Editor.LostFocus -= StringText_LostFocus;
            valueCheckBox.Click -= CheckBox_LostFocus;
            valueComboBox.SelectionChanged -= ComboBox_SelectionChanged;

            switch (SettingType)
            {
                case ParamType.TYPE_BOOL:
                    bool value_bool = false;
                    // Only the first byte is read, and any nonzero value shows as checked.
                    value_bool = System.BitConverter.ToBoolean(value.ParamContent, 0);
                    valueCheckBox.IsChecked = value_bool;
                    valueCheckBox.Click += CheckBox_LostFocus;
                    break;

                case ParamType.TYPE_ENUM:
                    valueComboBox.ItemsSource = value.EnumValues;
                    valueComboBox.DisplayMemberPath = Module.eq<string>(1047085929);
                    valueComboBox.SelectedValuePath = Module.er<string>(-1059137948);
                    // Four zero bytes are appended so that content shorter than four bytes still
                    // reads as a uint32. For example, content {2} becomes {2,0,0,0,0} and reads as
                    // 2; with longer content, only the first four bytes count.
                    uint tmpValue = System.BitConverter.ToUInt32(value.ParamContent.Concat(new byte[] { 0, 0, 0, 0 }).ToArray(), 0);
                    valueComboBox.SelectedValue = tmpValue;
                    valueComboBox.SelectionChanged += ComboBox_SelectionChanged;
                    break;

                default:
                    viewModel.ItemSize = value.ParamDesc.ItemSize;
                    viewModel.Data = value.ParamContent;
                    viewModel.Editor.LostFocus += StringText_LostFocus;
                    break;
            }
        }
    }

    private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (SettingChanged != null)
        {
            // The result is always ContentLength bytes long. The low bytes of the value come first, bytes
            // past the fourth stay zero, and no selection sends all zeros.
            byte[] array = new byte[setting.ParamDesc.ContentLength];
            // Convert.ToUInt32 turns a null selection into 0. For example, a selected value of 5
            // with ContentLength 2 gives {5,0}, and with ContentLength 6 gives {5,0,0,0,0,0}.
            byte[] bytes = System.BitConverter.GetBytes(Convert.ToUInt32(valueComboBox.SelectedValue));
            for (int i = 0; i < array.Length; i++)
            {
                if (valueComboBox.SelectedIndex < 0)
                {
                    array[i] = 0;
                    continue;
                }

                if (i >= bytes.Length)
                {
                    array[i] = 0;
                    continue;
                }
                else
                {
                    array[i] = bytes[i];
                }
            }

            SettingChanged(this, setting.ParamName, array);
        }
    }

    private void CheckBox_LostFocus(object sender, RoutedEventArgs e)
    {
        if (SettingChanged != null)
        {
            // A checked box writes 1 into byte 0. Unchecked or indeterminate leaves every byte
            // zero.
            byte[] array = new byte[setting.ParamDesc.ContentLength];
            bool? tmpValue = valueCheckBox.IsChecked;
            if (tmpValue == true)
                array[0] = 0x01;
            SettingChanged(this, setting.ParamName, array);
        }
    }
    private void StringText_LostFocus(object sender, RoutedEventArgs e)
    {
        if (SettingChanged != null)
        {
            // Sends the byte editor's current Data unchanged on every loss of focus, whether or
            // not anything was edited.
            SettingChanged(this, setting.ParamName, viewModel.Data);
        }
    }
    public ParamType SettingType
    {
        get { return settingType; }
        set
        {
            // Exactly one of the three editors is made visible. Any type other than bool or enum
            // uses the byte editor, and its Format is cast from the same numeric value.
            settingType = value;

            switch (value)
            {
                case ParamType.TYPE_BOOL:
                    this.viewModel.Visibility = Visibility.Collapsed;
                    this.valueCheckBox.Visibility = Visibility.Visible;
                    this.valueComboBox.Visibility = Visibility.Collapsed;
                    break;
                case ParamType.TYPE_ENUM:
                    this.viewModel.Visibility = Visibility.Collapsed;
                    this.valueCheckBox.Visibility = Visibility.Collapsed;
                    this.valueComboBox.Visibility = Visibility.Visible;
                    break;
                default:
                    this.viewModel.Visibility = Visibility.Visible;
                    this.valueCheckBox.Visibility = Visibility.Collapsed;
                    this.valueComboBox.Visibility = Visibility.Collapsed;
                    this.viewModel.Format = (FieldType)value;
                    SetEditMode();
                    break;

            }
        }
    }

    public int Length
    {
        // The item count lives in the byte editor, so it is kept when the type changes; setting it
        // recomputes the height.
        get { return viewModel.ItemCount; }
        set
        {
            viewModel.ItemCount = value;
            SetEditMode();
        }
    }

    private void SetEditMode()
    {
        // Strings, or values with more than one item, get height 88, and everything else gets 26.
        // For example, an integer type with Length 4 gives 88.
        switch (SettingType)
        {
            case ParamType.TYPE_STRING:
                this.Height = 88;
                break;
            default:
                if (Length > 1)
                    this.Height = 88;
                else
                    this.Height = 26;
                break;
        }
    }

    /// <summary>
    /// Raised only by the three handlers wired up in Setting, and only when there is a subscriber.
    /// </summary>
    public event SettingChangedHandler SettingChanged;
    
    public SettingEditor()
    {
        this.InitializeComponent();

    }
}
